/// <summary>
/// Item kinds numbered 0 to 22; empty is 0, so a field of this type that was never set reads as
/// empty.
/// </summary>
public enum ItemType
{
    empty = 0,
    amulet = 1,
    ring = 2,
    helmet = 3,
    armor = 4,
    shield = 5,
    gem = 6,
    sword = 7,
    sword2 = 8,
    axe = 9,
    bow = 10,
    dagger = 11,
    hammer = 12,
    staff = 13,
    shuriken = 14,
    potion = 15,
    food = 16,
    consumableGem = 17,
    weapon = 18,
    meleeWeapon = 19,
    rangedWeapon = 20,
    legacyGem = 21,
    other = 22
}
