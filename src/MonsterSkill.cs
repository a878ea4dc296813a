/// <summary>
/// Monster kinds as the monstropedia counts them: killCount[(int)TargetType.Normal] and
/// killCount[(int)TargetType.Lieutenant], the indexes MonsterData.ValidateMonsterType returns.
/// </summary>
public static class MonsterSkill
{
    public enum TargetType
    {
        Normal = 0,
        Lieutenant = 1
    }
}
