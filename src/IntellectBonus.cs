/// <summary>
/// Intellect added while fighting the monster type.
/// </summary>
public class IntellectBonus : KillBonus
{
    public IntellectBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
