/*
 * Keeps the Monstropedia statistics for one monster kind, saved and loaded through FullSerializer
 * under the fsProperty keys. Most combat stats are two-element arrays. Index 0 holds every
 * non-Lieutenant rank and index 1 holds Lieutenants; ValidateMonsterType picks the index and also
 * marks that variant as opened. CraeteMonsterData fills the fixed values from a
 * CharacterContainer. AccumulateMonsterDataCombat and AccumulateMonsterDataKillCount then grow
 * ranges, tallies, skill lists and kill counts during play. GetBuff and GetBuffDescription turn a
 * variant's kill count into a tier from 0 to 3 and read the buff value from
 * MonstropediaBuffsValues.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
[FullSerializer.fsObject("1")]
public class MonsterData {

    /// <summary>
    /// Builds an empty record with one slot per variant in each per-variant array. textureName is
    /// left null and monsterLevel stays 0 until CraeteMonsterData runs.
    /// </summary>
    public MonsterData()
    {
        monsterName = "name";
        // There are two separate skill lists, so a skill seen on a Lieutenant is tracked apart
        // from the same skill on the default variant.
        skillData = new List<MonsterSkillData>[] {new List<MonsterSkillData>(), new List<MonsterSkillData>()};
        // Both variant kill counters start at 0, which GetBuffLevel maps to tier 0.
        killCount = new int[2];
        isBoss = false;
        isOpenedDefault = false;
        isOpenedLieutenant = false;
        isLookedDefault = false;
        isLookedLieutenant = false;

        // Health, damage, crit and dodge start empty here and are filled only by
        // AccumulateMonsterDataCombat.
        health = new StatisticsParameterInRange[] { new StatisticsParameterInRange(), new StatisticsParameterInRange() };
        damage = new StatisticsParameterInRange[] { new StatisticsParameterInRange(), new StatisticsParameterInRange() };
        // Defense, moves and the five resists are single values that both variants share.
        defense = new StatisticsParameter();
        crit = new StatisticsParameterResultative[] { new StatisticsParameterResultative(), new StatisticsParameterResultative() };
        dodge = new StatisticsParameterResultative[] { new StatisticsParameterResultative(), new StatisticsParameterResultative() };
        moves = new StatisticsParameter();
        fireResist = new StatisticsParameter();
        airResist = new StatisticsParameter();
        waterResist = new StatisticsParameter();
        earthResist = new StatisticsParameter();
        voidResist = new StatisticsParameter();
    }

    #region Common Monster Statistics
    /// <summary>
    /// Each fsProperty string is the key written into serialized data, so renaming one stops
    /// earlier saved data from mapping onto that property.
    /// </summary>
    [FullSerializer.fsProperty("Monster Name")]
    public string monsterName { get; set; }
    [FullSerializer.fsProperty("Texture Name")]
    public string textureName { get; set; }
    /// <summary>
    /// Index by variant: 0 for default, 1 for Lieutenant.
    /// </summary>
    [FullSerializer.fsProperty("Monster Skill Data")]
    public List<MonsterSkillData>[] skillData { get; set; }
    /// <summary>
    /// AccumulateMonsterDataKillCount increments each entry and stops it at 50.
    /// </summary>
    [FullSerializer.fsProperty("Kill Count")]
    public int[] killCount { get; set; }
    /// <summary>
    /// Only a GetBuff request for this exact type returns a non-zero value.
    /// </summary>
    [FullSerializer.fsProperty("Monstropedia Buff Type")]
    public MonstropediaBuffType monstropediaBUffType { get; set; }
    [FullSerializer.fsProperty("Monster Level")]
    public int monsterLevel { get; set; }
    [FullSerializer.fsProperty("Is Boss")]
    public bool isBoss { get; set; }
    #endregion

    #region State of opened and viewed monster
    /// <summary>
    /// An opened flag is set the first time ValidateMonsterType sees that variant.
    /// </summary>
    [FullSerializer.fsProperty("Is Opened Default")]
    public bool isOpenedDefault { get; set; }
    [FullSerializer.fsProperty("Is Opened Lieutenant")]
    public bool isOpenedLieutenant { get; set; }
    /// <summary>
    /// A looked flag is set only by LookMonsterInfo, and only for a variant that is already opened.
    /// </summary>
    [FullSerializer.fsProperty("Is Looked Default")]
    public bool isLookedDefault { get; set; }
    [FullSerializer.fsProperty("Is Looked Lieutenant")]
    public bool isLookedLieutenant { get; set; }
    #endregion

    #region Monster Statistics
    /// <summary>
    /// This is the range of maximum health seen across the encounters, recorded per variant.
    /// </summary>
    [FullSerializer.fsProperty("Health")]
    public StatisticsParameterInRange[] health { get; set; }
    /// <summary>
    /// This is the range of basic-attack damage dealt by the monster; skill damage goes into
    /// skillData instead.
    /// </summary>
    [FullSerializer.fsProperty("Damage")]
    public StatisticsParameterInRange[] damage { get; set; }
    [FullSerializer.fsProperty("Defense")]
    public StatisticsParameter defense { get; set; }
    /// <summary>
    /// This tallies how many basic attacks by the monster were critical hits.
    /// </summary>
    [FullSerializer.fsProperty("Crit")]
    public StatisticsParameterResultative[] crit { get; set; }
    /// <summary>
    /// This tallies how many basic attacks against the monster it dodged.
    /// </summary>
    [FullSerializer.fsProperty("Dodge")]
    public StatisticsParameterResultative[] dodge { get; set; }
    [FullSerializer.fsProperty("Moves")]
    public StatisticsParameter moves { get; set; }
    [FullSerializer.fsProperty("Fire Resist")]
    public StatisticsParameter fireResist { get; set; }
    [FullSerializer.fsProperty("Air Resist")]
    public StatisticsParameter airResist { get; set; }
    [FullSerializer.fsProperty("Water Resist")]
    public StatisticsParameter waterResist { get; set; }
    [FullSerializer.fsProperty("Earth Resist")]
    public StatisticsParameter earthResist { get; set; }
    [FullSerializer.fsProperty("Void Resist")]
    public StatisticsParameter voidResist { get; set; }
    #endregion

    /// <summary>
    /// Fills the identity and fixed stats from the container and returns this same instance, so it
    /// can be chained after the constructor. The range and tally stats are left alone.
    /// </summary>
    public MonsterData CraeteMonsterData(CharacterContainer characterContainer, int monsterLevel)
    {
        // Summoned Demon, Skeleton and Imp units get a fixed name, so every summon of one kind
        // shares a single record name. ShowMonsterInfo uses monsterName as a localization key.
        if (characterContainer.characterEnum != CharactersEnums.Demon && characterContainer.characterEnum != CharactersEnums.Skeleton && characterContainer.characterEnum != CharactersEnums.Imp)
        {
            monsterName = characterContainer.name;
        }
        else if (characterContainer.characterEnum == CharactersEnums.Demon)
        {
            monsterName = "Summoned Demon";
        }
        else if (characterContainer.characterEnum == CharactersEnums.Skeleton)
        {
            monsterName = "Summoned Skeleton";
        }
        else if (characterContainer.characterEnum == CharactersEnums.Imp)
        {
            monsterName = "Summoned Imp";
        }
        textureName = characterContainer.textureName;

        // Only CharacterRank.Boss sets isBoss; every other rank clears it.
        isBoss = characterContainer.rank == CharacterRank.Boss ? true : false;

        // An empty buff type is replaced with crit, so a monster created here always carries a
        // real buff type.
        monstropediaBUffType = characterContainer.monstropediaBuffType != MonstropediaBuffType.empty ? characterContainer.monstropediaBuffType : MonstropediaBuffType.crit;

        // The level is stored, but the stats below come from the container's initial values and
        // are not scaled by it.
        this.monsterLevel = monsterLevel;
        defense.parameterValue = characterContainer.defense.initial;
        // Moves records the container's maximum action count.
        moves.parameterValue = characterContainer.maxActionCount;
        fireResist.parameterValue = characterContainer.fireResist.initial;
        airResist.parameterValue = characterContainer.airResist.initial;
        waterResist.parameterValue = characterContainer.waterResist.initial;
        earthResist.parameterValue = characterContainer.earthResist.initial;
        voidResist.parameterValue = characterContainer.voidResist.initial;

        return this;
    }

    #region Update Monster Data
    /// <summary>
    /// Maps a rank to the per-variant index: Lieutenant gives 1 and every other rank, including
    /// Boss, gives 0. It also opens the matching variant as a side effect. For example, a Boss rank
    /// sets isOpenedDefault and returns 0. Every accumulator calls it, and so does GetBuff, so
    /// computing a buff also marks the variant opened.
    /// </summary>
    public int ValidateMonsterType(CharacterRank monsterType)
    {
        if (!isOpenedDefault && monsterType != CharacterRank.Lieutenant)
        {
            isOpenedDefault = true;
        }
        if (!isOpenedLieutenant && monsterType == CharacterRank.Lieutenant)
        {
            isOpenedLieutenant = true;
        }
        return (monsterType == CharacterRank.Lieutenant ? 1 : 0);
    }

    /// <summary>
    /// Returns false while any opened variant has not been viewed. When neither variant is opened,
    /// it returns true.
    /// </summary>
    public bool IsLooked()
    {
        if ((isOpenedDefault && !isLookedDefault) || (isOpenedLieutenant && !isLookedLieutenant))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Marks every opened variant as viewed, after which IsLooked returns true. A variant that is
    /// not yet opened stays unviewed.
    /// </summary>
    public void LookMonsterInfo()
    {
        if (isOpenedDefault && !isLookedDefault)
        {
            isLookedDefault = true;
        }
        if (isOpenedLieutenant && !isLookedLieutenant)
        {
            isLookedLieutenant = true;
        }
    }

    /// <summary>
    /// Records one damage event that involves this monster. With no skill, the event is a basic
    /// attack. If the monster dealt it, damage and crit are updated; otherwise the monster was the
    /// target and dodge is updated. With a skill, data is recorded only when the monster is the
    /// source. When skillDontHaveDamageStat is true, the skill is listed without adding its damage.
    /// </summary>
    public void AccumulateMonsterDataCombat(Character monster, DamageData damageData, bool skillDontHaveDamageStat = false)
    {
        int monsterType = ValidateMonsterType(monster.rank);
        // Max health is widened into the range on every event, whichever side the monster is on.
        health[monsterType].UpdateValues(monster.health.max);
        if (damageData.skill == null)
        {
            // This is a reference comparison, so it is true only when the same Character object is
            // the source.
            if (monster == damageData.sourceCharacter)
            {
                damage[monsterType].UpdateValues(damageData.damageValue);
                if (damageData.isCrit == true)
                {
                    crit[monsterType].AddResult(true);
                }
                else
                {
                    crit[monsterType].AddResult(false);
                }
            }
            else
            {
                if (damageData.isDodged == true)
                {
                    dodge[monsterType].AddResult(true);
                }
                else
                {
                    dodge[monsterType].AddResult(false);
                }
            }
        }
        else
        {
            if (monster == damageData.sourceCharacter)
            {
                // The lookup is by skill name, so two skills with the same name share one entry. A
                // result of -1 means the skill is new.
                int existSkillInList = MonsterSkillData.ExistSkillInList(skillData[monsterType], damageData.skill.name);
                if (existSkillInList == -1)
                {
                    // A newly built skill entry is appended, so it becomes the last element.
                    skillData[monsterType].Add(new MonsterSkillData().CraeteMonsterData(damageData.skill));
                }
                if (!skillDontHaveDamageStat)
                {
                    // A new skill sits at Count - 1. For example, when an empty list gets its
                    // first skill, Count is 1 and the entry is at index 0.
                    skillData[monsterType][existSkillInList != -1 ? existSkillInList : (skillData[monsterType].Count - 1)].AccumulateMonsterDataCombat(damageData);
                }
            }
        }
    }

    /// <summary>
    /// Counts one kill for the rank's variant and opens that variant. A count of 49 becomes 50, and
    /// later kills leave it at 50, which is the exact value GetBuffLevel needs for tier 3.
    /// </summary>
    public void AccumulateMonsterDataKillCount(CharacterRank monsterRank)
    {
        int monsterType = ValidateMonsterType(monsterRank);
        if (killCount[monsterType] < 50)
        {
            killCount[monsterType] += 1;
        }
    }

    #endregion

    #region Calculate Buffs

    /// <summary>
    /// Returns the buff value only when the requested type equals this monster's buff type;
    /// otherwise it returns 0. The tier comes from the kill count of the variant given by
    /// monster.rank. For example, with crit and 30 kills, the tier is 2 and the result is
    /// critCoefficientValues[2] = 10. Calling this also opens that variant.
    /// </summary>
    public int GetBuff(Character monster, MonstropediaBuffType type)
    {
        if (monstropediaBUffType == type)
        {
            switch(monstropediaBUffType)
            {
                case MonstropediaBuffType.empty:
                    return 0;
                case MonstropediaBuffType.crit:
                    return MonstropediaBuffsValues.critCoefficientValues[GetBuffLevel(killCount[ValidateMonsterType(monster.rank)])];
                case MonstropediaBuffType.dodge:
                    return MonstropediaBuffsValues.dodgeCoefficientValues[GetBuffLevel(killCount[ValidateMonsterType(monster.rank)])];
                case MonstropediaBuffType.weaknessAir:
                    // All five weakness types share the element table, so they give equal values
                    // at equal tiers.
                    return MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[ValidateMonsterType(monster.rank)])];
                case MonstropediaBuffType.weaknessNature:
                    return MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[ValidateMonsterType(monster.rank)])];
                case MonstropediaBuffType.weaknessFire:
                    return MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[ValidateMonsterType(monster.rank)])];
                case MonstropediaBuffType.weaknessVoid:
                    return MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[ValidateMonsterType(monster.rank)])];
                case MonstropediaBuffType.weaknessWater:
                    return MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[ValidateMonsterType(monster.rank)])];
                case MonstropediaBuffType.defense:
                    return MonstropediaBuffsValues.defenseCoefficientValues[GetBuffLevel(killCount[ValidateMonsterType(monster.rank)])];
            }
        }
        return 0;
    }

    /// <summary>
    /// Takes the localized template for this monster's buff type and fills its first format
    /// argument with the current tier value for the variant index passed in. For example,
    /// weaknessFire with 12 kills gives tier 1 and inserts 10.
    /// </summary>
    public string GetBuffDescription(MonstropediaBuffsDescription monstropediaBuffsDescription, int monsterType)
    {
        switch (monstropediaBUffType)
        {
            case MonstropediaBuffType.crit:
                return String.Format(monstropediaBuffsDescription.GetBuffDescription(MonstropediaBuffType.crit), 
                    MonstropediaBuffsValues.critCoefficientValues[GetBuffLevel(killCount[monsterType])]);
            case MonstropediaBuffType.dodge:
                return String.Format(monstropediaBuffsDescription.GetBuffDescription(MonstropediaBuffType.dodge),
                    MonstropediaBuffsValues.dodgeCoefficientValues[GetBuffLevel(killCount[monsterType])]);
            case MonstropediaBuffType.weaknessAir:
                return String.Format(monstropediaBuffsDescription.GetBuffDescription(MonstropediaBuffType.weaknessAir),
                    MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[monsterType])]);
            case MonstropediaBuffType.weaknessNature:
                return String.Format(monstropediaBuffsDescription.GetBuffDescription(MonstropediaBuffType.weaknessNature),
                    MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[monsterType])]);
            case MonstropediaBuffType.weaknessFire:
                return String.Format(monstropediaBuffsDescription.GetBuffDescription(MonstropediaBuffType.weaknessFire),
                    MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[monsterType])]);
            case MonstropediaBuffType.weaknessVoid:
                return String.Format(monstropediaBuffsDescription.GetBuffDescription(MonstropediaBuffType.weaknessVoid),
                    MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[monsterType])]);
            case MonstropediaBuffType.weaknessWater:
                return String.Format(monstropediaBuffsDescription.GetBuffDescription(MonstropediaBuffType.weaknessWater),
                    MonstropediaBuffsValues.elementCoefficientValues[GetBuffLevel(killCount[monsterType])]);
            case MonstropediaBuffType.defense:
                return String.Format(monstropediaBuffsDescription.GetBuffDescription(MonstropediaBuffType.defense),
                    MonstropediaBuffsValues.defenseCoefficientValues[GetBuffLevel(killCount[monsterType])]);
        }
        // Reached for the empty type or any type without a case.
        return String.Empty;
    }

    /// <summary>
    /// Converts a kill count into an index into the four-entry buff tables: 0 to 9 gives 0, 10 to
    /// 24 gives 1, 25 to 49 gives 2, and exactly 50 gives 3. Any other count, including one above
    /// 50, falls through to 0.
    /// </summary>
    public int GetBuffLevel(int killCount)
    {
        if (killCount >= 10 && killCount < 25)
        {
            return 1;
        }
        else if (killCount >= 25 && killCount < 50)
        {
            return 2;
        }
        else if (killCount == 50)
        {
            return 3;
        }
        return 0;
    }

    #endregion

    /// <summary>
    /// MemberwiseClone is shallow, so the arrays, lists and stat objects stay shared with the
    /// original, and accumulating on the clone also changes the source.
    /// </summary>
    public MonsterData Clone()
    {
        return base.MemberwiseClone() as MonsterData;
    }

}

/// <summary>
/// Holds the fixed values and the observed damage range of one skill used by a monster variant.
/// </summary>
[System.Serializable]
public class MonsterSkillData
{
    /// <summary>
    /// textureName stays null until CraeteMonsterData copies the icon name.
    /// </summary>
    public MonsterSkillData()
    {
        skillName = "name";
        damage = new StatisticsParameterInRange();
        healthCost = new StatisticsParameter();
        manaCost = new StatisticsParameter();
        coolDown = new StatisticsParameter();
        duration = new StatisticsParameter();
        radius = new StatisticsParameter();
        range = new StatisticsParameter();
    }

    [FullSerializer.fsProperty("Skill Name")]
    public string skillName { get; set; }
    [FullSerializer.fsProperty("Skill Texture Name")]
    public string textureName { get; set; }

    [FullSerializer.fsProperty("Skill Damage")]
    public StatisticsParameterInRange damage { get; set; }
    [FullSerializer.fsProperty("Health Cost")]
    public StatisticsParameter healthCost { get; set; }
    [FullSerializer.fsProperty("Mana Cost")]
    public StatisticsParameter manaCost { get; set; }
    [FullSerializer.fsProperty("CoolDown")]
    public StatisticsParameter coolDown { get; set; }
    [FullSerializer.fsProperty("Duration")]
    public StatisticsParameter duration { get; set; }
    [FullSerializer.fsProperty("Radius")]
    public StatisticsParameter radius { get; set; }
    [FullSerializer.fsProperty("Range")]
    public StatisticsParameter range { get; set; }

    /// <summary>
    /// Copies the skill's fixed costs and sizes, then returns this instance for chaining.
    /// </summary>
    public MonsterSkillData CraeteMonsterData(BaseSkill skill)
    {
        skillName = skill.name;
        textureName = skill.iconName;
        healthCost.parameterValue = skill.healthCost;
        manaCost.parameterValue = skill.manaCost;
        coolDown.parameterValue = skill.initialCooldown;
        // Duration is read from the last enemy effect when enemyEffects is not null, otherwise
        // from the last general effect. The chosen list must contain at least one entry.
        duration.parameterValue = skill.enemyEffects != null ? skill.enemyEffects[skill.enemyEffects.Count - 1].intitialDuration : skill.effect[skill.effect.Count - 1].intitialDuration;
        radius.parameterValue = skill.radius;
        range.parameterValue = skill.range;

        return this;
    }

    /// <summary>
    /// Each hit's damage value widens the skill's min/max range.
    /// </summary>
    public void AccumulateMonsterDataCombat(DamageData damageData)
    {
        damage.UpdateValues(damageData.damageValue);
    }

    /// <summary>
    /// Does a linear search with ordinal string equality and returns the first matching index, or
    /// -1 when there is no match or the list is empty.
    /// </summary>
    static public int ExistSkillInList(List<MonsterSkillData> monsterSkillList, string skillName)
    {
        for (int i = 0; i < monsterSkillList.Count; i++)
        {
            if (monsterSkillList[i].skillName == skillName)
            {
                return i;
            }
        }
        return -1;
    }
}
