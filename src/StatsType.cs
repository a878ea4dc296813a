/// <summary>
/// Stat kinds: strength through luck (0 to 4), damage through dodge (5 to 8), then five resistances
/// (9 to 13).
/// </summary>
public enum StatsType
{
    strength = 0,
    intellect = 1,
    agility = 2,
    endurance = 3,
    luck = 4,
    damage = 5,
    defense = 6,
    critical = 7,
    dodge = 8,
    airResist = 9,
    fireResist = 10,
    waterResist = 11,
    earthResist = 12,
    voidResist = 13
}
