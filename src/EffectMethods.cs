/*
 * Resolves string keys to handler methods that change a Character when a BuffEffect is applied or
 * removed. GetMethod looks a name up in a dictionary that is built on first use. Most handlers
 * come in pairs, where the Remove handler reverses the add, so the remove has to receive the same
 * effect object that was applied. Some add handlers write state onto the effect itself, which
 * their remove handler reads back: DamageModifier keeps its computed amount in effectValue, and
 * possession keeps the previous behaviour in parameters. Several handlers change Global.player no
 * matter which character is passed in, and the floating-text sprites are loaded lazily from
 * Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Contains methods that manipulate the character's state depending on the applying/removing effects
/// </summary>
public static class EffectMethods
{
    /// <summary>
    /// Null until the methods property first builds it. Keys use the default string comparer, so
    /// lookups are exact and case-sensitive.
    /// </summary>
    private static Dictionary<string, EffectMethod> _methods;
    /// <summary>
    /// Every handler receives the affected character and the effect. Handlers that involve a second
    /// party reach it through effect.damageData.sourceCharacter, so damageData must be set for
    /// those effects.
    /// </summary>
    public delegate void EffectMethod(Character character, BuffEffect effect);

    /// <summary>
    /// Sprite caches stay null until their property is first read.
    /// </summary>
    private static Sprite _MP;
    private static Sprite _HP;
    private static Sprite _EXP;

    /// <summary>
    /// Loads the sprite on first read. The null check runs on every read, so a load that returned
    /// null is tried again the next time.
    /// </summary>
    public static Sprite HP
    {
        get
        {
            if (_HP == null)
            {
                _HP = Resources.Load<Sprite>("Sprites/FloatingText/HPFloatingText");
            }
            return _HP;
        }
    }

    public static Sprite MP
    {
        get
        {
            if (_MP == null)
            {
                _MP = Resources.Load<Sprite>("Sprites/FloatingText/MPFloatingText");
            }
            return _MP;
        }
    }

    private static Sprite EXP
    {
        get
        {
            if (_EXP == null)
            {
                _EXP = Resources.Load<Sprite>("Sprites/FloatingText/XPFloatingText");
            }
            return _EXP;
        }
    }

    /// <summary>
    /// Returns the specified method with the given name.
    /// </summary>
    public static EffectMethod GetMethod(string methodName)
    {
        // Returns early because Dictionary.TryGetValue throws ArgumentNullException on a null key.
        if (methodName == null)
        {
            return null;
        }

        EffectMethod m = null;
        // An unregistered name leaves m null, so callers get null instead of an exception and must
        // check for it.
        methods.TryGetValue(methodName, out m);
        return m;
    }


    /// <summary>
    /// Every lookup goes through this property, so the table exists before GetMethod reads it.
    /// </summary>
    private static Dictionary<string, EffectMethod> methods
    {
        get
        {
            // Rebuilds when the table is missing or empty. Once it holds entries it is never
            // rebuilt.
            if (_methods == null || _methods.Count == 0)
            {
                AddMethodsTodictionary();
            }
            return _methods;
        }
    }

    /// <summary>
    /// Adds the methods to the dictionary that can be resolved by passing in a key
    /// </summary>
    private static void AddMethodsTodictionary()
    {
        // Builds a fresh table. Dictionary.Add throws on a duplicate key, so each key registered
        // below must be unique.
        _methods = new Dictionary<string, EffectMethod>();
        // Keys built from BuffEffectType names follow the enum member's name, so renaming a member
        // changes the key that callers must pass.
        _methods.Add(BuffEffectType.Disarm.ToString(), Disarm);
        // ToUpper turns this key into "RemoveDISARM". Because lookups are case-sensitive, callers
        // must use exactly that spelling.
        _methods.Add("Remove" + BuffEffectType.Disarm.ToString().ToUpper(), RemoveDisarm);
        _methods.Add("AddStats", AddStats);
        _methods.Add("RemoveStats", RemoveStats);
        _methods.Add("StatsDebuff", StatsDebuff);
        _methods.Add("RemoveStatsDebuff", RemoveStatsDebuff);
        _methods.Add("AddModifier", AddModifier);
        _methods.Add("RemoveModifier", RemoveModifier);
        _methods.Add("Stun", Stun);
        _methods.Add("RemoveStun", RemoveStun);
        _methods.Add("Immobilize", Immobilize);
        _methods.Add("RemoveImmobilize", RemoveImmobilize);
        _methods.Add("AddSlow", AddSlow);
        _methods.Add("RemoveSlow", RemoveSlow);
        _methods.Add("AddIgnore", AddIgnore);
        _methods.Add("RemoveIgnore", RemoveIgnore);
        _methods.Add("Silence", Silence);
        _methods.Add("RemoveSilence", RemoveSilence);
        _methods.Add("ManaSilence", ManaSilence);
        _methods.Add("RemoveManaSilence", RemoveManaSilence);
        _methods.Add("Drain", Drain);
        _methods.Add("AddFear", AddFear);
        _methods.Add("RemoveFear", RemoveFear);
        _methods.Add("AddPossession", AddPossession);
        _methods.Add("RemovePossession", RemovePossession);
        _methods.Add("ThornDefense", ThornDefense);
        _methods.Add("RemoveThornDefense", RemoveThornDefense);
        _methods.Add("Cleanse", Cleanse);
        _methods.Add(BuffEffectType.Experience.ToString(), Experience);
        _methods.Add("Remove" + BuffEffectType.Experience.ToString(), RemoveExperience);
        _methods.Add(BuffEffectType.Gold.ToString(), Gold);
        _methods.Add("Remove" + BuffEffectType.Gold.ToString(), RemoveGold);
        _methods.Add(BuffEffectType.RestrictConsume.ToString(), RestrictConsume);
        _methods.Add("Remove" + BuffEffectType.RestrictConsume.ToString(), RemoveRestrictConsume);
        _methods.Add(BuffEffectType.IncreaseConsume.ToString(), IncreaseConsume);
        _methods.Add("Remove" + BuffEffectType.IncreaseConsume.ToString(), RemoveIncreaseConsume);
        _methods.Add(BuffEffectType.RegenHPAfterKillEnemy.ToString(), RegenHPAfterKillEnemy);
        _methods.Add("Remove" + BuffEffectType.RegenHPAfterKillEnemy.ToString(), RemoveRegenHPAfterKillEnemy);
        _methods.Add(BuffEffectType.RegenMPAfterKillEnemy.ToString(), RegenMPAfterKillEnemy);
        _methods.Add("Remove" + BuffEffectType.RegenMPAfterKillEnemy.ToString(), RemoveRegenMPAfterKillEnemy);
        _methods.Add(BuffEffectType.ChanceNotConsumeSkillManaAbility.ToString(), NotConsumeSkillManaAbility);
        _methods.Add("Remove" + BuffEffectType.ChanceNotConsumeSkillManaAbility.ToString(), RemoveNotConsumeSkillManaAbility);
        _methods.Add(BuffEffectType.DeflectEnemyAttackAbility.ToString(), DeflectEnemyAttackAbility);
        _methods.Add("Remove" + BuffEffectType.DeflectEnemyAttackAbility.ToString(), RemoveDeflectEnemyAttackAbility);
        _methods.Add(BuffEffectType.SlowEquipmentBreakingAbility.ToString(), SlowEquipmentBreakingAbility);
        _methods.Add("Remove" + BuffEffectType.SlowEquipmentBreakingAbility.ToString(), RemoveSlowEquipmentBreakingAbility);
        _methods.Add(BuffEffectType.IncreaseDamageAbility.ToString(), IncreaseDamageAbility);
        _methods.Add("Remove" + BuffEffectType.IncreaseDamageAbility.ToString(), RemoveIncreaseDamageAbility);
        _methods.Add(BuffEffectType.MovementIncrease.ToString(), MovementIncrease);
        _methods.Add("Remove" + BuffEffectType.MovementIncrease.ToString(), RemoveMovementIncrease);
        _methods.Add("AddReflectSpell", AddReflectSpell);
        _methods.Add("RemoveReflectSpell", RemoveReflectSpell);
        _methods.Add("Consume", Consume);
        _methods.Add("Gain", Gain);
        _methods.Add("RestrictHeal", RestrictHeal);
        _methods.Add("RemoveRestrictHeal", RemoveRestrictHeal);
        _methods.Add("AddCritDamageModifier", AddCritDamageModifier);
        _methods.Add("RemoveCritDamageModifier", RemoveCritDamageModifier);
        _methods.Add("AddCrystalBuff", AddCrystalBuff);
        _methods.Add("RemoveCrystalBuff", RemoveCrystalBuff);
        // No remove key is registered for AddRegenerate, so health it restores is never taken back
        // by this table.
        _methods.Add("AddRegenerate", AddRegenerate);
        _methods.Add("AddFreezing", AddFreezing);
        _methods.Add("RemoveFreezing", RemoveFreezing);
        _methods.Add("AddIncreasedDmgTaken", AddIncreasedDmgTaken);
        _methods.Add("RemoveIncreasedDmgTaken", RemoveIncreasedDmgTaken);
       
    }

    /// <summary>
    /// Disarms the character's weapons and removes their stats
    /// </summary>
    private static void Disarm(Character character, BuffEffect effect)
    {
        // The message text is also the resource key for the icon lookup below.
        string BuffEffectMessage = "Disarm";
        // The right-hand item is cast to Weapon, so a non-Weapon in that slot throws
        // InvalidCastException. Both handedness branches do the same thing. A handedness other
        // than 1 or 2 leaves the right hand armed. The isDisarmed check keeps a second Disarm from
        // removing the stats twice.
        if (character.rightHand != null && !character.rightHand.isDisarmed && ((Weapon)character.rightHand).handedness == 1)
        {
            character.rightHand.isDisarmed = true;
            character.rightHand.RemoveStats(character);

        }
        else
        if (character.rightHand != null && !character.rightHand.isDisarmed && ((Weapon)character.rightHand).handedness == 2)
        {
            character.rightHand.isDisarmed = true;
            character.rightHand.RemoveStats(character);
        }

        // The reference check stops stats from being stripped a second time when the same item
        // sits in both hand slots.
        if (character.leftHand != null && character.leftHand != character.rightHand && !character.leftHand.isDisarmed)
        {
            character.leftHand.isDisarmed = true;
            character.leftHand.RemoveStats(character);
        }
        // Recalculates derived stats after the item stats have been removed, so the new totals
        // take effect.
        character.RecalculateStats();
        Sprite buffIcon = ResourceManager.GetObject<Sprite>(BuffEffectMessage);
        // If there is no sprite named "Disarm", the string overload is used and gets the Physical
        // element name in place of an icon.
        if (buffIcon == null)
            character.floatingText.AddMessage(character, BuffEffectMessage, new Color(0.691f, 0f, 0f, 1f), true, ElementType.Physical.ToString());
        else
            character.floatingText.AddMessage(character, BuffEffectMessage, new Color(0.691f, 0f, 0f, 1f), true, buffIcon);
    }

    /// <summary>
    /// Mirrors Disarm. It only re-adds stats to items flagged as disarmed, so calling it without an
    /// earlier Disarm only recalculates stats.
    /// </summary>
    private static void RemoveDisarm(Character character, BuffEffect effect)
    {
        if (character.rightHand != null && character.rightHand.isDisarmed && ((Weapon)character.rightHand).handedness == 1)
        {
            character.rightHand.isDisarmed = false;
            character.rightHand.AddStats(character);
        }
        else
        if (character.rightHand != null && character.rightHand.isDisarmed && ((Weapon)character.rightHand).handedness == 2)
        {
            character.rightHand.isDisarmed = false;
            character.rightHand.AddStats(character);
        }
        if (character.leftHand != null && character.leftHand != character.rightHand && character.leftHand.isDisarmed)
        {
            character.leftHand.isDisarmed = false;
            character.leftHand.AddStats(character);
        }
        character.RecalculateStats();
    }

    /// <summary>
    /// Adds a value to the character's stats depending on the effect
    /// </summary>
    private static void AddStats(Character character, BuffEffect effect)
    {
        // An effect whose effectValue is 0 applies nothing at all. This includes cases that only
        // read modifier, such as Defense or Stun, and no message is shown.
        if (effect.effectValue == 0)
        {
            return;
        }
        //if it's a health or mana buff then first we change the stats, then the currently health/mana value of the character
        int hpChange = 0;
        int mpChange = 0;
        // Health and Mana are only collected into hpChange or mpChange here. They are added after
        // the maximums are recomputed below.
        switch (effect.type)
        {
            case BuffEffectType.MaxHealth:
                // MaxHealth raises endurance.modifier. The new maximum comes from
                // endurance.GetHealth() after the switch.
                character.endurance.modifier += effect.effectValue;
                break;
            case BuffEffectType.Health:
                hpChange += effect.effectValue;
                break;
            case BuffEffectType.Mana:
                mpChange += effect.effectValue;
                break;
            case BuffEffectType.Strength:
                // skillName must not be null, because Contains is called on it. Potion effects
                // record their amount in the single potStatIncrValue field, which holds only the
                // latest potion's value. RemoveStats subtracts whatever that field holds when the
                // potion is removed.
                if (effect.skillName.Contains("Potion of"))
                {
                    character.potStatIncrValue = effect.effectValue;
                    character.strength.initial += character.potStatIncrValue;
                }
                else
                {
                    character.strength.initial += effect.effectValue;
                }
                break;
            case BuffEffectType.Intellect:
                if (effect.skillName.Contains("Potion of"))
                {
                    character.potStatIncrValue = effect.effectValue;
                    character.intellect.initial += character.potStatIncrValue;
                }
                else
                {
                    character.intellect.initial += effect.effectValue;
                }
                break;
            case BuffEffectType.Agility:
                if (effect.skillName.Contains("Potion of"))
                {
                    character.potStatIncrValue = effect.effectValue;
                    character.agility.initial += character.potStatIncrValue;
                }
                else
                {
                    character.agility.initial += effect.effectValue;
                }
                break;
            case BuffEffectType.Luck:
                // Luck and Crit change the current value, not the initial one.
                character.luck.current += effect.effectValue;
                break;
            case BuffEffectType.Endurance:
                if (effect.skillName.Contains("Potion of"))
                {
                    character.potStatIncrValue = effect.effectValue;
                    character.endurance.initial += character.potStatIncrValue;
                }
                else
                {
                    character.endurance.initial += effect.effectValue;
                }
                break;
            case BuffEffectType.Defense:
                // Percentage-style stats take modifier as a fraction. For example, a modifier of
                // 0.15 adds 15 to defense.modifier.
                character.defense.modifier += effect.modifier * 100f;
                break;
            case BuffEffectType.AirResist:
                character.airResist.modifier += effect.modifier * 100f;
                break;
            case BuffEffectType.EarthResist:
                character.earthResist.modifier += effect.modifier * 100f;
                break;
            case BuffEffectType.VoidResist:
                character.voidResist.modifier += effect.modifier * 100f;
                break;
            case BuffEffectType.FireResist:
                character.fireResist.modifier += effect.modifier * 100f;
                break;
            case BuffEffectType.WaterResist:
                character.waterResist.modifier += effect.modifier * 100f;
                break;
            case BuffEffectType.Crit:
                character.crit.current += effect.effectValue;
                break;
            case BuffEffectType.Dodge:
                character.dodge.modifier += effect.modifier * 100f;
                break;
            // LevelUp and Experience have no case in RemoveStats, so these gains stay after the
            // effect ends.
            case BuffEffectType.LevelUp:
                character.level += effect.effectValue;
                break;
            case BuffEffectType.Experience:
                character.experience += effect.effectValue;
                break;
            case BuffEffectType.Stun:
                // Stun here clears the remaining movement and sets OffensiveAction. It does not
                // add a Stun status; the Stun handler does that.
                character.distanceLeft = 0;
                character.OffensiveAction = true;
                break;

            case BuffEffectType.AgroRadius:
                // The cast truncates toward zero, so a modifier of 2.7 shrinks both combat ranges
                // by 2. RemoveStats adds back the same truncated amount.
                character.behavior.enterCombatRange -= (int)effect.modifier;
                character.behavior.endCombatRange -= (int)effect.modifier;
                break;
            case BuffEffectType.Immobilize:
                character.distanceLeft = 0;
                break;
            case BuffEffectType.AllResist:
                character.airResist.modifier += effect.modifier * 100f;
                character.earthResist.modifier += effect.modifier * 100f;
                character.voidResist.modifier += effect.modifier * 100f;
                character.fireResist.modifier += effect.modifier * 100f;
                character.waterResist.modifier += effect.modifier * 100f;
                break;
        }
        // Maximums are recomputed for every effect type, because stat cases above may have changed
        // endurance or intellect.
        character.health.max = character.endurance.GetHealth();
        character.mana.max = character.intellect.GetMana();

        //change the current values
        character.health.current += hpChange;
        character.mana.current += mpChange;
        //indicators
        if(character == Global.player || (character.behavior is SummonBehaviour && ((SummonBehaviour)character.behavior).master is Player))
        {
            if(hpChange < 0)
            {
                Global.player.receivedDamageFromMonster = true;
                Global.player.receivedDamageInDungen = true;
            }
        }
        // Counts kills by element only for a Monster that ends at or below zero health with a
        // Player as the source. Nature damage goes to the earth counter. damageData is read only
        // after the first two conditions pass.
        if (character.health.current <= 0 && character is Monster && effect.damageData.sourceCharacter is Player)
        {
            if(effect.damageData.elementType == ElementType.Air)
            {
                Global.player.enemiesDefetedWithAirDamage++;
            }
            if(effect.damageData.elementType == ElementType.Nature)
            {
                Global.player.enemiesDefetedWithEarthDamage++;
            }
            if(effect.damageData.elementType == ElementType.Fire)
            {
                Global.player.enemiesDefetedWithFireDamage++;
            }
            if(effect.damageData.elementType == ElementType.Water)
            {
                Global.player.enemiesDefetedWithWaterDamage++;
            }
            if(effect.damageData.elementType == ElementType.Void)
            {
                Global.player.enemiesDefetedWithVoidDamage++;
            }
            if(effect.damageData.elementType == ElementType.Physical)
            {
                Global.player.enemiesDefetedWithPhysicalDamage++;
            }
        }

        // Sets the no-damage kill flag on any monster death while receivedDamageFromMonster is
        // still false, except for deaths from the floor.
        if(character.health.current <= 0 && character is Monster && !Global.player.receivedDamageFromMonster && !character.diedFromFloor)
        {
            Global.player.defeatedEnemyWithoutTakingDamage = true;
        }

        // Reports a trap death only when the player dies from an effect whose skill carries the
        // Trap skill type.
        if(character.health.current <= 0 && character == Global.player && effect.damageData.skill != null && effect.damageData.skill.skillTypes.Contains(SkillType.Trap))
        {
            AchievementsController.inst.DiedFromTraps();
        }
        // Counts a kill for the player's minions when the source's behaviour is a SummonBehaviour
        // mastered by Global.player.
        if(character.health.current <= 0 && character is Monster && effect.damageData.sourceCharacter != null && effect.damageData.sourceCharacter.behavior is SummonBehaviour && ((SummonBehaviour)effect.damageData.sourceCharacter.behavior).master == Global.player)
        {
            Global.player.defetedEnemyByMinion++;
        }

        // Icon choice: first the effect's name, then for auto attacks the source's right-hand
        // element or the monster's equipped item element, and finally the effect's element type if
        // nothing has been found.
        Sprite buffIcon = ResourceManager.GetObject<Sprite>(effect.getEffectName);
        if (effect.effectSource == BuffEffectSource.Attack && effect.damageData.skillName == "Auto Attack")
        {
            // For Attack effects from "Auto Attack", damageData and its sourceCharacter must be
            // non-null, because they are dereferenced here without a check.
            if (effect.damageData.sourceCharacter.rightHand != null)
                buffIcon = ResourceManager.GetObject<Sprite>(effect.damageData.sourceCharacter.rightHand.elementType.ToString());
            else if (effect.damageData.sourceCharacter is Monster && effect.damageData.sourceCharacter.equipedItems != null)
                buffIcon = ResourceManager.GetObject<Sprite>(effect.damageData.sourceCharacter.equipedItems.elementType.ToString());
        }
        if (buffIcon == null)
            buffIcon = ResourceManager.GetObject<Sprite>(effect.elementType.ToString());

        // add message
        if ((effect.message == "Potion" || effect.message == "Food") && effect.type == BuffEffectType.Health)
        {
            character.floatingText.AddMessage(character, hpChange.ToString() + " HP", new Color32(178, 20, 0, 0), true);
        }
        else if ((effect.message == "Potion" || effect.message == "Food") && effect.type == BuffEffectType.Mana)
        {
            character.floatingText.AddMessage(character, mpChange.ToString() + " MP", Color.blue, true);
        }
        else if (effect.effectValue != 0 && effect.isHarmful)
        {
            // Harmful effects show their value with the chosen icon. The last argument is 0.2
            // instead of 0 when the source character has dual wield.
            character.floatingText.AddMessage(character, effect.effectValue.ToString(), new Color(0.691f, 0f, 0f, 1f), true, buffIcon, effect.damageData != null && effect.damageData.sourceCharacter != null && effect.damageData.sourceCharacter.hasDualWield ? 0.2f : 0f);
        }
        else if (effect.isHarmful)
        {
            character.floatingText.AddMessage(character, string.Empty, new Color(0.691f, 0f, 0f, 1f), true, buffIcon);
        }
    }

    /// <summary>
    /// Removes a value from the character's stats depending on the effect
    /// </summary>
    private static void RemoveStats(Character character, BuffEffect effect)
    {
        // Mirrors AddStats, including returning early on a zero effectValue, so an effect added
        // with value 0 is also removed as a no-op.
        if (effect.effectValue == 0)
        {
            return;
        }

        switch (effect.type)
        {
            case BuffEffectType.MaxHealth:
                character.endurance.modifier -= effect.effectValue;
                // Scales current health down by the same factor the buff applied. For example, 120
                // current health with a modifier of 0.2 becomes RoundToInt(120 / 1.2) = 100.
                character.health.current = Mathf.RoundToInt(character.health.current * 1 / (1 + effect.modifier));
                break;
            case BuffEffectType.Health:
                // Health and Mana subtract the amount that was granted, so current values can drop
                // this way when the effect expires.
                character.health.current -= effect.effectValue;
                break;
            case BuffEffectType.Mana:
                character.mana.current -= effect.effectValue;
                break;
            case BuffEffectType.Strength:
                if (effect.skillName.Contains("Potion of"))
                    character.strength.initial -= character.potStatIncrValue;
                else
                    character.strength.initial -= effect.effectValue;
                break;
            case BuffEffectType.Intellect:
                if (effect.skillName.Contains("Potion of"))
                    character.intellect.initial -= character.potStatIncrValue;
                else
                    character.intellect.initial -= effect.effectValue;
                break;
            case BuffEffectType.Agility:
                if (effect.skillName.Contains("Potion of"))
                    character.agility.initial -= character.potStatIncrValue;
                else
                    character.agility.initial -= effect.effectValue;
                break;
            case BuffEffectType.Luck:
                character.luck.current -= effect.effectValue;
                break;
            case BuffEffectType.Endurance:
                if (effect.skillName.Contains("Potion of"))
                    character.endurance.initial -= character.potStatIncrValue;
                else
                    character.endurance.initial -= effect.effectValue;
                break;
            case BuffEffectType.Defense:
                character.defense.modifier -= effect.modifier * 100f;
                break;
            case BuffEffectType.Crit:
                character.crit.current -= effect.effectValue;
                break;
            case BuffEffectType.Dodge:
                character.dodge.modifier -= effect.modifier * 100f;
                break;
            case BuffEffectType.AirResist:
                character.airResist.modifier -= effect.modifier * 100f;
                break;
            case BuffEffectType.EarthResist:
                character.earthResist.modifier -= effect.modifier * 100f;
                break;
            case BuffEffectType.VoidResist:
                character.voidResist.modifier -= effect.modifier * 100f;
                break;
            case BuffEffectType.FireResist:
                character.fireResist.modifier -= effect.modifier * 100f;
                break;
            case BuffEffectType.WaterResist:
                character.waterResist.modifier -= effect.modifier * 100f;
                break;

            // Adds back the same truncated amount that AddStats subtracted from both combat
            // ranges.
            case BuffEffectType.AgroRadius:
                character.behavior.enterCombatRange += (int)effect.modifier;
                character.behavior.endCombatRange += (int)effect.modifier;
                break;
            case BuffEffectType.AllResist:
                character.airResist.modifier -= effect.modifier * 100f;
                character.earthResist.modifier -= effect.modifier * 100f;
                character.voidResist.modifier -= effect.modifier * 100f;
                character.fireResist.modifier -= effect.modifier * 100f;
                character.waterResist.modifier -= effect.modifier * 100f;
                break;

        }

        // Saves current health before max is reassigned and writes it back afterwards, so the
        // value computed above survives whatever updating max does to it. Mana is handled the same
        // way.
        int hp = character.health.current;
        character.health.max = character.endurance.GetHealth();
        character.health.current = hp;

        int mp = character.mana.current;
        character.mana.max = character.intellect.GetMana();
        character.mana.current = mp;
    }

    private static void StatsDebuff(Character character, BuffEffect effect)
    {
        // Each stat loses RoundToInt(modifier × initial), with a minimum of 1. For example, a
        // modifier of 0.1 on initial 14 rounds 1.4 to 1, and on initial 3 it rounds 0.3 to 0,
        // which is then raised to 1.
        character.strength.current -= Mathf.RoundToInt(effect.modifier * character.strength.initial) < 1 ? 1 : Mathf.RoundToInt(effect.modifier * character.strength.initial);
        character.intellect.current -= Mathf.RoundToInt(effect.modifier * character.intellect.initial) < 1 ? 1 : Mathf.RoundToInt(effect.modifier * character.intellect.initial);
        character.agility.current -= Mathf.RoundToInt(effect.modifier * character.agility.initial) < 1 ? 1 : Mathf.RoundToInt(effect.modifier * character.agility.initial);
        character.endurance.current -= Mathf.RoundToInt(effect.modifier * character.endurance.initial) < 1 ? 1 : Mathf.RoundToInt(effect.modifier * character.endurance.initial);
    }

    private static void RemoveStatsDebuff(Character character, BuffEffect effect)
    {
        // Restores an amount recomputed from the initial value at removal time. This matches what
        // StatsDebuff took away only if initial has not changed in between.
        character.strength.current += Mathf.RoundToInt(effect.modifier * character.strength.initial) < 1 ? 1 : Mathf.RoundToInt(effect.modifier * character.strength.initial);
        character.intellect.current += Mathf.RoundToInt(effect.modifier * character.intellect.initial) < 1 ? 1 : Mathf.RoundToInt(effect.modifier * character.intellect.initial);
        character.agility.current += Mathf.RoundToInt(effect.modifier * character.agility.initial) < 1 ? 1 : Mathf.RoundToInt(effect.modifier * character.agility.initial);
        character.endurance.current += Mathf.RoundToInt(effect.modifier * character.endurance.initial) < 1 ? 1 : Mathf.RoundToInt(effect.modifier * character.endurance.initial);
    }


    /// <summary>
    /// Adds a value to the character's stats depending on the effect
    /// </summary>
    private static void AddModifier(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.DamageModifier:
                // The bonus is RoundToInt(current damage × modifier), with a minimum of 1. For
                // example, damage 40 with a modifier of 0.25 gives 10.
                int modifier = Mathf.RoundToInt(character.GetDamage().damageValue * effect.modifier) > 0 ? Mathf.RoundToInt(character.GetDamage().damageValue * effect.modifier) : 1;
                // Stores the computed bonus on the effect, so RemoveModifier subtracts exactly
                // this amount even if the character's damage changes later.
                effect.effectValue = modifier;
                character.damageModifier += modifier;
                break;
        }
    }

    private static void AddIgnore(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.IgnoreArmor:
                // The armour-ignore fraction becomes percentage points. For example, 0.3 adds 30
                // to defense.ignore.
                character.defense.ignore += effect.modifier * 100f;
                break;
        }
    }

    private static void RemoveIgnore(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.IgnoreArmor:
                character.defense.ignore -= effect.modifier * 100f;
                break;
        }
    }

    /// <summary>
    /// Removes a value from the character's stats depending on the effect
    /// </summary>
    private static void RemoveModifier(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.DamageModifier:
                // Reads the amount stored on the effect when it was applied.
                int modifier = effect.effectValue;
                // effectValue must not be changed between apply and remove, or the damage modifier
                // will not return to its previous value.
                character.damageModifier -= modifier;
                break;
        }
    }

    private static void Stun(Character character, BuffEffect effect)
    {
        // Statuses are a list, so stacked Stun effects add duplicate entries. Each RemoveStun
        // removes one entry, so every Stun needs its own remove.
        character.characterStatus.Add(CharacterStatus.Stun);
    }

    private static void RemoveStun(Character character, BuffEffect effect)
    {
        // Removes only the first Stun entry found. If there is none, it does nothing.
        for (int i = 0; i < character.characterStatus.Count; i++)
        {
            if (character.characterStatus[i] == CharacterStatus.Stun)
            {
                character.characterStatus.RemoveAt(i);
                break;
            }
        }
    }


    private static void AddSlow(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.Slow:
                // Reduces movement by the truncated modifier, with a floor of 1. For example,
                // maxDistance 3 with modifier 5 becomes 1.
                if (character.maxDistance - (int)effect.modifier < 1)
                {
                    character.maxDistance = 1;
                }
                else
                {
                    character.maxDistance -= (int)effect.modifier;
                }

                // Refills remaining movement to the new maximum only when some is left, so a
                // character that has already spent all its movement stays at 0.
                if (character.distanceLeft > 0)
                {
                    character.distanceLeft = character.maxDistance;
                }
                break;
        }
    }

    private static void RemoveSlow(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.Slow:
                // Resets to initialMaxDistance rather than adding the slow amount back, so any
                // other change made to maxDistance since is discarded too.
                character.maxDistance = character.initialMaxDistance;

                if (character.distanceLeft > 0)
                {
                    character.distanceLeft = character.maxDistance;
                }
                break;
        }
    }

    private static void Immobilize(Character character, BuffEffect effect)
    {
        // Adds one Immobilized entry. RemoveImmobilize removes one matching entry.
        character.characterStatus.Add(CharacterStatus.Immobilized);
    }

    private static void RemoveImmobilize(Character character, BuffEffect effect)
    {
        for (int i = 0; i < character.characterStatus.Count; i++)
        {
            if (character.characterStatus[i] == CharacterStatus.Immobilized)
            {
                character.characterStatus.RemoveAt(i);
                // For the web-shot skills, it also destroys every active child transform named
                // "WebShot" under the character's chip. Unity performs Destroy at the end of the
                // frame.
                if (effect.skillName == "Web Shot" || effect.skillName == "Acid Web Shot")
                {
                    Transform[] children = character.chip.gameObject.GetComponentsInChildren<Transform>();
                    for (int t = 0; t < children.Length; t++)
                    {
                        if (children[t].name == "WebShot")
                        {
                            GameObject.Destroy(children[t].gameObject);
                        }
                    }
                }
                break;
            }
        }
    }

    private static void ThornDefense(Character character, BuffEffect effect)
    {
        // Adds one ThornDefense entry. The remove handler takes away one matching entry.
        character.characterStatus.Add(CharacterStatus.ThornDefense);
    }

    private static void RemoveThornDefense(Character character, BuffEffect effect)
    {
        for (int i = 0; i < character.characterStatus.Count; i++)
        {
            if (character.characterStatus[i] == CharacterStatus.ThornDefense)
            {
                character.characterStatus.RemoveAt(i);
                break;
            }
        }
    }

    private static void AddPossession(Character character, BuffEffect effect)
    {
        // Stores the current behaviour in effect.parameters, so RemovePossession can restore it
        // from the same effect.
        character.characterStatus.Add(CharacterStatus.Possession);
        List<BaseBehavior> parameters = new List<BaseBehavior>();
        parameters.Add(character.behavior);
        effect.parameters = parameters.ToArray();
        // The arguments are evaluated before the assignment, so the new SummonBehaviour gets the
        // old behaviour's master. Control passes to the source character for intitialDuration.
        character.behavior = new SummonBehaviour(effect.damageData.sourceCharacter, character, effect.intitialDuration, true, character.behavior.master);
        // The possessed character takes on the source's entity type while possessed.
        character.entityType = effect.damageData.sourceCharacter.entityType;
    }

    private static void RemovePossession(Character character, BuffEffect effect)
    {
        for (int i = 0; i < character.characterStatus.Count; i++)
        {
            if (character.characterStatus[i] == CharacterStatus.Possession)
            {
                character.characterStatus.RemoveAt(i);
                if (effect.parameters != null)
                {
                    // Restores the last stored behaviour and always sets the entity type to NPC.
                    // If parameters is null, the status is removed but the SummonBehaviour stays.
                    character.behavior = effect.parameters[effect.parameters.Length - 1] as BaseBehavior;
                    character.entityType = DynamicEntityType.NPC;
                }
                break;
            }
        }
    }

    private static void Silence(Character character, BuffEffect effect)
    {
        // Adds one Silence entry. Each remove takes away one matching entry.
        character.characterStatus.Add(CharacterStatus.Silence);
    }

    private static void RemoveSilence(Character character, BuffEffect effect)
    {
        for (int i = 0; i < character.characterStatus.Count; i++)
        {
            if (character.characterStatus[i] == CharacterStatus.Silence)
            {
                character.characterStatus.RemoveAt(i);
                break;
            }
        }
    }

    private static void ManaSilence(Character character, BuffEffect effect)
    {
        // Adds one ManaSilence entry. It is kept separate from the Silence entry.
        character.characterStatus.Add(CharacterStatus.ManaSilence);
    }

    private static void RemoveManaSilence(Character character, BuffEffect effect)
    {
        for (int i = 0; i < character.characterStatus.Count; i++)
        {
            if (character.characterStatus[i] == CharacterStatus.ManaSilence)
            {
                character.characterStatus.RemoveAt(i);
                break;
            }
        }
    }

    private static void AddFear(Character character, BuffEffect effect)
    {
        // Adds one Fear entry. RemoveFear removes a single occurrence.
        character.characterStatus.Add(CharacterStatus.Fear);
    }

    private static void RemoveFear(Character character, BuffEffect effect)
    {
        for (int i = 0; i < character.characterStatus.Count; i++)
        {
            if (character.characterStatus[i] == CharacterStatus.Fear)
            {
                character.characterStatus.RemoveAt(i);
                break;
            }
        }
    }

    private static void Drain(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.Mana:
                // Moves a truncated fraction of the target's current mana to the source. For
                // example, 50 mana with a modifier of 0.3 moves 15. Only the Mana type does
                // anything.
                int drainValue = (int)(character.mana.current * effect.modifier);
                character.mana.current -= drainValue;
                effect.damageData.sourceCharacter.mana.current += drainValue;
                break;
        }
    }

    private static void Cleanse(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.Cleanse:
                for (int i = 0; i < character.buffs.Count; i++)
                {
                    // Ends the matching buffs by setting their duration to 0. It calls none of
                    // their remove handlers itself.
                    if (character.buffs[i].applyEffectName == "Immobilize" || character.buffs[i].applyEffectName == "AddSlow" || character.buffs[i].applyEffectName == "Stun")
                    {
                        character.buffs[i].duration = 0;
                    }
                }
                // Removes one occurrence of each crowd-control status directly. List.Remove drops
                // only the first matching entry.
                if (character.characterStatus.Contains(CharacterStatus.Immobilized))
                {
                    character.characterStatus.Remove(CharacterStatus.Immobilized);
                }
                if (character.characterStatus.Contains(CharacterStatus.Slow))
                {
                    character.characterStatus.Remove(CharacterStatus.Slow);
                }
                if (character.characterStatus.Contains(CharacterStatus.Stun))
                {
                    character.characterStatus.Remove(CharacterStatus.Stun);
                }
                break;
        }
    }

    private static void Experience(Character character, BuffEffect effect)
    {
        // Always changes Global.player's experience multiplier, whatever character is passed in.
        Global.player.experienceMultiplayer += effect.modifier;
    }

    private static void RemoveExperience(Character character, BuffEffect effect)
    {
        Global.player.experienceMultiplayer -= effect.modifier;
        // The multiplier never falls below 1. For example, 1.5 minus 0.8 would be 0.7, which is
        // raised to 1.
        if (Global.player.experienceMultiplayer < 1f)
            Global.player.experienceMultiplayer = 1f;
    }

    private static void Gold(Character character, BuffEffect effect)
    {
        // Scales gold only in unopened loot objects that exist at the moment of applying. The
        // global:: prefix is needed because this method's own name, Gold, hides the Gold item
        // type.
        LootObjectScript[] loots = GameObject.FindObjectsOfType<LootObjectScript>();
        for (int j = 0; j < loots.Length; j++)
        {
            if (!loots[j].chestOpened)
            {
                for (int i = 0; i < loots[j].items.Count; i++)
                {
                    if (loots[j].items[i] is global::Gold)
                    {
                        loots[j].items[i].itemValue = Mathf.RoundToInt(effect.modifier * loots[j].items[i].itemValue);
                    }
                }
            }
        }
    }

    private static void RemoveGold(Character character, BuffEffect effect)
    {
        LootObjectScript[] loots = GameObject.FindObjectsOfType<LootObjectScript>();
        for (int j = 0; j < loots.Length; j++)
        {
            if (!loots[j].chestOpened)
            {
                for (int i = 0; i < loots[j].items.Count; i++)
                {
                    if (loots[j].items[i] is global::Gold)
                    {
                        // Divides by the same modifier, rounding each value again. Loot created or
                        // opened after the effect was applied is treated differently from the loot
                        // scaled then.
                        loots[j].items[i].itemValue = Mathf.RoundToInt(loots[j].items[i].itemValue / effect.modifier);
                    }
                }
            }
        }
    }

    private static void RestrictConsume(Character character, BuffEffect effect)
    {
        // RestrictConsume and IncreaseConsume both add to the same consumableReduce field, and
        // both subtract the same modifier on removal.
        Global.player.consumableReduce += effect.modifier;
    }

    private static void RemoveRestrictConsume(Character character, BuffEffect effect)
    {
        Global.player.consumableReduce -= effect.modifier;
    }

    private static void IncreaseConsume(Character character, BuffEffect effect)
    {
        Global.player.consumableReduce += effect.modifier;
    }

    private static void RemoveIncreaseConsume(Character character, BuffEffect effect)
    {
        Global.player.consumableReduce -= effect.modifier;
    }

    private static void RegenHPAfterKillEnemy(Character character, BuffEffect effect)
    {
        // Sets the value only while it is 0, so a second stacked effect adds nothing. The remove
        // handler clears it to 0 regardless.
        if (Global.player.regeneratesHealthWhenDefeatingEnemyByValue == 0f)
        {
            Global.player.regeneratesHealthWhenDefeatingEnemyByValue += effect.modifier;
        }
    }

    private static void RemoveRegenHPAfterKillEnemy(Character character, BuffEffect effect)
    {
        Global.player.regeneratesHealthWhenDefeatingEnemyByValue = 0f;
    }

    private static void NotConsumeSkillManaAbility(Character character, BuffEffect effect)
    {
        // Stacked effects add their modifiers together, but removing any one of them resets the
        // whole chance to 0.
        Global.player.chanceNotConsumeSkillManaAbilityValue += effect.modifier;
    }

    private static void RemoveNotConsumeSkillManaAbility(Character character, BuffEffect effect)
    {
        Global.player.chanceNotConsumeSkillManaAbilityValue = 0f;
    }

    private static void DeflectEnemyAttackAbility(Character character, BuffEffect effect)
    {
        // Adds to the deflect chance. Removing any one effect clears the total to 0.
        Global.player.deflectEnemyAttackAbilityChance += effect.modifier;
    }

    private static void RemoveDeflectEnemyAttackAbility(Character character, BuffEffect effect)
    {
        Global.player.deflectEnemyAttackAbilityChance = 0f;
    }

    private static void SlowEquipmentBreakingAbility(Character character, BuffEffect effect)
    {
        // Adds to the equipment-breaking chance. The remove handler resets the total to 0 rather
        // than subtracting.
        Global.player.slowEquipmentBreakingAbilityChance += effect.modifier;
    }

    private static void RemoveSlowEquipmentBreakingAbility(Character character, BuffEffect effect)
    {
        Global.player.slowEquipmentBreakingAbilityChance = 0f;
    }

    private static void IncreaseDamageAbility(Character character, BuffEffect effect)
    {
        // Unlike the neighbouring abilities, removal subtracts this effect's modifier, so stacked
        // effects come off one at a time.
        Global.player.increaseDamageAbilityValue += effect.modifier;
    }

    private static void RemoveIncreaseDamageAbility(Character character, BuffEffect effect)
    {
        Global.player.increaseDamageAbilityValue -= effect.modifier;
    }

    private static void RegenMPAfterKillEnemy(Character character, BuffEffect effect)
    {
        // Works like the health version: it is set only while 0, and it is cleared to 0 on
        // removal.
        if (Global.player.regeneratesManaWhenDefeatingEnemyByValue == 0f)
        {
            Global.player.regeneratesManaWhenDefeatingEnemyByValue += effect.modifier;
        }
    }

    private static void RemoveRegenMPAfterKillEnemy(Character character, BuffEffect effect)
    {
        Global.player.regeneratesManaWhenDefeatingEnemyByValue = 0f;
    }

    private static void MovementIncrease(Character character, BuffEffect effect)
    {
        // Raises the movement cap by the truncated modifier without touching distanceLeft. The new
        // cap shows up the next time movement is refilled.
        character.maxDistance += (int)effect.modifier;
    }

    private static void RemoveMovementIncrease(Character character, BuffEffect effect)
    {
        // For example, a cap of 6 with modifier 2 drops back to 4. A result of 0 or less becomes
        // 1, and distanceLeft is then always refilled to the cap.
        character.maxDistance -= (int)effect.modifier;
        if (character.maxDistance <= 0)
        {
            character.maxDistance = 1;
        }
        character.distanceLeft = character.maxDistance;
    }

    private static void AddReflectSpell(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.ReflectSpell:
                // Adds modifier × 100 plus 1. For example, a modifier of 0.2 adds 21 to
                // reflectChance, and removal subtracts the same 21.
                character.reflectChance += effect.modifier * 100f + 1f;
                break;
        }
    }

    private static void RemoveReflectSpell(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.ReflectSpell:
                character.reflectChance -= effect.modifier * 100f + 1f;
                // Removing any reflect effect also resets reflectCount to 0.
                character.reflectCount = 0;
                break;
        }
    }

    private static void Consume(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.Mana:
                // Takes a truncated fraction of the maximum, not the current value. For example,
                // 80 maximum mana with a modifier of 0.15 costs 12.
                int mp = (int)(character.mana.max * effect.modifier);
                character.mana.current -= mp;
                break;

            case BuffEffectType.Health:
                int hp = (int)(character.health.max * effect.modifier);
                character.health.current -= hp;
                break;
        }
    }

    private static void Gain(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.Health:
                // Gain heals the source character, not the target, by a fraction of the source's
                // own maximum. damageData.sourceCharacter must be set.
                int hp = (int)(effect.damageData.sourceCharacter.health.max * effect.modifier);
                effect.damageData.sourceCharacter.health.current += hp;
                break;

            case BuffEffectType.Mana:
                int mp = (int)(effect.damageData.sourceCharacter.mana.max * effect.modifier);
                effect.damageData.sourceCharacter.mana.current += mp;
                break;
        }
    }

    private static void RestrictHeal(Character character, BuffEffect effect)
    {
        // Adds one RestrictHeal entry. The remove handler takes away one matching entry.
        character.characterStatus.Add(CharacterStatus.RestrictHeal);
    }

    private static void RemoveRestrictHeal(Character character, BuffEffect effect)
    {
        for (int i = 0; i < character.characterStatus.Count; i++)
        {
            if (character.characterStatus[i] == CharacterStatus.RestrictHeal)
            {
                character.characterStatus.RemoveAt(i);
                break;
            }
        }
    }

    private static void AddCritDamageModifier(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.CritDamage:
                // The crit damage bonus is added as a plain fraction, without the × 100 scaling
                // used for resistances.
                character.critDamageModifier += effect.modifier;
                break;
        }
    }

    private static void RemoveCritDamageModifier(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.CritDamage:
                character.critDamageModifier -= effect.modifier;
                break;
        }
    }

    private static void AddCrystalBuff(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.DamageModifier:
                // Listens for the DamageModifier type but changes crystalBuffModifier, leaving the
                // damageModifier used by AddModifier alone.
                character.crystalBuffModifier += effect.modifier;
                break;
        }
    }

    private static void RemoveCrystalBuff(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.DamageModifier:
                character.crystalBuffModifier -= effect.modifier;
                break;
        }
    }

    private static void AddRegenerate(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.Regenerate:
                // Restores a truncated share of maximum health spread over the initial duration.
                // For example, maximum 100 with modifier 0.5 and duration 5 restores 10 per call.
                int hp = (int)(character.health.max * effect.modifier / effect.intitialDuration);
                character.health.current += hp;
                break;
        }
    }
    private static void AddFreezing(Character character, BuffEffect effect)
    {
        // Adds one Freezing entry. RemoveFreezing checks for it.
        character.characterStatus.Add(CharacterStatus.Freezing);
    }

    private static void RemoveFreezing(Character character, BuffEffect effect)
    {
        if (character.characterStatus.Contains(CharacterStatus.Freezing))
        {
            // When a Freezing entry is present, it runs FreezeToDeathAction immediately and also
            // adds it to the character's actions. The Freezing entry itself is not removed here.
            FreezeToDeathAction freeze = new FreezeToDeathAction(character, null);
            freeze.Execute();
            character.AddAction(freeze);
        }
    }

    private static void AddIncreasedDmgTaken(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.IncreasedDmgTaken:
                // Adds to increasedDmgTaken. The remove handler subtracts the same modifier, so
                // stacked effects come off one at a time.
                character.increasedDmgTaken += effect.modifier;
                break;
        }
    }

    private static void RemoveIncreasedDmgTaken(Character character, BuffEffect effect)
    {
        switch (effect.type)
        {
            case BuffEffectType.IncreasedDmgTaken:
                character.increasedDmgTaken -= effect.modifier;
                break;
        }
    }
}
