/// <summary>
/// Item quality. The values are the qualitylevel numbers, 1 for Common up to 5 for Legendary.
/// </summary>
public enum QualityType
{
    Common = 1,
    Uncommon = 2,
    Rare = 3,
    Epic = 4,
    Legendary = 5
}
