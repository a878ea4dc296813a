/// <summary>
/// Defense against the monster type.
/// </summary>
public class DefenseBonus : KillBonus
{
    public DefenseBonus(int bonus, int killCount) : base(bonus, killCount)
    {
    }
}
