/*
 * Derives damage (half plus a third, each truncated) and defense (half) from current strength.
 */
using UnityEngine;

public class Strength : BaseStat {
	public Strength(int value) : base(value, value) { }
	public Strength() { }
	public int GetDamage() {
		return current / 2 + current / 3;
	}
	public int GetDefense() {
		return current / 2;
	}
}
