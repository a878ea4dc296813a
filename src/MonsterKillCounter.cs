/*
 * Tracks, for each monster type, a kill count, unlocked kill bonuses, a medal rank and observed
 * stat ranges. The constructor seeds one MonsterStructure per monster from MonsterBook and
 * recalculates every rank. increaseKillCount runs on each kill: it finds or creates the entry for
 * the monster's type, bumps its count, refreshes its bonuses and widens its stat ranges. The Get
 * methods find entries by type with a linear scan and return 0, null or None when the type is
 * absent.
 */
using System.Collections.Generic;
using FullSerializer;

public class MonsterKillCounter
{
	/// <summary>
	/// Entries are matched by type, and the first match wins.
	/// </summary>
	[fsProperty("Monster structure")]
	public List<MonsterStructure> monsterStructure;

	public MonsterKillCounter()
	{
		if(monsterStructure == null)
		{
			List<Character> monsterList = MonsterBook.GetMonsterList;
			monsterStructure = new List<MonsterStructure>();
			for(int i=0; i<monsterList.Count; i++)
			{
				MonsterStructure structure = new MonsterStructure();
				structure.type = monsterList[i].type;
				// The cast throws if an entry is not a Monster. The structure holds the same bonus
				// list object as the monster, not a copy.
				structure.killBonuses = ((Monster)monsterList[i]).killBonuses;
				structure.monsterStats = new MonsterStats(monsterList[i]);
				monsterStructure.Add(structure);
			}
		}
		// Bonuses whose thresholds are already met are enabled at construction.
		UpdateAllKillBonuses();
	}


	/// <summary>
	/// A kill of a type not yet listed registers the monster in MonsterBook, adds a fresh entry and
	/// then counts the kill on it.
	/// </summary>
	public void increaseKillCount(Character monster)
	{
		for(int i=0; i< monsterStructure.Count;i++){
			if(monsterStructure[i].type == monster.type){
				monsterStructure[i].killCount++;
				UpdateKillBonuses(monsterStructure[i]);
				UpdateMonsterStats(monster, monsterStructure[i]);
				return;
			}
		}

		// A new entry starts at a kill count of 0 with stats taken from this monster. The second
		// loop finds it and counts the kill, so a first kill leaves killCount at 1.
		MonsterBook.AddMonster(monster);
		MonsterStructure structure = new MonsterStructure();
		structure.type = monster.type; 
		structure.killBonuses = ((Monster)monster).killBonuses;
		structure.monsterStats = new MonsterStats(monster);
		monsterStructure.Add(structure);

		for(int i=0; i< monsterStructure.Count;i++){
			if(monsterStructure[i].type == monster.type){
				monsterStructure[i].killCount++;
				UpdateKillBonuses(monsterStructure[i]);
				UpdateMonsterStats(monster, monsterStructure[i]);
				return;
			}
		}
	}

	public int GetMonsterKillCount(Character monster)
	{
		for(int i=0; i<monsterStructure.Count ; i++)
		{
			if(monsterStructure[i].type == monster.type)
			{
				return monsterStructure[i].killCount;
			}
		}
		return 0;
	}

	public List<KillBonus> GetMonsterKillBonuses(Character monster)
	{
		for(int i=0; i<monsterStructure.Count ; i++)
		{
			if(monsterStructure[i].type == monster.type)
			{
				return monsterStructure[i].killBonuses;
			}
		}
		return null;
	}

	/// <summary>
	/// Applies the same threshold and rank rule as UpdateKillBonuses to every entry.
	/// </summary>
	private void UpdateAllKillBonuses()
	{
		for(int i=0; i<monsterStructure.Count; i++)
		{
			for( int j=0; j<monsterStructure[i].killBonuses.Count; j++)
			{
				// For example, thresholds of 10, 50 and 100 with 60 kills enable two bonuses,
				// which gives Silver.
				if(monsterStructure[i].killBonuses[j].killCount <= monsterStructure[i].killCount)
				{
					monsterStructure[i].killBonuses[j].enabled = true;
				}
			}
			int bonusCounter = 0;
			for( int j=0; j<monsterStructure[i].killBonuses.Count; j++)
			{
				if(monsterStructure[i].killBonuses[j].enabled){
					bonusCounter++;
				}
			}
			if(bonusCounter == 0)
			{
				monsterStructure[i].rank = KillBonusRankType.None;
			}
			else if(bonusCounter == 1)
			{
				monsterStructure[i].rank = KillBonusRankType.Bronze;
			}
			else if(bonusCounter == 2)
			{
				monsterStructure[i].rank = KillBonusRankType.Silver;
			}
			else if(bonusCounter == 3)
			{
				monsterStructure[i].rank = KillBonusRankType.Gold;
			}
		}
	}

	/// <summary>
	/// Enables each bonus whose threshold is at or below the kill count; nothing here disables a
	/// bonus. The rank follows how many bonuses are enabled: 0 gives None, 1 Bronze, 2 Silver and 3
	/// Gold. Any higher count leaves the previous rank unchanged.
	/// </summary>
	private void UpdateKillBonuses(MonsterStructure structure)
	{
		for( int i=0; i<structure.killBonuses.Count; i++)
		{
			if(structure.killBonuses[i].killCount <= structure.killCount)
			{
				structure.killBonuses[i].enabled = true;
			}
		}
		int bonusCounter = 0;
		for( int i=0; i<structure.killBonuses.Count; i++)
		{
			if(structure.killBonuses[i].enabled){
				bonusCounter++;
			}
		}
		if(bonusCounter == 0)
		{
			structure.rank = KillBonusRankType.None;
		}
		else if(bonusCounter == 1)
		{
			structure.rank = KillBonusRankType.Bronze;
		}
		else if(bonusCounter == 2)
		{
			structure.rank = KillBonusRankType.Silver;
		}
		else if(bonusCounter == 3)
		{
			structure.rank = KillBonusRankType.Gold;
		}
	}

	public MonsterStructure GetMonsterStructure(Character monster)
	{
		for(int i=0; i<monsterStructure.Count ; i++)
		{
			if(monsterStructure[i].type == monster.type)
			{
				return monsterStructure[i];
			}
		}
		return null;
	}

	public KillBonusRankType GetMonsterKillBonusRank(Character monster)
	{
		for(int i=0; i<monsterStructure.Count ; i++)
		{
			if(monsterStructure[i].type == monster.type)
			{
				return monsterStructure[i].rank;
			}
		}
		return KillBonusRankType.None;
	}

	/// <summary>
	/// Widens the stored minimum and maximum of health, crit, dodge, damage and movement distance
	/// so that they include this monster's current values. The resist ranges are not touched.
	/// </summary>
	private void UpdateMonsterStats(Character monster, MonsterStructure monsterStructure)
	{
		if(monster.health.max < monsterStructure.monsterStats.healthMin)
		{
			monsterStructure.monsterStats.healthMin = monster.health.max;
		}

		if(monster.health.max > monsterStructure.monsterStats.healthMax)
		{
			monsterStructure.monsterStats.healthMax = monster.health.max;
		}

		if(monster.GetCrit() < monsterStructure.monsterStats.critMin)
		{
			monsterStructure.monsterStats.critMin = (int)monster.crit.GetCrit(monster);
		}

		if(monster.GetCrit() > monsterStructure.monsterStats.critMax)
		{
			monsterStructure.monsterStats.critMax = (int)monster.crit.GetCrit(monster);
		}

		if(monster.GetDodge() < monsterStructure.monsterStats.dodgeMin)
		{
			monsterStructure.monsterStats.dodgeMin = (int)monster.dodge.GetDodge(monster);
		}

		if(monster.GetDodge() > monsterStructure.monsterStats.dodgeMax)
		{
			monsterStructure.monsterStats.dodgeMax = (int)monster.dodge.GetDodge(monster);
		}

		// Damage is read with WeaponDamageType.None and every flag false, the same call
		// MonsterStats uses when an entry is first built.
		if(monster.GetMinDamage(WeaponDamageType.None, false, false, false) < monsterStructure.monsterStats.damageMin)
		{
			monsterStructure.monsterStats.damageMin = monster.GetMinDamage(WeaponDamageType.None, false, false, false);
		}

		if(monster.GetMaxDamage(WeaponDamageType.None, false, false) > monsterStructure.monsterStats.damageMax)
		{
			monsterStructure.monsterStats.damageMax = monster.GetMaxDamage(WeaponDamageType.None, false, false);
		}

		if(monster.maxDistance < monsterStructure.monsterStats.speedMin)
		{
			monsterStructure.monsterStats.speedMin = monster.maxDistance;
		}

		if(monster.maxDistance > monsterStructure.monsterStats.speedMax)
		{
			monsterStructure.monsterStats.speedMax = monster.maxDistance;
		}
	}
}
