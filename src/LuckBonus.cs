/// <summary>
/// Luck added while fighting the monster type.
/// </summary>
public class LuckBonus : KillBonus
{
    public LuckBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
