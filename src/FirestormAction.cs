/*
 * Drops a number of fireballs on randomly chosen floor tiles and enemy characters around the
 * caster. Coroutine reads the skill's radius and fireball count, DoAction gathers candidates with
 * a box overlap and draws a random subset without repeats, and SingleFireball tweens a falling
 * projectile onto each point. On landing, SingleFireball damages enemy characters standing there.
 * The coroutine waits 1.8 seconds before finishing, which matches the longest possible fall time
 * in SingleFireball.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System;

public class FirestormAction : SingleTargetSkillAction
{
    /// <summary>
    /// Reassigned for each hit inside the landing callback, so every fireball of this action shares
    /// it.
    /// </summary>
    Character target;
    /// <summary>
    /// Taken from damageData in the constructor and applied to every character a fireball hits.
    /// </summary>
    DamageData damage;
    /// <summary>
    /// Number of fireballs to drop; DoAction lowers it to the number of candidates when there are
    /// fewer.
    /// </summary>
    int tileCount = 0;
    /// <summary>
    /// Half-extent of the search box, copied from the skill's radius.
    /// </summary>
    int skillArea = 0;
    public FirestormAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        damage = this.damageData;
        // The log entry is written when the action is constructed, before the coroutine runs.
        CombatLog.inst.AddText(TargetlessSkillLog());

    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayFirestormSound();
        tileCount = 0;
        skillArea = SkillBook.inst.GetSkill(damageData.skillName).radius;
        if (SkillBook.inst.GetSkill(damageData.skillName).isGoldSkill == true)
        {
            
            // The first parameter of the first effect holds the fireball count; the unboxing cast
            // needs it to be stored as an int.
            tileCount = (int)damageData.effects[0].parameters[0];
        }
        else
        {
            
            tileCount = (int)damageData.effects[0].parameters[0];

        }

        DoAction();
        // 1.8 seconds is the upper bound of the random fall time, so this wait covers the slowest
        // fireball.
        yield return new WaitForSeconds(1.8f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    void DoAction()
    {

        // OverlapBox takes half extents, so a radius of 2 searches a 4 by 4 by 4 box centred on
        // the caster.
        Collider[] hitColliders = Physics.OverlapBox(new Vector3(sourceCharacter.gameObject.transform.position.x, sourceCharacter.gameObject.transform.position.y, sourceCharacter.gameObject.transform.position.z), new Vector3(skillArea, skillArea, skillArea));
        Vector2 tileCoor;
        List<GameObject> tempList = new List<GameObject>();
        for (int i = 0; i < hitColliders.Length; i++)
        {

            // Candidates are objects named as floors, or objects carrying an UpdateCharacterRoom
            // whose character has a different entity type from the caster.
            if (hitColliders[i].gameObject.name.Contains("Floor") || (hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null && hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>().thisCharacter.entityType != sourceCharacter.entityType))
            {
                // The collision map is queried with the absolute x coordinate as the first
                // component and z as the second.
                tileCoor = new Vector2(Mathf.Abs(hitColliders[i].gameObject.transform.position.x), hitColliders[i].gameObject.transform.position.z);
                // Floor tiles are kept only when the collision map reports them as not blocked;
                // character objects are kept regardless.
                if (PathController.GetColisionMapState(tileCoor, 1) == false || (hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null))
                {
                    tempList.Add(hitColliders[i].gameObject);                  
                }
            }

        }
        List<GameObject> tempList2 = new List<GameObject>();
        // Clamping stops the draw loop from indexing past the list: with 7 candidates and a count
        // of 10, only 7 fireballs fall.
        if (tempList.Count < tileCount)
            tileCount = tempList.Count;
        for (int i = 0; i < tileCount; i++)
        {
            // Each drawn index is removed right after use, so no object is chosen twice.
            int rand = UnityEngine.Random.Range(0, tempList.Count);
            tempList2.Add(tempList[rand]);
            tempList.RemoveAt(rand);
            
        }
        for (int i = 0; i < tempList2.Count; i++)
        {
            SingleFireball(tempList2[i].gameObject.transform.position);
        }
        
    }


    void SingleFireball(Vector3 coor)
    {
        GameObject p1 = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("Firestorm1"));
        p1.transform.parent = Global.levelGeometry.transform;
        // Each projectile spawns 5 units back on x, 5 forward on z and 10 units up, giving a
        // diagonal fall onto the point.
        p1.transform.position = new Vector3(coor.x - 5, 10, coor.z + 5);
        float lTime = UnityEngine.Random.Range(1f, 1.8f);
        // Fall time is random between 1 and 1.8 seconds, so the fireballs land staggered; damage
        // is dealt only in the completion callback.
        LeanTween.move(p1, new Vector3(coor.x, -0.1f, coor.z), lTime).setEase(LeanTweenType.easeInSine).onComplete = () =>
        {
            GameObject.Destroy(p1);
            GameObject p2 = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("Firestorm2"));
            p2.transform.parent = Global.levelGeometry.transform;
            p2.transform.position = new Vector3(coor.x, 0.2f, coor.z);
            // A tiny box at ground level finds only what sits at the impact point.
            Collider[] hit = Physics.OverlapBox(new Vector3(coor.x, 0, coor.z), new Vector3(0.1f, 0.1f, 0.1f));
            for (int k = 0; k < hit.Length; k++)
            {
                if (hit[k].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                {
                    UpdateCharacterRoom charRoom = hit[k].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                    target = charRoom.thisCharacter;
                    if (sourceCharacter.entityType != target.entityType)
                    {
                        // Prisoners are never damaged by a fireball.
                        if (!(target.behavior is PrisonerBehavior))
                        {
                            target = charRoom.thisCharacter;
                            target.AddDamage(damage);
                            CheckTargetCharacterHp(target);
                            CombatLog.inst.AddText(UseAoESkill(sourceCharacter, target, damageData));
                        }
                    }
                }
            }

        };

    }

    public override void ActionLog()
    {
    }
}
