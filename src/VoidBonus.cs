/// <summary>
/// Void resistance against the monster type.
/// </summary>
public class VoidBonus : KillBonus
{
    public VoidBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
