/// <summary>
/// Kill bonus ranks in order None, Bronze, Silver, Gold, valued 0 to 3.
/// </summary>
public enum KillBonusRankType
{
    None = 0,
    Bronze = 1,
    Silver = 2,
    Gold = 3
}
