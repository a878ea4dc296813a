/// <summary>
/// Quality tiers whose values rise from 49 to 100; the default value 0 names no tier.
/// </summary>
public enum QualityEnum
{
    Common = 49,
    Uncommon = 79,
    Rare = 94,
    Epic = 99,
    Legendary = 100
}
