/*
 * Holds shared helpers for attack actions: short LeanTween hit animations, a per-axis direction
 * between the source and the target, combat-log text builders, and damage application that
 * includes dual-wield rolls. Every helper works on state inherited from BaseAction
 * (sourceCharacter, targetEntity, targetCharacter, questEntity, damageData, args, currentSkill)
 * rather than on its own copies. GetDirection produces the -1/0/1 values that HitAnimation
 * multiplies into its offsets and tilts. AddDamage and DualWieldCheck write into damageData, and
 * the log builders read damageData's isDodged, isCrit, skillName and effects[0]. The log builders
 * therefore describe whatever the damage step left in damageData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;


// ReSharper disable once InconsistentNaming
public class BaseAttackAction : BaseAction
{
    /// <summary>
    /// Both overloads pass their arguments unchanged to BaseAction; one takes a Character source
    /// and the other a QuestInteractableEntity source.
    /// </summary>
    public BaseAttackAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }
    public BaseAttackAction(QuestInteractableEntity source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }

    #region Getters

    /// <summary>
    /// Read-only access to the inherited cooldown field.
    /// </summary>
    public int GetCooldown
    {
        get { return cooldown; }
    }
    #endregion

    #region HelperMethods


    /// <summary>
    /// Knocks the target back for 0.15 s, then returns it over another 0.15 s. For directionX=1 and
    /// directionZ=-1 the offset is (0.25, 0.1, -0.25). A target other than the player is also
    /// tilted by subtracting (15, 0, 15) from its euler angles, and the second leg adds the same
    /// amount back.
    /// </summary>
    protected void HitAnimation(Character target, int directionX, int directionZ)
    {
        if (target == null)
        {
            return;
        }
        // The origins are stored before any tween starts so the final callback can put both
        // movables back exactly, whatever drift the relative moves leave. sourceCharacter is read
        // here without a null check, unlike target.
        Vector3[] movablePositions = new Vector3[2] {
            sourceCharacter.movableOriginPostion,
            target.movableOriginPostion
        };


        var tween =
            LeanTween.move(target.movable,
                target.movable.gameObject.transform.position + new Vector3(0.25f * directionX, 0.1f ,0.25f * directionZ), 
                0.15f);
        // The player is only moved, never tilted.
        if (target != Global.player)
        {
            LeanTween.rotate(target.movable, target.movable.gameObject.transform.eulerAngles - new Vector3(-15 * directionZ, 0, 15 * directionX), 0.15f);
        }
        // The return leg starts from wherever the first leg ended and subtracts the same offset.
        tween.onComplete = () =>
        {
            var tween2 = 
                LeanTween.move(target.movable,
                        target.movable.gameObject.transform.position - new Vector3(0.25f * directionX, 0.1f, 0.25f * directionZ),
                        0.15f);
            if (target != Global.player)
            {
                LeanTween.rotate(target.movable, target.movable.gameObject.transform.eulerAngles + new Vector3(-15 * directionZ, 0, 15 * directionX), 0.15f);
            }
            // Runs only after both legs finish. It snaps local positions back to the origins
            // captured before the tweens began.
            tween2.onComplete = () =>
            {
                sourceCharacter.movable.gameObject.transform.localPosition = movablePositions[0];
                target.movable.gameObject.transform.localPosition = movablePositions[1];
            };
        };
    }

    /// <summary>
    /// Same knock-back as the single-target overload, but the source also lunges 0.5 units toward
    /// the target along x and z, with no vertical offset. The source moves back during the target's
    /// return leg.
    /// </summary>
    protected void HitAnimation(Character source, Character target, int directionX, int directionZ)
    {
        if(source == null || target == null){
            return;
        }
        Vector3[] movablePositions = new Vector3[2] {
            source.movableOriginPostion,
            target.movableOriginPostion
        };


        // The lunge tween is not kept; only the target's tween drives the completion chain.
        LeanTween.move(source.movable,
            source.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0, 0.5f * directionZ), 
            0.15f);

        var tween =
            LeanTween.move(target.movable,
                target.movable.gameObject.transform.position + new Vector3(0.25f * directionX, 0.1f, 0.25f * directionZ), 
                0.15f);
        if (target != Global.player)
        {
            LeanTween.rotate(target.movable, target.movable.gameObject.transform.eulerAngles - new Vector3(-15 * directionZ, 0, 15 * directionX), 0.15f);
        }
        tween.onComplete = () =>
        {
            LeanTween.move(source.movable,
                            source.movable.gameObject.transform.position - new Vector3(0.5f * directionX, 0, 0.5f * directionZ),
                            0.15f);
            var tween2 = LeanTween.move(target.movable,
                target.movable.gameObject.transform.position - new Vector3(0.25f * directionX, 0.1f, 0.25f * directionZ), 
                0.15f);
            if (target != Global.player)
            {
                LeanTween.rotate(target.movable, target.movable.gameObject.transform.eulerAngles + new Vector3(-15 * directionZ, 0, 15 * directionX), 0.15f);
            }
            tween2.onComplete = () =>
            {
                source.movable.gameObject.transform.localPosition = movablePositions[0];
                target.movable.gameObject.transform.localPosition = movablePositions[1];
            };
        };
    }

    /// <summary>
    /// Sets each axis to -1, 0 or 1 by comparing world x and z of source and target. Example:
    /// source at x=3, z=5 and target at x=1, z=5 gives directionX=-1 and directionZ=0. Equal
    /// coordinates give 0 on that axis.
    /// </summary>
    protected void GetDirection(out int directionX, out int directionZ)
    {
        directionX = 0;
        directionZ = 0;
        // If either side or its game object is null, both outputs stay 0, so HitAnimation offsets
        // and tilts collapse to zero.
        if (sourceCharacter != null && targetEntity != null && sourceCharacter.gameObject != null && targetEntity.gameObject != null)
        {
            if (sourceCharacter.gameObject.transform.position.x > targetEntity.gameObject.transform.position.x)
            {
                directionX = -1;
            }
            else if (sourceCharacter.gameObject.transform.position.x < targetEntity.gameObject.transform.position.x)
            {
                directionX = 1;
            }

            if (sourceCharacter.gameObject.transform.position.z > targetEntity.gameObject.transform.position.z)
            {
                directionZ = -1;
            }
            else if (sourceCharacter.gameObject.transform.position.z < targetEntity.gameObject.transform.position.z)
            {
                directionZ = 1;
            }
        }
    }

    /// <summary>
    /// Same sign comparison as the overload above but without null checks, so source, target and
    /// both game objects must exist before calling.
    /// </summary>
    protected void GetDirection(out int directionX, out int directionZ, int size)
    {
       
        directionX = 0;
        directionZ = 0;
        if (sourceCharacter.gameObject.transform.position.x > targetEntity.gameObject.transform.position.x)
        {
            directionX = -1;
        }
        else if (sourceCharacter.gameObject.transform.position.x < targetEntity.gameObject.transform.position.x)
        {
            directionX = 1;
        }

        if (sourceCharacter.gameObject.transform.position.z > targetEntity.gameObject.transform.position.z)
        {
            directionZ = -1;
        }
        else if (sourceCharacter.gameObject.transform.position.z < targetEntity.gameObject.transform.position.z)
        {
            directionZ = 1;
        }
    }

    /// <summary>
    /// Picks one of three log shapes. A dodge against a character gives one miss line, or an empty
    /// list when the target's reflected flag is set. An "Auto Attack" gives separate fragments:
    /// attacker, verb, value, optional critical, "damage to", target. Anything else gives the
    /// single formatted line from UseOffensiveSkill.
    /// </summary>
    protected List<CombatLogText> OffensiveSkillLog(object[] args = null)
    {
        List<CombatLogText> toReturn = new List<CombatLogText>();
        // The dodge case needs a target character; a dodged hit on a non-character target falls
        // through to the other branches.
        if (damageData.isDodged && targetCharacter != null)
        {
            // A set reflected flag suppresses this one miss line and is cleared, so it affects
            // only the next dodge logged.
            if (!targetCharacter.reflected)
            {

                string missByPhysSkillFormat = ScriptLocalization.Get("Miss by skill");
                string you = ScriptLocalization.Get("you");
                // Naming rule shared by all builders: the player is a capitalised localized "you"
                // in casterColor, other characters use their localized name in attackerColor.
                string attacker = sourceCharacter == Global.player ?
                                    ExtensionMethods.SetColor(you.UppercaseFirst(), CombatLog.inst.casterColor) :
                                    ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
                // A summon whose master is the player is recoloured with casterColor, so
                // player-side actors share one colour.
                if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
                {
                    attacker = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
                }


                string target = targetEntity == Global.player ?
                                    ExtensionMethods.SetColor( you , CombatLog.inst.casterColor) :
                                    ExtensionMethods.SetColor(ScriptLocalization.Get(targetEntity.name), CombatLog.inst.attackerColor);
                if (targetEntity is Character && ((Character)targetEntity).behavior is SummonBehaviour && ((Character)targetEntity).behavior.master == Global.player)
                {
                    target = ExtensionMethods.SetColor(ScriptLocalization.Get(targetEntity.name), CombatLog.inst.casterColor);
                }

                // The localized format receives the attacker as argument 0 and the target as
                // argument 1.
                missByPhysSkillFormat = string.Format(missByPhysSkillFormat, attacker, target);
                toReturn.Add(new CombatLogText(missByPhysSkillFormat));
            }
            else
            {
                targetCharacter.reflected = false;
            }
        }
        else if (damageData.skillName == "Auto Attack")
        {
            string toUse = ScriptLocalization.Get("you");
            string attacker = sourceCharacter == Global.player ?
                                    ExtensionMethods.SetColor(toUse.UppercaseFirst(), CombatLog.inst.casterColor) :
                                    ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
            if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
            {
                attacker = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
            }


            // A period is appended because the target is the last fragment of the sentence.
            string target = targetEntity == Global.player ?
                                    ExtensionMethods.SetColor(toUse , CombatLog.inst.casterColor ) + "." :
                                    ExtensionMethods.SetColor(ScriptLocalization.Get( targetEntity.name ), CombatLog.inst.attackerColor) + ".";
            if(targetEntity is Character && ((Character)targetEntity).behavior is SummonBehaviour && ((Character)targetEntity).behavior.master == Global.player){
                target = ExtensionMethods.SetColor(ScriptLocalization.Get(targetEntity.name), CombatLog.inst.casterColor);
            }
            string deal = ScriptLocalization.Get("deal");
            string damage = ScriptLocalization.Get("damage to");
            
            // For English only, a non-player attacker takes a third-person verb: "deal" becomes
            // "deals".
            if(sourceCharacter != Global.player){
                deal = LocalizationManager.CurrentLanguage == "English (United States)" ? deal + "s" : deal;
            }

            string value = string.Empty;
            // For Russian with the player as target, the whole target fragment is replaced by a
            // fixed Russian phrase, dropping the colour markup.
            if(LocalizationManager.CurrentLanguage == "Russian (Russia)" && targetEntity == Global.player){
                target = "по вам.";
            }
            // The sign of effects[0].effectValue is dropped, so -12 and 12 both print as 12. The
            // colour comes from the damage element.
            value = ExtensionMethods.SetColor(Mathf.Abs(damageData.effects[0].effectValue).ToString(), CombatLog.inst.GetElementColor(damageData.elementType));

            toReturn.Add(new CombatLogText(attacker));
            toReturn.Add(new CombatLogText(deal));
            toReturn.Add(new CombatLogText(value));
            // The critical tag is placed between the number and "damage to".
            if(damageData.isCrit){
                toReturn.Add(new CombatLogText(ScriptLocalization.Get("(critical)")));
            }
            toReturn.Add(new CombatLogText(damage));
            toReturn.Add(new CombatLogText(target));
        }
        else
        {
            toReturn.Add(UseOffensiveSkill());
        }
        return toReturn;
    }

    /// <summary>
    /// Null arguments fall back to the action's own source, targetEntity and damageData. Dodge,
    /// crit, skill name and value are read from the damageData field whichever data is passed.
    /// </summary>
    protected CombatLogText UseOffensiveSkill(Character source = null, BaseEntity target = null, DamageData data = null)
    {
        if (source == null)
            source = this.sourceCharacter;

        if (target == null)
            target = this.targetEntity;

        if (data == null)
            data = damageData;

        // Same dodge and reflect handling as OffensiveSkillLog, but it returns a single line
        // instead of a list.
        if (damageData.isDodged && targetCharacter != null)
        {
            if (!targetCharacter.reflected)
            {

                string missByPhysSkillFormat = ScriptLocalization.Get("Miss by skill");
                string you = ScriptLocalization.Get("you");
                string attacker = sourceCharacter == Global.player ?
                                    ExtensionMethods.SetColor(you.UppercaseFirst(), CombatLog.inst.casterColor) :
                                    ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
                if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
                {
                    attacker = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
                }


                string targetText = targetEntity == Global.player ?
                                    ExtensionMethods.SetColor(you, CombatLog.inst.victimColor) :
                                    ExtensionMethods.SetColor(targetEntity.name, CombatLog.inst.attackerColor);
                if (target is Character && ((Character)target).behavior is SummonBehaviour && ((Character)target).behavior.master == Global.player)
                {
                    targetText = ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.casterColor);
                }

                missByPhysSkillFormat = string.Format(missByPhysSkillFormat, attacker, targetText);
                return new CombatLogText(missByPhysSkillFormat);
            }
            else
            {
                // The flag is cleared, and control reaches the default return at the end.
                targetCharacter.reflected = false;
            }
        }
        else
        {

            string physSkillFormat = ScriptLocalization.Get("Use of offensive skill");
            string you = ScriptLocalization.Get("you");
            // In English the player becomes "You" plus "r", giving "Your", and others get their
            // name plus "'s", so the format can read as a possessive. Other languages use the
            // plain forms.
            string casterName = 
                source == Global.player ?
                (LocalizationManager.CurrentLanguage == "English (United States)" ? 
                ExtensionMethods.SetColor(you.UppercaseFirst() + "r", CombatLog.inst.casterColor ) :
                ExtensionMethods.SetColor(you.UppercaseFirst(), CombatLog.inst.casterColor)) :
                LocalizationManager.CurrentLanguage == "English (United States)" ? 
                ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name) + "'s", CombatLog.inst.attackerColor) : 
                ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name) , CombatLog.inst.attackerColor);
            // The summon override uses the bare name with no possessive suffix.
            if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
            {
                casterName = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
            }

            // The verb agrees with the caster and is passed as format argument 5.
            string useName = source == Global.player ? ScriptLocalization.Get("use") : 
                                                              ScriptLocalization.Get("uses");
            string targetName =
                target == Global.player ? ExtensionMethods.SetColor(you, CombatLog.inst.casterColor) :
                                          ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.attackerColor);
            if (target is Character && ((Character)target).behavior is SummonBehaviour && ((Character)target).behavior.master == Global.player)
            {
                targetName = ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.casterColor);
            }

            string skillName  = ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.skillName), CombatLog.inst.skillNameColor);

            // The trailing space lets the format place the tag directly before the next word;
            // without a crit it adds nothing.
            string critical = damageData.isCrit ? ScriptLocalization.Get("(critical)") + " " : string.Empty;

            string value = ExtensionMethods.SetColor(Mathf.Abs(damageData.effects[0].effectValue).ToString(), CombatLog.inst.GetElementColor(damageData.elementType));

            // Format arguments: 0 caster, 1 skill, 2 target, 3 value, 4 critical, 5 verb.
            physSkillFormat = string.Format(physSkillFormat, casterName, skillName, targetName, 
                                            ExtensionMethods.SetColor(value, CombatLog.inst.GetElementColor(damageData.elementType)), 
                                            critical, useName);

            return new CombatLogText(physSkillFormat);

        }
        // Reached only when a reflected dodge was consumed above.
        return default(CombatLogText);
    }

    /// <summary>
    /// AoE variant: target defaults to targetCharacter, and the dodge check needs no target
    /// character and has no reflect handling. The skill name comes from currentSkill, and the
    /// number comes from the data argument.
    /// </summary>
    protected CombatLogText UseAoESkill(Character source = null, BaseEntity target = null, DamageData data = null)
    {
        if(source == null){
            source = this.sourceCharacter;
        }

        if(target == null){
            target = this.targetCharacter;
        }

        if(data == null){
            data = damageData;
        }

        // The miss branch names the attacker from sourceCharacter and the target from the resolved
        // target.
        if (damageData.isDodged)
        {

            string missByPhysSkillFormat = ScriptLocalization.Get("Miss by skill");
            string you = ScriptLocalization.Get("you");
            string attacker = sourceCharacter == Global.player ?
                                ExtensionMethods.SetColor(you.UppercaseFirst(), CombatLog.inst.casterColor) :
                                ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
            if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
            {
                attacker = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
            }

            string targetText = target == Global.player ?
                                ExtensionMethods.SetColor(you, CombatLog.inst.victimColor) :
                                ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.attackerColor);
            if (target is Character && ((Character)target).behavior is SummonBehaviour && ((Character)target).behavior.master == Global.player)
            {
                targetText = ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.casterColor);
            }

            missByPhysSkillFormat = string.Format(missByPhysSkillFormat, attacker, targetText);
            return new CombatLogText(missByPhysSkillFormat);
        }

        // This format takes five arguments; there is no verb argument.
        string useAoESkillFormat = ScriptLocalization.Get("Use of AoE skill");

        string you1 = ScriptLocalization.Get("you");
        string casterName =
            source == Global.player ?
            (LocalizationManager.CurrentLanguage == "English (United States)" ?
            ExtensionMethods.SetColor(you1.UppercaseFirst() + "r", CombatLog.inst.casterColor) :
            ExtensionMethods.SetColor(you1.UppercaseFirst(), CombatLog.inst.casterColor)) :
            LocalizationManager.CurrentLanguage == "English (United States)" ? 
            ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name) + "'s", CombatLog.inst.attackerColor): 
            ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
        if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
        {
            casterName = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
        }

        string useName = source == Global.player ? ScriptLocalization.Get("use") :
                                                          ScriptLocalization.Get("uses");
        string targetName =
            target == Global.player ? ExtensionMethods.SetColor(you1, CombatLog.inst.victimColor) :
                                      ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.attackerColor);
        if (target is Character && ((Character)target).behavior is SummonBehaviour && ((Character)target).behavior.master == Global.player)
        {
            targetName = ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.casterColor);
        }

        string skillName = ExtensionMethods.SetColor(ScriptLocalization.Get(currentSkill.name), CombatLog.inst.skillNameColor);

        // Reads data, not the damageData field, so a caller can log a separate per-target
        // DamageData.
        string value = ExtensionMethods.SetColor(Mathf.Abs(data.effects[0].effectValue).ToString(), CombatLog.inst.GetElementColor(data.elementType));

        string critical = data.isCrit ? ScriptLocalization.Get("(critical)") + " " : string.Empty;

        useAoESkillFormat = string.Format(useAoESkillFormat, casterName, skillName, targetName, ExtensionMethods.SetColor(value, CombatLog.inst.GetElementColor(data.elementType)), critical);

        return new CombatLogText(useAoESkillFormat);
    }

    /// <summary>
    /// Same layout as UseAoESkill, but the number comes from dmgValue, so the caller supplies each
    /// target's amount directly.
    /// </summary>
    protected CombatLogText UseBlizzardTypeSkill(int dmgValue, Character source = null, Character target = null, DamageData data = null)
    {
        if(source == null){
            source = this.sourceCharacter;
        }

        if(target == null){
            target = this.targetCharacter;
        }

        if(data == null){
            data = damageData;
        }

        if (damageData.isDodged)
        {

            string missByPhysSkillFormat = ScriptLocalization.Get("Miss by skill");
            string you = ScriptLocalization.Get("you");
            string attacker = sourceCharacter == Global.player ?
                                ExtensionMethods.SetColor(you.UppercaseFirst(), CombatLog.inst.casterColor) :
                                ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
            if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
            {
                attacker = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
            }

            string targetText = target == Global.player ?
                                ExtensionMethods.SetColor(you, CombatLog.inst.victimColor) :
                                ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.attackerColor);
            if (target is Character && target.behavior is SummonBehaviour && target.behavior.master == Global.player)
            {
                targetText = ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.casterColor);
            }

            missByPhysSkillFormat = string.Format(missByPhysSkillFormat, attacker, targetText);
            return new CombatLogText(missByPhysSkillFormat);
        }

        string useAoESkillFormat = ScriptLocalization.Get("Use of AoE skill");

        // Uses a localized possessive key, so the player's caster name needs no English suffix.
        string you1 = ScriptLocalization.Get("Your");
        string casterName =
            source == Global.player ?
            ExtensionMethods.SetColor(you1.UppercaseFirst(), CombatLog.inst.casterColor) :
            (LocalizationManager.CurrentLanguage == "English (United States)" ? 
            ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name) + "'s", CombatLog.inst.attackerColor) : 
            ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor));
        if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
        {
            casterName = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
        }
           
        // A player target is named with the same possessive string held in you1.
        string targetName =
            target == Global.player ? ExtensionMethods.SetColor(you1, CombatLog.inst.victimColor) :
                                      ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.attackerColor);
        if (target is Character && target.behavior is SummonBehaviour && target.behavior.master == Global.player)
        {
            targetName = ExtensionMethods.SetColor(ScriptLocalization.Get(target.name), CombatLog.inst.casterColor);
        }
        // For Russian with the player as target, the target name is replaced by a fixed Russian
        // word without colour.
        if(LocalizationManager.CurrentLanguage == "Russian (Russia)" && target == Global.player){
            targetName = "вам";
        }
        string skillName = ExtensionMethods.SetColor(ScriptLocalization.Get(currentSkill.name), CombatLog.inst.skillNameColor);

        string value = ExtensionMethods.SetColor(dmgValue.ToString(), CombatLog.inst.GetElementColor(data.elementType));

        string critical = data.isCrit ? ScriptLocalization.Get("(critical)") + " " : string.Empty;

        useAoESkillFormat = string.Format(useAoESkillFormat, casterName, skillName, targetName, ExtensionMethods.SetColor(value, CombatLog.inst.GetElementColor(data.elementType)), critical);

        return new CombatLogText(useAoESkillFormat);
    }

    /// <summary>
    /// Builds one line for a skill with no direct target. Format arguments: 0 attacker, 1 use/uses,
    /// 2 skill name.
    /// </summary>
    protected List<CombatLogText> TargetlessSkillLog()
    {
        List<CombatLogText> toReturn = new List<CombatLogText>();
        string you = ScriptLocalization.Get("you");
        string useSkillFormat = ScriptLocalization.Get("Use of skill without direct target");
        string attacker = sourceCharacter == Global.player ?
                                ExtensionMethods.SetColor(you.UppercaseFirst(), CombatLog.inst.casterColor) :
                                ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
        string usage = sourceCharacter == Global.player ? ScriptLocalization.Get("use") : ScriptLocalization.Get("uses");
        if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
        {
            attacker = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
        }

        string loc = ScriptLocalization.Get(damageData.skillName);
        string skillText = ExtensionMethods.SetColor(loc, CombatLog.inst.skillNameColor);
        useSkillFormat = string.Format(useSkillFormat, attacker, usage, skillText);

        toReturn.Add(new CombatLogText(useSkillFormat));
        return toReturn;
    }

    /// <summary>
    /// Builds one line for an activated skill. Format arguments: 0 caster, 1 have/has, 2 skill name
    /// from damageData.
    /// </summary>
    protected List <CombatLogText> ActiveSkillLog()
    {
        string useActivableSkilFormat = ScriptLocalization.Get("Use of activatable skill");

        string casterName = sourceCharacter == Global.player ?
                                                ExtensionMethods.SetColor(ScriptLocalization.Get("you").UppercaseFirst(), CombatLog.inst.casterColor) :
                                                ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.attackerColor);
        if (sourceCharacter.behavior is SummonBehaviour && sourceCharacter.behavior.master == Global.player)
        {
            casterName = ExtensionMethods.SetColor(ScriptLocalization.Get(sourceCharacter.name), CombatLog.inst.casterColor);
        }

        string haveName = sourceCharacter == Global.player ? ScriptLocalization.Get("have") : ScriptLocalization.Get("has");
        string skillText = ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.skillName), CombatLog.inst.skillNameColor);

        List<CombatLogText> toReturn = new List<CombatLogText>();
        useActivableSkilFormat = string.Format(useActivableSkilFormat, casterName, haveName, skillText);
        toReturn.Add(new CombatLogText(useActivableSkilFormat));

        return toReturn;
    }

    /// <summary>
    /// A character target receives the damage, then has its HP checked, then its combat state
    /// checked, in that order. Otherwise the quest entity's controller takes the damage. With
    /// neither present nothing is applied. The same object is returned so callers can reassign
    /// damageData.
    /// </summary>
    protected DamageData AddDamage(DamageData data)
    {
        if (targetCharacter != null)
        {
            targetCharacter.AddDamage(data);
            CheckTargetCharacterHp(targetCharacter);
            CheckTargetCombat(targetCharacter);
        }
        else if (questEntity != null)
        {
            questEntity.controller.AddDamage(data);
        }

        return data;
    }

    /// <summary>
    /// Rolls each hand separately when the source dual-wields. There are three cases: two
    /// shurikens, exactly one shuriken (ranged or melee by distance), or two other weapons. Without
    /// dual wield the prepared damageData is applied as is.
    /// </summary>
    protected void DualWieldCheck()
    {
        // Урон по двум рукам
        if (sourceCharacter.hasDualWield)
        {

            int random = 0;
            int minDamage = 0;
            int maxDamage = 0;
            // Multiplier for a crit already flagged in damageData; a crit doubles each roll.
            int isCritic = 1;
            // args[0] receives the first hand's value and args[1] the second's. args[1] stays null
            // when the second hit is not applied or is dodged.
            args = new object[2];

            if (damageData.isCrit)
                isCritic = 2;

            if(sourceCharacter.rightHand.itemType == ItemType.shuriken && sourceCharacter.leftHand.itemType == ItemType.shuriken){
                // Roll range: half of the agility ranged bound plus the weapon's bound. Example:
                // GetRangedDamage(true)=10 and weapon min 3 give 8; GetRangedDamage(false)=14 and
                // weapon max 6 give 13.
                minDamage = sourceCharacter.agility.GetRangedDamage(true) / 2;
                minDamage += ((Weapon)sourceCharacter.rightHand).minDamage;
                maxDamage = sourceCharacter.agility.GetRangedDamage(false) / 2;
                maxDamage += ((Weapon)sourceCharacter.rightHand).maxDamage;

                // Random.Range with int arguments excludes the upper bound, so +1 makes maxDamage
                // reachable (8..13 in the example).
                random = UnityEngine.Random.Range(minDamage, maxDamage + 1);
                // The int cast truncates. A roll of 10 with modifier 1.5 and a crit gives 30.
                random = (int)(random * damageData.effects[0].modifier * isCritic);

                damageData.effects[0].effectValue = random;
                args[0] = random;
                damageData.damageValue = random;

                minDamage = sourceCharacter.agility.GetRangedDamage(true) / 2;
                minDamage += ((Weapon)sourceCharacter.leftHand).minDamage;
                maxDamage = sourceCharacter.agility.GetRangedDamage(false) / 2;
                maxDamage += ((Weapon)sourceCharacter.leftHand).maxDamage;

                random = UnityEngine.Random.Range(minDamage, maxDamage + 1);
                random = (int)(random * damageData.effects[0].modifier * isCritic);

                // The second roll is subtracted from the effect value. With 30 then 20 it ends at
                // 10, and that is what AddDamage receives.
                damageData.effects[0].effectValue -= random;
                // Damage is applied only when there is a target character with health at or above
                // 0; otherwise this branch calls AddDamage not at all.
                if (targetCharacter != null && targetCharacter.health.current >= 0)
                {
                    damageData = AddDamage(damageData);
                    if (!damageData.isDodged)
                    {
                        args[1] = random;

                        // damageValue accumulates both rolls (30 + 20 = 50 in the example) only if
                        // the hit was not dodged.
                        damageData.damageValue += random;
                    }
                }
            }
            else if(sourceCharacter.rightHand.itemType == ItemType.shuriken || sourceCharacter.leftHand.itemType == ItemType.shuriken){
				// At a grid distance of 1.2 or more the single shuriken is thrown. A distance of
				// exactly 1.2 takes this branch, not the melee one.
				if (MathHelper.GetNearestDistance(sourceCharacter.GetCharacterGridCoordinates.ToArray(), targetEntity.GetCharacterGridCoordinates.ToArray()) >= 1.2f)
                {
                    minDamage = sourceCharacter.agility.GetRangedDamage(true) / 2;
                    maxDamage = sourceCharacter.agility.GetRangedDamage(false) / 2;
                    if(sourceCharacter.rightHand.itemType == ItemType.shuriken){
                        minDamage += ((Weapon)sourceCharacter.rightHand).minDamage;
                        maxDamage += ((Weapon)sourceCharacter.rightHand).maxDamage;
                    }else if(sourceCharacter.leftHand.itemType == ItemType.shuriken){
                        minDamage += ((Weapon)sourceCharacter.leftHand).minDamage;
                        maxDamage += ((Weapon)sourceCharacter.leftHand).maxDamage;
                    }
                    random = UnityEngine.Random.Range(minDamage, maxDamage + 1);

                    // Here the effect value is set to the rolled amount times modifier and crit,
                    // with no subtraction.
                    damageData.effects[0].effectValue = (int)(random * damageData.effects[0].modifier * isCritic);
                    damageData = AddDamage(damageData);
                    // damageValue is reset so a dodged hit reports 0; otherwise it takes the
                    // absolute effect value.
                    damageData.damageValue = 0;
                    if (!damageData.isDodged)
                    {
                        args[0] = Mathf.Abs(damageData.effects[0].effectValue);
                        damageData.damageValue = Mathf.Abs(damageData.effects[0].effectValue);
                    }
                }
                else if(MathHelper.GetNearestDistance(sourceCharacter.GetCharacterGridCoordinates.ToArray(), targetEntity.GetCharacterGridCoordinates.ToArray()) <= 1.2f)
                {
                    // The melee base is half of strength damage plus agility melee damage, used
                    // for both bounds. Example: 8 + 6 gives 7, then weapon min/max are added.
                    minDamage = (sourceCharacter.strength.GetDamage() + sourceCharacter.agility.GetMeleeDamage()) / 2;
                    maxDamage = minDamage;
                    // Uses the right hand if it is a melee weapon, else the left. A hand with
                    // neither adds no weapon damage.
                    if(((Weapon)sourceCharacter.rightHand).damageType == WeaponDamageType.Melee){
                        minDamage += ((Weapon)sourceCharacter.rightHand).minDamage;
                        maxDamage += ((Weapon)sourceCharacter.rightHand).maxDamage;
                    }else if(((Weapon)sourceCharacter.leftHand).damageType == WeaponDamageType.Melee ){
                        minDamage += ((Weapon)sourceCharacter.leftHand).minDamage;
                        maxDamage += ((Weapon)sourceCharacter.leftHand).maxDamage;
                    }
                    random = UnityEngine.Random.Range(minDamage, maxDamage + 1 );

                    damageData.effects[0].effectValue = (int)(random * damageData.effects[0].modifier * isCritic);
                    damageData = AddDamage(damageData);
                    damageData.damageValue = 0;
                    if (!damageData.isDodged)
                    {
                        args[0] = Mathf.Abs(damageData.effects[0].effectValue);
                        damageData.damageValue = Mathf.Abs(damageData.effects[0].effectValue);
                    }
                }
            }else{
                // Two non-shuriken weapons: right hand rolled first, left hand second, with the
                // same subtraction and accumulation pattern as the shuriken pair.
                minDamage = (sourceCharacter.strength.GetDamage() + sourceCharacter.agility.GetMeleeDamage()) / 2;
                maxDamage = minDamage;
                minDamage += ((Weapon)sourceCharacter.rightHand).minDamage;
                maxDamage += ((Weapon)sourceCharacter.rightHand).maxDamage;

                random = UnityEngine.Random.Range(minDamage, maxDamage + 1 );
                random = (int)(random * damageData.effects[0].modifier * isCritic);

                damageData.effects[0].effectValue = random;
                args[0] = random;
                damageData.damageValue = random;

                // The base is recomputed identically before the left-hand roll.
                minDamage = (sourceCharacter.strength.GetDamage() + sourceCharacter.agility.GetMeleeDamage()) / 2;
                maxDamage = minDamage;
                minDamage += ((Weapon)sourceCharacter.leftHand).minDamage;
                maxDamage += ((Weapon)sourceCharacter.leftHand).maxDamage;

                random = UnityEngine.Random.Range(minDamage, maxDamage + 1);
                random = (int)(random * damageData.effects[0].modifier * isCritic);

                damageData.effects[0].effectValue -= random;
                if (targetCharacter != null && targetCharacter.health.current >= 0)
                {
                    damageData = AddDamage(damageData);
                    if (!damageData.isDodged)
                    {
                        args[1] = random;

                        damageData.damageValue += random;
                    }
                }
                else if(questEntity != null)
                {
                    damageData = AddDamage(damageData);
                    if (!damageData.isDodged)
                    {
                        args[1] = random;

                        damageData.damageValue += random;
                    }
                }
            }
            
        }
        else
        {
            // Single weapon: damageData goes through AddDamage exactly as prepared.
            damageData = AddDamage(damageData);
        }
    }
    #endregion
}
