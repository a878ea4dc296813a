/*
 * Casts a poison cloud centred on the caster. Every character and quest entity standing on a floor
 * tile within the skill radius is gathered, and any with another entity on the tiles between it
 * and the caster is dropped. The rest take the skill's damage while a particle effect scaled to
 * the radius plays, and the action finishes after two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonCloudAction : AoeSkillAction
{
    /// <summary>
    /// Whole units: max level reads effect parameter 1, otherwise parameter 0, truncated by the int
    /// cast so 2.7 becomes 2.
    /// </summary>
    int radius;
    List<QuestInteractableEntity> questItems = new List<QuestInteractableEntity>();
    public PoisonCloudAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        radius = currentSkill.maxLevel ? (int)currentSkill.effect[0].parameters[1] : (int)currentSkill.effect[0].parameters[0];

        animationTime = 2;
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayPoisonCloudSound();
        Collider[] colliders;

        if (currentSkill.maxLevel)
        {
            colliders = Physics.OverlapSphere(sourceCharacter.position, radius);
        }
        else
        {
            colliders = Physics.OverlapSphere(sourceCharacter.position, radius);
        }

        // One slot per collider; colliders without a FloorScript leave null slots, which the next
        // loop skips.
        FloorScript[] floors = new FloorScript[colliders.Length];

        for (int i = 0; i < floors.Length; i++)
        {
            floors[i] = colliders[i].GetComponentInChildren<FloorScript>();
        }

        for (int i = 0; i < floors.Length; i++)
        {
            if (floors[i] != null)
            {
                BaseEntity tempEntity = floors[i].entityAbove;

                if (tempEntity != null)
                {
                    // The caster stands inside its own sphere but is not added.
                    if (tempEntity is Character && tempEntity != sourceCharacter)
                    {
                        victims.Add(tempEntity as Character);
                    }
                    else if (tempEntity is QuestInteractableEntity)
                    {
                        questItems.Add(tempEntity as QuestInteractableEntity);
                    }

                }
            }
        }


        // Line-of-sight filter: if any tile between caster and target holds another entity, or no
        // tile list comes back, the target is removed, and i-- keeps the loop on the item that
        // slid into the freed index. The else belongs to the outer if, not to the for loop.
        for (int i = 0; i < questItems.Count; i++)
        {
            FloorScript[] scripts = currentSkill.GetTilesBetweenTarget(sourceCharacter, questItems[i]);

            if (scripts != null)
                for (int j = 0; j < scripts.Length; j++)
                {
                    if (scripts[j].entityAbove != null && scripts[j].entityAbove != questItems[i])
                    {
                        questItems.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            else
            {
                questItems.RemoveAt(i);
                i--;
                continue;
            }
        }

        // Same filter applied to characters.
        for (int i = 0; i < victims.Count; i++)
        {
            FloorScript[] scripts = currentSkill.GetTilesBetweenTarget(sourceCharacter, victims[i]);

            if (scripts != null)
                for (int j = 0; j < scripts.Length; j++)
                {
                    if (scripts[j].entityAbove != null && scripts[j].entityAbove != victims[i])
                    {
                        victims.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            else
            {
                victims.RemoveAt(i);
                i--;
                continue;
            }
        }

        // The surviving victims are stored on damageData before it is applied to anyone.
        damageData.target = victims.ToArray();

        GameObject particleEffect = MonoBehaviour.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("CFX2_PoisonCloud"));
        particleEffect.transform.position = sourceCharacter.position + new Vector3(0, 0.5f, 0);
        // Scaled uniformly by radius; radius 3 gives scale 3 on every axis.
        particleEffect.transform.localScale = new Vector3(radius, radius, radius);

        for (int i = 0; i < questItems.Count; i++)
        {
            IQuestInteractableEntityController controller = questItems[i].gameObject.GetComponentInChildren<IQuestInteractableEntityController>();

            controller.AddDamage(damageData);

            CombatLog.inst.AddText(UseAoESkill(sourceCharacter, questItems[i], damageData));
        }

        for (int i = 0; i < victims.Count; i++)
        {
            if (victims[i] != sourceCharacter)
            {
                victims[i].AddDamage(damageData);

                // Hit direction comes from positions truncated to whole units; for example victim
                // x 5.6 and caster x 3.2 give 5 - 3 = 2.
                int positionX = (int)victims[i].gameObject.transform.position.x - (int)sourceCharacter.gameObject.transform.position.x;

                int positionZ = (int)victims[i].gameObject.transform.position.z - (int)sourceCharacter.gameObject.transform.position.z;

                HitAnimation(victims[i], positionX, positionZ);


                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[i], damageData));
            }
        }

        // Holds the action for animationTime, 2 seconds, before the caster stops acting.
        yield return new WaitForSeconds(animationTime);
        sourceCharacter.StopAct();

        status = ActionStatus.Finished;
        yield return new WaitForEndOfFrame();
    }

    public override void ActionLog()
    {
    }
}
