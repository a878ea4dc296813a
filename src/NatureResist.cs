/// <summary>
/// Nature resistance percentage that falls with character level; it is zero when both the stat and
/// initial intellect are zero.
/// </summary>
public class NatureResist : BaseStat
{
    public float modifier;
    public NatureResist()
    {

    }
    public override float GetResist(Character character)
    {
        if (current == 0 && character.intellect.initial == 0)
            return 0;
        return (1f / (1f + ((character.level * 3f) / (1f + current))) * 100f);
    }
}
