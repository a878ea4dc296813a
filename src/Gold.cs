/// <summary>
/// A gold pickup whose itemValue holds the coin amount. It adds and removes no stats and shows a
/// tooltip without stat rows.
/// </summary>
public class Gold : BaseItem
{
    public Gold()
    {
        itemName = I2.Loc.ScriptLocalization.Get("Gold");
    }

    public Gold(int value)
    {
        itemName = I2.Loc.ScriptLocalization.Get("Gold");
        itemValue = value;
    }

    public override string iconName
    {
        get
        {
            // Always "Gold"; the setter stores into the base property, which this getter ignores.
            return "Gold";
        }

        set
        {
            base.iconName = value;
        }
    }

    public override void AddStats(Character character)
    {
    }

    public override void RemoveStats(Character character)
    {
    }

    public override ItemTooltipStruct ShowTooltip()
    {
        var tooltipStruct = new ItemTooltipStruct(this);
        return tooltipStruct;
    }
}
