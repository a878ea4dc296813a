/// <summary>
/// Values are explicit, so renumbering changes any stored or cast integer. Several names recur in
/// BuffEffectType at other numbers, so convert between the two by name, not by integer.
/// </summary>
public enum AbilityType: int
{
	DoubleGoldAbility = 0, //has to receive twice as much gold than usual
	IncreaseExperienceAbility = 1, //gain experience point after killing enemies
	IncreaseMovementDistanceAbility = 2, //using this ability on map character will get one move at a time
	IncreaseConsumablesEffectAbility = 3, //using this ability from inventory consumables cooldown equals 0 (affects all effects besides hp/mana regeneration)
	ChanceNotConsumeSkillManaAbility = 4, // there is a chance that skill cost will be zero for several seconds 
	DeflectEnemyAttackAbility = 5, //character have a chanse to deflect qwite significant damage
	SlowEquipmentBreakingAbility = 6, //items durability loss will be much less (multiplyer 0.25 on dungoen and 0.1 on map)
	DecreaseEnemyVisionRadiusAbility = 7, // decrease enemy vision radius (applyAtack() for minimapstate should have this ablitiy)
	IncreaseDamageAbility = 8, // increasing targer damage persentage for several second (calculation: do multiplier param belongs to 10-20 range)
	RegenerateHealthAbility = 9, //components 1-3 give to character health regeneration for several seconds
	RegenerateHealtAfterKillEnemy = 10, //character will recive some hitpoints after killing enemies
	RegenerateManaAfterKillEnemy = 11, //character will recive some mana points after killing enemies
}
