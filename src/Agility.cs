/*
 * Turns current agility into damage bonuses using integer division, so each fraction is dropped
 * before the parts are summed.
 */
using FullSerializer;
using UnityEngine;

public class Agility : BaseStat {
	public Agility(int value) : base (value, value) { }
	public Agility() { }
	public int GetMeleeDamage() {
		return (current / 4);
	}

	/// <summary>
	/// For example, 24 agility gives 8 + 6 = 14 for the player and 12 + 8 = 20 otherwise.
	/// </summary>
	public int GetRangedDamage(bool isPlayer = false) {
        if (isPlayer)
			return (current / 3 + current / 4);
		return ((current / 2) + (current / 3));
	}
	public override float GetResist(Character character) {
		return base.GetResist(character);
	}
}
