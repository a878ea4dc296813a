/*
 * Frightens a target by applying the skill's effects as buffs and playing a souls effect. It then
 * forces the target to walk up to a move range of steps toward a reachable floor tile, and finally
 * logs the effect and runs the HP and combat checks. The move range comes from the gold or normal
 * effect list, using the second parameter at max level and the first otherwise. animationTime is
 * reset and rebuilt from the moves taken, and the final wait divides it by the game speed.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using System;

public class HauntAction : SingleTargetSkillAction
{
    private Vector3 direction;
    /// <summary>
    /// Largest number of path steps the target is moved; also the half-extent of the tile search
    /// box.
    /// </summary>
    private int moveRange;
    public HauntAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        this.animationTime = 2f;
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayHauntSound();
        List<Vector2> path = new List<Vector2>();
        if (currentSkill.isGoldSkill)
        {
            if (currentSkill.maxLevel)
            {
                moveRange = (int)currentSkill.goldEffects[0].parameters[1];
            }
            else
            {
                moveRange = (int)currentSkill.goldEffects[0].parameters[0];
            }
        }
        else
        {
            if (currentSkill.maxLevel)
            {
                moveRange = (int)currentSkill.normalEffects[0].parameters[1];
            }
            else
            {
                moveRange = (int)currentSkill.normalEffects[0].parameters[0];
            }
        }

        targetCharacter.AddBuffs(damageData.effects);
        GameObject particleEffect = (GameObject)GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_SoulsEscape"));
        particleEffect.transform.position = targetCharacter.position + new Vector3(0f, 0.5f, 0f);
        // Waits the 2 seconds set in the constructor before choosing where the target flees.
        yield return new WaitForSeconds(animationTime);
        Collider[] hitColliders = Physics.OverlapBox(targetCharacter.position, new Vector3(moveRange, moveRange, moveRange));
        // The comparator measures z before x, so colliders are sorted by descending distance from
        // the caster and the farthest tile is tried first.
        Array.Sort(hitColliders, (x, z) => Vector3.Distance(z.transform.position, sourceCharacter.position).CompareTo(Vector3.Distance(x.transform.position, sourceCharacter.position)));
        for (int i = 0; i < hitColliders.Length; i++)
        {
            FloorScript usedItem = hitColliders[i].gameObject.GetComponent<FloorScript>();
            if (usedItem != null)
            {
                direction = (targetEntity.position - usedItem.transform.position).normalized;
                // A tile qualifies when it is revealed and either has nothing on it or holds an
                // opened door; the first tile that qualifies ends the search.
                if (usedItem.entityAbove == null && usedItem.entity.isRevealed == true)
                {
                    path = PathController.CreatePath(targetCharacter.gameObject.transform.position, usedItem.transform.position, targetCharacter);
                    break;
                }
                else if (usedItem.entityAbove != null && usedItem.entity.isRevealed == true)
                {
                    DoorScript door = usedItem.entityAbove.gameObject.GetComponentInChildren<DoorScript>();
                    if (door != null && door.doorOpened == true)
                    {
                        path = PathController.CreatePath(targetCharacter.gameObject.transform.position, usedItem.transform.position, targetCharacter);
                        break;
                    }
                }
            }
        }
        // Reset so the total can be rebuilt from the individual move animations below.
        animationTime = 0;
        // Immobilized or stunned targets do not move; instead they get an idle action and their
        // collision tile state is rewritten.
        if (path != null && (targetCharacter.characterStatus.Contains(CharacterStatus.Immobilized) == false && targetCharacter.characterStatus.Contains(CharacterStatus.Stun) == false))
        {
            for (int i = 0; i < path.Count; i++)
            {
                // Longer paths are cut short: with a range of 3 and a 5-step path, only the first
                // 3 steps run.
                if (i < moveRange)
                {
                    // Each step is a separate MoveAction executed at once and awaited for its own
                    // animation time plus 0.01 seconds, so the steps play one after another.
                    MoveAction moveAction = new MoveAction(targetCharacter, null, new object[] { MathHelper.TranslateVector(path[i]) });
                    moveAction.executableOnTurn = true;
                    this.animationTime += moveAction.animationTime;
                    moveAction.Execute();
                    yield return new WaitForSeconds(moveAction.animationTime + 0.01f);
                }
            }
        }
        else
        {
            IdleAction move = new IdleAction(targetCharacter, null, new object[0]);
            this.animationTime += move.animationTime + 0.01f;
            targetCharacter.AddAction(move);
            // Writes the tile under the target back with the state the collision map already holds
            // for it, using the target's grid size.
            PathController.ChangeCollisionMapTileState(new CollisionElement(MathHelper.TranslateVector(targetCharacter), PathController.GetColisionMapState(MathHelper.TranslateVector(targetCharacter), targetCharacter.gridSize), targetCharacter.gridSize));
        }

        DamageLog(targetCharacter, damageData);
        // The summed time is divided by the integer game speed: 2 seconds at speed 2 waits 1
        // second.
        yield return new WaitForSeconds(animationTime / (int)Global.gameSpeed);

        CheckTargetCharacterHp(targetCharacter);
        CheckTargetCombat(targetCharacter);
        sourceCharacter.StopAct();
        targetCharacter.StopAct();
        if (sourceCharacter is Monster)
        {
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
        }
        status = ActionStatus.Finished;
    }

    private void DamageLog(Character selectedCharacter, DamageData damage)
    {
        List<CombatLogText> combatLogText = new List<CombatLogText>();
        // Third-person wording is used when the player cast the skill or neither side is the
        // player; otherwise the player was the target and the player-facing format is used.
        if (sourceCharacter == Global.player || ((sourceCharacter != Global.player) && (targetCharacter != Global.player)))
        {
            string name = ScriptLocalization.Get(selectedCharacter.name);
            string statusText;
            // For this language setting a fixed string is used in place of the localized status
            // text.
            if (LocalizationManager.CurrentLanguage == "Dutch (Standard)")
            {
                statusText = "in Angst und Schrecken versetzt";
            }
            else
            {
                statusText = ScriptLocalization.Get("feared");
            }
            string sourceName = ScriptLocalization.Get(sourceCharacter.name);
            string skillName = ScriptLocalization.Get(damage.skillName);
            // Format arguments are target name, status text, source name and skill name.
            combatLogText.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Skill effect on monster"), name, statusText, sourceName, skillName)));
        }
        else
        {
            string statusText;
            if (LocalizationManager.CurrentLanguage == "Dutch (Standard)")
            {
                statusText = "hat dir Angst und Schrecken eingejagt";
            }
            else
            {
                statusText = ScriptLocalization.Get("feared");
            }
            string sourceName = ScriptLocalization.Get(sourceCharacter.name);
            string skillName = ScriptLocalization.Get(damage.skillName);
            // The player format takes three arguments: status text, source name and skill name.
            combatLogText.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Skill effect on player"), statusText, sourceName, skillName)));
        }
        CombatLog.inst.AddText(combatLogText);
    }

    public override void ActionLog()
    {
    }
}
