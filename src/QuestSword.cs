/// <summary>
/// The sword forged on the anvil once every piece is collected; ForgeWeapon is met when one
/// character holds it.
/// </summary>
public class QuestSword : QuestItem
{
    public QuestSword()
    {
        itemName = "Quest sword";
        iconName = "Quest sword";
    }
}
