/// <summary>
/// Water resistance against the monster type.
/// </summary>
public class WaterBonus : KillBonus
{
    public WaterBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
