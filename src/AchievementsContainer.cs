using System;

/// <summary>
/// Achievement progress as plain public fields. A new record starts with every count at zero and
/// every flag false. The comments above fields give the achievement and its target, but no limit is
/// enforced here. Per-class counters and their total are separate fields, and nothing in this class
/// keeps them in sync. Keep the field names as they are, since the record is stored by name.
/// </summary>
public class AchievementsContainer
{
	//Total Gold Earned / 999,999 Gold
	public int goldEarnedTotal;
	//Faster Than An Airplane / 36 hours (total time played on Mage) 
	public float timePlayedMage;
	//Faster Than A Bullet / 24 hours (total time played on Archer)
	public float timePlayedArcher;
	//The Tortoise and the Turtle / 28 hours (total time played on Paladin)
	public float timePlayedPaladin;
	//Timeloop - Going Nowhere At A High Rate of Speed / 48 hours (total time played on Warlock)
	public float timePlayedWarlock;
	//Striped Helmet, Elbow Pads and Skateboard / 20 hours (total time played on Rogue) 
	public float timePlayedRogue;
	//Tigers On Fire / 15 hours (total time played on Warrior)
	public float timePlayedWarrior;
	//Pinball En Masse / 13 hours (total time played on Summoner)
	public float timePlayedSummoner;
	//the_time_is_now.mp3 / 200 hours total time played all classes)
	public float timePlayedTotal;
	//Rust In Peace / Reaching Floor 40 in Dungeon
	public int highestDungeonLevelReached;
	//Trademark of Ratbags First / Equipped a Legendary for the first time (silver)
	public int legendaryItemsLooted;
	//Trademark of Ratbags Second / Equipped an Epic for the first time (silver)
	public bool epicEquipment;
	//Trademark of Ratbags Third / Equipped an Epic, Legendary, and Azazels Cursebow at once (gold)
	public bool legendaryEquipment;

	//Run on Empty - Mage Version 
	public int potionsDrunkMage;
	//Run on Empty - Archer Version 
	public int potionsDrunkArcher;
	//Run on Empty - Paladin Version 
	public int potionsDrunkPaladin;
	//Run on Empty - Warlock Version 
	public int potionsDrunkWarlock;
	//Run on Empty - Rogue Version 
	public int potionsDrunkRogue;
	//Run on Empty - Warrior Version 
	public int potionsDrunkWarrior;
	//Run on Empty - Summoner Version 
	public int potionsDrunkSummoner;
	//Poot Is For Washing - Total Version 
	public int potionsDrunkTotal;
	//Crassus Of Power(s) The 5th - Mage Version  (Barbarian: The Wrath At The Lich King)
	public int gemsLootedMage;
	//Crassus Of Power(s) The 5th - Archer Version  (Barbarian: The Wrath At The Lich King)
	public int gemsLootedArcher;
	//Crassus Of Power(s) The 5th - Paladin Version  (Barbarian: The Wrath At The Lich King)
	public int gemsLootedPaladin;
	//Crassus Of Power(s) The 5th - Warlock Version  (Barbarian: The Wrath At The Lich King)
	public int gemsLootedWarlock;
	//Crassus Of Power(s) The 5th - Rogue Version  (Barbarian: The Wrath At The Lich King)
	public int gemsLootedRogue;
	//Crassus Of Power(s) The 5th - Warrior Version  (Barbarian: The Wrath At The Lich King)
	public int gemsLootedWarrior;
	//Crassus Of Power(s) The 5th - Summoner Version  (Barbarian: The Wrath At The Lich King)
	public int gemsLootedSummoner;
	//Shine Forth Yadda Yadda - Total Version
	public int gemsLootedTotal;
	//Soil Turtles 1 - Mage Version / 20000 steps
	public int stepsTakenMage;
	//Soil Turtles 1 - Archer Version / 20000 steps 
	public int stepsTakenArcher;
	//Soil Turtles 1 - Paladin Version / 20000 steps 
	public int stepsTakenPaladin;
	//Soil Turtles 1 - Warlock Version / 20000 steps 
	public int stepsTakenWarlock;
	//Soil Turtles 1 - Rogue Version / 20000 steps 
	public int stepsTakenRogue;
	//Soil Turtles 1 - Warrior Version / 20000 steps 
	public int stepsTakenWarrior;
	//Soil Turtles 1 - Summoner Version / 20000 steps 
	public int stepsTakenSummoner;
	//Soil Turtles 2 / 100 000 steps Total
	public int stepsTakenTotal;
	//Bad Ideas Make For Good Days - Total Version
	public int bossDefeated;
	//Bloodlust Like A Mad Dog 1 - Total Version
	public int enemiesDefeated;
	//Warwolf - Werewolf Version (Gothicville)
	public bool werewolfBossDefeated;
	//Tundraheart - Ice Giant Version / (Dungeon Floor 18)
	public bool iceGiantBossDefeated;
	//Forgefire - Fire Dragon Version / (Dungeon Floor 30)
	public bool fireDragonBossDefeated;
	//Snac - Giant Mauler Version / (Dungeon Floor 15)
	public bool giantMaulerBossDefeated;
	//Eldersprout - Ent Version (Blooming Headwaters)
	public bool entBossDefeated;
	//Gar - Frog (Mossfrog Temple)
	public bool frogKingBossDefeated;
	//Dwamach - Crazed Miner Version / (Steatite Shaft)
	public bool crazedMinerBossDefeated;
	//Tai'ar - Shaman Version / (Zekium Depths)
	public bool trollShamanaBossDefeated;
	//Tuddlebug - Magical Horror (Ingot Route)
	public bool magicalHorrorBossDefeated;
	//Crush Vykhagne - Wizard of Gems (Helios Gala)
	public bool wizardOfGemsBossDefeated;
	//Falling Watercolors 1 / Died of traps in a Dungeon
	public int diedFromTraps;
	//Captured
	public int timesCaptured;
	//I Am The Mirror / Boss kills a player with their own spell reflected
	public int defeatedEnemyBySpellReflection;
	//Step Into My Office / player dies to an enemy by having it murdered by one of their own minions
	public int defeatedEnemyByMinion;
	//This Close / Boss defeated with 1 hp
	public bool wonFightWith1HP;
	//Dodge This 1 - Total Version / Kill an enemy without taking damage.
	public bool defeatEnemyWithoutTakingDamage;

	/// <summary>
	/// These flags are set once and are never counted.
	/// </summary>
	public bool completedDungeonWithoutTakingDamage;
	public bool completedTutorial;

	/// <summary>
	/// There is one counter per damage element. The gem counters below use the same six elements,
	/// so adding an element means adding a field to both groups.
	/// </summary>
	public int enemiesDefetedWithAirDamage;
	public int enemiesDefetedWithEarthDamage;
	public int enemiesDefetedWithFireDamage;
	public int enemiesDefetedWithWaterDamage;
	public int enemiesDefetedWithVoidDamage;
	public int enemiesDefetedWithPhysicalDamage;

	public int airGemsUsed;
	public int earthGemsUsed;
	public int fireGemsUsed;
	public int waterGemsUsed;
	public int voidGemsUsed;
	public int physicalGemsUsed;

	/// <summary>
	/// These are three separate counters. Nothing here ties the "To5" and "To10" counts to the
	/// total or to allSkills10.
	/// </summary>
	public int totalTimeSkillsUpgraded;
	public int totalTimeSkillsUpgradedTo5;
	public int totalTimeSkillsUpgradedTo10;
	public bool allSkills10;

	/// <summary>
	/// Objective counts and the gold and experience gained from them are stored separately, so each
	/// needs its own update.
	/// </summary>
	public int dungeonObjectivesCompleted;
	public int goldGainedFromObjectives;
	public int expGainedFromObjectives;
	public bool epicDungeonReward;
	public bool legendaryDungeonReward;

	/// <summary>
	/// These are plain counters, apart from highestExpLevel, which holds a peak value rather than a
	/// running sum.
	/// </summary>
	public int legacyStatsForged;
	public int chestsOpened;
	public int highestExpLevel;
	public int timesStartedNewParty;
}
