/// <summary>
/// Materials an item can be made of, numbered 0 to 27; None is 0, so a field of this type that was
/// never set reads as None.
/// </summary>
public enum ItemMaterialType
{
    None = 0,
    Cloth = 1,
    Leather = 2,
    Wooden = 3,
    Bronze = 4,
    Bone = 5,
    Iron = 6,
    Silver = 7,
    Steel = 8,
    Gold = 9,
    Adamantite = 10,
    Peridot = 11,
    Platinum = 12,
    Obsidian = 13,
    Dragonhide = 14,
    Brass = 15,
    Meteor = 16,
    Orichalcum = 17,
    Osmium = 18,
    Hide = 19,
    Silk = 20,
    Amber = 21,
    Diamond = 22,
    Ruby = 23,
    White_pearl = 24,
    Black_pearl = 25,
    Deep_Emerald = 26,
    Black_Opal = 27
}
