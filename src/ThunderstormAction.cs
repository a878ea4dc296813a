/*
 * Strikes a random set of revealed floor tiles and living characters inside a box around the
 * caster. A storm effect is spawned on each one, and characters of another entity type that are
 * not prisoners take damage. Coroutine sets the radius and target count, then DoAction gathers
 * candidates, draws targetCount of them without repeats, and calls CreatThunderstorm on each. The
 * damage field is passed to AddDamage and replaced by its result on each hit, so every later hit
 * receives the data returned by the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ThunderstormAction : SingleTargetSkillAction
{
    private int skillArea;
    private int targetCount;
    private Character target;
    private DamageData damage;

    public ThunderstormAction(Character source = default(Character), BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        damage = damageData;
        // The cast entry is logged when the action is constructed, before Coroutine runs.
        CombatLog.inst.AddText(TargetlessSkillLog());
    }

    public override IEnumerator Coroutine()
    {
        skillArea = currentSkill.radius;
        if (SkillBook.inst.GetSkill(damageData.skillName).isGoldSkill)
        {
            // targetCount = p0 + p1 × (level − 1). For example, p0 = 2, p1 = 1 and level 3 give 2
            // + 3 − 1 = 4.
            targetCount = (int)damageData.effects[0].parameters[0] + (int)damageData.effects[0].parameters[1] * currentSkill.level - (int)damageData.effects[0].parameters[1]; 
        }
        else
        {
            targetCount = (int)damageData.effects[0].parameters[0] + (int)damageData.effects[0].parameters[1] * currentSkill.level - (int)damageData.effects[0].parameters[1]; 
        }

        DoAction();
        Global.characterSound.PlayThunderStormSound();
        yield return new WaitForSeconds(0.01f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    private void DoAction()
    {
        // The box half-extent is radius − 1, so a radius of 3 covers 2 units on each side of the
        // caster.
        Collider[] coll = Physics.OverlapBox(new Vector3(sourceCharacter.gameObject.transform.position.x, sourceCharacter.gameObject.transform.position.y, sourceCharacter.gameObject.transform.position.z), new Vector3(skillArea - 1, skillArea - 1, skillArea - 1));
        Vector2 pointCoor;
        List<GameObject> com = new List<GameObject>();
        for (int i = 0; i < coll.Length; i++)
        {         
            // Floors qualify when they are free in the collision map at size 1 and revealed.
            // Characters qualify when they are not dying and stand on a revealed floor.
            if (coll[i].gameObject.name.Contains("Floor") || coll[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
            {
                pointCoor = new Vector2(Mathf.Abs(coll[i].gameObject.transform.position.x), coll[i].gameObject.transform.position.z);
                if (!PathController.GetColisionMapState(pointCoor,1) || coll[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                {
                    FloorScript floorScript = coll[i].gameObject.GetComponentInChildren<FloorScript>();
                    UpdateCharacterRoom characteScript = coll[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                    if (floorScript != null)
                    {
                        if (floorScript.entity.isRevealed)
                        {
                            com.Add(coll[i].gameObject); 
                        }

                    }
                    else if (characteScript != null && !characteScript.thisCharacter.isDying)
                    {
                        FloorScript floorCharacter = characteScript.thisCharacter.enitityUnderCharacter.gameObject.GetComponentInChildren<FloorScript>();
                        if (floorCharacter != null && floorCharacter.entity.isRevealed)
                        {
                            com.Add(coll[i].gameObject);
                        }
                    }
                }
            }
        }
        List<GameObject> monster = new List<GameObject>();
        // Caps targetCount at the number of candidates. For example, 4 requested with 3 candidates
        // gives 3.
        if (com.Count < targetCount)
        {
            targetCount = com.Count;
        }
        // Each pick is removed from com, so no candidate is drawn twice.
        for (int i = 0; i < targetCount; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, com.Count);
            monster.Add(com[randomIndex]);
            com.RemoveAt(randomIndex);
        }

        for (int i = 0; i < monster.Count; i++)
        {
            CreatThunderstorm(new Vector2(monster[i].gameObject.transform.position.x, monster[i].gameObject.transform.position.z));
        }
    }

    /// <summary>
    /// Spawns the effect at y = 0, then checks a tiny box with half-extent 0.1 at that point for
    /// characters to hit.
    /// </summary>
    private void CreatThunderstorm(Vector2 coor)
    {
        GameObject emitterItem = Object.Instantiate(ResourceManager.GetObject<GameObject>("ThunderstormEffect"));
        emitterItem.transform.parent = Global.levelGeometry.transform;
        emitterItem.transform.position = new Vector3(coor.x, 0, coor.y);
        Collider[] coll = Physics.OverlapBox(new Vector3(coor.x,0,coor.y), new Vector3(0.1f, 0.1f, 0.1f));

        for (int i=0; i< coll.Length; i++)
        {
            if (coll[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
            {
                UpdateCharacterRoom characterObj = coll[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                target = characterObj.thisCharacter;
                // Only characters whose entityType differs from the caster's and whose behavior is
                // not PrisonerBehavior are hit.
                if (sourceCharacter.entityType != target.entityType && !(target.behavior is PrisonerBehavior))
                {
                    target = characterObj.thisCharacter;
					damage = target.AddDamage(damage);
					
                    DamageLog(target, damage);

                }
            }
        }
    }

    /// <summary>
    /// Writes one AoE log line for each character hit.
    /// </summary>
    private void DamageLog(Character target, DamageData damage)
    {
        CombatLog.inst.AddText(UseAoESkill(sourceCharacter, target, damageData));
    }

    /// <summary>
    /// Left empty because the cast entry is logged in the constructor.
    /// </summary>
    public override void ActionLog()
    {
        
    }
}
