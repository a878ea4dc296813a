/// <summary>
/// Air resistance against the monster type.
/// </summary>
public class AirBonus : KillBonus
{
    public AirBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
