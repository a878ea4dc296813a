/*
 * Picks a random set of floor tiles around the caster and schedules a delayed icicle strike on
 * each one. Coroutine first rolls how many tiles to hit and reads the skill radius, then calls
 * DoAction. DoAction collects candidate tiles from an overlap box and samples them without
 * repeats. It tints each chosen floor and spawns an IciclesDropController there, which carries the
 * caster, the damage and a turn countdown. The action itself finishes after half a second, while
 * the damage lands later, when each controller's countdown runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class IciclesDropAction : AoeSkillAction
{
    Character target;
    DamageData damage;
    int tileCount;
    int skillArea;

    public IciclesDropAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        damage = damageData;
        // The skill is logged here, once per cast, which is why ActionLog is left empty.
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
    public override IEnumerator Coroutine()
    {
        // The integer overload excludes the upper bound, so this yields 8 to 16 tiles.
        tileCount = UnityEngine.Random.Range(8, 17);
        skillArea = SkillBook.inst.defaultSkills[damageData.skillName].radius;
        DoAction();
        yield return new WaitForSeconds(0.5f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }
    private void DoAction()
    {
        // The second argument is a half-extent, so a radius of 3 probes a 6×6×6 box centred on the
        // caster.
        Collider[] hitColliders = Physics.OverlapBox(new Vector3(sourceCharacter.gameObject.transform.position.x, sourceCharacter.gameObject.transform.position.y, sourceCharacter.gameObject.transform.position.z), new Vector3(skillArea, skillArea, skillArea));
        Vector2 temp;
        List<GameObject> posibleIcicleObjects = new List<GameObject>();
        for (int i = 0; i < hitColliders.Length; i++)
        {
            // Candidates are objects whose name contains "Floor", or characters whose entity type
            // differs from the caster's.
            if (hitColliders[i].gameObject.name.Contains("Floor") || (hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null && hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>().thisCharacter.entityType != sourceCharacter.entityType))
            {
                temp = new Vector2(Mathf.Abs(hitColliders[i].gameObject.transform.position.x), hitColliders[i].gameObject.transform.position.z);
                // Floors are kept only while the collision map reports them free, but opposing
                // characters pass regardless, since their own tile is the one they occupy.
                if (!PathController.GetColisionMapState(temp, 1) || hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                {
                    bool addToWall = false;
                    // A candidate survives only if some non-interactable entity of the caster's
                    // room sits at exactly the same x and z (exact float equality).
                    for (int j = 0; j < sourceCharacter.room.noninteractableEnties.Count; j++)
                    {
                        if (sourceCharacter.room.noninteractableEnties[j].gameObject.transform.position.x == hitColliders[i].gameObject.transform.position.x)
                        {
                            if (sourceCharacter.room.noninteractableEnties[j].gameObject.transform.position.z == hitColliders[i].gameObject.transform.position.z)
                            {
                                addToWall = true;
                                break;
                            }
                        }
                    }
                    if (addToWall)
                    {
                        // For a character, the floor entity beneath it is queued instead, so the
                        // icicle always targets a tile.
                        UpdateCharacterRoom euto = hitColliders[i].GetComponentInChildren<UpdateCharacterRoom>();
                        if (euto != null)
                        {
                            var tempEntity = euto.thisCharacter;
                            if (tempEntity != null && tempEntity.enitityUnderCharacter != null)
                            {
                                posibleIcicleObjects.Add(tempEntity.enitityUnderCharacter.gameObject);
                            }
                        }
                        else
                        {
                            posibleIcicleObjects.Add(hitColliders[i].gameObject);
                        }
                    }
                }
            }
        }
        List<GameObject> tempList = new List<GameObject>();
        // Clamping prevents the sampling loop from indexing an empty list when fewer candidates
        // exist than were rolled.
        if (posibleIcicleObjects.Count < tileCount)
        {
            tileCount = posibleIcicleObjects.Count;
        }
        for (int k = 0; k < tileCount; k++)
        {
            // Each pick is removed from the pool, so a list entry is never drawn twice.
            int rnd = UnityEngine.Random.Range(0, posibleIcicleObjects.Count);
            tempList.Add(posibleIcicleObjects[rnd]);
            posibleIcicleObjects.RemoveAt(rnd);
        }
        for (int i = 0; i < tempList.Count; i++)
        {
            FloorScript floorScript = tempList[i].gameObject.GetComponentInChildren<FloorScript>();
            // Picks without a FloorScript get no tint and no controller, so fewer than tileCount
            // icicles may actually spawn.
            if (floorScript != null)
            {
                // IciclesDropController clears this flag again and repaints the floor white when
                // its icicle lands.
                floorScript.disabeColoring = true;
                ChangeColor(tempList[i], new Color(0, 180f/255f, 1));

                IciclesDropController iciclesDropController;
                GameObject go = new GameObject();
                go.transform.position = floorScript.transform.position;
                go.name = "IciclesDropControllerObj";
                iciclesDropController = go.AddComponent<IciclesDropController>();

                iciclesDropController.GetComponent<IciclesDropController>().master = sourceCharacter;
                iciclesDropController.GetComponent<IciclesDropController>().damage = damageData;
                // Master and damage are assigned before duration because the duration setter
                // subscribes to turn changes and later drops the icicle using them; the random
                // value is 2 or 3.
                iciclesDropController.GetComponent<IciclesDropController>().duration = UnityEngine.Random.Range(2, 4);
            }
        }
    }
    /// <summary>
    /// Tints the first MeshRenderer found under the object and makes sure that renderer is shown.
    /// </summary>
    void ChangeColor(GameObject obj, Color color)
    {
        MeshRenderer meshRenderer = null;
        meshRenderer = obj.GetComponentInChildren<MeshRenderer>();
        if (meshRenderer != null)
        {
            meshRenderer.material.color = color;
            meshRenderer.enabled = true;
        }
    }
    public override void ActionLog()
    {
    }
}
