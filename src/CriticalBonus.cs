/// <summary>
/// Critical chance, in percent points, against the monster type.
/// </summary>
public class CriticalBonus : KillBonus
{
    public CriticalBonus(float bonus, int killCount) : base(bonus, killCount)
    {
    }
}
