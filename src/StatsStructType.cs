/// <summary>
/// Comparison outcomes: Equal (0), Higher (1) or Lower (2).
/// </summary>
public enum StatsStructType
{
    Equal = 0,
    Higher = 1,
    Lower = 2
}
