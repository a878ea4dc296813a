/*
 * Computes a dodge percentage that shrinks with level and grows with agility, plus modifier,
 * capped at 90; level 1 with 50 agility gives 50.
 */
using UnityEngine;

public class Dodge : BaseStat {
	public float modifier;
	
	public Dodge() { }
	public float GetDodge(Character character) {
        if (current == 0 && character.agility.current == 0)
            return 0;
        float dodgeValue = (1 / (1 + ((character.level) / ((float)character.agility.current / 50))) * 100) + modifier;
		if (dodgeValue > 90) {
			dodgeValue = 90;
		}
		return dodgeValue;
	}
}
