/// <summary>
/// Skill resource kinds with implicit values: Cooldown is 0, the default, and Reactive is 5.
/// </summary>
public enum SkillResourceType
{
    Cooldown,
    Charges,
    Mana,
    ManaCooldown,
    None,
    Reactive
}
