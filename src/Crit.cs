/*
 * Returns a critical chance percentage that falls as character level rises, capped at 90.
 */
using UnityEngine;

public class Crit : BaseStat {
	public float GetCrit(Character character) {
		if (current == 0 && character.agility.current == 0)
			return 0;
		float critValue = (1 / (1 + (character.level / ((float)character.strength.current / 60)))) * 100;
		if (critValue > 90) {
			critValue = 90;
		}
		return critValue;
	}
}
