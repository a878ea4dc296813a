/// <summary>
/// Skill kinds; OffensiveSingleTarget is set to 0 and each later member counts up by one, so
/// PreviewSkill ends at 18.
/// </summary>
public enum SkillType
{
    OffensiveSingleTarget = 0,
    DefensiveSingleTarget,
    OffensiveAoe,
    DefensiveAoe,
    CroudControlSingleTarget,
    CroundControllAoe,
    MeleeAttack,
    RangedAttack,
    SelfTarget,
    Summon,
    RequiredTarget,
    MonsterTarget,
    Trap,
    LongRangeAndAvoid,
    LineTarget,
    DiagonalAttack,
    Teleport,
    RequiredEmptyTile,
    PreviewSkill,
}
