/// <summary>
/// Strength added while fighting the monster type.
/// </summary>
public class StrengthBonus : KillBonus
{
    public StrengthBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
