/// <summary>
/// Flat damage added to the player's skills against the monster type.
/// </summary>
public class DamageBonus : KillBonus
{
    public DamageBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
