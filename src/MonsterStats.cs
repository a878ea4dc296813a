/*
 * Holds the observed range of one monster type's stats as min/max pairs, serialized by
 * FullSerializer under the key in each fsProperty. The constructor sets both ends of each range
 * from a single monster, so a new entry starts as a zero-width range that MonsterKillCounter
 * widens later. The constructor does not set the elemental resist pairs, so they stay at 0.
 */
using System;
using FullSerializer;

public class MonsterStats
{
	/// <summary>
	/// Crit is read through GetCrit() and dodge through the dodge component, each truncated to int,
	/// so a dodge of 12.7 is stored as 12.
	/// </summary>
	public MonsterStats(Character monster)
	{
		healthMin = monster.health.max;
		healthMax = monster.health.max;
		critMin = (int)monster.GetCrit();
		critMax = (int)monster.GetCrit();
		dodgeMin = (int)monster.dodge.GetDodge(monster);
		dodgeMax = (int)monster.dodge.GetDodge(monster);
		damageMin = monster.GetMinDamage(WeaponDamageType.None, false, false, false);
		damageMax = monster.GetMaxDamage(WeaponDamageType.None, false, false);
		speedMin = monster.maxDistance;
		speedMax = monster.maxDistance;
	}
	[fsProperty("Health min")]
	public int healthMin{ get; set; }
	[fsProperty("Health max")]
	public int healthMax{ get; set; }
	[fsProperty("Crit min")]
	public int critMin{ get; set; }
	[fsProperty("Crit max")]
	public int critMax{ get; set; }
	[fsProperty("Dodge min")]
	public int dodgeMin{ get; set; }
	[fsProperty("Dodge max")]
	public int dodgeMax{ get; set; }
	[fsProperty("Damage min")]
	public int damageMin{ get; set; }
	[fsProperty("Damage max")]
	public int damageMax{ get; set; }
	[fsProperty("Speed min")]
	public int speedMin{ get; set; }
	[fsProperty("Speed max")]
	public int speedMax{ get; set; }
	[fsProperty("Air resist min")]
	public int airResistMin{ get; set; }
	[fsProperty("Air resist max")]
	public int airResistMax{ get; set; }
	[fsProperty("Fire resist min")]
	public int fireResistMin{ get; set; }
	[fsProperty("Fire resist max")]
	public int fireResistMax{ get; set; }
	[fsProperty("Earth resist min")]
	public int earthResistMin{ get; set; }
	[fsProperty("Earth resist max")]
	public int earthResistMax{ get; set; }
	[fsProperty("Void resist min")]
	public int voidResistMin{ get; set; }
	[fsProperty("Void resist max")]
	public int voidResistMax{ get; set; }
	[fsProperty("Water resist min")]
	public int waterResistMin{ get; set; }
	[fsProperty("Water resist max")]
	public int waterResistMax{ get; set; }
}
