/*
 * Moves the acting character to a chosen tile with a sink, slide and rise animation, then writes a
 * combat-log entry and updates the collision map. The constructor keeps the target as the
 * destination only when it is not a Character, and keeps the first BaseSkill among the extra
 * parameters for naming the skill in the log. Coroutine blocks input and sets the player's
 * teleportingToExit flag. Both are cleared either in the last tween callback or straight away on
 * the cancel path. Two effect objects are spawned at the start and end points and destroyed when
 * the last tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;


public class TeleportAction : SingleTargetSkillAction
{
    /// <summary>
    /// Effect at the starting position. CreateTeleport fills this on its first call and fills
    /// secondEffectPart after that.
    /// </summary>
    private GameObject firstEffectPart;
    private GameObject secondEffectPart;
    /// <summary>
    /// Destination tile. It stays null when the constructor's target is a Character, which sends
    /// Coroutine down the cancel path.
    /// </summary>
    private BaseEntity tile;
    /// <summary>
    /// Skill named in the log. When it is null, the log uses the skill of the caster's current
    /// action instead.
    /// </summary>
    private BaseSkill currentSkill;

    public TeleportAction(Character source = default(Character), BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        // A Character target is never used as a destination.
        if (!(target is Character))
        {
            tile = target;
        }
        // Only the first BaseSkill in the parameters counts; the break ends the scan there.
        for (int i = 0; i < actionParameters.Length; i++)
        {
            if (actionParameters[i] is BaseSkill)
            {
                currentSkill = actionParameters[i] as BaseSkill;
                break;
            }
        }
    }

    public override IEnumerator Coroutine()
    {
        // Input stays blocked until the final tween callback or the cancel branch releases it.
        InputBlocker.inst.blockEnable = true;
        Global.player.teleportingToExit = true;
        if (sourceCharacter is Boss)
        {
            Global.characterSound.PlayTeleportSound();
        }
        else
        {
            Global.characterSound.PlayTeleportSound();
        }
        
        float animTime = 0.5f;
        // The teleport runs only when a tile was given and the EntityId under it reports no entity
        // above. Otherwise the action is cancelled.
        if (tile != null && tile.gameObject.transform.GetComponentInChildren<EntityId>().entityAbove == null)
        {

            if (damageData != null)
            {
                // The effects are added to the caster as buffs, with isHarmful cleared before they
                // are applied.
                damageData.isHarmful = false;
                sourceCharacter.AddBuffs(damageData.effects);
            }
            // The position is saved before any movement so the final callback can free the old
            // cells after the character has moved.
            Vector3 tempPlayerPos = sourceCharacter.position;
            // The order matters: the first call fills firstEffectPart at the origin and the second
            // fills secondEffectPart at the destination.
            CreateTeleport(sourceCharacter.gameObject.transform.position);
            CreateTeleport(tile.gameObject.transform.position);
            yield return new WaitForSeconds(0.3f);

            // Three tweens run in a chain, each taking animTime (0.5 s), and each one starts in
            // the previous one's completion callback. The character sinks 2 units, slides to the
            // tile, then rises 2 units.
            LeanTween.moveY(sourceCharacter.gameObject, sourceCharacter.gameObject.transform.position.y - 2f, animTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                () => {
                    // The slide keeps the lowered y, so only x and z change during this step.
                    LeanTween.moveLocal(sourceCharacter.gameObject, new Vector3(tile.gameObject.transform.position.x, sourceCharacter.gameObject.transform.position.y, tile.gameObject.transform.position.z), animTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                        () => {
                            LeanTween.moveY(sourceCharacter.gameObject, sourceCharacter.gameObject.transform.position.y + 2f, animTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                                () => {
                                    
                                    Object.Destroy(firstEffectPart);
                                    Object.Destroy(secondEffectPart);
                                    sourceCharacter.StopAct();

                                    // Log
                                    List<CombatLogText> logMessage = new List<CombatLogText>();
                                    // The localized template is filled by string.Format with the
                                    // caster, the verb and the skill name, in that order.
                                    string yourText = ScriptLocalization.Get("you");
                                    string usingText = ScriptLocalization.Get("Use of skill without direct target");
                                    // The player appears as the localized "you" with its first
                                    // letter capitalised and takes "use". Any other character
                                    // appears under its localized name and takes "uses".
                                    string character = (sourceCharacter == Global.player ? yourText.UppercaseFirst() : ScriptLocalization.Get(sourceCharacter.name)).SetColor(CombatLog.inst.casterColor);
                                    string action = sourceCharacter == Global.player ? ScriptLocalization.Get("use") : ScriptLocalization.Get("uses");
                                    string skillName = "";
                                    if (currentSkill != null)
                                    {
                                        Debug.Log(currentSkill.name);
                                        // A skill whose consumable item has the icon
                                        // "ScrollOfReturn" is logged under the scroll's name
                                        // instead of the skill name.
                                        if (currentSkill.consumableItem.iconName == "ScrollOfReturn")
                                        {
                                            skillName = ScriptLocalization.Get("Scroll Of Return").SetColor(CombatLog.inst.skillNameColor);
                                        }
                                        else
                                        {
                                            skillName = ScriptLocalization.Get(currentSkill.name).SetColor(CombatLog.inst.skillNameColor);
                                        }
                                        
                                    }
                                    else
                                    {
                                        skillName = ScriptLocalization.Get(sourceCharacter.currentAction.currentSkill.name).SetColor(CombatLog.inst.skillNameColor);    
                                    }
                                    
                                    usingText = string.Format(usingText, character, action, skillName);
                                    logMessage.Add(new CombatLogText(usingText));
                                    CombatLog.inst.AddText(logMessage);


                                    // Frees the cells at the saved starting position and marks the
                                    // destination cells as occupied, both at the caster's grid
                                    // size.
                                    PathController.ChangeCollisionMapTileState(new CollisionElement(tempPlayerPos, false, sourceCharacter.gridSize));
                                    Debug.Log(Global.player.GetActionCount);
                                    PathController.ChangeCollisionMapTileState(new CollisionElement(tile.gameObject.transform.position, true, sourceCharacter.gridSize));
                                    if (MovementArrow.dontDraw)
                                    {
                                        MovementArrow.dontDraw = false;
                                    }
                                    
                                    // Clears the flag and the input block set at the start of
                                    // Coroutine.
                                    Global.player.teleportingToExit = false;
                                    InputBlocker.inst.blockEnable = false;
                                    if (sourceCharacter is Monster)
                                    {
                                        Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
                                    }
                                    // Status is set only here, so the action is Finished only
                                    // after the whole tween chain has run.
                                    status = ActionStatus.Finished;
                                }
                            );
                        }
                    );
                }
            );
            // This waits 0.2 + 0.5 + 0.5 = 1.2 s after the earlier 0.3 s. Completion is still
            // signalled by the callback above.
            yield return new WaitForSeconds(0.2f + animTime + animTime);
        }
        else
        {
            // Cancel path: resets the flags and marks the action Cancelled without moving the
            // caster or adding buffs.
            Global.player.teleportingToExit = false;
            InputBlocker.inst.blockEnable = false;
            status = ActionStatus.Cancelled;
        }

    }

    /// <summary>
    /// Spawns a teleport effect under the level geometry at the given x and z, at height 0.1. The
    /// first call fills firstEffectPart and later calls overwrite secondEffectPart.
    /// </summary>
    private void CreateTeleport(Vector3 coor)
    {
        GameObject emitterItem = Object.Instantiate(ResourceManager.GetObject<GameObject>("TeleportEnemyEffect"));
        emitterItem.transform.parent = Global.levelGeometry.transform;
        emitterItem.transform.position = new Vector3(coor.x, 0.1f, coor.z);
        if (firstEffectPart == null)
        {
            firstEffectPart = emitterItem;
        }
        else
        {
            secondEffectPart = emitterItem;
        }
    }

    /// <summary>
    /// Left empty because the log entry is written in the final tween callback of Coroutine.
    /// </summary>
    public override void ActionLog()
    {

    }
}
