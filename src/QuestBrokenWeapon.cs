/// <summary>
/// A piece of the broken sword that CollectBrokenSwordPeaces gives to three to five monsters.
/// </summary>
public class QuestBrokenWeapon : QuestItem
{
    public QuestBrokenWeapon()
    {
        itemName = "Broken weapon";
        iconName = "Broken weapon";
    }
}
