/// <summary>
/// Monster ranks from None (0) through Regular and Elite to Boss (3).
/// </summary>
public enum MonsterRankType
{
    None = 0,
    Regular = 1,
    Elite = 2,
    Boss = 3
}
