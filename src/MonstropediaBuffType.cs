/// <summary>
/// Buff kinds numbered 0 to 8: crit, dodge, defense and five elemental weaknesses, with empty as 0.
/// </summary>
[System.Serializable]
public enum MonstropediaBuffType
{
    empty = 0,
    crit = 1,
    dodge = 2,
    weaknessAir = 3,
    weaknessNature = 4,
    weaknessFire = 5,
    weaknessVoid = 6,
    weaknessWater = 7,
    defense = 8
}
