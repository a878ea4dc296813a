/// <summary>
/// Earth (nature) resistance against the monster type.
/// </summary>
public class EarthBonus : KillBonus
{
    public EarthBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
