/*
 * Strikes the target and any character on the tile directly behind it, as seen from the attacker,
 * giving each a different set of effects. The skill's effect list is copied, emptied and refilled
 * for each victim. The first victim gets the first effect, the second gets the second, and at max
 * level both also get the third. After damage, log lines and hit animations are applied, two
 * effects spawn beside the attacker and the original effect list is restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PiercingAttackAction : SingleTargetSkillAction
{
    public PiercingAttackAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayPiercingAttackSound();

        // Copy of the original effects: they are rebuilt per victim from it and restored from it
        // at the end. It needs at least two entries, or three at max level.
        var tempList = new List<BuffEffect>(damageData.effects);

        var victims = new List<BaseEntity>();
        victims.Add(targetEntity);

        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);

        // A one-unit ray starting at the target and continuing in the attacker-to-target direction
        // finds the tile behind it. The attacker itself is excluded.
        var hitColliders = Physics.RaycastAll(targetEntity.gameObject.transform.position,
            (targetEntity.gameObject.transform.position - sourceCharacter.gameObject.transform.position).normalized, 1);
        for (var i = 0; i < hitColliders.Length; i++)
        {
            var script = hitColliders[i].collider.gameObject.GetComponentInChildren<FloorScript>();
            if (script != null && script.entityAbove != null && script.entityAbove != sourceCharacter && script.entityAbove is Character)
                victims.Add(script.entityAbove as Character);
        }

        // Empties damageData.effects in place by removing the first entry once for each item.
        int index = damageData.effects.Count;
        for (var i = 0; i < index; i++)
        {
            damageData.effects.RemoveAt(0);
        }

        for (var i = 0; i < victims.Count; i++)
        {
            if (victims[i] != null && i == 0)
            {
                damageData.effects.Add(tempList[0]);
                if (currentSkill.maxLevel)
                {
                    damageData.effects.Add(tempList[2]);
                }
            }
            else if (victims[i] != null && i == 1)
            {
                // Removes what the first victim received, one entry or two at max level, before
                // adding the second victim's set. Any victims after the second keep this set.
                if (currentSkill.maxLevel)
                {
                    damageData.effects.RemoveAt(0);
                }

                damageData.effects.RemoveAt(0);
                damageData.effects.Add(tempList[1]);
                if (currentSkill.maxLevel)
                {
                    damageData.effects.Add(tempList[2]);
                }
            }

            var tempCharacter = victims[i] as Character;
            if (tempCharacter != null)
            {
                tempCharacter.AddDamage(damageData);
                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, tempCharacter, damageData));
                HitAnimation(sourceCharacter, tempCharacter, directionX, directionZ);

                CheckTargetCharacterHp(tempCharacter);
            }
            else
            {
                // Victims that are not characters are treated as QuestInteractableEntity and
                // damaged through their controller.
                var tempQuestEntity = victims[i] as QuestInteractableEntity;
                tempQuestEntity.controller.AddDamage(damageData);
                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, tempQuestEntity, damageData));
            }
        }

        var emitterItem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX_PiercingAttack"));
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);
        // Oriented along the target-to-attacker direction.
        emitterItem.transform.localRotation = Quaternion.LookRotation(sourceCharacter.gameObject.transform.position - targetEntity.gameObject.transform.position);

        emitterItem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight"));
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);
        yield return new WaitForSeconds(0.5f);

        status = ActionStatus.Finished;

        // Puts the original effects back so damageData ends with the contents it started with.
        damageData.effects.Clear();
        damageData.effects.AddRange(tempList);
    }
    public override void ActionLog()
    {
        
    }
}
