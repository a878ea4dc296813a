/*
 * Two enums for buffs: BuffEffectSource names where an effect comes from, and BuffEffectType names
 * what it changes, from stats and resists to control effects and ability-driven bonuses.
 */
using UnityEngine;
using System;

public enum BuffEffectSource
{
	Skill,
	Potion,
	Food,
	Attack,
	Roulette,
	Gem
}
/// <summary>
/// Values are implicit, starting at None = 0, so inserting a member shifts the number of every
/// later member stored as an int.
/// </summary>
[Serializable]
public enum BuffEffectType
{
	None,

	Health,
	Mana,

	Strength,
	Intellect,
	Agility,
	Luck,
	Endurance,
	Defense,
	
	Crit,

	Dodge,
	LevelUp,
	Experience,

	//Debuffs
	Stun,
	Disarm,

	AirResist,
	EarthResist,
	VoidResist,
	FireResist,
	WaterResist,

	Immobilize,
	KnockBack,
	Slow,
	Fear,
	Teleport,
	Silence,
	ManaSilence,
	Summon,
	Possess,
	Damage,
	Stats,
	RestrictHeal,
	AllResist,
	CritDamage,
	Cleanse,
	MovementIncrease,
	ReflectSpell,
	MaxHealth,
	Jump,
	Stealth,
	DamageModifier,
	AgroRadius,
	StatsDebuff,
	IgnoreArmor,
	ThornDefense,
	Gold,
	RestrictConsume,
	IncreaseConsume,
	RegenHPAfterKillEnemy,
	RegenMPAfterKillEnemy,
	ChanceNotConsumeSkillManaAbility,
	DeflectEnemyAttackAbility,
	SlowEquipmentBreakingAbility,
	IncreaseDamageAbility,
	Regenerate,
	Freezing,
	IncreasedDmgTaken
}
