/// <summary>
/// A piece of the key that ObtainKey gives to up to three monsters.
/// </summary>
public class QuestKeyFragment : QuestItem
{
    public QuestKeyFragment()
    {
        itemName = "Key fragment";
        iconName = "Key fragment";
    }
}
