using I2.Loc;

/// <summary>
/// An item an objective hands out. It never goes into a bag: AddItemToInventory moves it to the
/// character's questItems, and the objectives count what the characters hold. The stored name is
/// a localization term, looked up on each read so it follows the current language.
/// </summary>
public class QuestItem : BaseItem
{
    public QuestItem()
    {
        stackable = false;
    }

    public override string itemName
    {
        get
        {
            return ScriptLocalization.Get(base.itemName);
        }
        set
        {
            base.itemName = value;
        }
    }
}
