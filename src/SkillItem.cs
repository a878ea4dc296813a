/// <summary>
/// A skill found in a container. Picking it up teaches the skill through SkillBook.LearnSkill; the
/// item never stays in a bag.
/// </summary>
public class SkillItem : BaseItem
{
    public BaseSkill skill;

    public SkillItem(BaseSkill skill)
    {
        this.skill = skill;
        itemName = skill.name;
        iconName = skill.iconName;
    }
}
