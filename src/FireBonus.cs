/// <summary>
/// Fire resistance against the monster type.
/// </summary>
public class FireBonus : KillBonus
{
    public FireBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
