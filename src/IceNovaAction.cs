/*
 * Damages every non-allied character around the caster and any quest interactable in clear line of
 * sight. Floor colliders within the skill radius are gathered, and the entities on them are split
 * into victims and quest items. Quest items with something between them and the caster are
 * dropped, a ground effect scaled to the radius is spawned, and damage is dealt. The second
 * effect's duration is set from its parameters before any damage is applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class IceNovaAction : AoeSkillAction
{
    /// <summary>
    /// Read from the skill in the constructor; used as the sphere radius and to scale the ground
    /// effect.
    /// </summary>
    private int radius;
    List<QuestInteractableEntity> questItems = new List<QuestInteractableEntity>();
    public IceNovaAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        radius = currentSkill.radius;
    }
    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayIceNovaSound();
        // The duration comes from parameter 1 at max level and parameter 0 otherwise.
        if (currentSkill.maxLevel == true)
            damageData.effects[1].intitialDuration = (int)damageData.effects[1].parameters[1];
        else
            damageData.effects[1].intitialDuration = (int)damageData.effects[1].parameters[0];

        // The third argument is a layer mask that limits which colliders are returned.
        Collider[] hitColliders = Physics.OverlapSphere(this.sourceCharacter.position, radius, 4352);
        FloorScript[] floors = new FloorScript[hitColliders.Length];
        for (int i = 0; i < floors.Length; i++)
        {
            // Colliders without a FloorScript leave a null slot, which the next loop skips.
            floors[i] = hitColliders[i].GetComponentInChildren<FloorScript>();
        }

        for (int i = 0; i < floors.Length; i++)
        {
            BaseEntity tempEntity;
            if (floors[i] != null)
                tempEntity = floors[i].entityAbove;
            else
                tempEntity = null;

            if (tempEntity != null)
            {
                // The caster and prisoners are excluded here; allies are still collected and only
                // filtered out when damage is dealt.
                if (tempEntity is Character && (tempEntity != sourceCharacter) && !(((Character)tempEntity).behavior is PrisonerBehavior))
                {
                    victims.Add(tempEntity as Character);
                }
                else if (tempEntity is QuestInteractableEntity)
                {
                    questItems.Add((tempEntity as QuestInteractableEntity));
                }
            }
        }
        //sort out items that are not on direct line
        for (int i = 0; i < questItems.Count; i++)
        {
            // An occupied tile between the caster and the item, other than the item itself,
            // removes the item, and so does a null tile list; the index steps back after each
            // removal so the next item is not skipped.
            FloorScript[] scripts = this.currentSkill.GetTilesBetweenTarget(sourceCharacter, questItems[i], null, null);
            if (scripts != null)
            {
                for (int j = 0; j < scripts.Length; j++)
                {
                    if (scripts[j].entityAbove != null && scripts[j].entityAbove != questItems[i])
                    {
                        questItems.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
            else
            {
                questItems.RemoveAt(i);
                i--;
            }
        }

        GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Hit_Ice_B_Ground"));
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position;
        // The effect is scaled to three times the radius on every axis.
        emitterItem.transform.localScale = new Vector3(3 * radius, 3 * radius, 3 * radius);

        for (int i = 0; i < questItems.Count; i++)
        {
            IQuestInteractableEntityController controller = questItems[i].gameObject.GetComponentInChildren<IQuestInteractableEntityController>();
            controller.AddDamage(damageData);
        }

        for (int i = 0; i < victims.Count; i++)
        {
            Character vic = victims[i];
            if (victims[i].entityType != sourceCharacter.entityType)
            {
                victims[i].AddDamage(damageData);
                for (int j = 0; j < victims[i].buffs.Count; j++)
                {
                    // The victim's Ice Nova buff, if one is found, has its duration lowered by one
                    // right after the damage is added.
                    if (victims[i].buffs[j].skillName == "Ice Nova")
                    {
                        victims[i].buffs[j].duration--;
                        break;
                    }
                }
                // The hit direction is the difference in truncated x and z between victim and
                // caster.
                int positionX = (int)victims[i].gameObject.transform.position.x - (int)(sourceCharacter.gameObject.transform.position.x);
                int positionZ = (int)victims[i].gameObject.transform.position.z - (int)(sourceCharacter.gameObject.transform.position.z);
                HitAnimation(victims[i], positionX, positionZ);
                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[i], damageData));
            }
        }
        yield return new WaitForSeconds(0.5f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;

        yield return new WaitForEndOfFrame();
    }
    public override void ActionLog()
    {
    }
}
