/*
 * Hits the chosen position and then hops to further enemies, each picked near the previous hit
 * inside a search box that shrinks every hop. Each hop spawns effects along a path and at its
 * target, and every effect point also deals damage. Two quest item checks apply: it must stand on
 * the struck tile with only empty tiles between it and the caster. Opposing, non-dying characters
 * on the tile are damaged as well. enemyDamagedList holds the positions already damaged, so each
 * position takes damage once per cast. enemyCoordinatesList holds the hop targets so selection
 * never returns to one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChainLightningAction : SingleTargetSkillAction
{
    private BaseEntity lastCharacterTarget;
    private List<Vector3> pathPositions;
    private Character targetTemp;
    private Character target;
    private DamageData damage;
    List<QuestInteractableEntity> questItems = new List<QuestInteractableEntity>();
    List<Vector3> enemyCoordinatesList = new List<Vector3>();
    List<Vector3> enemyDamagedList = new List<Vector3>();
    int starRadius = 4;
    /// <summary>
    /// The targetless log entry is written at construction. damage refers to the same damage data
    /// used for every hit.
    /// </summary>
    public ChainLightningAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
        damage = damageData;
       
    }

    public override IEnumerator Coroutine()
    {
        int possibleTargetCount;

        // The chain length slot depends on the skill: non-gold at max level reads slot 2, gold at
        // max level reads slot 3, gold below max reads slot 2, and anything else reads slot 1. The
        // count includes the first target, so the loop below makes count - 1 hops.
        if (!SkillBook.inst.GetSkill(damageData.skillName).isGoldSkill && SkillBook.inst.GetSkill(damageData.skillName).maxLevel)
            possibleTargetCount = (int)actionParameters[2];
        else if (SkillBook.inst.GetSkill(damageData.skillName).isGoldSkill && SkillBook.inst.GetSkill(damageData.skillName).maxLevel)
            possibleTargetCount = (int)actionParameters[3];
        else if (SkillBook.inst.GetSkill(damageData.skillName).isGoldSkill && !SkillBook.inst.GetSkill(damageData.skillName).maxLevel)
            possibleTargetCount = (int)actionParameters[2];
        else
            possibleTargetCount = (int)actionParameters[1];

        // Effects, and so damage, land on every point of the path from the caster to the chosen
        // position, not only at its end.
        pathPositions = PathController.CreatePathForSelectedSource(sourceCharacter, targetPosition);
        SpawnEffect(pathPositions, targetPosition);           
        lastCharacterTarget = targetEntity;
        enemyCoordinatesList.Add(targetPosition);
        Vector3 currentTarget = targetPosition;
        for (int i = 0; i < possibleTargetCount-1; i++)
        {
            // Vector3.zero means no target was found and ends the chain. starRadius starts at 4
            // and drops each hop, so a count of 5 searches with radii 4, 3, 2 and 1.
            Vector3 nextTargetCheck = SelectNextTarget(starRadius, currentTarget);
            if (nextTargetCheck != Vector3.zero)
            {
                pathPositions = PathController.CreatePathForSelectedSource(lastCharacterTarget, nextTargetCheck);
                SpawnEffect(pathPositions, nextTargetCheck);
                currentTarget = nextTargetCheck;
            }
            else
            {
                break;
            }
            // targetTemp is the character SelectNextTarget just accepted, and the next hop's path
            // starts from it.
            lastCharacterTarget = targetTemp;
            enemyCoordinatesList.Add(nextTargetCheck);
            starRadius--;
        }
        yield return new WaitForSeconds(0.01f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;     
    }
    /// <summary>
    /// The search box grows with half-extents 1 up to radius around the last target at height 0. It
    /// returns the flattened position of the first collider whose character is of a different
    /// entity type, is not dying, is not a prisoner and was not already a hop target. When none
    /// qualifies it returns Vector3.zero.
    /// </summary>
    private Vector3 SelectNextTarget(float radius, Vector3 lastTarget)
    {
        for (int i = 0; i < radius; i++)
        {
            Collider[] hitColliders = Physics.OverlapBox(new Vector3(lastTarget.x, 0, lastTarget.z), new Vector3(i+1, i+1, i+1));
                    
            for (int u = 0; u < hitColliders.Length; u++)
            {
                UpdateCharacterRoom updateCharacterRoom = hitColliders[u].gameObject.GetComponent<UpdateCharacterRoom>();

                if (updateCharacterRoom == null)
                    continue;

                targetTemp = updateCharacterRoom.thisCharacter;
                if (sourceCharacter.entityType != targetTemp.entityType && targetTemp.isDying == false && !(targetTemp.behavior is PrisonerBehavior))
                {
                    targetTemp = updateCharacterRoom.thisCharacter;

                    Vector3 temp = new Vector3(hitColliders[u].gameObject.transform.position.x, 0, hitColliders[u].gameObject.transform.position.z);
              
                    if (!enemyCoordinatesList.Contains(temp))
                        return temp;

                    
                }
            }
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Effects are placed on each path point and then on the target itself. A null path places only
    /// the target effect.
    /// </summary>
    private void SpawnEffect(List<Vector3> path, Vector3 taget)
    {
        if (path != null)
        {
            for (int i = 0; i < path.Count; i++)
            {
                CreateChainLightning(path[i]);
            }
        }

        CreateChainLightning(taget);
    }

    private void CreateChainLightning(Vector3 coor)
    {
        GameObject chainLightning = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("ChainLightningEffect"));
        chainLightning.transform.parent = Global.levelGeometry.transform;
        chainLightning.transform.position = new Vector3(coor.x, 0, coor.z);

        // A tiny box at the effect point picks up just the colliders on that tile.
        Collider[] hitColliders = Physics.OverlapBox(new Vector3(coor.x, 0, coor.z), new Vector3(0.1f, 0.1f, 0.1f));

        FloorScript[] hitColliderFloorScript = new FloorScript[hitColliders.Length];
        for (int i = 0; i < hitColliderFloorScript.Length; i++)
        {
            hitColliderFloorScript[i] = hitColliders[i].GetComponentInChildren<FloorScript>();
        }



        // Quest interactables standing on the hit tiles are added to questItems. This field
        // persists across calls, so items found at earlier points are checked again.
        for (int i = 0; i < hitColliderFloorScript.Length; i++)
        {
            if (hitColliderFloorScript[i] != null)
            {
                BaseEntity temp = hitColliderFloorScript[i].entityAbove;
                if (temp != null)
                {
                    if (temp is QuestInteractableEntity)
                    {
                        questItems.Add(temp as QuestInteractableEntity);
                    }

                }
            }
        }



        // An item stays only if every tile between the caster and it is empty or holds the item
        // itself. A null tile list also removes it, and i-- keeps the index on the element that
        // moved into the removed slot.
        for (int i = 0; i < questItems.Count; i++)
        {
            FloorScript[] tempFloorScript = currentSkill.GetTilesBetweenTarget(sourceCharacter, questItems[i]);
            if (tempFloorScript != null)
            {
                for (int c = 0; c < tempFloorScript.Length; c++)
                {
                    if (tempFloorScript[c].entityAbove != null && tempFloorScript[c].entityAbove != questItems[i])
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

        for (int i = 0; i < questItems.Count; i++)
        {
            IQuestInteractableEntityController tempController = questItems[i].gameObject.GetComponentInChildren<IQuestInteractableEntityController>();
             
            // Both branches damage, log and record the item's position. The non-empty branch first
            // skips items whose position was already damaged this cast.
            if(enemyDamagedList.Count != 0)
            {
                bool doesEnemyExist = false;
                for(int p = 0; p < enemyDamagedList.Count; p++)
                {
                    if (enemyDamagedList[p] == questItems[i].gameObject.transform.position)
                    {
                        doesEnemyExist = true;
                    }
                }
                
                                
                if (!doesEnemyExist)
                {
                    tempController.AddDamage(damage);
                    CombatLog.inst.AddText(UseAoESkill(sourceCharacter, questItems[i], damageData));
                    if (damage.isDodged == false)
                        Global.characterSound.PlayChainlightningSound();                    
                    enemyDamagedList.Add(questItems[i].gameObject.transform.position);
                }                
            }
            else
            {
                tempController.AddDamage(damage);
                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, questItems[i], damageData));
                if (damage.isDodged == false)
                    Global.characterSound.PlayChainlightningSound();
                enemyDamagedList.Add(questItems[i].gameObject.transform.position);
            }
        }

        // Characters on the tile take damage when their entity type differs from the caster's and
        // they are not dying. Duplicates are keyed by chip position, and CheckTargetCharacterHp
        // runs right after each hit.
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
            {
                UpdateCharacterRoom updateCharacterRoom = hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();



                target = updateCharacterRoom.thisCharacter;
                if (sourceCharacter.entityType != target.entityType && target.isDying == false)
                {
                    target = updateCharacterRoom.thisCharacter;
                    if (enemyDamagedList.Count != 0)
                    {
                        bool doesEnemyExist = false;
                        for (int u = 0; u < enemyDamagedList.Count; u++)
                        {
                            if (enemyDamagedList[u] == target.chip.transform.position)
                            {
                                doesEnemyExist = true;
                            }
                        }
                        
                        if (!doesEnemyExist)
                        {
                            target.AddDamage(damage);
                            if (damage.isDodged == false)
                                Global.characterSound.PlayChainlightningSound();
                            CheckTargetCharacterHp(target);
                            CombatLog.inst.AddText(UseAoESkill(sourceCharacter, target, damageData));
                            enemyDamagedList.Add(target.chip.transform.position);
                        }
                    }
                    else
                    {
                        target.AddDamage(damage);
                        CheckTargetCharacterHp(target);
                        if (damage.isDodged == false)
                            Global.characterSound.PlayChainlightningSound();
                        enemyDamagedList.Add(target.chip.transform.position);
                        CombatLog.inst.AddText(UseAoESkill(sourceCharacter, target, damageData));
                    }
                }
            }                
        }
    }

    /// <summary>
    /// Left empty because the constructor and every hit already write their own log entries.
    /// </summary>
    public override void ActionLog()
    {

    }
}
