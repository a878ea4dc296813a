/// <summary>
/// Holds one hand slot that may store a weapon, a shield or both. It forwards stat, damage and
/// tooltip calls to whichever it holds, preferring the weapon.
/// </summary>
public class HandheldItem : iAddableStats
{
    [FullSerializer.fsProperty("Weapon")]
    private Weapon weapon;

    [FullSerializer.fsProperty("Shield")]
    private Shield shield;

    public HandheldItem() { }

    public BaseItem item
    {
        set
        {
            // Anything that is neither a Weapon nor a Shield, including null, is ignored, and
            // setting one kind never clears the other.
            if (value is Weapon)
                weapon = value as Weapon;
            else if (value is Shield)
                shield = value as Shield;
        }

        get
        {
            if (weapon != null)
                return weapon;
            else if (shield != null)
                return shield;
            return null;
        }
    }

    public int GetDamage()
    {
        if (weapon != null)
            return weapon.GetDamage();

        return 0;
    }

    public void AddStats(Character character)
    {
        if (weapon != null)
            weapon.AddStats(character);
        else if (shield != null)
            shield.AddStats(character);
    }

    public void RemoveStats(Character character)
    {
        if (weapon != null)
            weapon.RemoveStats(character);
        else if (shield != null)
            shield.RemoveStats(character);
    }

    public ItemTooltipStruct ShowTooltip()
    {
        // Needs a weapon or shield assigned first, since item is dereferenced directly.
        return item.ShowTooltip();
    }
}
