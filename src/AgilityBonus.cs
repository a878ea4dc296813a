/// <summary>
/// Agility added while fighting the monster type.
/// </summary>
public class AgilityBonus : KillBonus
{
    public AgilityBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
