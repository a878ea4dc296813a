/*
 * Keeps lifetime progress counters and one-time flags in SaveManager.inst.gameAchievements, writes
 * them through SaveAchievements, and for most events passes the new value to GalaxySDK.inst.
 * Gameplay code calls one public method per event. Each method changes the saved record and saves
 * first. It then either requests a named achievement outright, or sets a named stat and pairs that
 * stat with a ladder of achievement ids and rising thresholds. A single persistent instance,
 * reached through the inst property and guarded in Awake, gives every caller the same controller
 * across scene loads.
 */
using UnityEngine;

/// <summary>
/// The only state held here is the singleton reference; every counter and flag lives on the shared
/// save record, so values last only as far as SaveAchievements stores them.
/// </summary>
public class AchievementsController : MonoBehaviour
{
    // Singleton
    private static AchievementsController _instance;

    /// <summary>
    /// Lazy accessor. If no instance has registered through Awake yet, it searches the loaded
    /// scenes for one and marks it to persist. Later reads return the cached reference without
    /// searching again.
    /// </summary>
    public static AchievementsController inst
    {
        get
        {
            // Unity's overloaded equality treats a destroyed component as null, so a destroyed
            // instance also leads to a fresh search here.
            if (_instance == null)
            {
                _instance = FindObjectOfType<AchievementsController>();
                // A controller must already exist in a loaded scene when inst is first read, since
                // the search result is dereferenced directly on this line.
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    /// <summary>
    /// The first controller to wake claims the static slot. Any later copy removes its own
    /// GameObject, so the reference that callers reach through inst stays the first one registered.
    /// </summary>
    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            // Marks this controller to survive scene loads, matching what the inst getter does for
            // an instance it finds by search.
            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            // The whole GameObject of the duplicate is destroyed, not just this component, so
            // anything else attached to that object goes with it.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Adds the gold amount to the lifetime total, saves, then sends that total as the
    /// goldCollected stat and pairs it with nine GOLD_DIGGER ids whose thresholds run from 1000 to
    /// 1000000. Every threshold call is made on each collection, including tiers reached earlier.
    /// Example: a stored 900 plus goldIncr 150 gives 1050, at or past the 1000 tier and below the
    /// 5000 tier.
    /// </summary>
    public void GoldCollected(int goldIncr)
    {
        SaveManager.inst.gameAchievements.goldEarnedTotal += goldIncr;
        // Saving before any GalaxySDK call means the stored total already includes this gold when
        // the stat is sent.
        SaveManager.inst.SaveAchievements();

        // The stat key passed here is the same string each threshold call below names; the calls
        // pair only by that string, so renaming the key means changing all ten strings.
        GalaxySDK.inst.SetStats("goldCollected", SaveManager.inst.gameAchievements.goldEarnedTotal);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_1", "goldCollected", 1000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_2", "goldCollected", 5000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_3", "goldCollected", 10000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_4", "goldCollected", 25000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_5", "goldCollected", 50000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_6", "goldCollected", 100000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_7", "goldCollected", 250000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_8", "goldCollected", 500000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_DIGGER_9", "goldCollected", 1000000);
    }

    /// <summary>
    /// Adds elapsed seconds to the overall play time and to the tally of whichever of seven class
    /// names matches, then saves; nothing is sent to GalaxySDK. The total is added before the name
    /// is read, so a null character throws after the in-memory total has changed and before the
    /// save.
    /// </summary>
    public void TimePlayed(float seconds, Character character)
    {
        SaveManager.inst.gameAchievements.timePlayedTotal += seconds;

        // The comparisons are exact, case-sensitive string matches in separate if blocks. Since
        // the seven strings differ, at most one branch runs, and a name matching none still counts
        // toward the total but toward no class.
        if (character.name == "Mage")
        {
            SaveManager.inst.gameAchievements.timePlayedMage += seconds;
        }

        if (character.name == "Archer")
        {
            SaveManager.inst.gameAchievements.timePlayedArcher += seconds;
        }

        if (character.name == "Paladin")
        {
            SaveManager.inst.gameAchievements.timePlayedPaladin += seconds;
        }

        if (character.name == "Warlock")
        {
            SaveManager.inst.gameAchievements.timePlayedWarlock += seconds;
        }

        if (character.name == "Rogue")
        {
            SaveManager.inst.gameAchievements.timePlayedRogue += seconds;
        }

        if (character.name == "Warrior")
        {
            SaveManager.inst.gameAchievements.timePlayedWarrior += seconds;
        }

        if (character.name == "Summoner")
        {
            SaveManager.inst.gameAchievements.timePlayedSummoner += seconds;
        }

        // One save covers both the total and the class tally.
        SaveManager.inst.SaveAchievements();
    }

    /// <summary>
    /// Overwrites the stored level with the value passed, whatever was stored before, and saves.
    /// Unlike HighestExpLevel there is no comparison here, so callers decide whether the level is a
    /// new maximum, and no stat is sent.
    /// </summary>
    public void HighestDungeonLevel(int level)
    {
        SaveManager.inst.gameAchievements.highestDungeonLevelReached = level;
        SaveManager.inst.SaveAchievements();
    }

    /// <summary>
    /// Adds count to the legendary loot tally and saves before checking it, so the check sees the
    /// updated tally. From a stored 0, any positive count leads to the ACH_LUCKY request, while a
    /// count of 0 leaves the tally at 0 and requests nothing.
    /// </summary>
    public void LegendaryItemLooted(int count)
    {
        SaveManager.inst.gameAchievements.legendaryItemsLooted += count;
        SaveManager.inst.SaveAchievements();

        // Once the tally is at least 1 this condition holds on every later call, so the request
        // repeats with each further loot.
        if (SaveManager.inst.gameAchievements.legendaryItemsLooted >= 1)
        {
           GalaxySDK.inst.SetAchievements("ACH_LUCKY");
        }
    }

    /// <summary>
    /// Sets a one-way flag, saves and requests ACH_LEGENDARY; repeated calls leave the flag true
    /// and repeat the request.
    /// </summary>
    public void LegendaryEquipment()
    {
        SaveManager.inst.gameAchievements.legendaryEquipment = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_LEGENDARY");
    }

    /// <summary>
    /// Same one-way pattern as LegendaryEquipment, with its own flag and the ACH_EPIC id.
    /// </summary>
    public void EpicEquipment()
    {
        SaveManager.inst.gameAchievements.epicEquipment = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_EPIC");
    }

    /// <summary>
    /// Takes the count first and the character second. Unlike TimePlayed, the name is read before
    /// any counter changes, so a null character throws with nothing altered. The matching class
    /// tally and the overall total both grow by count, and one save follows.
    /// </summary>
    public void PotionsDrunk(int count, Character character)
    {
        if (character.name == "Mage")
        {
            SaveManager.inst.gameAchievements.potionsDrunkMage += count;
        }

        if (character.name == "Archer")
        {
            SaveManager.inst.gameAchievements.potionsDrunkArcher += count;
        }

        if (character.name == "Paladin")
        {
            SaveManager.inst.gameAchievements.potionsDrunkPaladin += count;
        }

        if (character.name == "Warlock")
        {
            SaveManager.inst.gameAchievements.potionsDrunkWarlock += count;
        }

        if (character.name == "Rogue")
        {
            SaveManager.inst.gameAchievements.potionsDrunkRogue += count;
        }

        if (character.name == "Warrior")
        {
            SaveManager.inst.gameAchievements.potionsDrunkWarrior += count;
        }

        if (character.name == "Summoner")
        {
            SaveManager.inst.gameAchievements.potionsDrunkSummoner += count;
        }

        // The total grows even when no class name matched, so it can exceed the sum of the seven
        // class tallies.
        SaveManager.inst.gameAchievements.potionsDrunkTotal += count;
        SaveManager.inst.SaveAchievements();


        // Only the combined total goes to GalaxySDK; per-class tallies stay in the save record.
        // Seven THIRSTY tiers run from 10 to 1000. Example: a stored 48 plus count 3 gives 51,
        // past the 50 tier and short of 100.
        GalaxySDK.inst.SetStats("potionsDrunk", SaveManager.inst.gameAchievements.potionsDrunkTotal);
        GalaxySDK.inst.SetAchievementsByStats("ACH_THIRSTY_1", "potionsDrunk", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_THIRSTY_2", "potionsDrunk", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_THIRSTY_3", "potionsDrunk", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_THIRSTY_4", "potionsDrunk", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_THIRSTY_5", "potionsDrunk", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_THIRSTY_6", "potionsDrunk", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_THIRSTY_7", "potionsDrunk", 1000);
    }

    /// <summary>
    /// Takes the character first and the count second, the reverse of PotionsDrunk and StepsTaken,
    /// so callers must pass arguments in this order. The tally flow is the same as PotionsDrunk,
    /// and a null character throws before any change.
    /// </summary>
    public void GemsLooted(Character character, int count)
    {
        if (character.name == "Mage")
        {
            SaveManager.inst.gameAchievements.gemsLootedMage += count;
        }

        if (character.name == "Archer")
        {
            SaveManager.inst.gameAchievements.gemsLootedArcher += count;
        }

        if (character.name == "Paladin")
        {
            SaveManager.inst.gameAchievements.gemsLootedPaladin += count;
        }

        if (character.name == "Warlock")
        {
            SaveManager.inst.gameAchievements.gemsLootedWarlock += count;
        }

        if (character.name == "Rogue")
        {
            SaveManager.inst.gameAchievements.gemsLootedRogue += count;
        }

        if (character.name == "Warrior")
        {
            SaveManager.inst.gameAchievements.gemsLootedWarrior += count;
        }

        if (character.name == "Summoner")
        {
            SaveManager.inst.gameAchievements.gemsLootedSummoner += count;
        }

        // Raised even when no class name matched, as in the other per-class methods.
        SaveManager.inst.gameAchievements.gemsLootedTotal += count;
        SaveManager.inst.SaveAchievements();


        // The total is sent under the key gemsCollected, while the saved field is gemsLootedTotal.
        // Ten GLAMOROUS tiers run from 10 to 10000. Example: a stored 2499 plus count 1 sends
        // 2500, equal to the eighth tier's threshold.
        GalaxySDK.inst.SetStats("gemsCollected", SaveManager.inst.gameAchievements.gemsLootedTotal);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_1", "gemsCollected", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_2", "gemsCollected", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_3", "gemsCollected", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_4", "gemsCollected", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_5", "gemsCollected", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_6", "gemsCollected", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_7", "gemsCollected", 1000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_8", "gemsCollected", 2500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_9", "gemsCollected", 5000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GLAMOROUS_10", "gemsCollected", 10000);
    }

    /// <summary>
    /// Same per-class and total flow as PotionsDrunk, with count first and the character second.
    /// </summary>
    public void StepsTaken(int count, Character character)
    {
        if (character.name == "Mage")
        {
            SaveManager.inst.gameAchievements.stepsTakenMage += count;
        }

        if (character.name == "Archer")
        {
            SaveManager.inst.gameAchievements.stepsTakenArcher += count;
        }

        if (character.name == "Paladin")
        {
            SaveManager.inst.gameAchievements.stepsTakenPaladin += count;
        }

        if (character.name == "Warlock")
        {
            SaveManager.inst.gameAchievements.stepsTakenWarlock += count;
        }

        if (character.name == "Rogue")
        {
            SaveManager.inst.gameAchievements.stepsTakenRogue += count;
        }

        if (character.name == "Warrior")
        {
            SaveManager.inst.gameAchievements.stepsTakenWarrior += count;
        }

        if (character.name == "Summoner")
        {
            SaveManager.inst.gameAchievements.stepsTakenSummoner += count;
        }

        SaveManager.inst.gameAchievements.stepsTakenTotal += count;
        SaveManager.inst.SaveAchievements();

        // stepsTakenTotal is sent as stepsTaken against nine EXPLORER tiers from 250 to 100000.
        // Example: a stored 9990 plus count 20 gives 10010, past the 10000 tier and short of
        // 25000.
        GalaxySDK.inst.SetStats("stepsTaken", SaveManager.inst.gameAchievements.stepsTakenTotal);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_1", "stepsTaken", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_2", "stepsTaken", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_3", "stepsTaken", 1000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_4", "stepsTaken", 2500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_5", "stepsTaken", 5000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_6", "stepsTaken", 10000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_7", "stepsTaken", 25000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_8", "stepsTaken", 50000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPLORER_9", "stepsTaken", 100000);
    }

    /// <summary>
    /// Adds to the boss count and saves only. No stat or achievement call is made; boss-specific
    /// unlocks come from the named boss methods further down, which do not touch this counter.
    /// </summary>
    public void BossDefeated(int count)
    {
        SaveManager.inst.gameAchievements.bossDefeated += count;
        SaveManager.inst.SaveAchievements();
    }

    /// <summary>
    /// Adds to the general kill count and saves only; the element kill tallies below are separate
    /// fields and are not changed here.
    /// </summary>
    public void EnemiesDefeated(int count)
    {
        SaveManager.inst.gameAchievements.enemiesDefeated += count;
        SaveManager.inst.SaveAchievements();
    }

    /// <summary>
    /// Increments by exactly one per death rather than taking a count, then saves. The check reads
    /// the incremented value, so from a stored 0 the first trap death already passes it.
    /// </summary>
    public void DiedFromTraps()
    {
        SaveManager.inst.gameAchievements.diedFromTraps += 1;
        SaveManager.inst.SaveAchievements();

        if (SaveManager.inst.gameAchievements.diedFromTraps >= 1)
        {
            GalaxySDK.inst.SetAchievements("ACH_TRAPPED");
        }
    }

    /// <summary>
    /// Counts one capture per call and sends timesCaptured against six IMPRISONED tiers. The first
    /// tier's threshold is 1, so the stat sent after the very first capture already equals it.
    /// </summary>
    public void TimesCaptured()
    {
        SaveManager.inst.gameAchievements.timesCaptured += 1;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("timesCaptured", SaveManager.inst.gameAchievements.timesCaptured);
        GalaxySDK.inst.SetAchievementsByStats("ACH_IMPRISONED_1", "timesCaptured", 1);
        GalaxySDK.inst.SetAchievementsByStats("ACH_IMPRISONED_2", "timesCaptured", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_IMPRISONED_3", "timesCaptured", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_IMPRISONED_4", "timesCaptured", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_IMPRISONED_5", "timesCaptured", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_IMPRISONED_6", "timesCaptured", 100);
    }

    /// <summary>
    /// Same shape as LegendaryItemLooted: from a stored 0 with count 0 the tally stays 0 and
    /// ACH_DEFLECTED is not requested, while any positive count from zero requests it.
    /// </summary>
    public void DefeatedEnemyBySpellReflection(int count)
    {
        SaveManager.inst.gameAchievements.defeatedEnemyBySpellReflection += count;
        SaveManager.inst.SaveAchievements();

        if (SaveManager.inst.gameAchievements.defeatedEnemyBySpellReflection >= 1)
        {
            GalaxySDK.inst.SetAchievements("ACH_DEFLECTED");
        }
    }

    /// <summary>
    /// The tally is saved as defeatedEnemyByMinion but sent under the key minionKills. Six
    /// MASTER_OF_PUPPETS tiers run from 25 to 1000. Example: a stored 240 plus count 15 gives 255,
    /// past 250 and short of 500.
    /// </summary>
    public void DefeatedEnemyByMinion(int count)
    {
        SaveManager.inst.gameAchievements.defeatedEnemyByMinion += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("minionKills", SaveManager.inst.gameAchievements.defeatedEnemyByMinion);
        GalaxySDK.inst.SetAchievementsByStats("ACH_MASTER_OF_PUPPETS_1", "minionKills", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_MASTER_OF_PUPPETS_2", "minionKills", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_MASTER_OF_PUPPETS_3", "minionKills", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_MASTER_OF_PUPPETS_4", "minionKills", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_MASTER_OF_PUPPETS_5", "minionKills", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_MASTER_OF_PUPPETS_6", "minionKills", 1000);

    }

    /// <summary>
    /// Nothing here checks the fight itself; the caller decides the condition was met. Each call
    /// saves the flag and requests ACH_NARROW_ESCAPE again.
    /// </summary>
    public void WonFightWith1HP()
    {
        SaveManager.inst.gameAchievements.wonFightWith1HP = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_NARROW_ESCAPE");
    }

    /// <summary>
    /// Flag-only method like the one above; it does not read or change any kill counter.
    /// </summary>
    public void DefeatedEnemyWithoutTakingDamage()
    {
        SaveManager.inst.gameAchievements.defeatEnemyWithoutTakingDamage = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_INVINCIBLE");
    }

    /// <summary>
    /// Sets a flag separate from the per-fight one above, so a dungeon cleared without damage and a
    /// single fight won without damage are recorded independently.
    /// </summary>
    public void CompletedDungeonWithoutTakingDamage()
    {
        SaveManager.inst.gameAchievements.completedDungeonWithoutTakingDamage = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_MASTER_OF_CAUTION");
    }

    /// <summary>
    /// One-way flag with the ACH_EDUCATED request; calling it again has no further effect on the
    /// save record beyond rewriting the same value.
    /// </summary>
    public void CompletedTutorial()
    {
        SaveManager.inst.gameAchievements.completedTutorial = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_EDUCATED");
    }

    /// <summary>
    /// The five element methods and the physical one share one shape: add count to that element's
    /// kill tally, save, send it under a killsWith key, then pair it with six ADEPT tiers of 25,
    /// 50, 100, 250, 500 and 1000. Each element keeps its own tally, so a kill reported to two of
    /// these methods counts toward both ladders.
    /// </summary>
    public void DefeatedWithAirDamage(int count)
    {
        SaveManager.inst.gameAchievements.enemiesDefetedWithAirDamage += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("killsWithAir", SaveManager.inst.gameAchievements.enemiesDefetedWithAirDamage);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_AIR_DAMAGE_1", "killsWithAir", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_AIR_DAMAGE_2", "killsWithAir", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_AIR_DAMAGE_3", "killsWithAir", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_AIR_DAMAGE_4", "killsWithAir", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_AIR_DAMAGE_5", "killsWithAir", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_AIR_DAMAGE_6", "killsWithAir", 1000);
    }

    /// <summary>
    /// Earth kills. Example: a stored 99 plus count 2 gives 101, past the 100 tier
    /// (ACH_ADEPT_OF_EARTH_DAMAGE_3) and short of 250.
    /// </summary>
    public void DefeatedWithEarthDamage(int count)
    {
        SaveManager.inst.gameAchievements.enemiesDefetedWithEarthDamage += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("killsWithEarth", SaveManager.inst.gameAchievements.enemiesDefetedWithEarthDamage);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_EARTH_DAMAGE_1", "killsWithEarth", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_EARTH_DAMAGE_2", "killsWithEarth", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_EARTH_DAMAGE_3", "killsWithEarth", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_EARTH_DAMAGE_4", "killsWithEarth", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_EARTH_DAMAGE_5", "killsWithEarth", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_EARTH_DAMAGE_6", "killsWithEarth", 1000);
    }

    /// <summary>
    /// Fire kills. The killsWithFire key ties the stat to its six tiers, so renaming it means
    /// changing all seven strings together.
    /// </summary>
    public void DefeatedWithFireDamage(int count)
    {
        SaveManager.inst.gameAchievements.enemiesDefetedWithFireDamage += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("killsWithFire", SaveManager.inst.gameAchievements.enemiesDefetedWithFireDamage);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_FIRE_DAMAGE_1", "killsWithFire", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_FIRE_DAMAGE_2", "killsWithFire", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_FIRE_DAMAGE_3", "killsWithFire", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_FIRE_DAMAGE_4", "killsWithFire", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_FIRE_DAMAGE_5", "killsWithFire", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_FIRE_DAMAGE_6", "killsWithFire", 1000);
    }

    /// <summary>
    /// Water kills. A count of 0 still saves and re-sends the unchanged tally along with all six
    /// tier calls.
    /// </summary>
    public void DefeatedWithWaterDamage(int count)
    {
        SaveManager.inst.gameAchievements.enemiesDefetedWithWaterDamage += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("killsWithWater", SaveManager.inst.gameAchievements.enemiesDefetedWithWaterDamage);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_WATER_DAMAGE_1", "killsWithWater", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_WATER_DAMAGE_2", "killsWithWater", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_WATER_DAMAGE_3", "killsWithWater", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_WATER_DAMAGE_4", "killsWithWater", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_WATER_DAMAGE_5", "killsWithWater", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_WATER_DAMAGE_6", "killsWithWater", 1000);

    }

    /// <summary>
    /// Void kills, with the same six thresholds as the other elements.
    /// </summary>
    public void DefeatedWithVoidDamage(int count)
    {
        SaveManager.inst.gameAchievements.enemiesDefetedWithVoidDamage += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("killsWithVoid", SaveManager.inst.gameAchievements.enemiesDefetedWithVoidDamage);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_VOID_DAMAGE_1", "killsWithVoid", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_VOID_DAMAGE_2", "killsWithVoid", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_VOID_DAMAGE_3", "killsWithVoid", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_VOID_DAMAGE_4", "killsWithVoid", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_VOID_DAMAGE_5", "killsWithVoid", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_VOID_DAMAGE_6", "killsWithVoid", 1000);
    }

    /// <summary>
    /// Physical kills share the ADEPT ladder thresholds with the five elements but keep their own
    /// field and stat key.
    /// </summary>
    public void DefeatedWithPhysicalDamage(int count)
    {
        SaveManager.inst.gameAchievements.enemiesDefetedWithPhysicalDamage += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("killsWithPhysical", SaveManager.inst.gameAchievements.enemiesDefetedWithPhysicalDamage);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_PHYSICAL_DAMAGE_1", "killsWithPhysical", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_PHYSICAL_DAMAGE_2", "killsWithPhysical", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_PHYSICAL_DAMAGE_3", "killsWithPhysical", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_PHYSICAL_DAMAGE_4", "killsWithPhysical", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_PHYSICAL_DAMAGE_5", "killsWithPhysical", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_ADEPT_OF_PHYSICAL_DAMAGE_6", "killsWithPhysical", 1000);
    }

    /// <summary>
    /// Each boss method sets its own flag, saves and requests one DEFEAT achievement. Repeated
    /// defeats leave the flag true and repeat the request, and none of these methods change the
    /// bossDefeated counter.
    /// </summary>
    public void WerewolfDefeated()
    {
        SaveManager.inst.gameAchievements.werewolfBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_WEREWOLF");
    }

    public void IceGiantfDefeated()
    {
        SaveManager.inst.gameAchievements.iceGiantBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_ICE_GIANT");
    }

    public void FireDragonDefeated()
    {
        SaveManager.inst.gameAchievements.fireDragonBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_FIRE_DRAGON");
    }

    public void GiantMaulerDefeated()
    {
        SaveManager.inst.gameAchievements.giantMaulerBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_GIANT_MAULER");
    }

    /// <summary>
    /// The flag set here is entBossDefeated; match bosses to their fields by the achievement id
    /// when tracing which flag belongs to which boss.
    /// </summary>
    public void KeeperOfEntsDefeated()
    {
        SaveManager.inst.gameAchievements.entBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_KEEPER_OF_ENTS");
    }

    public void FrogKingDefeated()
    {
        SaveManager.inst.gameAchievements.frogKingBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_FROG_KING");
    }

    public void CrazedMinerDefeated()
    {
        SaveManager.inst.gameAchievements.crazedMinerBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_CRAZED_MINER");
    }

    /// <summary>
    /// The flag set here is trollShamanaBossDefeated, paired with ACH_DEFEAT_ELDER_TROLL_SHAMAN.
    /// </summary>
    public void ElderTrollShamanDefeated()
    {
        SaveManager.inst.gameAchievements.trollShamanaBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_ELDER_TROLL_SHAMAN");
    }

    public void MagicalHorrorDefeated()
    {
        SaveManager.inst.gameAchievements.magicalHorrorBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_MAGICAL_HORROR");
    }

    public void WizardOfGemsDefeated()
    {
        SaveManager.inst.gameAchievements.wizardOfGemsBossDefeated = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_DEFEAT_WIZARD_OF_GEMS");
    }

    /// <summary>
    /// The six gem methods share one shape: add count to that gem type's usage tally, save, send it
    /// under a key equal to the field name, then pair it with eight ENTHUSIAST tiers of 5, 10, 25,
    /// 50, 100, 250, 500 and 1000.
    /// </summary>
    public void AirGemsUsed(int count)
    {
        SaveManager.inst.gameAchievements.airGemsUsed += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("airGemsUsed", SaveManager.inst.gameAchievements.airGemsUsed);
        GalaxySDK.inst.SetAchievementsByStats("ACH_AIR_GEM_ENTHUSIAST_1", "airGemsUsed", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_AIR_GEM_ENTHUSIAST_2", "airGemsUsed", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_AIR_GEM_ENTHUSIAST_3", "airGemsUsed", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_AIR_GEM_ENTHUSIAST_4", "airGemsUsed", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_AIR_GEM_ENTHUSIAST_5", "airGemsUsed", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_AIR_GEM_ENTHUSIAST_6", "airGemsUsed", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_AIR_GEM_ENTHUSIAST_7", "airGemsUsed", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_AIR_GEM_ENTHUSIAST_8", "airGemsUsed", 1000);
    }

    /// <summary>
    /// Example: a stored 8 earth gems used plus count 3 gives 11, past the 10 tier
    /// (ACH_EARTH_GEM_ENTHUSIAST_2) and short of 25.
    /// </summary>
    public void EarthGemsUsed(int count)
    {
        SaveManager.inst.gameAchievements.earthGemsUsed += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("earthGemsUsed", SaveManager.inst.gameAchievements.earthGemsUsed);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EARTH_GEM_ENTHUSIAST_1", "earthGemsUsed", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EARTH_GEM_ENTHUSIAST_2", "earthGemsUsed", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EARTH_GEM_ENTHUSIAST_3", "earthGemsUsed", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EARTH_GEM_ENTHUSIAST_4", "earthGemsUsed", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EARTH_GEM_ENTHUSIAST_5", "earthGemsUsed", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EARTH_GEM_ENTHUSIAST_6", "earthGemsUsed", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EARTH_GEM_ENTHUSIAST_7", "earthGemsUsed", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EARTH_GEM_ENTHUSIAST_8", "earthGemsUsed", 1000);
    }

    /// <summary>
    /// Fire gems; a single call with a large count can pass several tiers at once, e.g. 0 plus 30
    /// is at or past 5, 10 and 25.
    /// </summary>
    public void FireGemsUsed(int count)
    {
        SaveManager.inst.gameAchievements.fireGemsUsed += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("fireGemsUsed", SaveManager.inst.gameAchievements.fireGemsUsed);
        GalaxySDK.inst.SetAchievementsByStats("ACH_FIRE_GEM_ENTHUSIAST_1", "fireGemsUsed", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_FIRE_GEM_ENTHUSIAST_2", "fireGemsUsed", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_FIRE_GEM_ENTHUSIAST_3", "fireGemsUsed", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_FIRE_GEM_ENTHUSIAST_4", "fireGemsUsed", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_FIRE_GEM_ENTHUSIAST_5", "fireGemsUsed", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_FIRE_GEM_ENTHUSIAST_6", "fireGemsUsed", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_FIRE_GEM_ENTHUSIAST_7", "fireGemsUsed", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_FIRE_GEM_ENTHUSIAST_8", "fireGemsUsed", 1000);
    }

    /// <summary>
    /// Water gems, on the same eight thresholds.
    /// </summary>
    public void WaterGemsUsed(int count)
    {
        SaveManager.inst.gameAchievements.waterGemsUsed += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("waterGemsUsed", SaveManager.inst.gameAchievements.waterGemsUsed);
        GalaxySDK.inst.SetAchievementsByStats("ACH_WATER_GEM_ENTHUSIAST_1", "waterGemsUsed", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_WATER_GEM_ENTHUSIAST_2", "waterGemsUsed", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_WATER_GEM_ENTHUSIAST_3", "waterGemsUsed", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_WATER_GEM_ENTHUSIAST_4", "waterGemsUsed", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_WATER_GEM_ENTHUSIAST_5", "waterGemsUsed", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_WATER_GEM_ENTHUSIAST_6", "waterGemsUsed", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_WATER_GEM_ENTHUSIAST_7", "waterGemsUsed", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_WATER_GEM_ENTHUSIAST_8", "waterGemsUsed", 1000);
    }

    /// <summary>
    /// Void gems, on the same eight thresholds.
    /// </summary>
    public void VoidGemsUsed(int count)
    {
        SaveManager.inst.gameAchievements.voidGemsUsed += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("voidGemsUsed", SaveManager.inst.gameAchievements.voidGemsUsed);
        GalaxySDK.inst.SetAchievementsByStats("ACH_VOID_GEM_ENTHUSIAST_1", "voidGemsUsed", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_VOID_GEM_ENTHUSIAST_2", "voidGemsUsed", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_VOID_GEM_ENTHUSIAST_3", "voidGemsUsed", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_VOID_GEM_ENTHUSIAST_4", "voidGemsUsed", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_VOID_GEM_ENTHUSIAST_5", "voidGemsUsed", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_VOID_GEM_ENTHUSIAST_6", "voidGemsUsed", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_VOID_GEM_ENTHUSIAST_7", "voidGemsUsed", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_VOID_GEM_ENTHUSIAST_8", "voidGemsUsed", 1000);
    }

    /// <summary>
    /// Physical gems, on the same eight thresholds.
    /// </summary>
    public void PhysicalGemsUsed(int count)
    {
        SaveManager.inst.gameAchievements.physicalGemsUsed += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("physicalGemsUsed", SaveManager.inst.gameAchievements.physicalGemsUsed);
        GalaxySDK.inst.SetAchievementsByStats("ACH_PHYSICAL_GEM_ENTHUSIAST_1", "physicalGemsUsed", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_PHYSICAL_GEM_ENTHUSIAST_2", "physicalGemsUsed", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_PHYSICAL_GEM_ENTHUSIAST_3", "physicalGemsUsed", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_PHYSICAL_GEM_ENTHUSIAST_4", "physicalGemsUsed", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_PHYSICAL_GEM_ENTHUSIAST_5", "physicalGemsUsed", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_PHYSICAL_GEM_ENTHUSIAST_6", "physicalGemsUsed", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_PHYSICAL_GEM_ENTHUSIAST_7", "physicalGemsUsed", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_PHYSICAL_GEM_ENTHUSIAST_8", "physicalGemsUsed", 1000);
    }

    /// <summary>
    /// The ACH_SKILLED ids are spread over four methods: tier 1 here, tiers 2 to 4 in
    /// SkillUpgraded5, tiers 5 to 7 in SkillUpgraded10 and tier 8 in AllSkills10. Each call adds
    /// exactly one, and the first call's total of 1 equals tier 1's threshold.
    /// </summary>
    public void SkillUpgraded()
    {
        SaveManager.inst.gameAchievements.totalTimeSkillsUpgraded += 1;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("skillsUpgraded", SaveManager.inst.gameAchievements.totalTimeSkillsUpgraded);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SKILLED_1", "skillsUpgraded", 1);
    }

    /// <summary>
    /// Keeps its own counter, sent as skillsUpgradedTo5, with tiers at 1, 5 and 10. It does not
    /// change totalTimeSkillsUpgraded, so a caller that wants both counts raised calls both
    /// methods.
    /// </summary>
    public void SkillUpgraded5()
    {
        SaveManager.inst.gameAchievements.totalTimeSkillsUpgradedTo5 += 1;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("skillsUpgradedTo5", SaveManager.inst.gameAchievements.totalTimeSkillsUpgradedTo5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SKILLED_2", "skillsUpgradedTo5", 1);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SKILLED_3", "skillsUpgradedTo5", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SKILLED_4", "skillsUpgradedTo5", 10);
    }

    /// <summary>
    /// Same shape as SkillUpgraded5 for the skillsUpgradedTo10 counter; the fifth call gives 5,
    /// equal to ACH_SKILLED_6's threshold.
    /// </summary>
    public void SkillUpgraded10()
    {
        SaveManager.inst.gameAchievements.totalTimeSkillsUpgradedTo10 += 1;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("skillsUpgradedTo10", SaveManager.inst.gameAchievements.totalTimeSkillsUpgradedTo10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SKILLED_5", "skillsUpgradedTo10", 1);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SKILLED_6", "skillsUpgradedTo10", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SKILLED_7", "skillsUpgradedTo10", 10);
    }

    /// <summary>
    /// A flag rather than a count; whether every skill qualifies is decided by the caller, not
    /// checked here.
    /// </summary>
    public void AllSkills10()
    {
        SaveManager.inst.gameAchievements.allSkills10 = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_SKILLED_8");
    }

    /// <summary>
    /// One objective per call. COMPLETIST tiers start at 5, so the stat sent after each of the
    /// first four completions stays below every threshold.
    /// </summary>
    public void DungeonObjectivesCompleted()
    {
        SaveManager.inst.gameAchievements.dungeonObjectivesCompleted += 1;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("objectivesCompleted", SaveManager.inst.gameAchievements.dungeonObjectivesCompleted);
        GalaxySDK.inst.SetAchievementsByStats("ACH_COMPLETIST_1", "objectivesCompleted", 5);
        GalaxySDK.inst.SetAchievementsByStats("ACH_COMPLETIST_2", "objectivesCompleted", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_COMPLETIST_3", "objectivesCompleted", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_COMPLETIST_4", "objectivesCompleted", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_COMPLETIST_5", "objectivesCompleted", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_COMPLETIST_6", "objectivesCompleted", 250);
    }

    /// <summary>
    /// Gold from objectives keeps its own tally and its own GOLD_RUSH ladder, with the same nine
    /// thresholds as GOLD_DIGGER. It does not change goldEarnedTotal; any gold meant for both
    /// ladders has to be reported to both methods.
    /// </summary>
    public void GoldGainedFromObjectives(int count)
    {
        SaveManager.inst.gameAchievements.goldGainedFromObjectives += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("goldFromObjectives", SaveManager.inst.gameAchievements.goldGainedFromObjectives);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_1", "goldFromObjectives", 1000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_2", "goldFromObjectives", 5000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_3", "goldFromObjectives", 10000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_4", "goldFromObjectives", 25000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_5", "goldFromObjectives", 50000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_6", "goldFromObjectives", 100000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_7", "goldFromObjectives", 250000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_8", "goldFromObjectives", 500000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_GOLD_RUSH_9", "goldFromObjectives", 1000000);
    }

    /// <summary>
    /// Eight SAVANT tiers, with a jump from 1000 to 5000 between the fourth and fifth. Example: a
    /// stored 4900 plus count 200 gives 5100, past ACH_SAVANT_5's 5000 and short of 10000.
    /// </summary>
    public void ExpGainedFromObjectives(int count)
    {
        SaveManager.inst.gameAchievements.expGainedFromObjectives += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("expFromObjectives", SaveManager.inst.gameAchievements.expGainedFromObjectives);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SAVANT_1", "expFromObjectives", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SAVANT_2", "expFromObjectives", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SAVANT_3", "expFromObjectives", 500);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SAVANT_4", "expFromObjectives", 1000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SAVANT_5", "expFromObjectives", 5000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SAVANT_6", "expFromObjectives", 10000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SAVANT_7", "expFromObjectives", 25000);
        GalaxySDK.inst.SetAchievementsByStats("ACH_SAVANT_8", "expFromObjectives", 50000);
    }

    /// <summary>
    /// Dungeon reward flags are separate from the equipment flags set by EpicEquipment and
    /// LegendaryEquipment and request different ids.
    /// </summary>
    public void GotEpicReward()
    {
        SaveManager.inst.gameAchievements.epicDungeonReward = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_EPIC_REWARD");
    }

    /// <summary>
    /// Legendary counterpart of GotEpicReward, with its own flag and the ACH_LEGENDARY_REWARD id.
    /// </summary>
    public void GotLegendaryReward()
    {
        SaveManager.inst.gameAchievements.legendaryDungeonReward = true;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_LEGENDARY_REWARD");
    }

    /// <summary>
    /// One forge per call, sent as statsForged; LEGACY tiers run from 10 to 500, so the first nine
    /// calls stay below every threshold.
    /// </summary>
    public void LegacyStatsForged()
    {
        SaveManager.inst.gameAchievements.legacyStatsForged += 1;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("statsForged", SaveManager.inst.gameAchievements.legacyStatsForged);
        GalaxySDK.inst.SetAchievementsByStats("ACH_LEGACY_1", "statsForged", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_LEGACY_2", "statsForged", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_LEGACY_3", "statsForged", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_LEGACY_4", "statsForged", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_LEGACY_5", "statsForged", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_LEGACY_6", "statsForged", 500);
    }

    /// <summary>
    /// Chests take a count, so one call can cross several tiers. Example: a stored 20 plus count 30
    /// gives 50, at or past the 10, 25 and 50 thresholds at once.
    /// </summary>
    public void ChestsOpened(int count)
    {
        SaveManager.inst.gameAchievements.chestsOpened += count;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetStats("chestsOpened", SaveManager.inst.gameAchievements.chestsOpened);
        GalaxySDK.inst.SetAchievementsByStats("ACH_TREASURE_HUNTER_1", "chestsOpened", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_TREASURE_HUNTER_2", "chestsOpened", 25);
        GalaxySDK.inst.SetAchievementsByStats("ACH_TREASURE_HUNTER_3", "chestsOpened", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_TREASURE_HUNTER_4", "chestsOpened", 100);
        GalaxySDK.inst.SetAchievementsByStats("ACH_TREASURE_HUNTER_5", "chestsOpened", 250);
        GalaxySDK.inst.SetAchievementsByStats("ACH_TREASURE_HUNTER_6", "chestsOpened", 500);
    }

    /// <summary>
    /// Keeps the maximum: a level above the stored one replaces it, an equal or lower one changes
    /// nothing. The stat and all ten tiers are sent on every call, using the stored maximum rather
    /// than the level passed. Example: stored 35 with level 25 sends 35; stored 30 with level 41
    /// saves and sends 41, at or past the 10 to 40 tiers.
    /// </summary>
    public void HighestExpLevel(int level)
    {
        if (level > SaveManager.inst.gameAchievements.highestExpLevel)
        {
            SaveManager.inst.gameAchievements.highestExpLevel = level;
            // The save sits inside the branch, so calls that do not raise the maximum skip the
            // write.
            SaveManager.inst.SaveAchievements();
        }

        GalaxySDK.inst.SetStats("characterLevel", SaveManager.inst.gameAchievements.highestExpLevel);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_1", "characterLevel", 10);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_2", "characterLevel", 20);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_3", "characterLevel", 30);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_4", "characterLevel", 40);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_5", "characterLevel", 50);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_6", "characterLevel", 60);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_7", "characterLevel", 70);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_8", "characterLevel", 80);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_9", "characterLevel", 90);
        GalaxySDK.inst.SetAchievementsByStats("ACH_EXPERIENCED_10", "characterLevel", 100);
    }

    /// <summary>
    /// Counts one new party per call and saves. ACH_WIPED is requested with no condition, and the
    /// count itself is not sent as a stat.
    /// </summary>
    public void NewParty()
    {
        SaveManager.inst.gameAchievements.timesStartedNewParty += 1;
        SaveManager.inst.SaveAchievements();

        GalaxySDK.inst.SetAchievements("ACH_WIPED");
    }

}
