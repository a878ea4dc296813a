using UnityEngine;
using I2.Loc;

/// <summary>
/// An item of known quality whose kind (weapon, armour or gem) is known but whose stats are not.
/// UnsealItem rolls the real item through the item generator; level 0 means a level is rolled too.
/// </summary>
public class SealedItem : BaseItem
{
    /// <summary>
    /// 1 (Common) to 5 (Legendary).
    /// </summary>
    public int quality = 1;
    public int level;
    public bool isArmor;
    public bool isWeapon;
    public bool isGem;

    public QualityType qualityEnum
    {
        get
        {
            return (QualityType)quality;
        }
    }

    string kind
    {
        get
        {
            return isWeapon ? "weapon" : (isArmor ? "armor" : "gem");
        }
    }

    public override string itemName
    {
        get
        {
            return ScriptLocalization.Get(qualityEnum.ToString()) + " " + ScriptLocalization.Get("Sealed " + kind);
        }
        set
        {
            base.itemName = value;
        }
    }

    /// <summary>
    /// Named like the level complete screen's pictures, e.g. "Epic weapon".
    /// </summary>
    public override string iconName
    {
        get
        {
            return qualityEnum.ToString() + " " + kind;
        }
        set
        {
            base.iconName = value;
        }
    }

    /// <summary>
    /// A sealed armour opens into an armour, a helmet or a shield, one chance in three each. The
    /// new item is not identified yet.
    /// </summary>
    public BaseItem UnsealItem()
    {
        ItemGenerator generator = Global.itemGenerator;
        int itemLevel = level > 0 ? level : generator.GetRandomItemLevel;
        if (isWeapon)
        {
            return generator.GenerateWeapon(ItemType.empty, ItemMaterialType.None, quality, itemLevel);
        }
        if (isArmor)
        {
            switch (Random.Range(0, 3))
            {
                case 0:
                    return generator.GenerateArmor(itemLevel, quality);
                case 1:
                    return generator.GenerateHemlet(itemLevel, quality);
                default:
                    return generator.GenerateShield(itemLevel, quality);
            }
        }
        return generator.GenerateGem(generator.GetRandomGemElement, itemLevel, quality);
    }
}
