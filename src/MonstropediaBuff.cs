/*
 * Supplies the text and the numbers for Monstropedia buffs. MonstropediaBuffsDescription reads
 * eight localized templates once when it is constructed, so a later language change is not
 * reflected in that instance. MonstropediaBuffsValues holds four values per buff kind, indexed by
 * the tier from MonsterData.GetBuffLevel.
 */
using System;

public class MonstropediaBuffsDescription
{
    /// <summary>
    /// The slot order must match the switch in GetBuffDescription.
    /// </summary>
    public string[] buffsDescription = new string[8];

    public MonstropediaBuffsDescription()
    {
        buffsDescription[0] = I2.Loc.ScriptLocalization.Get("Monstropedia crit buff");
        buffsDescription[1] = I2.Loc.ScriptLocalization.Get("Monstropedia dodge buff");
        buffsDescription[2] = I2.Loc.ScriptLocalization.Get("Monstropedia air buff");
        buffsDescription[3] = I2.Loc.ScriptLocalization.Get("Monstropedia nature buff");
        buffsDescription[4] = I2.Loc.ScriptLocalization.Get("Monstropedia fire buff");
        buffsDescription[5] = I2.Loc.ScriptLocalization.Get("Monstropedia void buff");
        buffsDescription[6] = I2.Loc.ScriptLocalization.Get("Monstropedia water buff");
        buffsDescription[7] = I2.Loc.ScriptLocalization.Get("Monstropedia defence buff");
    }

    public string GetBuffDescription(MonstropediaBuffType buffType)
    {
        switch (buffType)
        {
            case MonstropediaBuffType.crit:
                return buffsDescription[0];
            case MonstropediaBuffType.dodge:
                return buffsDescription[1];
            case MonstropediaBuffType.weaknessAir:
                return buffsDescription[2];
            case MonstropediaBuffType.weaknessNature:
                return buffsDescription[3];
            case MonstropediaBuffType.weaknessFire:
                return buffsDescription[4];
            case MonstropediaBuffType.weaknessVoid:
                return buffsDescription[5];
            case MonstropediaBuffType.weaknessWater:
                return buffsDescription[6];
            case MonstropediaBuffType.defense:
                return buffsDescription[7];
        }
        // The empty buff type, and any type without a case, gets an empty string.
        return String.Empty;
    }
}

/// <summary>
/// Entry 0 is the no-kill tier, so tier 0 always adds nothing.
/// </summary>
public static class MonstropediaBuffsValues
{
    public static int[] critCoefficientValues = new int[4] { 0,5,10,15};
    public static int[] dodgeCoefficientValues = new int[4] { 0,5,10,15 };
    public static int[] elementCoefficientValues = new int[4] { 0,10,15,20};
    public static int[] defenseCoefficientValues = new int[4] { 0,10,15,20 };

}
