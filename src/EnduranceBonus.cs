/// <summary>
/// Endurance added while fighting the monster type.
/// </summary>
public class EnduranceBonus : KillBonus
{
    public EnduranceBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
