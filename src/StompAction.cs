/*
 * Area skill that damages everything around the source. The constructor sets the second effect's
 * initial duration from actionParams[2] at max level, else actionParams[1]. Coroutine gathers
 * characters, plus quest-interactable entities standing on floor tiles, inside a box sized by the
 * skill's radius. Each character of another entity type is damaged, loses one point from its Stomp
 * buff, is animated and, if it did not dodge, logged. Each gathered quest entity is then damaged
 * and logged through its controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StompAction : AoeSkillAction {
    public StompAction(Character source = null, BaseEntity target = null, params object[] actionParameters) :base(source ,target , actionParameters){
        if (damageData.skill.maxLevel) {
            // damageData.effects must hold at least two entries, and actionParams must hold three
            // or two depending on level.
            damageData.effects[1].intitialDuration = (int)damageData.skill.actionParams[2];
        }
        else {
            damageData.effects[1].intitialDuration = (int)damageData.skill.actionParams[1];
        }
    }

    public override IEnumerator Coroutine() {
        TargetlessSkillLog();
        List<BaseEntity> crytals = new List<BaseEntity>();
        Global.characterSound.PlayStompSound();
        Collider[] hitCollider = Physics.OverlapBox(new Vector3(sourceCharacter.movable.transform.position.x, 0, sourceCharacter.movable.transform.position.z), new Vector3(currentSkill.radius, currentSkill.radius, currentSkill.radius));

        for (int i = 0; i < hitCollider.Length; i++) {
            var floor = hitCollider[i].gameObject.GetComponentInChildren<FloorScript>();
            // A character collider is checked first; a floor entry counts only when the entity
            // above it is a QuestInteractableEntity.
            if (hitCollider[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null) {
                UpdateCharacterRoom characterScript = hitCollider[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                victims.Add(characterScript.thisCharacter);
            }
            else if (floor != null && floor.entityAbove is QuestInteractableEntity) {
                crytals.Add(floor.entityAbove);
            }
        }

        GameObject emitterItem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_Stomp"));
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position;

        // The count is taken first because each pass reads index 0 and removes it, which drains
        // victims completely. Same-type entries are removed without damage.
        var count = victims.Count;
        for (int i = 0; i < count; i++) {
            if (victims[0].entityType != sourceCharacter.entityType) {
                victims[0].AddDamage(damageData);
                for (int j = 0; j < victims[0].buffs.Count; j++) {
                    if (victims[0].buffs[j].skillName == "Stomp") {
                        // Lowers only the first buff named "Stomp" by one, then stops searching.
                        victims[0].buffs[j].duration--;
                        break;
                    }
                }
                // Positions are truncated to ints before subtracting: victim x 3.6 and source x
                // 2.2 give 3 - 2 = 1.
                int positionX = (int)victims[0].gameObject.transform.position.x - (int)sourceCharacter.gameObject.transform.position.x;
                int positionZ = (int)victims[0].gameObject.transform.position.z - (int)sourceCharacter.gameObject.transform.position.z;
                HitAnimation(victims[0], positionX, positionZ);
                if (damageData.isDodged == false) {
                    CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[0], damageData));  
                }
            }
            victims.RemoveAt(0);
        }


        for (int i = 0; i < crytals.Count; i++) {
            // Each gathered entity needs an IQuestInteractableEntityController below it;
            // GetComponentInChildren returns null otherwise and the next line throws.
            IQuestInteractableEntityController controller = crytals[i].gameObject.GetComponentInChildren<IQuestInteractableEntityController>();
            controller.AddDamage(damageData);
            CombatLog.inst.AddText(UseAoESkill(sourceCharacter, crytals[i], damageData));
        }

        yield return new WaitForSeconds(0.5f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
        // After Finished is set, the coroutine still yields once more until the end of the frame.
        yield return new WaitForEndOfFrame();
    }

    public override void ActionLog()
    {
    }
}
