/*
 * Derives maximum health from current endurance: 20, plus about 3.5 per point, a small squared
 * term and modifier.
 */
using UnityEngine;

public class Endurance : BaseStat {
	public float modifier;
	public Endurance(int value) : base(value, value) { }
	public Endurance() { }
	public int GetHealth() {
		return Mathf.RoundToInt(20 + ((current * 3) + (current / 2)) + (int)Mathf.Pow(current * 0.05f, 2)  + modifier);
	}
}
