/*
 * Defines a serializable skill. It holds the skill's table data: costs, range, cooldown, effect
 * lists, per-level parameter bumps and tooltip data. It also holds the logic that levels the
 * skill, decides whether it may be used on a target, builds its localized tooltip and turns a use
 * into a queued action. Properties such as effect, upgradeEffect, updateParams, requirements and
 * skillTooltip switch between normal and gold variants through isGoldSkill, and between base and
 * upgraded variants through maxLevel (level exactly 10). A normal use runs CreateAction →
 * CheckSkillValidation → CheckSkillRequerments, with ValidateLineOfSight and GetTilesBetweenTarget
 * for tile checks. The shared damageData is then filled, an action of type actionName is built by
 * reflection and added to the source, costs are paid, and StartCooldown arms the cooldown that
 * UpdateCooldown counts down. Many members read or write shared game state: Global.player,
 * ActionBar, CombatLog, SkillBook and SaveManager.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using I2.Loc;
using System.Reflection;
using System.Linq;

/// <summary>
/// Declares serialization version "1" for FullSerializer. The strings in the fsProperty attributes
/// below are the keys used in stored skill data, so changing one stops existing data from filling
/// that member.
/// </summary>
[fsObject ("1")]
public class BaseSkill : IComparable {

    [fsProperty("Skill name")]
    public string name = "no name";

    [fsProperty ("Player Usable")]
    public bool isPlayerUsable = true;

    [fsProperty ("Element type")]
    public ElementType elementType;

    /// <summary>
    /// Backing value for level. It is public and serialized, so writing it directly skips every
    /// side effect of the level setter: the effect refresh, the parameter bumps, the gem cache
    /// reset and the player skill slot update.
    /// </summary>
    [fsProperty ("Skill level")]
    public int _level = 1;

    /// <summary>
    /// Cache for skillImage; stays null until the first successful load.
    /// </summary>
    private Sprite _skillImage;

    [fsProperty ("Icon name")]
    public string iconName = "no name";
    /// <summary>
    /// Trap names used when the skill is not gold; skillTrapName picks between this array and
    /// goldSkillTrapName.
    /// </summary>
    [fsProperty ("normalSkillTrapName")]
    public string[] normalSkillTrapName;
    [fsProperty ("goldSkillTrapName")]
    public string[] goldSkillTrapName;
    public bool canUpgradeToGold = false;
    public bool nextLevelTooltip;

    [fsProperty ("Skill types")]
    public List<SkillType> skillTypes;

    [fsProperty ("Damage type")]
    public WeaponDamageType damageType;

    /// <summary>
    /// Feeds tier, which counts in bands of 10, and the CompareTo sort order. Tier in turn feeds
    /// experienceForLevel and smallGemLeft, so changing dropLevel changes both the experience
    /// threshold and the gem counts.
    /// </summary>
    [fsProperty ("Drop range")]
    public int dropLevel = 1;

    /// <summary>
    /// Set after the enough-experience message has been logged, so the experienceGainInDungeon
    /// setter logs it at most once while this stays true.
    /// </summary>
    public bool isShowedMessageAboutEnoughExperience = false;

    [fsProperty ("PlayerSkill")]
    public bool playerSkill = true;

    [fsProperty ("Action name")]
    public string actionName = "action name";

    /// <summary>
    /// Experience earned in the current dungeon, kept apart from _experience. CreateAction adds 1
    /// to it for every learned SkillBook entry with this skill's name.
    /// </summary>
    public int _experienceGainInDungeon = 0;
    public int experienceGainInDungeon
    {
        get { 
            return _experienceGainInDungeon;
        }
        set {
            _experienceGainInDungeon = value;

            // Example: with experienceForLevel 70 and experience 60, assigning a gain of 10
            // reaches 70 and logs the localized message once; later assignments log nothing while
            // the flag stays set. Because experience reports the full threshold at level 10 or
            // more, any assignment on a maxed skill triggers the message once.
            if(_experienceGainInDungeon + experience >= experienceForLevel && !isShowedMessageAboutEnoughExperience)
            {
                CombatLog.inst.AddText(new CombatLogText(string.Format(ScriptLocalization.Get("EnoughSkillExperience"), ScriptLocalization.Get(this.name)),CombatLog.inst.levelupColor));
                isShowedMessageAboutEnoughExperience = true;
            }
        }
    }
    /// <summary>
    /// Stored progress toward the next level; read it through experience, which reports a full bar
    /// at level 10 or more.
    /// </summary>
    [fsProperty("Experience")]
    public int _experience;
    public int experience 
    {
        get {
            // Below level 10 the stored value is returned. At 10 or above, experienceForLevel is
            // returned truncated to int, so a maxed skill always reads as full.
            if(level < 10)
            {
                return _experience;
            }
            else 
            {
                return (int)experienceForLevel;
            }
        }
        set {
            _experience = value;
            // Clamps against the threshold of the current level. Example: with experienceForLevel
            // 70, assigning 95 stores 70.
            if (_experience >= experienceForLevel) {
                _experience = (int)experienceForLevel;
            }
        }
    }

    [fsProperty ("Usable only in combat")]
    public bool usableOnlyInCombat;
    /// <summary>
    /// Tile reach of the skill. ValidateLineOfSight and PaintLineOfSight use it as a tile limit,
    /// CheckSkillRequerments uses it as a distance limit, and the Leap tooltip overwrites it from
    /// the first effect's modifier.
    /// </summary>
    [fsProperty ("Range")]
    public int range;
    /// <summary>
    /// Number of obstacle tiles a line-of-sight check may pass; ValidateLineOfSight and
    /// PaintLineOfSight spend it.
    /// </summary>
    [fsProperty ("Permissible obstacle count")]
    public int permissibleObstacleCount = 1;
    /// <summary>
    /// Number of character tiles a line-of-sight check may pass. A value of 1 also lets a
    /// single-tile path pass ValidateLineOfSight at once.
    /// </summary>
    [fsProperty ("Permissible character count")]
    public int permissibleCharacterCount = 1;
    [fsProperty ("Radius")]
    public int radius;
    [fsProperty ("Coefficient1")]
    public float coef1 = 2;
    [fsProperty ("Coefficient2")]
    public float coef2 = 3;
    [fsProperty ("Initial cooldown")]
    public int initialCooldown;
    /// <summary>
    /// Turns left before reuse. Any value other than 0 makes CheckSkillRequerments fail with a
    /// cooldown message. CreateAction and CreateAct start a new cooldown only when this is 0.
    /// </summary>
    [fsProperty ("Current cooldown")]
    public int currentCooldown;
    [fsProperty ("Mana cost")]
    public int manaCost;
    [fsProperty ("Health cost")]
    public int healthCost;

    [fsProperty ("Initial charge count")]
    public int initialCharges;
    /// <summary>
    /// Checked only when initialCharges is above 0. With an initial count of 0, the charge check
    /// never blocks use.
    /// </summary>
    [fsProperty ("Current charge count")]
    public int currentCharges;
    /// <summary>
    /// Cached gem count; -1 means not yet computed. The level setter resets it to -1 so the next
    /// read recomputes it for the new level.
    /// </summary>
    [fsProperty ("Small gem left")]
    private int _smallGemLeft = -1;
    [fsProperty ("Large gem left")]
    private int _largeGemLeft = -1;

    [fsProperty ("Description")]
    public string description = "no description";
    [fsProperty ("Skill tooltip normal")]
    public SkillTooltipData skillTooltipDataNormal;
    [fsProperty ("Skill tooltip gold")]
    public SkillTooltipData skillTooltipDataGold;
    [fsProperty ("Skill tooltip upgraded normal")]
    public SkillTooltipData skillTooltipDataMaxLevel;
    [fsProperty ("Skill tooltip upgraded gold")]
    public SkillTooltipData skillTooltipDataMaxLevelGold;

    /// <summary>
    /// Untyped values passed to the action constructor. Many members read fixed indices from it and
    /// unbox them as int, so those entries must be boxed ints. Examples are the Chain Lightning,
    /// Summon Demon and Slow values at indices 1 to 3. CreateAction stores damageData in the first
    /// DamageData slot it finds.
    /// </summary>
    [fsProperty ("Action params")]
    public object[] actionParams;

    /// <summary>
    /// The monster passed to Monstropedia when the crit bonus for a player source is looked up.
    /// </summary>
    [fsIgnore]
    public Character targetCharacter;
    /// <summary>
    /// Null here means the skill acts for Global.player; see sourceCharacter.
    /// </summary>
    [fsIgnore]
    private Character _sourceCharacter;

    /// <summary>
    /// Only learned SkillBook entries receive dungeon experience in CreateAction.
    /// </summary>
    [fsProperty ("Is Learned flag")]
    public bool isLearned;

    /// <summary>
    /// Only consulted by isUpgradable, which blocks upgrades of locked skills held by captured
    /// players in the initial save.
    /// </summary>
    [fsProperty ("Is Locked flag")]
    public bool isLocked = false;

    [fsProperty("Consumable item")]
    public ConsumableItem consumableItem;

    /// <summary>
    /// Private but serialized. Deserialization writes this field directly, so loading a gold skill
    /// does not run the isGoldSkill setter or its parameter bumps.
    /// </summary>
    [fsProperty("Is gold skill")]
    private bool _isGoldSkill = false;

    /// <summary>
    /// When true, upgraded effects are appended to the base list at level 10. When false, they
    /// replace matching base effects, and CreateAction uses the upgraded list alone at max level.
    /// </summary>
    [fsProperty("Is upgraded effect addable")]
    public bool isUpgradedEffectAddable;

    /// <summary>
    /// One DamageData object reused for every use of this skill. Each CreateAction overwrites its
    /// value, effects and flags, so a stored reference sees later uses.
    /// </summary>
    [fsProperty("Damage data")]
    private DamageData _damageData;

    [fsProperty("Enemy effects")]
    public List<BuffEffect> enemyEffects;

    /// <summary>
    /// Used instead of enemyEffects when the source is a monster of rank Lieutenant.
    /// </summary>
    [fsProperty("Upgraded Enemy effects")]
    public List<BuffEffect> upgradedEnemyEffects;

    [fsProperty("Normal effects")]
    public List<BuffEffect> normalEffects;

    [fsProperty("Gold effects")]
    public List<BuffEffect> goldEffects;

    [fsProperty ("Upgraded normal effects")]
    public List<BuffEffect> upgradedNormalEffects;

    [fsProperty ("Upgraded gold effects")]
    public List<BuffEffect> upgradedGoldEffects;

    /// <summary>
    /// Amounts added on each level raise. They are unboxed as float, so each named member must be a
    /// public float field or property.
    /// </summary>
    [fsProperty("Update normal parameters")]
    public PropertyData[] updateNormalParameter;

    [fsProperty("Update gold parameters")]
    public PropertyData[] updateGoldParameter;

    /// <summary>
    /// Integer amounts that UpdateEnemySkill adds to the named members on each call.
    /// </summary>
    [fsProperty("Update Upgraded enemy skill parameters")]
    public PropertyData[] updateEnemySkill;

    /// <summary>
    /// Integer amounts added by the isGoldSkill setter each time it is assigned true.
    /// </summary>
    [fsProperty("Update gold skill parameters")]
    public PropertyData[] updateGoldSkill;

    /// <summary>
    /// Integer amounts added by the level setter each time level is assigned 10; the gold list is
    /// used when isGoldSkill is set.
    /// </summary>
    [fsProperty("Update upgraded skill parameters")]
    public PropertyData[] updateUpgradedSkill;

    [fsProperty ("Update upgraded gold skill parameters")]
    public PropertyData[] updateUpgradedGoldSkill;

    [fsProperty ("Effect requirements")]
    public EffectRequirements normalRequirements;

    [fsProperty ("Effect gold requirements")]
    public EffectRequirements goldRequirements;

    [fsProperty ("Upgraded effect requirements")]
    public EffectRequirements upgradedNormalRequirements;

    [fsProperty ("Upgraded gold Effect gold requirements")]
    public EffectRequirements upgradedGoldRequirements;

    /// <summary>
    /// Temporary scene objects created by CheckSkillValidation for the tile-picking step of
    /// Targeted Quake, Piercing Attack and Fire Breath.
    /// </summary>
    public GameObject targetedQuakeController;
    public GameObject piercingAttackController;
    public GameObject fireBreathController;
    /// <summary>
    /// Set to true when the tile picker of the matching skill has been opened, so the next
    /// validation call checks the picked target instead of opening another picker. Within this
    /// class these flags are only ever set to true.
    /// </summary>
    public bool targetedQuakeValidation;
    public bool fireBreathValidation;
    public bool piercingAttackValidation;
    public bool createFireBreathAction;
    public bool createTargetedQuakeAction;
    public bool createPiercingAttackAction;
    public int targetedQuakeButtonID;
    /// <summary>
    /// Set once CheckSkillRequerments has logged a failure for the player. While it stays true,
    /// further failures return false without logging.
    /// </summary>
    public bool textPrinted;

    public int level 
    {
        get { return _level; }
        set
        {
            // Resets progress first. The experience setter clamps against experienceForLevel,
            // which still uses the old level at this point.
            experience = 0;

            // Points damageData at the live normal or gold list itself, not a copy. The Add and
            // RemoveAt calls below therefore change normalEffects or goldEffects permanently.
            damageData.effects = effect;

            if (damageData.effects != null)
            {
                for (int i = 0; i < damageData.effects.Count; i++)
                {
                    // Tags each base effect with this skill and the new level before any upgrade
                    // effects are merged in.
                    damageData.effects[i].skill = this;
                    damageData.effects[i].level = value;
                }
            }

            // Upgrade merging runs only when the new level is 10 and an upgrade list exists for
            // the current variant.
            if (value == 10 && upgradeEffect != null)
            {
                if (isUpgradedEffectAddable)
                {
                    for (int i = 0; i < upgradeEffect.Count; i++)
                    {
                        // Addable mode appends each upgrade effect that EqualsArrayElement does
                        // not find among the current effects, so repeated assignments of 10 do not
                        // stack duplicates.
                        if (!upgradeEffect[i].EqualsArrayElement(damageData.effects.ToArray()))
                        {
                            damageData.effects.Add(upgradeEffect[i]);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < upgradeEffect.Count; i++)
                    {
                        for (int j = 0; j < damageData.effects.Count; j++)
                        {
                            // Replace mode treats two effects as the same only when all seven
                            // listed fields match; the modifier is not compared.
                            if (damageData.effects[j].getEffectName == upgradeEffect[i].getEffectName && 
                                damageData.effects[j].type == upgradeEffect[i].type &&
                                damageData.effects[j].elementType == upgradeEffect[i].elementType &&
                                damageData.effects[j].applyEffectName == upgradeEffect[i].applyEffectName &&
                                damageData.effects[j].removeEffectName == upgradeEffect[i].removeEffectName &&
                                damageData.effects[j].updateEffectName == upgradeEffect[i].updateEffectName &&
                                damageData.effects[j].effectSource == upgradeEffect[i].effectSource)
                            {
                              
                                // Keeps the larger modifier. Example: with a base modifier of 0.6
                                // and an upgrade modifier of 0.4, the upgrade's modifier becomes
                                // 0.6 before it replaces the base entry. This edits the upgrade
                                // effect object itself.
                                if (upgradeEffect[i].modifier < damageData.effects[j].modifier)
                                {
                                    upgradeEffect[i].modifier = damageData.effects[j].modifier;
                                }

                                // Removes the matched base entry and appends the upgrade at the
                                // end, so the replaced effect changes position in the list.
                                damageData.effects.RemoveAt(j);
                                damageData.effects.Add(upgradeEffect[i]);
                                break;
                            }
                        }
                        // Also appends upgrade effect i when i is not a valid index of the current
                        // list. Example: with two effects left, i = 2 is appended here.
                        if(i > damageData.effects.Count - 1)
                        {
                            damageData.effects.Add(upgradeEffect[i]);
                        }
                    }
                }

            }

            // Add passed level params
            if (_level < value && updateParams != null)
            {

                // Runs only when the level goes up, since _level still holds the old value. The
                // amounts are added once per assignment, so going from 2 to 5 in one assignment
                // adds them once, not three times.
                for (int i = 0; i < updateParams.Length; i++)
                {
                    // Looks up a public field first, then a property, of the runtime type. The
                    // name must match one of them, and the value is unboxed as float, so the
                    // member must be declared float.
                    MemberInfo field = this.GetType().GetField(updateParams[i].name);

                    if (field == null)
                    {

                        field = this.GetType().GetProperty(updateParams[i].name);

                        var pValue = ((PropertyInfo)field).GetValue(this, null);

                        ((PropertyInfo)field).SetValue(this, (float)pValue + updateParams[i].value, null);
                    }
                    else
                    {
                        var fValue = ((FieldInfo)field).GetValue(this);

                        ((FieldInfo)field).SetValue(this, (float)fValue + updateParams[i].value);
                    }
                }
            }

            damageData.isHarmful = damageData.isHarmful;
            // Clears both gem caches so smallGemLeft and largeGemLeft recompute from the new level
            // on their next read.
            _smallGemLeft = -1;
            _largeGemLeft = -1;
            // _level changes only here. Code above sees the old level; maxLevel and everything
            // below see the new one.
            _level = value;

            // Max level params
            if (maxLevel && updateParamsMaxLevel != null)
            {
                // Runs on every assignment of 10, including repeated ones, so each assignment adds
                // again. Values are unboxed and added as int, so the members must be int.
                for (int i = 0; i < updateParamsMaxLevel.Length; i++)
                {
                    MemberInfo field = this.GetType().GetField(updateParamsMaxLevel[i].name);

                    if (field == null)
                    {
                        field = this.GetType().GetProperty(updateParamsMaxLevel[i].name);

                        var pValue = ((PropertyInfo)field).GetValue(this, null);

                        ((PropertyInfo)field).SetValue(this, (int)pValue + (int)updateParamsMaxLevel[i].value, null);
                    }
                    else
                    {
                        var fValue = ((FieldInfo)field).GetValue(this);

                        ((FieldInfo)field).SetValue(this, (int)fValue + (int)updateParamsMaxLevel[i].value);
                    }
                }
            }

            // Update Player skill list
            for (int i = 0; i < Global.player.skills.Length; i++)
            {
                // Puts this instance into the player's skill slot with the same name, so the
                // player holds the leveled object even if the slot held another object of that
                // name.
                if (Global.player.skills[i] != null && name == Global.player.skills[i].name)
                {
                    Global.player.skills[i] = this;
                    break;
                }
            }

            // Magic Armor manacost counter
            if (name == "Magic Armor" && maxLevel)
            {
                // Each max-level assignment lowers manaCost by the gold or normal actionParams
                // entry. Example: manaCost 12 and an entry of 4 gives 8.
                if(isGoldSkill)
                {
                    manaCost -= (int)actionParams[2];
                }
                else
                {
                    manaCost -= (int)actionParams[1];
                }
            }

        }
    }
        
    public Sprite skillImage 
    {
        get 
        {
            // Loads by iconName on first access and caches the sprite. If the load returns null,
            // the next access tries again.
            return _skillImage ?? (_skillImage = ResourceManager.GetObject<Sprite> (iconName));
        }
    }

    public string[] skillTrapName 
    { 
        get 
        {
            return isGoldSkill ? goldSkillTrapName : normalSkillTrapName; 
        }
    }

    public bool maxLevel 
    {
        get 
        {
            // Only level exactly 10 counts as max; the upgraded tooltip, effect and requirement
            // variants all key off this.
            if (level == 10)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public Character sourceCharacter
    {
        get 
        {
            // With no source assigned, the skill acts for Global.player. This affects damage, gem
            // counts and cooldown display.
            if (_sourceCharacter == null) 
            {
                return Global.player;
            }

            return _sourceCharacter;
        }
        set 
        {
            _sourceCharacter = value;
        }
    }
    public bool isGoldSkill 
    {
        get 
        {
            return _isGoldSkill;
        }
        set
        {
            _isGoldSkill = value;
            if(value == true)
            {
                // Runs after _isGoldSkill is set, so effect resolves to goldEffects and damageData
                // now points at that list.
                damageData.effects = effect;

                // Gold bumps are added as ints on every assignment of true, so setting it true
                // twice adds twice. Setting false only clears the flag and reverts nothing.
                if (updateGoldSkill != null)
                {
                    for (int i = 0; i < updateGoldSkill.Length; i++)
                    {
                        MemberInfo field = this.GetType().GetField(updateGoldSkill[i].name);

                        if (field == null)
                        {
                            field = this.GetType().GetProperty(updateGoldSkill[i].name);

                            var pValue = ((PropertyInfo)field).GetValue(this, null);

                            ((PropertyInfo)field).SetValue(this, (int)pValue + (int)updateGoldSkill[i].value, null);
                        }
                        else
                        {
                            var fValue = ((FieldInfo)field).GetValue(this);

                            ((FieldInfo)field).SetValue(this, (int)fValue + (int)updateGoldSkill[i].value);
                        }
                    }
                }
            }
        }
    }

    public int smallGemCount 
    {
        // Counts the source's gems of this element, passing 1 here and 2 for largeGemCount.
        get { return sourceCharacter.GemCount(elementType, 1); }
    }

    public int largeGemCount 
    {
        get { return sourceCharacter.GemCount(elementType, 2); }
    }

    public int smallGemLeft 
    {
        get {

            if (_smallGemLeft == -1) {
                // Gold adds 10 to one of the two level terms. Example with level 4 and tier 3:
                // normal gives 4 + 4 + 3 = 11, gold gives 14 + 4 + 3 = 21.
                _smallGemLeft = ((isGoldSkill) ? (level + 10) : (level)) + level + tier;
            }

            return _smallGemLeft; 
        }
        set 
        {
            _smallGemLeft = value;
        }
    }

    public int largeGemLeft 
    {
        get
        {
            if (_largeGemLeft == -1) {
                // Example at level 4: normal gives (int)(4/3f + 1) = 2; gold gives (int)(14/3f +
                // 1) = 5.
                _largeGemLeft = (int)((((isGoldSkill) ? (level + 10) : (level)) / 3f) + 1);
            }

            // The cached value is kept, but 0 is reported while level is 3 or lower.
            return (level > 3) ? _largeGemLeft : 0; 
        }
        set 
        {
            _largeGemLeft = value;
        }
    }

    public DamageData damageData
    {
        get
        {
            if (_damageData == null)
            {
                // Created lazily from the source's own weapon damage type, passing false for the
                // flag that GetDamage sets only for players.
                _damageData = sourceCharacter.GetDamage(sourceCharacter.weaponDamageType, false);
            }

            // Fills in a missing source so actions always find a character on the damage data.
            if (_damageData.sourceCharacter == null)
            {
                _damageData.sourceCharacter = sourceCharacter;
            }

            return _damageData;
        }
        set
        {
            _damageData = value;
        }
    }

    /// <summary>
    /// Switches between the normal and gold base effect lists. The level setter, CreateAction and
    /// the tooltip code all read through it.
    /// </summary>
    public List<BuffEffect> effect
    {
        get
        {
            return isGoldSkill ? goldEffects : normalEffects;
        }
    }

    /// <summary>
    /// The upgrade list for the current variant. It is merged at level 10 and replaces effect in
    /// CreateAction when isUpgradedEffectAddable is false.
    /// </summary>
    public List<BuffEffect> upgradeEffect
    {
        get
        {
            return isGoldSkill ? upgradedGoldEffects : upgradedNormalEffects;
        }
    }

    public PropertyData[] updateParamsMaxLevel
    {
        get
        {
            return isGoldSkill ? updateUpgradedGoldSkill : updateUpgradedSkill;
        }
    }

    public PropertyData[] updateParams
    {
        get
        {
            return isGoldSkill ? updateGoldParameter : updateNormalParameter;
        }
    }

    public EffectRequirements requirements
    {
        get
        {
            // A gold skill with either gold requirement set uses the gold pair: the upgraded one
            // at level 10, even if only goldRequirements is filled (the result is then null).
            // Otherwise the upgraded normal requirements are used at level 10 when set, and the
            // normal ones in every other case.
            if (isGoldSkill)
            {
                if (upgradedGoldRequirements != null || goldRequirements != null)
                {
                    if (maxLevel)
                    {
                        return upgradedGoldRequirements;
                    }
                    return goldRequirements;
                }
            }
            if (maxLevel && upgradedNormalRequirements != null)
            {
                return upgradedNormalRequirements;
            }
            return normalRequirements;
        }
    }

    public SkillTooltipData skillTooltip 
    {
        get 
        {
            if (isGoldSkill)
            {
                // Gold tooltips are used only when at least one exists. The max-level gold one is
                // chosen only when it is non-null, and otherwise the plain gold one is used. A
                // gold skill with neither falls through to the normal pair.
                if (skillTooltipDataGold != null || skillTooltipDataMaxLevelGold != null)
                {
                    if (maxLevel && skillTooltipDataMaxLevelGold != null)
                    {
                        return skillTooltipDataMaxLevelGold;
                    }
                    return skillTooltipDataGold;
                }
            }
            if (maxLevel && skillTooltipDataMaxLevel != null)
            {
                return skillTooltipDataMaxLevel;
            }
            return skillTooltipDataNormal;
        }
    }

    /// <summary>
    /// Builds the localized tooltip text, returning an empty string when there is no tooltip or it
    /// has no property names. Named skills use hand-written branches that read fixed indices of
    /// param, actionParams and the effect lists. Several branches also write back into those lists
    /// (intitialDuration, modifier) or into range and initialCooldown, so building a tooltip
    /// changes data the skill carries.
    /// </summary>
    public string skillDescription()
    {
        var description = "";

        if (skillTooltip != null && skillTooltip.propertyNames != null)
        {
            // One format argument for each tooltip property name, filled from the skill first and
            // then from its effects.
            var param = new object[skillTooltip.propertyNames.Length];

            for (int i = 0; i < param.Length; i++)
            {
                // A value read from the skill itself wins. The effects are searched only when that
                // value is null.
                if (skillTooltip.GetValue(this, i) != null)
                {
                    param[i] = skillTooltip.GetValue(this, i);
                }
                else if (effect != null && effect.Count != 0)
                {
                    // The search starts at effect index i, not 0, so property i is looked up only
                    // in effect i and later ones. For properties other than modifier the loop
                    // continues, and the last effect with a non-null value wins.
                    for (int j = i; j < effect.Count; j++)
                    {
                        if (skillTooltip.GetValue(effect[j], i) != null)
                        {
                            param[i] = skillTooltip.GetValue(effect[j], i);
                            // Modifiers become whole percentages and stop the search. Example:
                            // 0.35 becomes 35. For Leap the modifier is only rounded (3.0 becomes
                            // 3), and range is overwritten from the first effect's modifier.
                            if (skillTooltip.propertyNames[i] == "modifier")
                            {
                                if (name == "Leap")
                                {
                                    param[i] = Mathf.RoundToInt((float)param[i]);

                                    if(isGoldSkill)
                                    {
                                        range = (int)goldEffects[0].modifier;
                                    }
                                    else
                                    {
                                        range = (int)normalEffects[0].modifier;
                                    }

                                    break;
                                }

                                param[i] = Mathf.RoundToInt((float)param[i] * 100);
                                break;
                            }

                        }
                    }
                }
            }

            if (name == "Sudden Strike")
            {
                var enemyHP = 0;

                if (requirements != null)
                {
                    // The enemy HP percent comes from the active requirements and is 0 when there
                    // are none.
                    enemyHP = requirements.enemyHPPercent;
                }

                description = string.Format(ScriptLocalization.Get("Sudden Strike Normal Tooltip"), param[0], enemyHP);

            }
            else if (name == "Piercing Shot")
            {
                string value = null;
                // Below level 10 the first effect parameter is shown; at level 10 the second one.
                if (maxLevel)
                {
                    if (isGoldSkill)
                        value = goldEffects[0].parameters[1].ToString();
                    else
                        value = goldEffects[0].parameters[1].ToString();
                    description = string.Format(ScriptLocalization.Get("Piercing Shot Upgraded Normal Tooltip"), value, param[0],param[1],param[2]);
                }
                else
                {
                    if (isGoldSkill)
                        value = goldEffects[0].parameters[0].ToString();
                    else
                        value = goldEffects[0].parameters[0].ToString();
                    description = string.Format(ScriptLocalization.Get("Piercing Shot Normal Tooltip"),value ,param[0], param[1]);
                }
            }
            else if (name == "Poison Cloud")
            {
                // Same index pattern as most branches below: effect parameters[0] below level 10,
                // parameters[1] at level 10.
                string value = null;
                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        value = goldEffects[0].parameters[1].ToString();

                        description = string.Format(ScriptLocalization.Get("Poison Cloud Upgraded Gold Tooltip"), param[0], value,param[1]);
                    }
                    else
                    {
                        value = (normalEffects[0].parameters[1]).ToString();

                        description = string.Format(ScriptLocalization.Get("Poison Cloud Normal Tooltip"), param[0], value);
                    }
                }
                else
                {
                    if (isGoldSkill)
                    {
                        value = goldEffects[0].parameters[0].ToString();
                    }
                    else
                    {
                        value = normalEffects[0].parameters[0].ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Poison Cloud Normal Tooltip"), param[0],value );

                }
            }
            else if (name == "Haunt")
            {
                string value = null;
                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        value = goldEffects[0].parameters[1].ToString();
                    }
                    else
                    {
                        value = normalEffects[0].parameters[1].ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Haunt Upgraded Normal Tooltip"), value);
                }
                else
                {
                    if(isGoldSkill)
                    {
                        value = goldEffects[0].parameters[0].ToString();
                    }
                    else
                    {
                        value = normalEffects[0].parameters[0].ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Haunt Normal Tooltip"), value);
                }
            }
            else if (name == "Ice Slab")
            {
                // param[0] must exist here. Each Ice Slab tooltip also writes the first two
                // effects' intitialDuration from their parameters. Example: parameters [2, 3] give
                // a duration of 2 below level 10 and 3 at level 10.
                string value = null;
                var damage = param[0].ToString();

                if(maxLevel)
                {
                    if(isGoldSkill)
                    {
                        goldEffects[0].intitialDuration = (int)goldEffects[0].parameters[1];
                        goldEffects[1].intitialDuration = (int)goldEffects[1].parameters[1];
                        value = (goldEffects[0].parameters[1]).ToString();
                    }
                    else
                    {
                        normalEffects[0].intitialDuration = (int)normalEffects[0].parameters[1];
                        normalEffects[1].intitialDuration = (int)normalEffects[1].parameters[1];
                        value = (normalEffects[0].parameters[1]).ToString();
                    }
                }
                else 
                {
                    if (isGoldSkill)
                    {
                        goldEffects[0].intitialDuration = (int)goldEffects[0].parameters[0];
                        goldEffects[1].intitialDuration = (int)goldEffects[1].parameters[0];
                        value = (goldEffects[0].parameters[0]).ToString();
                    }
                    else
                    {
                        normalEffects[0].intitialDuration = (int)normalEffects[0].parameters[0];
                        normalEffects[1].intitialDuration = (int)normalEffects[1].parameters[0];
                        value = (normalEffects[0].parameters[0]).ToString();
                    }
                }
                description = string.Format(ScriptLocalization.Get("Ice Slab Normal Tooltip"), damage, value);
            }
            else if (name == "Ice Nova")
            {
                string value = null;
                var damage = param[0].ToString();

                if(maxLevel)
                {
                    if(isGoldSkill)
                    {
                        // Writes the duration of the second effect, so the effect list needs at
                        // least two entries.
                        goldEffects[1].intitialDuration = (int)goldEffects[1].parameters[1];
                        value = (goldEffects[1].parameters[1]).ToString();
                    }
                    else
                    {
                        normalEffects[1].intitialDuration = (int)normalEffects[1].parameters[1];
                        value = (normalEffects[1].parameters[1]).ToString();
                    }
                }
                else 
                {
                    if(isGoldSkill)
                    {
                        goldEffects[1].intitialDuration = (int)goldEffects[1].parameters[0];
                        value = (goldEffects[1].parameters[0]).ToString();
                    }
                    else
                    {
                        normalEffects[1].intitialDuration = (int)normalEffects[1].parameters[0];
                        value = (normalEffects[1].parameters[0]).ToString();
                    }
                }
                description = string.Format(ScriptLocalization.Get("Ice Nova Normal Tooltip"), damage, value);
            }
            else if (name == "Teleport")
            {
                string value = null;
                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        value = (goldEffects[2].parameters[0]).ToString();

                        description = string.Format(ScriptLocalization.Get("Teleport Upgraded Gold Tooltip"), value);
                    }
                    else
                    {
                        // The upgraded normal and the base Teleport texts take no arguments.
                        description = string.Format(ScriptLocalization.Get("Teleport Upgraded Normal Tooltip"));
                    }
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Teleport Normal Tooltip"));
                }
            }
            else if (name == "Scorch")
            {
                string value = null;
                if(maxLevel)
                {
                    if(isGoldSkill)
                    {
                        // Scorch writes the second effect's duration and shows it between the
                        // first two param values; the upgraded gold text adds param[2].
                        goldEffects[1].intitialDuration = (int)goldEffects[1].parameters[1];
                        value = (goldEffects[1].parameters[1]).ToString();
                        description = string.Format(ScriptLocalization.Get("Scorch Upgraded Gold Tooltip"), param[0],param[1],value,param[2]);
                    }
                    else
                    {
                        normalEffects[1].intitialDuration = (int)normalEffects[1].parameters[1];
                        value = (normalEffects[1].parameters[1]).ToString();
                        description = string.Format(ScriptLocalization.Get("Scorch Normal Tooltip"), param[0],param[1],value);
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        goldEffects[1].intitialDuration = (int)goldEffects[1].parameters[0];
                        value = (goldEffects[1].parameters[0]).ToString();
                    }
                    else
                    {
                        normalEffects[1].intitialDuration = (int)normalEffects[1].parameters[0];
                        value = (normalEffects[1].parameters[0]).ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Scorch Normal Tooltip"), param[0],param[1],value);
                }
            }
            else if (name == "Magic Shield")
            {
                var damage = param[0].ToString();

                if(maxLevel)
                {
                    if(isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Magic Shield Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Magic Shield Upgraded Normal Tooltip"), damage);
                    }
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Magic Shield Normal Tooltip"), damage);
                }
            }
            else if (name == "Ignore Armor")
            {
                string value1 = null;
                string value2 = null;
                if(maxLevel)
                {
                    if(isGoldSkill)
                    {
                        // The parameter is unboxed as double, so it must be stored as a double.
                        // Example: 0.25 sets the first effect's modifier to 0.25 and shows "25".
                        // The second value truncates the second effect's modifier times 100, so
                        // 0.159 shows "15".
                        var value11 = (double)goldEffects[0].parameters[1];
                        goldEffects[0].modifier = (float)value11;
                        value1 = ((int)((float)value11 * 100)).ToString();
                        value2 = ((int)(goldEffects[1].modifier * 100)).ToString();
                    }
                    else
                    {
                        var value11 = (double)normalEffects[0].parameters[1];
                        normalEffects[0].modifier = (float)value11;
                        value1 = ((int)((float)value11 * 100)).ToString();
                        value2 = ((int)(normalEffects[1].modifier * 100)).ToString();
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        var value11 = (double)goldEffects[0].parameters[0];
                        goldEffects[0].modifier = (float)value11;
                        value1 = ((int)((float)value11 * 100)).ToString();
                        value2 = ((int)(goldEffects[1].modifier * 100)).ToString();
                    }
                    else
                    {
                        var value11 = (double)normalEffects[0].parameters[0];
                        normalEffects[0].modifier = (float)value11;
                        value1 = ((int)((float)value11 * 100)).ToString();
                        value2 = ((int)(normalEffects[1].modifier * 100)).ToString();
                    }
                }
                description = string.Format(ScriptLocalization.Get("Ignore Armor Normal Tooltip"), value1, value2);
            }
            else if (name == "Thunderstorm")
            {
                string value3 = null;
                var damage = param[0].ToString();
                string value = null;
                if(maxLevel)
                {
                    if(isGoldSkill)
                    {
                        value = ((int)goldEffects[0].parameters[3]).ToString();
                        value = value.ToString();
                        // Computes parameters[0] + parameters[1] × (level − 1). Example: 5 and 2
                        // at level 4 give 5 + 8 − 2 = 11. Entries [2] and [3] go into value, which
                        // the final text does not use.
                        value3 = ((int)goldEffects[0].parameters[0] + (int)goldEffects[0].parameters[1] * level - (int)goldEffects[0].parameters[1] * (1)).ToString();
                    }
                    else
                    {
                        value = ((int)normalEffects[0].parameters[3]).ToString();
                        value = value.ToString();
                        value3 = ((int)normalEffects[0].parameters[0] + (int)normalEffects[0].parameters[1] * level - (int)normalEffects[0].parameters[1] * (1)).ToString();
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        value = ((int)goldEffects[0].parameters[2]).ToString();
                        value = value.ToString();
                        value3 = ((int)goldEffects[0].parameters[0] + (int)goldEffects[0].parameters[1] * level - (int)goldEffects[0].parameters[1] * (1)).ToString();
                    }
                    else
                    {
                        value = ((int)normalEffects[0].parameters[2]).ToString();
                        value = value.ToString();
                        value3 = ((int)normalEffects[0].parameters[0] + (int)normalEffects[0].parameters[1] * level - (int)normalEffects[0].parameters[1] * (1)).ToString();
                    }
                }
                description = string.Format(ScriptLocalization.Get("Thunderstorm Normal Tooltip"), damage, value3);
            }
            else if (name == "Poison Trap")
            {
                var damage = param[0].ToString();
                var intitialDuration = "";
                var combatLogText = "";
                
                if(maxLevel)
                {
                    if(isGoldSkill)
                    {
                        // Poison Trap writes both effect durations from the parameters and shows
                        // the first duration with the truncated damagePercent of goldEffects[1].
                        goldEffects[0].intitialDuration = (int)goldEffects[0].parameters[1];
                        goldEffects[1].intitialDuration = (int)goldEffects[1].parameters[1];
                        intitialDuration = goldEffects[0].intitialDuration.ToString();
                        combatLogText = ((int)goldEffects[1].damagePercent).ToString();

                        description = string.Format(ScriptLocalization.Get("Poison Trap Upgraded Gold Tooltip"), damage, intitialDuration,combatLogText);
                    }
                    else
                    {
                        normalEffects[0].intitialDuration = (int)normalEffects[0].parameters[1];
                        normalEffects[1].intitialDuration = (int)normalEffects[1].parameters[1];
                        intitialDuration = normalEffects[0].intitialDuration.ToString();
                        combatLogText = ((int)goldEffects[1].damagePercent).ToString();

                        description = string.Format(ScriptLocalization.Get("Poison Trap Normal Tooltip"), damage, intitialDuration,combatLogText);
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        goldEffects[0].intitialDuration = (int)goldEffects[0].parameters[0];
                        goldEffects[1].intitialDuration = (int)goldEffects[1].parameters[0];
                        intitialDuration = goldEffects[0].intitialDuration.ToString();
                        combatLogText = ((int)goldEffects[1].damagePercent).ToString();
                        description = string.Format(ScriptLocalization.Get("Poison Trap Normal Tooltip"), damage, intitialDuration,combatLogText);
                    }
                    else
                    {
                        normalEffects[0].intitialDuration = (int)normalEffects[0].parameters[0];
                        normalEffects[1].intitialDuration = (int)normalEffects[1].parameters[0];
                        intitialDuration = normalEffects[0].intitialDuration.ToString();
                        combatLogText = ((int)goldEffects[1].damagePercent).ToString();
                        description = string.Format(ScriptLocalization.Get("Poison Trap Normal Tooltip"), damage, intitialDuration,combatLogText);
                    }
                    
                }
                
            }
            else if (name == "Chain Lightning")
            {
                string value = null;
                var damage = param[0].ToString();
                // Chain Lightning reads actionParams by variant: normal uses [1] below max and [2]
                // at max; gold uses [2] and [3].
                if (!isGoldSkill)
                {
                    if(maxLevel)
                    {
                        value = (actionParams[2]).ToString();

                        description = string.Format(ScriptLocalization.Get("Chain Lightning Normal Tooltip"), damage, value);
                    }
                    else
                    {
                        value = (actionParams[1]).ToString();

                        description = string.Format(ScriptLocalization.Get("Chain Lightning Normal Tooltip"), damage, value);
                    }
                }
                else
                {
                    if(maxLevel)
                    {
                        value = (actionParams[3]).ToString();

                        description = string.Format(ScriptLocalization.Get("Chain Lightning Normal Tooltip"), damage,value);
                    }
                    else
                    {
                        value = (actionParams[2]).ToString();

                        description = string.Format(ScriptLocalization.Get("Chain Lightning Normal Tooltip"), damage, value);
                    }
                }
            }
            else if (name == "Charge")
            {
                var damage = param[0].ToString();
                string value = null;
                if (!isGoldSkill)
                {
                    if(maxLevel)
                    {
                        // Charge shows the duration of the first upgraded effect only at level 10.
                        value = (upgradedNormalEffects[0].intitialDuration).ToString();

                        description = string.Format(ScriptLocalization.Get("Charge Upgraded Normal Tooltip"), damage, value);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Charge Normal Tooltip"), damage);
                    }
                }
                else
                {
                    if(maxLevel)
                    {
                        value = (upgradedGoldEffects[0].intitialDuration).ToString();

                        description = string.Format(ScriptLocalization.Get("Charge Upgraded Normal Tooltip"), damage, value);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Charge Normal Tooltip"), damage);
                    }
                }
            }
            else if (name == "Cleave")
            {
                var damage = param[0].ToString();
                if (!isGoldSkill)
                {
                    if(maxLevel)
                    {
                        // At level 10 Cleave depends on the right-hand item. A hammer shows the
                        // second upgraded effect's duration. Any other weapon, or no weapon, shows
                        // the first upgraded effect's modifier as a truncated percentage.
                        var weapon = sourceCharacter.rightHand as Weapon;

                        if (weapon != null && weapon.itemType == ItemType.hammer)
                        {
                            description = string.Format(ScriptLocalization.Get("Cleave Blunt Upgraded Normal Effect"), damage
                                , upgradedNormalEffects[1].intitialDuration.ToString());
                        }
                        else
                        {
                            var value = ((int)(upgradedNormalEffects[0].modifier * 100)).ToString();

                            description = string.Format(ScriptLocalization.Get("Cleave Sharp Upgraded Normal Effect"), damage, value);
                        }
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Cleave Normal Tooltip"), damage);
                    }
                }
                else
                {
                    if(maxLevel)
                    { 
                        var weapon = sourceCharacter.rightHand as Weapon;

                        if (weapon != null && weapon.itemType == ItemType.hammer)
                        {
                            description = string.Format(ScriptLocalization.Get("Cleave Blunt Upgraded Normal Effect"), damage
                                , upgradedGoldEffects[1].intitialDuration.ToString());
                        }
                        else
                        {
                            var value = ((int)(upgradedGoldEffects[0].modifier * 100)).ToString();

                            description = string.Format(ScriptLocalization.Get("Cleave Sharp Upgraded Normal Effect"), damage, value);
                        }
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Cleave Normal Tooltip"), damage);
                    }
                }
            }
            else if (name == "Counterattack")
            {
                var damage = param[0].ToString();
                if (!isGoldSkill)
                {
                    if(maxLevel)
                    {
                        description = string.Format (ScriptLocalization.Get ("Counterattack Upgraded Normal Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format (ScriptLocalization.Get ("Counterattack Normal Tooltip"), damage);
                    }
                }
                else
                {
                    if(maxLevel)
                    {
                        description = string.Format (ScriptLocalization.Get ("Counterattack Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format (ScriptLocalization.Get ("Counterattack Normal Tooltip"), damage);
                    }
                }
            }
            else if (name == "Dagger Throw")
            {
                var damage = param[0].ToString();
                if (!isGoldSkill)
                {
                    if(maxLevel)
                    {
                        description = string.Format(ScriptLocalization.Get("Dagger Throw Upgraded Normal Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Dagger Throw Normal Tooltip"), damage);
                    }
                }
                else
                {
                    if(maxLevel)
                    {
                        description = string.Format (ScriptLocalization.Get ("Dagger Throw Upgraded Normal Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Dagger Throw Normal Tooltip"), damage);
                    }
                }
            }
            else if (name == "Targeted Quake")
            {
                string value = null;
                var damage = param[0].ToString();
                string value2 = null;
                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        value = ((int)actionParams[2]).ToString();
                        value = value.ToString();
                        value2 = upgradedGoldEffects[0].intitialDuration.ToString();
                    }
                    else
                    {
                        value = ((int)actionParams[1]).ToString();
                        value = value.ToString();
                        value2 = upgradedNormalEffects[0].intitialDuration.ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Targeted Quake Upgraded Normal Tooltip"), damage, value, value2);

                }
                else
                {
                    if (isGoldSkill)
                    {
                        value = ((int)actionParams[2]).ToString();
                        value = value.ToString();
                    }
                    else
                    {
                        value = ((int)actionParams[1]).ToString();
                        value = value.ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Targeted Quake Normal Tooltip"), damage, value);
                }
                
                
            }
            else if (name == "Slow")
            {
                var damage = param[0].ToString();
                int value;
                string value2 = null;
                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        // The Slow tooltip also sets initialCooldown from actionParams: [3] for
                        // gold at max, [2] for normal at max, [1] below max. This changes the
                        // cooldown that the next StartCooldown applies.
                        value = (int)actionParams[3];
                        initialCooldown = (int)actionParams[3];
                        value2 = ((int)goldEffects[1].modifier).ToString();
                        description = string.Format(ScriptLocalization.Get("Slow Upgraded Gold Tooltip"), damage, value2);
                    }
                    else
                    {
                        value = (int)actionParams[2];
                        initialCooldown = (int)actionParams[2];
                        value2 = ((int)normalEffects[1].modifier).ToString();
                        description = string.Format(ScriptLocalization.Get("Slow Normal Tooltip"), damage, value2);
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        value = (int)actionParams[1];
                        initialCooldown = (int)actionParams[1];
                        value2 = ((int)goldEffects[1].modifier).ToString();
                        description = string.Format(ScriptLocalization.Get("Slow Normal Tooltip"), damage, value2);
                    }
                    else
                    {
                        value = (int)actionParams[1];
                        initialCooldown = (int)actionParams[1];
                        value2 = ((int)normalEffects[1].modifier).ToString();
                        description = string.Format(ScriptLocalization.Get("Slow Normal Tooltip"), damage, value2);
                    }
                }
            }
            else if (name == "Arcane Blast")
            {
                string value = null;
                var damage = param[0].ToString();
                if (maxLevel)
                {
                    value = ((int)actionParams [2]).ToString ();
                    value = value.ToString ();
                    description = string.Format(ScriptLocalization.Get("Arcane Blast Normal Tooltip"), damage, value);

                } 
                else
                {
                    value = ((int)actionParams [1]).ToString ();
                    value = value.ToString ();
                    description = string.Format(ScriptLocalization.Get("Arcane Blast Normal Tooltip"), damage, value);
                }
            }
            else if (name == "Arcane Missiles")
            {
                string value = null;
                var damage = param[0].ToString();
                if(maxLevel)
                {
                    value = actionParams[2].ToString();
                }
                else
                {
                    value = actionParams[1].ToString();
                }
                description = string.Format(ScriptLocalization.Get("Arcane Missiles Normal Tooltip"), value, damage);
            }
            else if (name == "Bear Trap")
            {
                var damage = param[0].ToString();
                string value = null;
                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        // Shows one less than the upgraded duration. Example: a duration of 4
                        // shows 3.
                        value = (upgradedGoldEffects[0].intitialDuration-1).ToString();
                        description = string.Format(ScriptLocalization.Get("Bear Trap Upgraded Normal Tooltip"), damage,value);

                    }
                    else
                    {
                        value = (upgradedNormalEffects[0].intitialDuration-1).ToString();
                        description = string.Format(ScriptLocalization.Get("Bear Trap Upgraded Normal Tooltip"), damage, value);
                    }
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Bear Trap Normal Tooltip"), damage);
                }
            }
            else if (name == "Bleeding Strike")
            {
                var damage = param[0].ToString();
                string value = null;
                if (isGoldSkill)
                {
                    if(maxLevel)
                    {
                        // The parameter must be a boxed double. It goes through float, then ×100,
                        // then truncation, so 0.25 shows "25".
                        var value11 = (double)goldEffects[1].parameters[1];
                        var value22 = (int)((float)value11 * 100);
                        value = value22.ToString();
                    }
                    else
                    {
                        var value11 = (double)goldEffects[1].parameters[0];
                        var value22 = (int)((float)value11 * 100);
                        value = value22.ToString();
                    }
                }
                else
                {
                    if(maxLevel)
                    {
                        var value11 = (double)normalEffects[1].parameters[1];
                        var value22 = (int)((float)value11 * 100);
                        value = value22.ToString();
                    }
                    else
                    {
                        var value11 = (double)normalEffects[1].parameters[0];
                        var value22 = (int)((float)value11 * 100);
                        value = value22.ToString();
                    }
                }
                description = string.Format(ScriptLocalization.Get("Bleeding Strike Normal Tooltip"), damage, value);

            }
            else if (name == "Blizzard")
            {
                var damage = param[0].ToString();
                string value = null;
                if (maxLevel)
                {
                    // At level 10 Blizzard also shows param[1] between the damage and the effect
                    // parameter.
                    var radius = param[1].ToString();
                    if (isGoldSkill)
                    {
                        value = (goldEffects[0].parameters[0]).ToString();

                        description = string.Format(ScriptLocalization.Get("Blizzard Upgraded Gold Tooltip"), damage,radius, value);
                    }
                    else
                    {
                        value = (normalEffects[0].parameters[0]).ToString();

                        description = string.Format(ScriptLocalization.Get("Blizzard Upgraded Normal Tooltip"), damage, radius, value);
                    }
                    
                }
                else
                {
                    if (isGoldSkill)
                    {
                        value = (goldEffects[0].parameters[0]).ToString();

                        description = string.Format(ScriptLocalization.Get("Blizzard Normal Tooltip"), damage,value);
                    }
                    else
                    {
                        value = (normalEffects[0].parameters[0]).ToString();

                        description = string.Format(ScriptLocalization.Get("Blizzard Normal Tooltip"), damage, value);
                    }
                }

            }
            else if (name == "Bone Wall")
            {
                var damage = param[0].ToString();

                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Bone Wall Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Bone Wall Upgraded Normal Tooltip"), damage);
                    }
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Bone Wall Normal Tooltip"), damage);
                }

            }
            else if (name == "Buckle Up")
            {
                var damage = param[0].ToString();

                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Buckle Up Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Buckle Up Upgraded Normal Tooltip"), damage);
                    }
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Buckle Up Normal Tooltip"), damage);
                }
            }
            else if (name == "Shield Bash")
            {
                var damage = param[0].ToString();

                if (maxLevel)
                {
                    description = string.Format(ScriptLocalization.Get("Shield Bash Upgraded Normal Tooltip"), damage);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Shield Bash Normal Tooltip"), damage);
                }
            }
            else if (name == "War Cry")
            {
                var damage = param[0].ToString();
                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        // War Cry only writes the first effect's duration; the text itself uses
                        // just param[0].
                        goldEffects[0].intitialDuration = (int)goldEffects[0].parameters[1];
                    }
                    else
                    {
                        normalEffects[0].intitialDuration = (int)normalEffects[0].parameters[1];
                    }
                }
                else
                {
                    if (isGoldSkill)
                    {
                        goldEffects[0].intitialDuration = (int)goldEffects[0].parameters[0];
                    }
                    else
                    {
                        normalEffects[0].intitialDuration = (int)normalEffects[0].parameters[0];
                    }
                }
                description = string.Format(ScriptLocalization.Get("War Cry Normal Tooltip"), damage);
            }
            else if (name == "Multishot")
            {
                string value = null;
                var damage = param[0].ToString();

                if (maxLevel)
                {
                    value = actionParams[2].ToString();

                    description = string.Format(ScriptLocalization.Get("Multishot Upgraded Normal Tooltip"), damage, value);
                }
                else
                {
                    value = actionParams[1].ToString();

                    description = string.Format(ScriptLocalization.Get("Multishot Normal Tooltip"), damage, value);
                }
            }
            else if (name == "Kick")
            {
                string value = null;
                var damage = param[0].ToString();

                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        // Kick uses actionParams[3] for gold at max, [2] for normal at max and [1]
                        // otherwise, shown before the damage.
                        value = actionParams[3].ToString();
                    }
                    else
                    {
                        value = actionParams[2].ToString();
                    }
                }
                else
                {
                    if (isGoldSkill)
                    {
                        value = actionParams[1].ToString();

                    }
                    else
                    {
                        value = actionParams[1].ToString();
                    }
                    
                }

                description = string.Format(ScriptLocalization.Get("Kick Normal Tooltip"), value, damage);

            }
            else if (name == "Double Strike")
            {
                var damage = param[0].ToString();
                if(maxLevel)
                {
                    if(isGoldSkill)
                    {
                        description = string.Format (ScriptLocalization.Get("Double Strike Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Double Strike Upgraded Normal Tooltip"), damage);
                    }
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Double Strike Normal Tooltip"), damage);
                }
            }
            else if (name == "Execution")
            {
                var damage = param[0].ToString();
                string value = null;

                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        value = ((int)(upgradedGoldEffects[0].modifier * 100)).ToString();
                    }
                    else
                    {
                        value = ((int)(upgradedNormalEffects[0].modifier * 100)).ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Execution Upgraded Normal Tooltip"), damage, value);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Execution Normal Tooltip"), damage);
                }
            }
            else if (name == "Fire Ball")
            {
                var damage = param[0].ToString();
                string value = null;
                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        value = (upgradedGoldEffects[0].intitialDuration).ToString();
                    }
                    else
                    {
                        value = (upgradedNormalEffects[0].intitialDuration).ToString();
                    }

                    description = string.Format(ScriptLocalization.Get("Fire Ball Upgraded Normal Tooltip"), damage, value);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Fire Ball Normal Tooltip"), damage);
                }
            }
            else if (name == "Fire Breath")
            {
                var damage = param[0].ToString();
                string value = null;
                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        value = actionParams[3].ToString();
                    }
                    else
                    {
                        value = actionParams[2].ToString();
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        value = actionParams[2].ToString();
                    }
                    else
                    {
                        value = actionParams[1].ToString();
                    }
                    
                }

                description = string.Format(ScriptLocalization.Get("Fire Breath Normal Tooltip"), damage, value);
            }
            else if (name == "Firestorm")
            {
                var damage = param[0].ToString();
                string value = null;
                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Firestorm Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Firestorm Upgraded Normal Tooltip"), damage);
                    }
                }
                else
                {
                    if (isGoldSkill)
                    {
                        value = goldEffects[0].parameters[0].ToString();
                    }
                    else
                    {
                        value = normalEffects[0].parameters[0].ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Firestorm Normal Tooltip"), damage, value);
                }
            }
            else if (name == "Fortitude")
            {
                var damage = param[0].ToString();

                if (maxLevel)
                {
                    var damage1 = param[1].ToString();

                    description = string.Format(ScriptLocalization.Get("Fortitude Upgraded Normal Tooltip"), damage, damage1);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Fortitude Normal Tooltip"), damage);
                }
            }
            else if (name == "Frost Bolt")
            {
                var damage = param[0].ToString();
                if (maxLevel)
                {
                    // Frost Bolt at level 10 shows the second effect's duration; gold also shows
                    // param[2].
                    var value = effect[1].intitialDuration.ToString();
                    if (isGoldSkill)
                    {
                        var gemDamage = param[2].ToString();

                        description = string.Format(ScriptLocalization.Get("Frost Bolt Upgraded Gold Tooltip"), damage, value, gemDamage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Frost Bolt Upgraded Normal Tooltip"), damage, value);
                    }
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Frost Bolt Normal Tooltip"), damage);
                }
            }
            else if (name == "Heal Wounds")
            {
                var value = param[0].ToString();
                string value2 = null;
                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        // Heal Wounds uses actionParams[3] for gold at max, [2] for normal at max
                        // and [1] below max.
                        value2 = (actionParams[3]).ToString();
                    }
                    else
                    {
                        value2 = (actionParams[2]).ToString();
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        value2 = (actionParams[1]).ToString();
                    }
                    else
                    {
                        value2 = (actionParams[1]).ToString();
                    }
                }
                description = string.Format(ScriptLocalization.Get("Heal Wounds Normal Tooltip"), value, value2);
                
            }
            else if (name == "Leap")
            {
                if (maxLevel)
                {
                    // Leap shows range, which the param loop above may just have overwritten from
                    // the first effect's modifier.
                    description = string.Format(ScriptLocalization.Get ("Leap Upgraded Normal Tooltip"), range);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get ("Leap Normal Tooltip"), range);
                }
            }
            else if (name == "Leech Life")
            {
                var damage = param[0].ToString();
                var life = param[1].ToString();
                string life2 = null;

                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        // Leech Life at level 10 adds the first upgraded effect's duration to the
                        // damage and param[1].
                        life2 = upgradedGoldEffects[0].intitialDuration.ToString();
                    }
                    else
                    {
                        life2 = upgradedNormalEffects[0].intitialDuration.ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Leech Life Upgraded Normal Tooltip"), damage, life, life2);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Leech Life Normal Tooltip"), damage, life);
                }
            }
            else if (name == "Leech Mana")
            {
                var damage = param[0].ToString();
                var mana = param[1].ToString();
                string mana2 = null;
                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        mana2 = upgradedGoldEffects[0].intitialDuration.ToString();
                    }
                    else
                    {
                        mana2 = upgradedNormalEffects[0].intitialDuration.ToString();
                    }

                    description = string.Format(ScriptLocalization.Get("Leech Mana Upgraded Normal Tooltip"), damage, mana, mana2);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Leech Mana Normal Tooltip"), damage, mana);
                }
            }
            else if (name == "Magic Armor")
            {
                var armor = param[0].ToString();
                description = string.Format(ScriptLocalization.Get("Magic Armor Normal Tooltip"), armor);
            }
            else if (name == "Meteorite")
            {
                var damage = param[0].ToString();
                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Meteorite Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Meteorite Upgraded Normal Tooltip"), damage);
                    }

                }
                else
                {
                    if (isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Meteorite Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Meteorite Normal Tooltip"), damage);
                    }
                }
            }
            else if (name == "Mind Control")
            {
                var value = param[1].ToString();
                // Mind Control shows the first effect's duration followed by param[1]; param[0] is
                // not used.
                var value1 = effect[0].intitialDuration.ToString();

                if (maxLevel)
                {
                    description = string.Format(ScriptLocalization.Get("Mind Control Upgraded Normal Tooltip"), value1, value);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Mind Control Normal Tooltip"), value1, value);
                }
            }
            else if (name == "Multiattack")
            {
                var damage = param[0].ToString();
                string value = null;

                if (maxLevel)
                {
                    value = actionParams[2].ToString();
                }
                else
                {
                    value = actionParams[1].ToString();
                }
                description = string.Format(ScriptLocalization.Get("Multiattack Normal Tooltip"), damage, value);
            }
            else if (name == "Net Trap")
            {
                if (maxLevel)
                {
                    description = string.Format(ScriptLocalization.Get("Net Trap Upgraded Normal Tooltip"));
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Net Trap Normal Tooltip"));
                }
            }
            else if (name == "Parry")
            {
                var damage = param[0].ToString();
                string value = null;
                if (maxLevel)
                {
                    value = actionParams[2].ToString();
                }
                else
                {
                    value = actionParams[1].ToString();
                }
                description = string.Format(ScriptLocalization.Get("Parry Normal Tooltip"), damage, value);
            }
            else if (name == "Piercing Attack")
            {
                var damage = param[0].ToString();
                var damage1 = param[1].ToString();

                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Piercing Attack Upgraded Gold Tooltip"), damage, damage1);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Piercing Attack Upgraded Normal Tooltip"), damage, damage1);
                    }
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Piercing Attack Normal Tooltip"), damage, damage1);
                }
            }
            else if (name == "Poisonous Strike")
            {
                var damage = param[0].ToString();
                string value = null;
                string value1 = null;
                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Poisonous Strike Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        // Normal Poisonous Strike truncates the modifier percentage; the gold
                        // branch below rounds it instead.
                        value = (int)(normalEffects[1].modifier * 100f) + "";
                        value1 = (normalEffects[1].parameters[1]).ToString();

                        description = string.Format(ScriptLocalization.Get("Poisonous Strike Normal Tooltip"), damage, value, value1);
                    }
                }
                else
                {
                    if (isGoldSkill)
                    {
                        value = Mathf.RoundToInt(goldEffects[1].modifier * 100) + "";
                        value1 = (goldEffects[1].parameters[0]).ToString();
                    }
                    else
                    {
                        value = (int)(normalEffects[1].modifier * 100f) + "";
                        value1 = (normalEffects[1].parameters[0]).ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Poisonous Strike Normal Tooltip"), damage, value, value1);
                }
            }
            else if (name == "Power Shot")
            {
                var damage = param[0].ToString();
                string value = null;

                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        value = Mathf.RoundToInt(upgradedGoldEffects[0].modifier * 100).ToString();
                    }
                    else
                    {
                        value = Mathf.RoundToInt(upgradedNormalEffects[0].modifier * 100).ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Power Shot Upgraded Normal Tooltip"), damage, value);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Power Shot Normal Tooltip"), damage);
                }
            }
            else if (name == "Ricocheting throw")
            {
                var damage = param[0].ToString();
                string value = null;

                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        value = actionParams[3].ToString();
                    }
                    else
                    {
                        value = actionParams[2].ToString();
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        value = actionParams[2].ToString();
                    }
                    else
                    {
                        value = actionParams[1].ToString();
                    }
                    
                }

                description = string.Format(ScriptLocalization.Get("Ricocheting Throw Normal Tooltip"), damage, value);
            }
            else if (name == "Riposte")
            {
                var damage = param[0].ToString();
                string value = null;

                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        value = Mathf.RoundToInt(upgradedGoldEffects[0].modifier * 100).ToString();
                    }
                    else
                    {
                        value = Mathf.RoundToInt(upgradedNormalEffects[0].modifier * 100).ToString();
                    }

                    description = string.Format(ScriptLocalization.Get("Riposte Upgraded Normal Tooltip"), damage, value);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Riposte Normal Tooltip"), damage);
                }
            }
            else if (name == "Set on fire")
            {
                var damage = param[0].ToString();

                description = string.Format(ScriptLocalization.Get("Set on Fire Normal Tooltip"), damage);
            }
            else if (name == "Silencing Strike")
            {
                string value = null;
                string value1 = null;
                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        value = upgradedGoldEffects[0].intitialDuration.ToString();
                        value1 = upgradedGoldEffects[1].intitialDuration.ToString();
                    }
                    else
                    {
                        value = upgradedNormalEffects[0].intitialDuration.ToString();
                        value1 = upgradedNormalEffects[1].intitialDuration.ToString();
                    }

                    description = string.Format(ScriptLocalization.Get("Silencing Strike Upgraded Normal Tooltip"), value, value1);
                }
                else
                {
                    if(isGoldSkill)
                    {
                        value = goldEffects[0].intitialDuration.ToString();
                    }
                    else
                    {
                        value = normalEffects[0].intitialDuration.ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Silencing Strike Normal Tooltip"), value);
                }
            }
            else if (name == "Stomp")
            {
                var damage = param[0].ToString();

                if (maxLevel)
                {
                    // Stomp writes the second effect's duration from actionParams ([2] at max, [1]
                    // otherwise) and then shows that duration, so the entry must be a boxed int.
                    effect[1].intitialDuration = (int)actionParams[2];
                }
                else
                {
                    effect[1].intitialDuration = (int)actionParams[1];
                }

                var turns = effect[1].intitialDuration.ToString();

                description = string.Format(ScriptLocalization.Get("Stomp Normal Tooltip"), damage, turns);
            }
            else if (name == "Summon Demon")
            {
                var damage = param[0].ToString();

                description = string.Format(ScriptLocalization.Get("Summon Demon Normal Tooltip"), damage);
            }
            else if (name == "Summon Imp")
            {
                var value = param[0].ToString();
                // The count comes from the SkillBook's Summon Imp entry, not from this instance's
                // actionParams.
                var skill = SkillBook.inst.GetSkill("Summon Imp");
                string value2 = null;
                if (maxLevel)
                {
                    value2 = ((int)skill.actionParams[2]).ToString();
                }
                else
                {
                    value2 = ((int)skill.actionParams[1]).ToString();
                }
                description = string.Format(ScriptLocalization.Get("Summon Imp Normal Tooltip"), value,value2);
            }
            else if (name == "Summon Skeleton")
            {
                var damage = param[0].ToString();

                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Summon Skeleton Upgraded Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Summon Skeleton Upgraded Normal Tooltip"), damage);
                    }
                }
                else
                {
                    if(isGoldSkill)
                    {
                        description = string.Format(ScriptLocalization.Get("Summon Skeleton Gold Tooltip"), damage);
                    }
                    else
                    {
                        description = string.Format(ScriptLocalization.Get("Summon Skeleton Normal Tooltip"), damage);
                    }
                }
            }
            else if (name == "Teleport Enemy")
            {
                var damage = param[0].ToString();
                string value = null;

                if (maxLevel)
                {
                    if (isGoldSkill)
                    {
                        value = upgradedGoldEffects[0].intitialDuration.ToString();
                    }
                    else
                    {
                        value = upgradedNormalEffects[0].intitialDuration.ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Teleport Enemy Upgraded Normal Tooltip"), damage, value);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Teleport Enemy Normal Tooltip"), damage);
                }
            }
            else if (name == "Thorn Defense")
            {
                // Thorn Defense shows param[1] and param[2]; param[0] is not used.
                var stun = param[1].ToString();
                var damage = param[2].ToString();
                string value = null;

                if (maxLevel)
                {
                    if(isGoldSkill)
                    {
                        value = Mathf.RoundToInt(upgradedGoldEffects[0].modifier * 100).ToString();
                    }
                    else
                    {
                        value = Mathf.RoundToInt(upgradedNormalEffects[0].modifier * 100).ToString();
                    }
                    description = string.Format(ScriptLocalization.Get("Thorn Defense Upgraded Normal Tooltip"), stun, damage, value);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get("Thorn Defense Normal Tooltip"), stun, damage);
                }
            }
            else if (name == "Weapon strike")
            {
                var damage = param[0].ToString();
                if (maxLevel)
                {
                    var damage1 = param[1].ToString();
                    description = string.Format(ScriptLocalization.Get ("Weapon Strike Upgraded Normal Tooltip"), damage, damage1);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get ("Weapon Strike Normal Tooltip"), damage);
                }
            }
            else if (name == "Whirlwind")
            {
                var damage = param[0].ToString();
                if (maxLevel)
                {
                    description = string.Format(ScriptLocalization.Get ("Whirlwind Upgraded Normal Tooltip"), damage);
                }
                else
                {
                    description = string.Format(ScriptLocalization.Get ("Whirlwind Normal Tooltip"), damage);
                }
            }
            else if (name == "Bifurcation")
            {
                var damage = param[0].ToString();
                description = string.Format(ScriptLocalization.Get ("Bifurcation Normal Tooltip"), damage);
            }
            else if (name == "Big Stomp")
            {
                // Enemy-skill tooltips show the first enemy effect's modifier × 100 through float
                // ToString without rounding. Example: 0.5 shows "50".
                var value = (enemyEffects[0].modifier * 100).ToString();

                description = string.Format(ScriptLocalization.Get("Big Stomp Normal Tooltip"), value);
            }
            else if (name == "Dynamite")
            {
                var value = param[0].ToString();

                description = string.Format(ScriptLocalization.Get("Dynamite Normal Tooltip"), value);
            }
            else if (name == "Dynamite Explosion")
            {
                description = string.Format(ScriptLocalization.Get("Dynamite Explosion Normal Tooltip"));
            }
            else if (name == "Dynamite Throw")
            {
                var damage = param[0].ToString();

                description = string.Format(ScriptLocalization.Get("Dynamite Throw Normal Tooltip"), damage);
            }
            else if (name == "Energy Beam")
            {
                var value = (enemyEffects[0].modifier * 100).ToString();

                description = string.Format(ScriptLocalization.Get("Energy Beam Normal Tooltip"), value);
            }
            else if (name == "Icicles Drop")
            {
                var value = (enemyEffects[0].modifier * 100).ToString();

                description = string.Format(ScriptLocalization.Get("Icicle Drop Normal Tooltip"), value);
            }
            else if (name == "Poison Trail")
            {
                var value = (enemyEffects[0].modifier * 100).ToString();

                description = string.Format(ScriptLocalization.Get("Poison Trail Normal Tooltip"), value);
            }
            else if (name == "Pull Enemy")
            {
                var damage = param[0].ToString();

                description = string.Format(ScriptLocalization.Get("Pull Enemy Normal Tooltip"), damage);
            }
            else if (name == "Regeneration")
            {
                var damage = param[0].ToString();

                description = string.Format(ScriptLocalization.Get("Regeneration Normal Tooltip"), damage);
            }
            else if (name == "Rock Drop")
            {
                description = string.Format(ScriptLocalization.Get("Rock Drop Normal Tooltip"));
            }
            else if (name == "Set on fire Dragon")
            {
                var damage = param [0].ToString ();

                description = string.Format(ScriptLocalization.Get("Set on Fire Normal Tooltip"), damage);
            }
            else if (name == "Strong Attack")
            {
                var value = (enemyEffects[0].modifier * 100).ToString();

                description = string.Format(ScriptLocalization.Get("Strong Attack Normal Tooltip"), value);
            }
            else if (name == "Summon Minions")
            {
                description = string.Format(ScriptLocalization.Get("Summon minions Normal Tooltip"));
            }
            else if (name == "SummonTrollMinion")
            {
                description = string.Format(ScriptLocalization.Get("SummonTrollMinion Normal Tooltip"));
            }
            else if (name == "Tongue Pull")
            {
                description = string.Format(ScriptLocalization.Get("Tongue Pull Normal Tooltip"));
            }
            else if (name == "Web Shot")
            {
                description = string.Format(ScriptLocalization.Get("Web Shot Normal Tooltip"));
            }
            else if (name == "Irradiate")
            {
                // These enemy branches also write a debug log line each time the tooltip is built.
                Debug.Log("Irradiate Normal Tooltip");
                var value = (enemyEffects [0].modifier * 100).ToString ();
                description = string.Format(ScriptLocalization.Get("Irradiate Normal Tooltip"), value);
            }
            else if (name == "Freezing")
            {
                Debug.Log("Freezing Normal Tooltip");
                description = string.Format(ScriptLocalization.Get("Freezing Normal Tooltip"));
            }
            else if (name == "Fire Breath Dragon")
            {
                Debug.Log("Dragon Fire Breath Normal Tooltip");
                var value = (enemyEffects [0].modifier * 100).ToString ();

                description = string.Format (ScriptLocalization.Get ("Dragon Fire Breath Normal Tooltip"), value);
            }
            else if (name == "Acid Web Shot")
            {
                Debug.Log("Acid Web Shot Normal Tooltip");
                var value = (enemyEffects [0].modifier * 100).ToString ();

                description = string.Format (ScriptLocalization.Get ("Acid Web Shot Normal Tooltip"), value);
            }
            else if (name == "Poison Puddle")
            {
                Debug.Log("Poison Puddle Normal Tooltip");
                description = string.Format(ScriptLocalization.Get("Poison Puddle Normal Tooltip"));
            }
            else if (name == "Laser Beam")
            {
                Debug.Log("Laser Beam Normal Tooltip");
                var value = (enemyEffects [0].modifier * 100).ToString ();

                description = string.Format (ScriptLocalization.Get ("Laser Beam Normal Tooltip"), value);
            }
            else if (skillTooltip.propertyNames[0] == null)
            {
                // When the first property name is null, its argument is dropped, so the template's
                // {0} receives the second value.
                var temp = new List<object>(param);
                temp.RemoveAt(0);

                description = string.Format(skillTooltip.text, temp.ToArray());
            }
            else 
            {
                // The generic path for skills without a named branch formats the tooltip template
                // with every collected value.
                description = string.Format(skillTooltip.text, param);
            }
        }

        return description;
    }

    public bool isUpgradable {
        get {

            // Only locked skills are checked. A locked skill is not upgradable when any player in
            // the initial save holds a skill with this name and has the Captured status.
            if (isLocked)
            {
                for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
                {
                    for (int j = 0; j < SaveManager.inst.initialSave.players[i].skills.Length; j++)
                    {
                        if (SaveManager.inst.initialSave.players[i].skills[j] != null && 
                            name == SaveManager.inst.initialSave.players[i].skills[j].name 
                            && SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured))
                        {
                            return false;
                        }
                    }
                }
            }


            return true;
        }

    }

    public Sprite elementImage
    {
        get {
            // Loads a sprite whose resource name is the element enum's name.
            return ResourceManager.GetObject<Sprite>(elementType.ToString());
        }   
    }

    /// <summary>
    /// Cached tier; 0 means not yet computed.
    /// </summary>
    int _tier = 0;

    public int tier 
    {
        get {

            if (_tier == 0) {

                int itemPerTier = 10;

                // Finds the first band of 10 that holds dropLevel. Example: 23 fails for 10 and 20
                // and fits 30, giving tier 3. A dropLevel of 0 or below gives tier 1. Above 100
                // the tier stays 0 and is recomputed on every read.
                for (int i = 1; i < 11; i++)
                {
                    if (dropLevel <= itemPerTier * i)
                    {
                        _tier = i;
                        break;
                    }
                }
            }

            return _tier;
        }
    }

    public float experienceForLevel 
    {
        // Example: tier 3 at level 4 needs 30 + 40 = 70; as gold it needs 30 + 140 = 170.
        get {
            //  "Skill XP to level" column in the table
            return tier * 10 + ((isGoldSkill) ? (level + 10) : (level)) * 10;
        }
    }

    public float skillExpProgress 
    {
        get {          
            // Fraction from 0 to 1. Example: 35 of 70 gives 3500 / 70 / 100 = 0.5. Zero experience
            // returns 0 without dividing.
            return experience != 0 ? experience * 100 / experienceForLevel / 100 : 0;
        }
    }

    /// <summary>
    /// Decides whether source may use the skill on target now. The checks run in order: hard target
    /// exclusions, player monster-target rules, required-target rules, a monster-only branch that
    /// makes a final range, cooldown and mana decision, teleport, stun and requirement checks, and
    /// finally the first-click tile pickers. The first validation of Targeted Quake, Fire Breath or
    /// Piercing Attack returns false after it opens a picker.
    /// </summary>
    public virtual bool CheckSkillValidation(Character source, BaseEntity target)
    {
        // Decorations, loot and braziers are never valid targets.
        if (target is Decoration || target is Loot || target is Brazier)
        {
            return false;
        }
        // Dying characters, prisoners and the source's own summons are rejected unless the target
        // has the Possession status.
        if (target is Character
            && (((Character)target).isDying
                || ((Character)target).behavior is PrisonerBehavior
                || (((Character)target).behavior is SummonBehaviour
                    && ((Character)target).behavior.master == source)))
        {
            if (!((Character)target).characterStatus.Contains(CharacterStatus.Possession))
            {
                return false;
            }
        }
        // A player using a MonsterTarget skill on anything other than a monster or quest entity
        // always gets false. In combat, Piercing Attack also opens its tile picker first.
        if (source is Player
            && skillTypes.Contains (SkillType.MonsterTarget)
            && !(target is Monster) && !(target is QuestInteractableEntity)
        ) {
            if (name == "Piercing Attack" && 
                piercingAttackValidation == false &&
                source.inCombat)
            {
                if (!CheckSkillRequerments(source, target))
                {
                    return false;
                }

                // Saves the player's remaining move distance in the controller and sets it to 0
                // while tiles are picked.
                var temp = Global.player.distanceLeft;

                Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = true;

                piercingAttackController = new GameObject();
                piercingAttackController.transform.position = sourceCharacter.chip.transform.position;
                piercingAttackController.name = "PiercingAttackObj";

                var controller = piercingAttackController.AddComponent<PiercingAttackController>();
                controller.tilesCount = 2;
                controller.startPosition = sourceCharacter.chip.transform.position;
                controller.skill = this;
                controller.FillTiles();
                controller.tempDistanceLeft = temp;

                piercingAttackValidation = true;
                Global.player.distanceLeft = 0;
                return false;
            }
            else if (name == "Piercing Attack" && 
                piercingAttackValidation == true &&
                createPiercingAttackAction == false &&
                source.inCombat)
            {
                return false;
            }
            else 
            {
                return false;
            }
        }
        //Disallow targeting self for monster traps
        if (source is Player
            && skillTypes.Contains(SkillType.Trap)
            && target is Player
            && source.chip.position == target.gameObject.transform.position
           )
        {
            return false;
        }
        // RequiredTarget skills need a target. Leech Life and Leech Mana further need that target
        // to be a character.
        if (skillTypes.Contains(SkillType.RequiredTarget) && target == null)
        {
            return false;
        }
        if (skillTypes.Contains(SkillType.RequiredTarget))
        {
            if(name == "Leech Life" || name == "Leech Mana")
            {
                if(target == null || !(target is Character))
                    return false;
            }
        }
        // A source with negative current health cannot use skills.
        if (source.health.current < 0)
            return false;
        if (target is QuestInteractableEntity)
        {

            // A quest entity is hittable only when it has a controller and isHitable is true.
            if (((QuestInteractableEntity)target).controller == null || ((QuestInteractableEntity)target).controller != null
                && !((QuestInteractableEntity)target).isHitable)
            {
                return false;
            }
        }
        // Monsters aiming a targeted skill at a character get a complete answer from this branch;
        // the checks after it never run for them.
        if (source is Monster
            && !skillTypes.Contains(SkillType.Trap)
            && !skillTypes.Contains(SkillType.SelfTarget)
            && target != null
            && target is Character
        ) {
            if (!CheckSkillRequerments(source, target))
            {
                return false;
            }

            if (name == "Ice Slab")
            {
                FloorScript floor = null;
                if (target is Character)
                {
                    // For a character target, Ice Slab checks the first tile under it and refuses
                    // if a skill entity already sits there.
                    floor = ((Character)target).GetTilesUnderCharacter[0].gameObject.GetComponentInChildren<FloorScript>();
                }
                else
                {
                    floor = target.gameObject.GetComponentInChildren<FloorScript>();
                }

                if (floor != null && floor.skillEntityAbove != null)
                {
                    return false;
                }
            }

            if(!skillTypes.Contains(SkillType.DiagonalAttack))
            {
                //  Check line of reach
                if(!PathController.CheckLineOfSide(source, target))
                {
                    return false;
                }
            }

            // The percentage uses integer division. Example: 30 of 100 health gives 30, which is
            // below a requirement of 50, so the target is refused.
            if (requirements != null && requirements.enemyHPPercent != 0 && ((Character)target).health.current * 100 / ((Character)target).health.max < requirements.enemyHPPercent)
            {
                return false;
            }

            //  Check skill distance
            var distance = MathHelper.GetNearestDistance(source.GetCharacterGridCoordinates.ToArray(), ((Character)target).GetCharacterGridCoordinates.ToArray());
            // A small 0.2 tolerance on range is allowed. Example: range 3 accepts a nearest-tile
            // distance of 3.2. Cooldown must be 0, and mana must cover the cost.
            return distance <= (float)range + 0.2f && currentCooldown == 0 && manaCost <= sourceCharacter.mana.current;
        }
        // Teleport may only land on empty floor or a door entity.
        if (skillTypes.Contains(SkillType.Teleport)
            && !(target is NoninteractableEntity)
            && !(target is SimpleDoor)
        ) {
            return false;
        }
        // Stunned
        if (source.characterStatus.Contains(CharacterStatus.Stun))
        {
            // Stunned sources cannot act.
            return false;
        }
      
        // Requirement failures are logged inside CheckSkillRequerments before false is returned.
        if(!CheckSkillRequerments(source, target))
        {
            return false;
        }

        // On the player's turn, the first Targeted Quake validation opens a tile picker, freezes
        // movement and returns false; the later pick supplies the real target.
        if(name == "Targeted Quake" && 
            targetedQuakeValidation == false &&
            Global.dungeonController.currentCharacter is Player)
        {
            var temp = Global.player.distanceLeft;

            Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
            Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = true;

            targetedQuakeController = new GameObject();
            targetedQuakeController.transform.position = sourceCharacter.chip.transform.position;
            targetedQuakeController.name = "TargetedQuakeControllerObj";

            var controller = targetedQuakeController.AddComponent<TargetedQuakeController>();
            // The picker size comes from the SkillBook entry named by damageData.skillName:
            // actionParams[2] for gold, [1] otherwise.
            if(SkillBook.inst.GetSkill(damageData.skillName).isGoldSkill)
            {
                controller.tilesCount = (int)SkillBook.inst.GetSkill(damageData.skillName).actionParams[2];
            }
            else
            {
                controller.tilesCount = (int)SkillBook.inst.GetSkill(damageData.skillName).actionParams[1];
            }
            
            controller.startPosition = sourceCharacter.chip.transform.position;
            controller.skill = this;
            controller.FillTiles();
            controller.tempDistanceLeft = temp;

            targetedQuakeValidation = true;
            Global.player.distanceLeft = 0;
            return false;
        }
        if(name == "Targeted Quake" && 
            targetedQuakeValidation == true &&
            createTargetedQuakeAction == false)
        {
            // While the picker is open and no action has been flagged, only monsters or empty
            // floor tiles pass.
            if(target == null || (target != null && !(target is Monster) && !(target is NoninteractableEntity)))
            {
                return false;
            }
        }

        if(name == "Fire Breath" &&
            fireBreathValidation == false &&
            Global.dungeonController.currentCharacter is Player)
        {
            var temp = Global.player.distanceLeft;

            Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
            Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = true;

            fireBreathController = new GameObject();
            fireBreathController.transform.position = sourceCharacter.chip.transform.position;
            fireBreathController.name = "FireBreathObj";

            var controller = fireBreathController.AddComponent<FireBreathController>();
            // Fire Breath's picker covers range tiles.
            controller.tilesCount = range;
           
            controller.startPosition = sourceCharacter.chip.transform.position;
            controller.skill = this;
            controller.FillTiles();
            controller.tempDistanceLeft = temp;

            fireBreathValidation = true;
            Global.player.distanceLeft = 0;
            return false;
        }
        if(name == "Fire Breath" && 
            fireBreathValidation == true &&
            createFireBreathAction == false)
        {
            if(target == null || (target != null && !(target is Monster) && !(target is NoninteractableEntity)))
            {
                return false;
            }
        }

        // Out-of-combat and non-monster-target cases of Piercing Attack reach this picker, which
        // always covers 2 tiles.
        if (name == "Piercing Attack" &&
            piercingAttackValidation == false &&
            Global.dungeonController.currentCharacter is Player)
        {
            var temp = Global.player.distanceLeft;

            Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
            Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = true;

            piercingAttackController = new GameObject();
            piercingAttackController.transform.position = sourceCharacter.chip.transform.position;
            piercingAttackController.name = "FireBreathObj";

            var controller = piercingAttackController.AddComponent<PiercingAttackController>();
            controller.tilesCount = 2;

            controller.startPosition = sourceCharacter.chip.transform.position;
            controller.skill = this;
            controller.FillTiles();
            controller.tempDistanceLeft = temp;

            piercingAttackValidation = true;
            Global.player.distanceLeft = 0;
            return false;
        }
        if (name == "Piercing Attack" &&
            piercingAttackValidation == true &&
            createPiercingAttackAction == false &&
            target == null)
        {
            return false;
        }

        // A player who is mid-move cannot queue an auto-attack.
        if ((sourceCharacter is Player) &&
           sourceCharacter.currentAction is MoveAction && this is AutoAttackSkill)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Collects at most one error message for source using the skill on target; later checks in the
    /// chain can overwrite earlier ones. For players, any error or failed requirement is logged
    /// once and returns false. Monsters fail on any collected error, but their requirements object
    /// is not consulted. Any other source gets true. printText only suppresses the final player
    /// log.
    /// </summary>
    public bool CheckSkillRequerments(Character source, BaseEntity target, bool printText = true)
    {
        string errorText = null;

        // Healing skills and health consumables under RestrictHeal fail at once and always log,
        // whatever printText or textPrinted hold.
        if (source.characterStatus.Contains(CharacterStatus.RestrictHeal)
                && (name == "Leech Life" || name == "Heal Wounds" || name == "Fortitude" || this is ConsumeSkill && consumableItem.consumableType == BuffEffectType.Health))
        {
            errorText = ScriptLocalization.Get("Healing effects are restricted");
            var skillName = ScriptLocalization.Get(name);

            List<CombatLogText> combatLogText = new List<CombatLogText>();
            string addText = string.Format(ScriptLocalization.Get("Cannot use skill yet"), skillName.SetColor(CombatLog.inst.skillNameColor));

            combatLogText.Add(new CombatLogText(addText));
            combatLogText.Add(new CombatLogText(errorText));

            CombatLog.inst.AddFloatingText(combatLogText);

            CombatLog.inst.AddText(combatLogText);
           
            return false;
        }

        // Execution needs the target at or below the health share given by the first effect's
        // modifier. Example: 60 of 100 health with a modifier of 0.5 exceeds 50 and fails. Any
        // branch of the chain below that sets a message overwrites this one.
        if (name == "Execution" && target != null && target is Character && ((Character)target).health.current > ((Character)target).health.max * effect[0].modifier)
        {
            errorText = ScriptLocalization.Get("Target has too much health");
        }

        // The else-if chain stops at the first failing check: combat-only, cooldown, line of
        // sight, mana, health, charges, tile path, line targeting, then the target-specific
        // checks.
        if (usableOnlyInCombat && !source.inCombat)
        {
            errorText = ScriptLocalization.Get("Cannot use while not in combat");
        }
        else if (currentCooldown != 0)
        {
            if(this is ConsumeSkill)
            {
                errorText = ScriptLocalization.Get("Cosumable item is on cooldown");
            }
            else
            {
                errorText = ScriptLocalization.Get("Skill is on cooldown");
            }
          
        }
        else if (target != null
            && !skillTypes.Contains(SkillType.DiagonalAttack)
            && !PathController.CheckLineOfSide(source, target)
            && source.name != "Troll Shaman"
        )
        {
            // Line of sight is skipped for diagonal attacks and for a source named Troll Shaman.
            errorText = ScriptLocalization.Get("Target is not in line of sight");
        }
        else if (manaCost > source.mana.current)
        {
            errorText = ScriptLocalization.Get("Not enough mana to use this skill");
        }
        else if (healthCost > source.health.current)
        {
            errorText = ScriptLocalization.Get("Not enough health to use this skill");
        }
        else if (currentCharges == 0 && initialCharges > 0)
        {
            errorText = ScriptLocalization.Get("Not enough сarges to use this skill");
        }
        else if (target != null
            && !skillTypes.Contains(SkillType.LongRangeAndAvoid)
            && !skillTypes.Contains(SkillType.SelfTarget)
            && !ValidateLineOfSight(GetTilesBetweenTarget(source, target))
            && source.name != "Troll Shaman"
          )
        {
            // When the tile path is blocked, a target beyond range is reported as too far, if the
            // count below reaches 4. A target within range is reported as out of sight.
            if (target != null && Vector2.Distance (source.location, target.location) > range && !skillTypes.Contains (SkillType.SelfTarget))
            {
                // Counts how many of the larger body's grid coordinates are beyond range. The
                // message is set only when the count is exactly 4; between single-tile characters
                // the count is set to 4 directly.
                int stepCount = 0;

                if (target.gridSize == 2)
                {
                    for (int i = 0; i < target.GetCharacterGridCoordinates.Count; i++)
                    {
                        if (Vector2.Distance(source.location, target.GetCharacterGridCoordinates[i]) > range)
                        {
                            stepCount++;
                        }
                    }
                }
                else if (source.gridSize == 2)
                {
                    for (int i = 0; i < target.GetCharacterGridCoordinates.Count; i++)
                    {
                        if (Vector2.Distance(source.GetCharacterGridCoordinates[i], target.location) > range)
                        {
                            stepCount++;
                        }
                    }
                }
                else
                {
                    stepCount = 4;
                }

                if (stepCount == 4)
                {
                    errorText = ScriptLocalization.Get("Target is too far a way");
                }
            }
            else
            {
                errorText = ScriptLocalization.Get("Target is not in line of sight");
            }
        }   
        else if(target != null
            && skillTypes.Contains (SkillType.LineTarget) 
            && CheckTargetInLine(source, target)
            && !skillTypes.Contains (SkillType.SelfTarget)
        ) {
            // CheckTargetInLine returns true when the target is off both axes, so LineTarget
            // skills fail for diagonal targets.
            errorText = ScriptLocalization.Get("Target is not in line of sight");
        }
        else 
        {
            // Traps and the listed control or movement skills cannot be used on quest entities.
            if (target is QuestInteractableEntity
                && (skillTypes.Contains(SkillType.Trap)
                || name.EqualsOne("Execution", "Haunt", "Ignore Armor", "Leech Life", "Leech Mana"
                    , "Mind Control", "Slow", "Teleport Enemy", "Ice Slab", "Set on fire", "Charge"
                    , "Leap", "Kick","Riposte"
                )))
            {
                errorText = string.Format(ScriptLocalization.Get("Target is immune to"), name);
            }
            else if (source.characterStatus.Contains(CharacterStatus.ManaSilence) && manaCost > 0)
            {
                errorText = ScriptLocalization.Get("Silence prevents you from using the skill");
            }
            else if(target is NoninteractableEntity && skillTypes.Contains(SkillType.Trap))
            {
                var floor = target.gameObject.GetComponentInChildren<FloorScript>();

                // Occupied trap tiles are reported only when the player is the source.
                if (floor != null && floor.skillEntityAbove != null && sourceCharacter == Global.player) {

                    errorText = ScriptLocalization.Get("Selected tile is occupied select another tile");
                }
            }
            else if (target != null && skillTypes.Contains(SkillType.RequiredEmptyTile))
            {
                // A RequiredEmptyTile target counts as occupied when it is a closed door or any
                // entity other than an empty floor tile.
                var targetIsEmpty = true;
                if (target is SimpleDoor)
                {
                    var doors = target as SimpleDoor;

                    if (!doors.doorState)
                    {
                        targetIsEmpty = false;
                    }
                }
                else if (!(target is NoninteractableEntity))
                {
                    targetIsEmpty = false;
                }

                if (!targetIsEmpty)
                {
                    errorText = ScriptLocalization.Get("Selected tile is occupied select another tile");
                }
            }
            else if (name == "Back Stab" && target != null)
            {
                // Back Stab needs the target facing away on each axis where the two differ.
                // Example: a source at greater x requires the target to face right or bot. The x
                // and z checks can each set the same message.
                if (source.gameObject.transform.position.x > target.gameObject.transform.position.x)
                {
                    var target1 = target as Character;
                    if (target1.faceDirection != Direction.right 
                        && target1.faceDirection != Direction.bot)
                    {
                        errorText = ScriptLocalization.Get("Target must be facing the other way to use");
                    }
                }
                else if(source.gameObject.transform.position.x < target.gameObject.transform.position.x)
                {
                    var target1 = target as Character;
                    if (target1.faceDirection != Direction.left 
                        && target1.faceDirection != Direction.top)
                    {
                        errorText = ScriptLocalization.Get("Target must be facing the other way to use");
                    }
                }

                if (source.gameObject.transform.position.z > target.gameObject.transform.position.z)
                {
                    var target1 = target as Character;
                    if (target1.faceDirection != Direction.top 
                        && target1.faceDirection != Direction.left)
                    {
                        errorText = ScriptLocalization.Get("Target must be facing the other way to use");
                    }
                }
                else if(source.gameObject.transform.position.z < target.gameObject.transform.position.z)
                {
                    var target1 = target as Character;
                    if (target1.faceDirection != Direction.bot 
                        && target1.faceDirection != Direction.right)
                    {
                        errorText = ScriptLocalization.Get("Target must be facing the other way to use");
                    }
                }
            }
            else if(IsSummonDemonWithMaxCount())
            {
                errorText = string.Format(ScriptLocalization.Get("CannotSummonMaxCount"), ScriptLocalization.Get("demons"));
            }
            else if(IsSummonSkeletonWithMaxCount())
            {
                errorText = string.Format(ScriptLocalization.Get("CannotSummonMaxCount"), ScriptLocalization.Get("skeletons"));
            }
            else if(IsSummonImpWithMaxCount())
            {
                errorText = string.Format(ScriptLocalization.Get("CannotSummonMaxCount"), ScriptLocalization.Get("imps"));
            }
        }

        // Runs only when no message was collected. It repeats the range count so that reachable
        // targets can still fail on distance alone.
        if (errorText == null 
            && target != null 
            && Vector2.Distance (source.location, target.location) > range 
            && !skillTypes.Contains (SkillType.SelfTarget)
        ) {
            int stepCount = 0;

            if(target.gridSize == 2)
            {
                for (int i = 0; i < target.GetCharacterGridCoordinates.Count; i++)
                {
                    if (Vector2.Distance(source.location, target.GetCharacterGridCoordinates[i]) > range)
                    {
                        stepCount++;
                    }
                }
            }
            else if(source.gridSize == 2)
            {
                for (int i = 0; i < target.GetCharacterGridCoordinates.Count; i++)
                {
                    if (Vector2.Distance(source.GetCharacterGridCoordinates[i], target.location) > range)
                    {
                        stepCount++;
                    }
                }
            }
            else
            {
                stepCount = 4;
            }

            if (stepCount == 4)
            {
                errorText = ScriptLocalization.Get ("Target is too far a way");
            }
        }

        var isItem = false;
        if (source is Player) 
        {
            // The && binds tighter than ||, so requirements are evaluated only when no message
            // exists yet. A failing CheckRequirements writes its own message and sets isItem.
            if(errorText != null || requirements != null && !requirements.CheckRequirements(source, target, out errorText, out isItem))
            {
                // Logs once per textPrinted, and clears the behaviour's tryToAttack flag so the
                // player stops retrying the attack.
                if(printText && source is Player && !textPrinted)
                {
                    sourceCharacter.behavior.tryToAttack = false;
                    List<CombatLogText> combatLogText = new List<CombatLogText>();

                    if(this is ConsumeSkill)
                    {
                        combatLogText.Add(new CombatLogText(errorText));
                    }
                    else
                    {
                        // When isItem is true, errorText holds the required item's name, which is
                        // shown coloured inside the "is required to use" text.
                        if(isItem)
                        {
                            var temp = errorText;
                            var temp1 = ScriptLocalization.Get(name);

                            var item = string.Format(ScriptLocalization.Get("is required to use"), temp.SetColor(CombatLog.inst.targetColor)
                                , temp1.SetColor(CombatLog.inst.skillNameColor));
                            combatLogText.Add(new CombatLogText(item));

                        }
                        else
                        {
                            var skillName = ScriptLocalization.Get (name);
                            var addText = string.Empty;

                            // A skill name with no localization gets the generic "Cannot attack
                            // yet" text.
                            if(skillName == string.Empty)
                            {
                                addText = string.Format (ScriptLocalization.Get ("Cannot attack yet"));
                            }
                            else
                            {
                                addText = string.Format (ScriptLocalization.Get ("Cannot use skill yet"), skillName.SetColor (CombatLog.inst.skillNameColor));
                            }


                            combatLogText.Add (new CombatLogText (addText));
                            combatLogText.Add (new CombatLogText (errorText));
                        }
                    }

                    CombatLog.inst.AddText(combatLogText);
                    CombatLog.inst.AddFloatingText(combatLogText);
                    textPrinted = true;
                }

                return false;
            }
        }

        // Monsters fail only on a collected message; their requirements object is never checked
        // here.
        if (source is Monster && errorText != null)
        {
            return false;
        }

        return true;
    }
    bool IsSummonDemonWithMaxCount()
    {
        // Only applies to Summon Demon. It reports the limit when the variant's actionParams
        // entry, [2] for gold or [1] otherwise, is 0.
        if(name != "Summon Demon")
        {
            return false;
        }

        var index = isGoldSkill ? 2 : 1;

        return (int)actionParams[index] == 0;
    }

    bool IsSummonSkeletonWithMaxCount()
    {
        if(name != "Summon Skeleton")
        {
            return false;
        }

        // Summon Skeleton picks the entry by variant and level: [1] normally, [2] for gold or max
        // level, [3] for gold at max level.
        var index = 1;

        if(isGoldSkill &&  maxLevel)
        {
            index = 3;
        }
        else if(isGoldSkill || maxLevel)
        {
            index = 2;
        }

        return (int)actionParams[index] == 0;
    }

    bool IsSummonImpWithMaxCount()
    {
        if(name != "Summon Imp")
        {
            return false;
        }

        // Summon Imp uses [2] at max and [1] otherwise, and reports the limit only for player
        // sources.
        var index =  maxLevel ? 2 : 1;

        return (int)actionParams[index] == 0 && sourceCharacter is Player;
    }
        
    public bool ManaCheck( Character source) 
    {
        // Returns true when the cost exceeds the source's current mana, that is, when the skill
        // cannot be paid for.
        if( manaCost > source.mana.current)
            return true;
        else
            return false;

    }

    /// <summary>
    /// Grid-coordinate version used without entities: it clears the painted tiles and hovered tile,
    /// then tests the path from the source to the target positions. source != target compares the
    /// array references, not their contents.
    /// </summary>
    public bool CheckSkillValidation(Vector2[] source, Vector2[] target)
    {
        PathController.paintedTiles = null;
        Global.currentMouseOveredTile = null;
        if(PathController.CheckLineOfSide(null, null, source, target) && source != target)
        {
            if (ValidateLineOfSight (GetTilesBetweenTarget (sourceCharacter, null ,source, target)))
            {
                return true;
            }
        }

        return false;
    }
    public bool ValidateLineOfSight(FloorScript[] floors)
    {
        // A single-tile path passes at once when only one character may be crossed, or when range
        // is 1.
        if(floors != null && floors.Length == 1 && permissibleCharacterCount == 1)
        {
            return true;
        }
        else if(floors != null && floors.Length == 1 && range == 1)
        {
            return true;
        }

        // A null result means no path could be built, or an impossible-to-shoot-through entity
        // blocks it.
        var data = GetLineOfSight(floors);

        if (data == null)
            return false;

        var charactersCount = permissibleCharacterCount;
        var obstaclesCount = permissibleObstacleCount;

        var isLimit = false;

        // Walks the path. Reaching the first listed character or obstacle fails if more of them
        // exist than may be crossed; otherwise it spends one allowance. Example: two characters
        // with permissibleCharacterCount 1 fail at the first character tile.
        for (int i = 0; i < data.floor.Count; i++)
        {
            if (isLimit)
            {
                return false;
            }
            else if (data.characters.Count > 0 && data.characters [0].location == data.floor [i].location)
            {
                if (data.characters.Count > charactersCount)
                {
                    return false;
                }
                else
                {
                    charactersCount--;
                }
            }
            else if (data.obstacles.Count > 0 && data.obstacles [0].location == data.floor [i].location)
            {
                if (data.obstacles.Count > obstaclesCount)
                {
                    return false;
                }
                else
                {
                    obstaclesCount--;
                }
            }

            // The path may be at most range tiles long. Example: range 3 with four floors fails at
            // the fourth.
            if(i+1 > range)
            {
                return false;
            }
        }

        return true;
    }

    public BaseSkill Clone () 
    {
        // MemberwiseClone copies only the top level, so the clone shares damageData, the effect
        // lists and actionParams with the original.
        return MemberwiseClone () as BaseSkill;
    }

    private LineOfSightData GetLineOfSight (FloorScript[] floors)
    {
        if (floors == null)
            return null;

        var characters = new List<Character>();
        var obstacles = new List<BaseEntity>();
        var entity = new List<BaseEntity>();

        // Scans the floors from last to first, so the characters and obstacles lists end up in
        // reverse path order.
        for (int i = floors.Length - 1; i >= 0; i--)
        {
            QuestInteractableEntity interactiveEntity = null;
            if(floors [i].target is QuestInteractableEntity)
            {
                interactiveEntity = floors [i].target as QuestInteractableEntity;
            }
            if (CombatController.CheckEntityType<Character>(floors[i].target))
            {
                // The source's own tiles are not counted as characters in the way.
                if (floors[i].target != (BaseEntity)sourceCharacter)
                {
                    characters.Add((Character)floors [i].target);
                }
            } 
            else if (floors[i].target != floors[i].entity && !floors[i].target.canShootThrough && !floors[i].target.imposibleShootThrough)
            {
                obstacles.Add(floors [i].target);
            }
            else if(floors[i].target.imposibleShootThrough)
            {
                // An impossible-to-shoot-through target aborts the whole path, unless it is a
                // quest entity with underAttack set; CreateAction sets that flag for crystals.
                if(!(floors[i].target is QuestInteractableEntity) || (floors[i].target is QuestInteractableEntity && !interactiveEntity.underAttack))
                {
                    return null;
                }
            }

            entity.Add((BaseEntity)floors [i].entity);
        }

        return new LineOfSightData (characters, obstacles, entity);
    }

    /// <summary>
    /// Returns the floor tiles on the straight path between the nearest points of source and
    /// target, or null when a closed door or wall blocks it or the path cannot be fully matched.
    /// When source or target is given, its grid coordinates replace the position arrays passed in.
    /// </summary>
    public FloorScript[] GetTilesBetweenTarget(Character source, BaseEntity target, Vector2[] sourcePositions = null, Vector2[] targetPositions = null)
    {
        if (source != null)
        {
            if(source is Character)
            {
                sourcePositions = source.GetCharacterGridCoordinates.ToArray();
            }
            else
            {
                sourcePositions = new Vector2[]{ source.location };
            }
        }

        if (target != null)
        {
            if(target is Character)
            {
                targetPositions = (target as Character).GetCharacterGridCoordinates.ToArray();
            }
            else
            {
                targetPositions = new Vector2[]{ target.location };
            }
        }

        // Picks the closest pair of points between the two coordinate sets, so multi-tile
        // characters are measured edge to edge.
        var nearestPoints = MathHelper.GetNearestPoints(sourcePositions, targetPositions);

        var floorBelowStart = nearestPoints[0];
        var floorBelowEnd = nearestPoints[1];

        var distance = PathController.GetDistance(floorBelowStart, floorBelowEnd);
        // Collects every collider on the fixed layer mask within the path length of the start
        // point, as candidates for the path tiles.
        var hasAnyEntity = Physics.OverlapSphere(floorBelowStart, distance, 4352);

        var radius = 0.35f;
        var direction = (floorBelowEnd - floorBelowStart).normalized;

        // Only Teleport checks for walls, using a clearance of 0.5.
        if(name == "Teleport" && HasWallInTheWay(floorBelowStart, direction, distance, 0.5f))
        {
            return null;
        }

        // Sweeps a 0.35-radius sphere along the path; any floor under a closed door or prison door
        // blocks it.
        var objectsA = Physics.SphereCastAll(floorBelowStart, radius, direction, distance, 4352);

        foreach (var objectHit in objectsA)
        {
            var floor = objectHit.collider.GetComponent<FloorScript>();

            if (floor != null
                && floor.entityAbove != null
                && HasDoorAbove(floor)
                && !HasOpenDoorAbove(floor))
            {
                return null;
            }
        }

        var tiles = PathController.GetCoordinatesFromPath(floorBelowStart, floorBelowEnd);

        if (hasAnyEntity == null || hasAnyEntity.Length == 0 || tiles == null)
        {
            return null;
        }

        var floorScripts = new List<FloorScript>();

        // Matches colliders to path points within 0.1. Floors under nothing or under a door are
        // kept; matched points are removed so each point is used once.
        for (int i = 0; i < hasAnyEntity.Length; i++)
        {
            for (int j = 0; j < tiles.Count; j++)
            {
                var dist = Vector3.Distance(hasAnyEntity[i].transform.position, tiles[j]);
                if (dist <= 0.1f)
                {
                    var floor = hasAnyEntity[i].GetComponent<FloorScript>();

                    if (floor != null && floor.entity != null)
                    {
                        if (floor.entityAbove == null || HasDoorAbove(floor))
                        {
                            floorScripts.Add(floor);
                        }
                    }

                    tiles.RemoveAt(j);
                    break;
                }
            }
        }

        // Paths longer than one unit need at least one floor and every path point matched.
        // Adjacent targets skip this test.
        if (distance > 1f)
        {
            if (floorScripts.Count == 0 || tiles.Count > 0)
            {
                return null;
            }
        }

        return floorScripts.ToArray();
    }

    private bool HasWallInTheWay(Vector3 startPosition, Vector3 direction, float distance, float wallDistance)
    {
        // Walks from the start in steps of a quarter of the unit direction and checks the
        // horizontal distance to each wall position, using the wall's own height. Example: a
        // distance of 2 samples 0.25, 0.5 and so on up to 2.
        var walls = Global.dungeonBuilder.FindWallPositions();
        var position = startPosition;
        var step = new Vector3(direction.x * 0.25f, direction.y * 0.25f, direction.z * 0.25f);

        while(Vector3.Distance(position, startPosition) < distance)
        {
            position += step;

            foreach (var wall in walls)
            {
                var temp = new Vector3(position.x, wall.y, position.z);
                var dist = Vector3.Distance(temp, wall);

                if(dist < wallDistance)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool HasDoorAbove(FloorScript floor)
    {
        // Unity's implicit bool on components is true only when the component exists. Callers
        // ensure entityAbove is not null before calling.
        var door = floor.entityAbove.gameObject.GetComponentInChildren<DoorScript>();

        if(door)
        {
            return door;
        }

        var prisonDoor = floor.entityAbove.gameObject.GetComponentInChildren<PrisonDoorScript>();

        return prisonDoor;
    }

    private bool HasOpenDoorAbove(FloorScript floor)
    {
        var door = floor.entityAbove.gameObject.GetComponentInChildren<DoorScript>();

        if(door)
        {
            // When a DoorScript is found, the tile counts as open if the script says so or the
            // entity, cast to SimpleDoor, is in its open state. That entity must therefore be a
            // SimpleDoor.
            return door.doorOpened || ((SimpleDoor)floor.entityAbove).doorState;
        }

        var prisonDoor = floor.entityAbove.gameObject.GetComponentInChildren<PrisonDoorScript>();

        if(prisonDoor)
        {
            return prisonDoor.opened;
        }

        return false;
    }

	public bool CheckTargetInLine(Character source, BaseEntity target)
	{
		if(target is Character)
		{
			var tiles = ((Character)target).GetTilesUnderCharacter;

            // Sorts the target's tiles by distance to the source so the nearest tile decides the
            // result.
            System.Array.Sort<GameObject>(tiles,
                (x, y) => Vector3.Distance(x.transform.position, source.position).CompareTo(Vector3.Distance(y.transform.position, source.position))
            );

            // True when the nearest tile differs from the source in both x and z. Example: source
            // (2, 0, 2) and tile (4, 0, 2) share z and give false.
            return  tiles[0].gameObject.transform.position.z != source.position.z &&
                    tiles[0].gameObject.transform.position.x != source.position.x; 
        }   
        else
        {
            return target.position.z != source.position.z && target.position.x != source.position.x;
        }
	}

    /// <summary>
    /// Variant of GetTilesBetweenTarget that treats the source as a single location. It keeps every
    /// floor not under a SimpleDoor and skips the wall and closed-door sweeps.
    /// </summary>
    public FloorScript[] GetTilesBetweenTargett(BaseEntity source, BaseEntity target, Vector2[] array1 = null, Vector2[] array2 = null)
    {
        var array11 = array1;
        var array22 = array2;
        if (source != null)
        {
            array11 = new Vector2[]{ source.location };
        }

        if (target != null)
        {
            if(target is Character)
            {
                array22 = (target as Character).GetCharacterGridCoordinates.ToArray();
            }
            else
            {
                array22 = new Vector2[]{ target.location };
            }
        }

        var nearestPoints = MathHelper.GetNearestPoints(array11, array22);
        var floorBelowStart = nearestPoints[0];
        var floorBelowEnd = nearestPoints[1];
        var distance = PathController.GetDistance(floorBelowStart, floorBelowEnd);
        var hasAnyEntity = Physics.OverlapSphere(floorBelowStart, distance, 4352);
        var tiles = PathController.GetCoordinatesFromPath(floorBelowStart, floorBelowEnd);

        if (hasAnyEntity == null || hasAnyEntity.Length == 0 || tiles == null)
        {
            return null;
        }

        var floorScripts = new List<FloorScript>();

        for (int i = 0; i < hasAnyEntity.Length; i++)
        {
            for (int j = 0; j < tiles.Count; j++)
            {
                if (Vector3.Distance(hasAnyEntity[i].gameObject.transform.position, tiles[j]) <= 0.1f)
                {
                    var floor = hasAnyEntity[i].gameObject.GetComponent<FloorScript>();

                    if (floor != null && floor.entity != null)
                    {
                        if (floor.entityAbove == null || !(floor.entityAbove is SimpleDoor))
                        {
                            floorScripts.Add(floor);
                        }
                    }

                    tiles.RemoveAt(j);
                    break;
                }
            }
        }

        if (distance > 1f)
        {
            if (floorScripts.Count == 0 || tiles.Count > 0)
            {
                return null;
            }
        }

        return floorScripts.ToArray();
    }

    BaseEntity[] CheckLineOfSight(Character source, BaseEntity target)
    {
        LineOfSightData data = null;
        // Builds and paints the line only for targets passing the coarse line check. Only players
        // get the tile list back.
        if (target != null && PathController.CheckLineOfSide (source, target))
        {
            data = GetLineOfSight(GetTilesBetweenTarget (source, target));
            PaintLineOfSight (source, data);
        }

        if (data == null || !(source is Player))
        {
            return null;
        }

        return data.floor.ToArray ();
    }

    void PaintLineOfSight (Character source, LineOfSightData data) 
    {
        if (!(source is Player) || data == null) 
            return;

        // Uses the same counting as ValidateLineOfSight, but paints tiles instead of returning:
        // green when passable, red when blocked. Once the limit is hit, every later tile is red.
        int charactersCount = permissibleCharacterCount;
        int obstaclesCount = permissibleObstacleCount;

        var isLimit = false;

        for (int i = 0; i < data.floor.Count; i++) 
        {
            if (isLimit) 
            {
                data.floor [i].gameObject.GetComponentInChildren<MeshRenderer> ().material.color = Color.red;
            } 
            else if (data.characters.Count > 0 && data.characters [0].location == data.floor [i].location) 
            {
                if (data.characters.Count > charactersCount) 
                {
                    data.floor [i].gameObject.GetComponentInChildren<MeshRenderer> ().material.color = Color.red;
                    isLimit = true;
                } 
                else 
                {
                    data.floor [i].gameObject.GetComponentInChildren<MeshRenderer> ().material.color = Color.green;
                    charactersCount--;
                }
            } 
            else if (data.obstacles.Count > 0 && data.obstacles [0].location == data.floor [i].location) 
            {
                if (data.obstacles.Count > obstaclesCount) 
                {
                    data.floor [i].gameObject.GetComponentInChildren<MeshRenderer> ().material.color = Color.red;
                    isLimit = true;
                } 
                else 
                {
                    data.floor [i].gameObject.GetComponentInChildren<MeshRenderer> ().material.color = Color.green;
                    obstaclesCount--;
                }
            } 
            else if (data.obstacles.Count > obstaclesCount || data.characters.Count > charactersCount) 
            {
                data.floor [i].gameObject.GetComponentInChildren<MeshRenderer> ().material.color = Color.red;
            } 
            else 
            {
                data.floor [i].gameObject.GetComponentInChildren<MeshRenderer> ().material.color = Color.green;
            }

            // Tiles beyond range turn red. Example: with range 2, tiles 0 and 1 are coloured by
            // the rules and tile 2 onward is red.
            if ((i + 1) >= range) 
            {
                isLimit = true;
            }
        }      
    }

    /// <summary>
    /// Used to handle your level up logic. Basic calculation below.
    /// </summary>
    /// <returns>The level.</returns>
    public int NextLevel () 
    {
        // Example: level 5 gives 100000 × 0.05² = 250.
        return (int)(100000 * Mathf.Pow (level / 100f, 2f));
    }

    /// <summary>
    /// Cleared by StartCooldown after a player skill registers with the action bar, so the next
    /// UpdateCooldown only re-arms it instead of counting down.
    /// </summary>
    bool startCooldown;

    public virtual void StartCooldown(Character source = null)
    {
        if(source == null)
        {
            source = sourceCharacter;
        }

        startCooldown = true;

        // Resets currentCooldown to the full initialCooldown and clears painted tiles.
        currentCooldown = initialCooldown;

        PathController.paintedTiles = null;

        // Example for a player skill with initialCooldown 3: the start sets 3 and clears the flag.
        // The first update only re-arms, and the next three updates count 3 → 0. Other sources
        // start counting on their first update.
        if(source == Global.player && initialCooldown > 0)
        {
            ActionBar.inst.StartCooldown(this);
            startCooldown = false;
        }
    }

    // source - if null then you are always on sourceCharacter
    public virtual void UpdateCooldown(BaseEntity source = null)
    {
        if(source == null)
        {
            source = sourceCharacter;
        }

        // Decrements by one each call once armed, stops at 0, and refreshes the action bar only
        // for the player.
        if (!startCooldown)
        {
            startCooldown = true;
        }
        else if(currentCooldown > 0)
        {
            currentCooldown -- ;

            if(source == Global.player)
            {
                ActionBar.inst.UpdateCooldown(this, false);
            }
        }

        // When Heal Wounds comes off cooldown, its initialCooldown becomes int.MaxValue − 1, which
        // the next StartCooldown applies.
        if(name == "Heal Wounds" && currentCooldown == 0)
        {
            initialCooldown = int.MaxValue - 1;
        }

        if(name == "Counterattack" || name == "Riposte")
        {
            // With exactly four actionParams, Counterattack and Riposte also count their last
            // entry down to 0 each update.
            if(actionParams.Length == 4)
            {
                if((int)actionParams[actionParams.Length-1] > 0)
                {
                    actionParams[actionParams.Length-1] = (int)actionParams[actionParams.Length-1] - 1;
                }

                ActionBar.inst.UpdateCooldown(this, false);
            }
        }
    }

    /// <summary>
    /// The source's damage of the given weapon type, marked with this skill. AutoAttackSkill adds
    /// its element, effects and crit rolls.
    /// </summary>
    public virtual DamageData GetDamage(WeaponDamageType damageType)
    {
        // Players pass true to the source's GetDamage. The result is tagged with the source, this
        // skill and its name.
        DamageData dmg = sourceCharacter.GetDamage(damageType, sourceCharacter is Player);
        dmg.sourceCharacter = sourceCharacter;
        dmg.skill = this;
        dmg.skillName = name;
        return dmg;
    }

    public string GetSkillDescription ()
    {
        var result = string.Empty;
        // Same result as skillDescription.
        result = skillDescription ();
        return result;
    }

    public void UpdateEnemySkill() 
    {
        if (updateEnemySkill != null)
        {
            for (int i = 0; i < updateEnemySkill.Length; i++)
            {
                // Adds each integer amount on every call, so calling it twice doubles the bump.
                // Names must match public int fields or properties.
                MemberInfo field = this.GetType().GetField(updateEnemySkill[i].name);

                if (field == null)
                {
                    field = this.GetType().GetProperty(updateEnemySkill[i].name);

                    var pValue = ((PropertyInfo)field).GetValue(this, null);

                    ((PropertyInfo)field).SetValue(this, (int)pValue + (int)updateEnemySkill[i].value, null);
                }
                else
                {
                    var fValue = ((FieldInfo)field).GetValue(this);

                    ((FieldInfo)field).SetValue(this, (int)fValue + (int)updateEnemySkill[i].value);
                }
            }
        }
    }

	bool CheckActionList(string actionName, Character source)
	{
		if (source == null)
		{
			source = sourceCharacter;
		}
		// True when nothing is queued, or when every queued action's full type name equals
		// actionName. One differing action rejects the use.
		if (source.currentAction != null)
		{
			for (int i = 0; i < source.GetActionCount; i++)
			{
				if (source.GetAction(i).GetType().ToString() != actionName)
				{
					return false;
				}
			}
		}
		return true;
	}

    public virtual void CreateAction(Character source, BaseEntity target = null)
    {
            // Crystals are marked underAttack before validation, which lets GetLineOfSight treat
            // them as targetable instead of path blockers.
            if(target != null && target is QuestInteractableEntity)
            {
                var entity = target as QuestInteractableEntity;
                if(entity.entityType == InteractableEntityType.Crystal1 
                    || entity.entityType == InteractableEntityType.Crystal2)
                {
                    entity.underAttack = true;
                }
            }

            // Dynamite Throw skips validation and the action-list check entirely.
            if (name == "Dynamite Throw" || (CheckSkillValidation(source, target) && CheckActionList(actionName, source)))
            {
                if (source is Player
                    && ActionBar.inst.currentButton != null
                    && ActionBar.inst.currentButton.isSelected)
                {
                    ActionBar.inst.currentButton.isSelected = false;
                }

                // The shared damageData is rewritten for this use, so earlier holders of it see
                // the new values.
                damageData.sourceCharacter = source;

                var damageValue = 0f;

                if (source is Player)
                {
                    damageValue = source.GetDamage(damageType, true).damageValue;
                }
                else
                {
                    damageValue = source.GetDamage(damageType, false).damageValue;
                }

                // Resets kill bonuses, then adds the source's kill damage bonus to the base weapon
                // damage.
                source.ResetKillBonuses(source);
                damageValue += (int)source.GetKillBonus(StatsType.damage);
                damageData.damageValue = (int)damageValue;

                damageData.skill = this;
                damageData.isCrit = false;

                // Monsters use their enemy effects; Lieutenants use the upgraded enemy list when
                // it exists. Players use the current variant's effects.
                if (source is Monster)
                {
                    if (source.rank == CharacterRank.Lieutenant && upgradedEnemyEffects != null)
                    {
                        if (upgradedEnemyEffects != null)
                        {
                            damageData.effects = upgradedEnemyEffects;
                        }
                        else
                        {
                            damageData.effects = enemyEffects;
                        }
                    }
                    else
                    {
                        damageData.effects = enemyEffects;
                    }
                }
                else
                {
                    damageData.effects = effect;
                }

                // At level 10 in replace mode the upgraded list fully replaces the chosen effects,
                // for monsters as well.
                if (maxLevel && upgradeEffect != null && !isUpgradedEffectAddable)
                {
                    damageData.effects = upgradeEffect;
                }

                if (damageData.effects != null)
                {
                    for (int i = 0; i < damageData.effects.Count; i++)
                    {
                        // Example: 20 damage with modifier 0.35 gives 7. A successful crit doubles
                        // it to 14.
                        damageData.effects[i].effectValue = Mathf.RoundToInt(damageValue * damageData.effects[i].modifier);

                        var critBonus = sourceCharacter is Player ?
                            Monstropedia.inst.GetBuffAgainsMonster(targetCharacter, MonstropediaBuffType.crit) :
                            0;

                        var sourceChance = sourceCharacter.GetCrit() + critBonus;
                        var random = UnityEngine.Random.Range(0f, 100f);

                        // Crit succeeds when crit chance plus the Monstropedia bonus is at least a
                        // roll in the range 0 to 100. Only effects with canCrit can crit.
                        if (damageData.effects[i].canCrit && sourceChance >= random)
                        {
                            if(damageData.skillName == "Back Stab")
                            {
                                // Back Stab multiplies by 2 plus the second effect's modifier
                                // truncated to int. Example: 7 with a modifier of 1.5 becomes 21.
                                damageData.effects[i].effectValue *= 2 + (int)damageData.effects[1].modifier;
                            }
                            else
                            {
                                damageData.effects[i].effectValue *= 2;
                            }
                            damageData.effects[i].damageData.isCrit = true;
                        }
                    }
                }

                damageData.isHarmful = true;

                // Replaces the first DamageData entry. A non-empty array without one gets nothing
                // added; a null or empty array becomes one holding only damageData.
                if (actionParams != null && actionParams.Length > 0)
                {
                    for (int i = 0; i < actionParams.Length; i++)
                    {
                        if (actionParams[i] is DamageData)
                        {
                            actionParams[i] = damageData;
                            break;
                        }
                    }
                }
                else
                {
                    actionParams = new object[] { damageData };
                }

                // actionName must resolve through Type.GetType to a BaseAction with a constructor
                // taking source, target and the object array.
                BaseAction action = (BaseAction)Activator.CreateInstance(Type.GetType(actionName),
                                                                         new object[] { source, target, actionParams });
                source.AddAction(action);
                // Gem power skips the mana cost when Next(100) is below the ability value minus 1.
                // Example: a value of 10 skips on rolls 0 to 8, nine chances in a hundred.
                if (source is Player && ((Player)source).chanceNotConsumeSkillManaAbilityValue != 0)
                {

                    System.Random random = new System.Random();

                    int percent = random.Next(100);

                    if (percent < ((Player)source).chanceNotConsumeSkillManaAbilityValue - 1)
                    {
                        List<CombatLogText> combatLogText = new List<CombatLogText>();

                        string addText = string.Format(ScriptLocalization.Get(name));

                        if (addText == string.Empty)
                        {
                            Debug.Log("add skill in localization");
                        }

                        combatLogText.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Used no mana due to gem power"), string.Format(ScriptLocalization.Get(addText)).SetColor(CombatLog.inst.skillNameColor))));
                        CombatLog.inst.AddText(combatLogText);
                    }
                    else
                    {
                        source.mana.current -= manaCost;
                    }
                }
                else
                {
                    source.mana.current -= manaCost;
                }

                // Health cost is always paid, even when gem power skipped the mana cost.
                source.health.current -= healthCost;
                source.UpdateResources();

                if(source is Player)
                {
                    for (int i = 0; i < SkillBook.inst.allSkills.Count; i++)
                    {
                        if (SkillBook.inst.allSkills[i].name == name && SkillBook.inst.allSkills[i].isLearned)
                        {
                            SkillBook.inst.allSkills[i].experienceGainInDungeon ++;
                        }
                    }
                }

                // A new cooldown starts only if none is running. Summon Demon returns without
                // starting one when its count entry is 0.
                if (currentCooldown == 0)
                    {
                        if(name == "Summon Demon")
                        {
                            int index = isGoldSkill ? 2 : 1;

                            if((int)actionParams[index] == 0)
                            {
                                return;
                            }
                        }

                    StartCooldown(source);
                }
            }
            else 
            {                
                // A failed validation reselects the player's action bar button so the player can
                // pick another target.
                if(ActionBar.inst.currentButton != null && source is Player)
                {
                    ActionBar.inst.currentButton.isSelected = true;
                }
            }
        }

    /// <summary>
    /// Builds and queues the action with no validation or action-list check. Damage uses
    /// WeaponDamageType.None, and costs and cooldown are applied unconditionally.
    /// </summary>
    public virtual void CreateAct(Character source, BaseEntity target = null)
    {
        if (source is Player
            && ActionBar.inst.currentButton != null
            && ActionBar.inst.currentButton.isSelected)
        {
            ActionBar.inst.currentButton.isSelected = false;
        }

        var damageValue = source.GetDamage(WeaponDamageType.None, false).damageValue;

        source.ResetKillBonuses(source);
        damageValue += (int)source.GetKillBonus(StatsType.damage);
        damageData.damageValue = (int)damageValue;
        damageData.skill = this;
        if (source is Monster)
        {
            if (source.rank == CharacterRank.Lieutenant && upgradedEnemyEffects != null)
            {
                damageData.effects = upgradedEnemyEffects;
            }
            else
            {
                damageData.effects = enemyEffects;
            }
        }
        else
        {
            damageData.effects = effect;
        }

        if (maxLevel && upgradeEffect != null && !isUpgradedEffectAddable)
        {
            damageData.effects = upgradeEffect;
        }

        // If the effect loop throws, the catch block reruns the same computation from the first
        // effect. An exception thrown there propagates to the caller.
        try
        {
            for (int i = 0; i < damageData.effects.Count; i++)
            {
                damageData.effects[i].effectValue = Mathf.RoundToInt(damageValue * damageData.effects[i].modifier);

                var critBonus = sourceCharacter is Player ?
                Monstropedia.inst.GetBuffAgainsMonster(targetCharacter, MonstropediaBuffType.crit) :
                    0;

                var sourceChance = sourceCharacter.GetCrit() + critBonus;
                var random = UnityEngine.Random.Range(0f, 100f);

                if (damageData.effects[i].canCrit && sourceChance >= random)
                {
                    if(damageData.skillName == "Back Stab")
                    {
                        damageData.effects[i].effectValue *= 2 + (int)damageData.effects[1].modifier;
                    }
                    else
                    {
                        damageData.effects[i].effectValue *= 2;
                    }
                    damageData.effects[i].damageData.isCrit = true;
                }
            }
        }
        catch (Exception)
        {

            // Trolls shaman Hax
            for (int i = 0; i < damageData.effects.Count; i++)
            {
                damageData.effects[i].effectValue = Mathf.RoundToInt(damageValue * damageData.effects[i].modifier);

                var critBonus = sourceCharacter is Player ?
                    Monstropedia.inst.GetBuffAgainsMonster(targetCharacter, MonstropediaBuffType.crit) :
                    0;

                var sourceChance = sourceCharacter.GetCrit() + critBonus;
                var random = UnityEngine.Random.Range(0f, 100f);

                if (damageData.effects[i].canCrit && sourceChance >= random)
                {
                    if(damageData.skillName == "Back Stab")
                    {
                        damageData.effects[i].effectValue *= 2 + (int)damageData.effects[1].modifier;
                    }
                    else
                    {
                        damageData.effects[i].effectValue *= 2;
                    }
                    damageData.effects[i].damageData.isCrit = true;
                }
            }
        }


        damageData.isHarmful = true;
            if (actionParams != null && actionParams.Length > 0)
            {
                for (int i = 0; i < actionParams.Length; i++)
                {
                    if (actionParams[i] is DamageData)
                    {
                        actionParams[i] = damageData;
                        break;
                    }
                }
            }
            else
            {
                actionParams = new object[]{ damageData };
            }

            BaseAction action = (BaseAction)Activator.CreateInstance (Type.GetType (actionName), new object[]{ source, target, actionParams });
            source.AddAction (action);
            source.mana.current -= manaCost;
            source.health.current -= healthCost;

            source.UpdateResources ();

            if (currentCooldown == 0)
            {
                StartCooldown(source);
            }
    }

    /// <summary>
    /// Builds an action for an interactable source using the player's damage. It returns the action
    /// without queuing it, paying costs or starting a cooldown. The effect list for the current
    /// variant must not be null.
    /// </summary>
    public virtual BaseAction CreateAction(InteractableEntity source, Character player, BaseEntity target = null)
    {
        var damageValue = player.GetDamage(damageType, false).damageValue;
        damageData.damageValue = (int)damageValue;
        damageData.skill = this;

        damageData.effects = effect;

        if (maxLevel && upgradeEffect != null && !isUpgradedEffectAddable)
        {
            damageData.effects = upgradeEffect;
        }

        for (int i = 0; i < damageData.effects.Count; i++)
        {
            damageData.effects[i].effectValue = Mathf.RoundToInt(damageValue * damageData.effects[i].modifier);

            var critBonus = sourceCharacter is Player ?
                Monstropedia.inst.GetBuffAgainsMonster(targetCharacter, MonstropediaBuffType.crit) :
                0;

            var sourceChance = sourceCharacter.GetCrit() + critBonus;
            var random = UnityEngine.Random.Range(0f, 100f);

            if (damageData.effects[i].canCrit && sourceChance >= random)
            {
                damageData.effects[i].effectValue *= 2;
                damageData.effects[i].damageData.isCrit = true;
            }
        }

        damageData.isHarmful = true;

        if (actionParams != null && actionParams.Length > 0)
        {
            for (int i = 0; i < actionParams.Length; i++)
            {
                if (actionParams[i] is DamageData)
                {
                    actionParams[i] = damageData;
                    break;
                }
            }
        }
        else
        {
            actionParams = new object[] { damageData };
        }

        var type = Type.GetType(actionName);
        var action = (BaseAction)Activator.CreateInstance(type, new object[] { source, target, actionParams });

        return action;
    }

    public int CompareTo(object obj)
    {
        // A null object sorts before any skill; a non-skill throws. Example: dropLevel 5 against
        // 12 gives a negative result.
        if (obj == null)
        {
            return 1;
        }

        BaseSkill skill = obj as BaseSkill;

        if (skill != null)
        {
            return this.dropLevel.CompareTo(skill.dropLevel);
        }

        throw new ArgumentException("Object is not a BuffEffect");
    }
}
