/// <summary>
/// Tooltip kinds with implicit values: General is 0, then Skill and NewSkill.
/// </summary>
public enum TooltipType
{
    General,
    Skill,
    NewSkill
}
