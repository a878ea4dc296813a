/// <summary>
/// A reward for killing one monster type often enough. It unlocks once the bestiary's kill count
/// for that type reaches killCount (MonsterKillCounter sets enabled) and stays unlocked. The value
/// is only paid out while enabled.
/// </summary>
public abstract class KillBonus
{
    public float bonus;
    public int killCount;
    public bool enabled;

    protected KillBonus(float bonus, int killCount)
    {
        this.bonus = bonus;
        this.killCount = killCount;
    }

    public virtual float GetBonus()
    {
        return enabled ? bonus : 0f;
    }
}
