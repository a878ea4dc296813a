/*
 * Converts defense into a resistance percentage that falls with level, adds modifier, then scales
 * the result by the share that is not ignored.
 */
using UnityEngine;

public class Defense : BaseStat {
	public float modifier;
	public float ignore;
	public Defense(int value) : base(value, value) { }
	public Defense() { }
    public override float GetResist(Character character) {
        if(current == 0 && character.strength.initial == 0)
            return       0;
        return ((1f / (1f + ((character.level * 10f) / (1f + current))) * 100f) + modifier) / 100f * (100f - ignore);
    }
}
