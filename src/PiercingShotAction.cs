/*
 * Runs a piercing bow shot as a coroutine: an arrow model flies from the shooter to the target,
 * then the target and every character a short ray finds behind it take damage. Each victim gets a
 * copy of the damage holding one effect chosen by its place in the victim list. The action
 * finishes after a short pause, or cancels when the target is out of range or not a valid target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PiercingShotAction : SingleTargetSkillAction
{
    /// <summary>
    /// Working copy of damageData whose effects list is refilled for each victim.
    /// </summary>
    DamageData pierceDamage;
    public PiercingShotAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        // Scaled by game speed; for example a speed value of 2 gives 0.125 seconds for the flight.
        animationTime = 0.25F / (int)Global.gameSpeed;
        pierceDamage = damageData.Clone() as DamageData;
        // A fresh list, so clearing pierceDamage.effects later leaves damageData.effects intact;
        // the per-victim effects are read from the latter.
        pierceDamage.effects = new List<BuffEffect>(damageData.effects.ToArray());
    }

    public override IEnumerator Coroutine()
    {
        // A target farther than 10 units, or an invalid target, falls through to Cancelled.
        if (distance <= 10f)
        {
            // Valid targets: a character whose entityType differs from the shooter's, or a quest
            // entity flagged hitable; && binds tighter than ||.
            if (targetCharacter != null && sourceCharacter.entityType != targetCharacter.entityType || targetEntity is QuestInteractableEntity && ((QuestInteractableEntity)targetEntity).isHitable)
            {
                List<BaseEntity> victims = new List<BaseEntity>();

                Vector3 targetPosition = targetEntity.position;
                Vector3 newTargetPosition = targetPosition + new Vector3(0, 0.75f, 0);

                GameObject arrow = MonoBehaviour.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("arrow_model"));
                arrow.transform.position = sourceCharacter.movable.transform.position;
                arrow.transform.position = new Vector3(arrow.transform.position.x, 0.75f, arrow.transform.position.z);
                arrow.transform.LookAt(newTargetPosition);
                // LookAt aims the arrow at the raised target, and a further 90 degrees of yaw is
                // added on top of that facing.
                arrow.transform.eulerAngles = arrow.transform.eulerAngles + new Vector3(0, 90, 0);

                LeanTween.move(arrow, newTargetPosition, animationTime);

                yield return new WaitForSeconds(animationTime);
                Global.characterSound.PlayPiercingShotSound();
                MonoBehaviour.Destroy(arrow);
                int directionX = 0;
                int directionZ = 0;
                GetDirection(out directionX, out directionZ);

                victims.Add(targetEntity);

                // Ray of length 2 from the target along the shooter-to-target direction, so only
                // entities within two units behind the target are pierced. RaycastAll does not
                // sort its hits, so extra victims follow whatever order it returns.
                RaycastHit[] colliders = Physics.RaycastAll(targetEntity.gameObject.transform.position, (targetEntity.gameObject.transform.position - sourceCharacter.gameObject.transform.position).normalized, 2);

                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].collider.gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                    {
                        UpdateCharacterRoom characterScript = colliders[i].collider.gameObject.GetComponentInChildren<UpdateCharacterRoom>();

                        // Shooter and main target are skipped so neither is listed twice.
                        if (characterScript.thisCharacter == sourceCharacter ||
                             characterScript.thisCharacter == targetEntity ||
                       victims == null)
                        {
                            continue;
                        }

                        victims.Add(characterScript.thisCharacter);
                    }
                }

                if (victims != null)
                {
                    // Effect index follows victim index: victim 0 gets effects[0] and victim 1
                    // effects[1]. A third victim is damaged only at max skill level; otherwise the
                    // loop stops before it. Victims from index 3 on get an empty effect list.
                    // damageData.effects needs an entry for each index used.
                    for (int i = 0; i < victims.Count; i++)
                    {
                        pierceDamage.effects.Clear();


                        if (victims[i] != null && i == 0)
                        {
                            pierceDamage.effects.Add(damageData.effects[i]);
                        }
                        else if (victims[i] != null && i == 1)
                        {
                            pierceDamage.effects.Add(damageData.effects[i]);
                        }
                        else if (victims[i] != null && i == 2)
                        {
                            if (!currentSkill.maxLevel)
                            {
                                break;
                            }
                            pierceDamage.effects.Add(damageData.effects[i]);
                        }

                        Character tempCharacter = victims[i] as Character;
                        if (tempCharacter != null)
                        {
                            tempCharacter.AddDamage(pierceDamage);
                            HitAnimation(tempCharacter, directionX, directionZ);
                        }
                        else
                        {
                            // Any non-character victim is treated as a QuestInteractableEntity and
                            // damaged through its controller.
                            QuestInteractableEntity tempQuestEntity = victims[i] as QuestInteractableEntity;
                            tempQuestEntity.controller.AddDamage(pierceDamage);
                        }

                        CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[i], pierceDamage));

                    }
                }

                GameObject emitterItem = MonoBehaviour.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("ArrowHit"));
                // Hit effect is offset a quarter unit along the shot direction and half a unit up,
                // and destroyed in the same frame.
                emitterItem.transform.position = targetEntity.movable.transform.position + new Vector3(0.25F * directionX, 0.5f, 0.25F * directionZ);
                MonoBehaviour.Destroy(emitterItem);

                yield return new WaitForSeconds(animationTime + 0.1F);
                sourceCharacter.StopAct();

                status = ActionStatus.Finished;
                yield break;
            }
        }
        // Reached only when the range or target check fails, since the success path ends with
        // yield break.
        status = ActionStatus.Cancelled;
    }

    public override void ActionLog()
    {
    }
}
