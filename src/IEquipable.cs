/// <summary>
/// Contract for anything that can hand back its BaseItem.
/// </summary>
public interface IEquipable
{
    BaseItem GetItem();
}
