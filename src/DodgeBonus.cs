/// <summary>
/// Dodge chance, in percent points, against the monster type.
/// </summary>
public class DodgeBonus : KillBonus
{
    public DodgeBonus(float bonus, int killCount) : base(bonus, killCount)
    {
    }
}
