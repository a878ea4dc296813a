/*
 * Builds gem abilities. The two-argument constructor rolls a random strength for the chosen
 * ability type and wraps it in a BuffEffect with source Gem, a localized message and named apply,
 * update or remove hooks. EnableAbility hands that buff to the character. DisableAbility strips
 * every gem-sourced buff from the character and refreshes the action bar. Subclasses use the
 * parameterless constructor and override both methods to change game state directly instead of
 * going through a buff.
 */
using UnityEngine;
using System;

public class BaseAbility {

    /// <summary>
    /// Set by subclass constructors; the typed constructor leaves it unset.
    /// </summary>
    public string description;
    public AbilityType abilityType;
    /// <summary>
    /// Rolled strength as a fraction, e.g. 0.37 for a 37% roll; it stays 0 for the movement case
    /// and for types with no case.
    /// </summary>
    private float rnd;
    /// <summary>
    /// Inclusive percent bounds for the roll in each case.
    /// </summary>
    private int rndMin,
                rndMax;

    /// <summary>
    /// Stays null when the type has no case in the switch, and EnableAbility then passes null to
    /// AddBuff.
    /// </summary>
    public BuffEffect buff = null;

    /// <summary>
    /// Used by the subclasses, which set their own description and replace the enable and disable
    /// logic.
    /// </summary>
    public BaseAbility()
    {
    }
    
    /// <summary>
    /// gemElementType is read only by the IncreaseDamageAbility message.
    /// </summary>
    public BaseAbility(AbilityType type, ElementType gemElementType)
    {
        this.abilityType = type;
        switch ( type ) 
        {
                case AbilityType.DoubleGoldAbility:
                        rndMin = 25;
                        rndMax = 50;
                        // Unity's integer Random.Range excludes its upper bound, hence rndMax + 1,
                        // so the roll is a whole percent from 25 to 50. Dividing by 100 gives a
                        // fraction such as 0.42, and the message shows rnd*100f, i.e. 42.
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        // Every gem buff in this switch uses the name "Gem", element Air, source
                        // Gem and a duration of Int32.MaxValue-1. Only the modifier, effect type
                        // and final string differ from case to case.
                        buff = new BuffEffect("Gem", rnd, BuffEffectType.Gold, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "BuffGold");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Gold"), rnd*100f);
                        // The apply hook is the effect type's name and the remove hook is that
                        // name with a Remove prefix, e.g. Gold and RemoveGold.
                        buff.applyEffectName = BuffEffectType.Gold.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.Gold.ToString();
                break;
                case AbilityType.IncreaseExperienceAbility:
                        rndMin = 5;
                        rndMax = 25;
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        buff = new BuffEffect("Gem", rnd, BuffEffectType.Experience, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "XP");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Exp"), rnd*100f);
                        buff.applyEffectName = BuffEffectType.Experience.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.Experience.ToString();
                break;
                case AbilityType.IncreaseMovementDistanceAbility:
                        // No roll here: the modifier is a fixed 1, cast to int for the message.
                        buff = new BuffEffect("Gem", 1, BuffEffectType.MovementIncrease, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "Foot");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Move"), (int)buff.modifier);
                        buff.applyEffectName = BuffEffectType.MovementIncrease.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.MovementIncrease.ToString();
                break;
                case AbilityType.IncreaseConsumablesEffectAbility:
                        rndMin = 10;
                        rndMax = 20;
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        buff = new BuffEffect("Gem", rnd, BuffEffectType.IncreaseConsume, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "Potions");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Increase Consume"), rnd*100f);
                        buff.applyEffectName = BuffEffectType.IncreaseConsume.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.IncreaseConsume.ToString();
                break;
                // The two after-kill regeneration cases also set updateEffectName; no other case
                // does.
                case AbilityType.RegenerateHealtAfterKillEnemy:
                        rndMin = 5;
                        rndMax = 10;
                        // The roll is 5 to 10 percent, e.g. 0.07.
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        buff = new BuffEffect("Gem", rnd, BuffEffectType.RegenHPAfterKillEnemy, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "KillRegenHP");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem HP After Kill"), rnd*100f);
                        buff.applyEffectName = BuffEffectType.RegenHPAfterKillEnemy.ToString();
                        buff.updateEffectName = BuffEffectType.RegenHPAfterKillEnemy.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.RegenHPAfterKillEnemy.ToString();
                break;
                case AbilityType.RegenerateManaAfterKillEnemy:
                        rndMin = 5;
                        rndMax = 10;
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        buff = new BuffEffect("Gem", rnd, BuffEffectType.RegenMPAfterKillEnemy, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "KillRegenMP");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem MP After Kill"), rnd*100f);
                        buff.applyEffectName = BuffEffectType.RegenMPAfterKillEnemy.ToString();
                        buff.updateEffectName = BuffEffectType.RegenMPAfterKillEnemy.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.RegenMPAfterKillEnemy.ToString();
                break;
                case AbilityType.ChanceNotConsumeSkillManaAbility:
                        rndMin = 10;
                        rndMax = 20;
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        // This case, the deflect case and the equipment-breaking case store the
                        // modifier as a whole percent rather than a fraction, so a roll of 0.15
                        // becomes a modifier of 15.
                        buff = new BuffEffect("Gem", rnd*100f, BuffEffectType.ChanceNotConsumeSkillManaAbility, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "ConsumeManaAbility");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Chance Not Consume Mana Ability"), rnd*100f);
                        buff.applyEffectName = BuffEffectType.ChanceNotConsumeSkillManaAbility.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.ChanceNotConsumeSkillManaAbility.ToString();
                break;
                case AbilityType.DeflectEnemyAttackAbility:
                        rndMin = 5;
                        rndMax = 15;
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        buff = new BuffEffect("Gem", rnd*100f, BuffEffectType.DeflectEnemyAttackAbility, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "Deflects");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Deflect Enemy Attack Ability"), rnd*100f);
                        buff.applyEffectName = BuffEffectType.DeflectEnemyAttackAbility.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.DeflectEnemyAttackAbility.ToString();
                break;
                case AbilityType.SlowEquipmentBreakingAbility:
                        rndMin = 25;
                        rndMax = 50;
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        buff = new BuffEffect("Gem", rnd*100f, BuffEffectType.SlowEquipmentBreakingAbility, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "EquipmentBreaks");
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Slow Equipment Breaking Ability"), rnd*100f);
                        buff.applyEffectName = BuffEffectType.SlowEquipmentBreakingAbility.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.SlowEquipmentBreakingAbility.ToString();
                break;
                case AbilityType.IncreaseDamageAbility:
                        rndMin = 5;
                        rndMax = 10;
                        rnd = UnityEngine.Random.Range(rndMin, rndMax + 1) / 100f;
                        buff = new BuffEffect("Gem", rnd, BuffEffectType.IncreaseDamageAbility, ElementType.Air, BuffEffectSource.Gem, "Buff gained from Gem", Int32.MaxValue-1, false, false, null, null, "Power");
                    // This format takes two arguments: the gem's element first and the percentage
                    // second.
                    buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Increase Damage Ability"), gemElementType, rnd*100f);
                        buff.applyEffectName = BuffEffectType.IncreaseDamageAbility.ToString();
                        buff.removeEffectName = "Remove" + BuffEffectType.IncreaseDamageAbility.ToString();
                break;
        }
    }
	
    /// <summary>
    /// Adds the buff built by the constructor to the actor.
    /// </summary>
    public virtual void EnableAbility(Character actor)
    {
        actor.AddBuff(buff);
    }

    /// <summary>
    /// Removes every buff whose source is Gem, including buffs that other gem abilities added, not
    /// just this ability's own buff.
    /// </summary>
    public virtual void DisableAbility(Character actor)
    {
        for ( int i = 0; i < actor.buffs.Count; i++ ) 
        {
            if ( actor.buffs[i].effectSource == BuffEffectSource.Gem )
            {
                // The buff's remove hook runs on the actor before the entry leaves the list.
                actor.buffs[i].OnEffectRemove(actor);
                actor.buffs.RemoveAt(i);
                // RemoveAt shifts the next buff into index i, so stepping back keeps that buff
                // from being skipped.
                i--;
            }
        }
        // Refreshes the action bar's effect display after the buff list has changed.
        ActionBar.inst.UpdateEffects();
    }
}
