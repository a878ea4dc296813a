/// <summary>
/// Something that adds its stats to a character, removes them, and supplies tooltip data.
/// </summary>
public interface iAddableStats
{
    void AddStats(Character character);
    void RemoveStats(Character character);
    ItemTooltipStruct ShowTooltip();
}
