/*
 * Raises a row of up to three ice cubes between the caster and its target, damaging and possibly
 * stunning enemies the cubes rise under. A parent IceSlab object carries an IceSlabControl that
 * records the master, the stun duration, and each cube's position, object and victim by slot, and
 * the slab is registered as a skill entity in the target's room. Each cube becomes either a
 * blocking tile on free ground or sits under a new victim. Cubes on a blocked tile with no new
 * victim are destroyed and their slot is set to zero, and the remaining cubes rise one unit over
 * animationTime.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using System;

public class IceSlabAction : MultipleTargetSkillAction
{
    Character temp;
    /// <summary>
    /// Reused for each cube to hold the entity its skill entity is registered with.
    /// </summary>
    BaseEntity target;
    /// <summary>
    /// Holds the last skill entity created for a cube.
    /// </summary>
    SkillEntity en;
    public IceSlabAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
            // Rise duration is 0.125 seconds divided by the integer game speed, so 0.0625 at speed
            // 2.
            animationTime = 0.125f / (int)Global.gameSpeed;
    }
    public override IEnumerator Coroutine()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
        GameObject iceSlab = new GameObject();
        iceSlab.name = "IceSlab";
        iceSlab.tag = "Skill";
        iceSlab.transform.position = sourceCharacter.gameObject.transform.position;
        iceSlab.transform.parent = Global.levelGeometry.transform;
        iceSlab.AddComponent<IceSlabControl>();
        IceSlabControl iceSlabScript = iceSlab.GetComponent<IceSlabControl>();
        // The slab is registered in the room of the target entity, not the caster's.
        targetEntity.room.interactableEntities.Add(new SkillEntity(iceSlab, targetEntity.room, true));

        iceSlabScript.master = sourceCharacter;
        for (int i = 0; i < damageData.effects.Count; i++)
        {
            if (damageData.effects[i].applyEffectName == "Stun")
            {
                // The slab's stun duration is the initial duration of the first Stun effect, plus
                // one when a Player casts it.
                iceSlabScript.effectDuration = damageData.effects[i].intitialDuration + ((sourceCharacter is Player) ? 1 : 0);
                break;
            }
        }


        int temp = 0;
        Character victim = null;
        // Characters already hit, so each one is damaged once even when several cubes reach it.
        List<Character> victims = new List<Character>();
        for (int i = 0; i < 3; i++)
        {
            // Random.Range with int bounds excludes the maximum, so the prefab is IceSlabCube1 or
            // IceSlabCube2.
            GameObject cube = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("IceSlabCube" + UnityEngine.Random.Range(1, 3)));
            GameObject[] tiles = sourceCharacter.GetTilesUnderCharacter;
            // The origin is the caster's tile nearest the target; this sort is repeated for every
            // cube.
            Array.Sort(tiles, (x, y) => Vector3.Distance(x.transform.position, targetEntity.position).CompareTo(Vector3.Distance(y.transform.position, targetEntity.position)));
            Vector3 direction;
            // For a character target the direction runs to its tile closest to the origin,
            // otherwise to the target's position.
            if (targetEntity is Character)
            {
                GameObject[] tilesTarget = ((Character)targetEntity).GetTilesUnderCharacter;
                Array.Sort(tilesTarget, (x, y) => Vector3.Distance(x.transform.position, tiles[0].transform.position).CompareTo(Vector3.Distance(y.transform.position, tiles[0].transform.position)));
                direction = (tilesTarget[0].transform.position - tiles[0].transform.position).normalized;
            }
            else
            {
                direction = (targetEntity.position - tiles[0].transform.position).normalized;
            }
            // For i = 0, 1 and 2 the offset is -1, 0 and +1 times (direction.z, 0, -direction.x).
            // The cube starts one unit below the floor and is then translated by the direction.
            cube.transform.position = tiles[0].transform.position + new Vector3((-1 + i) * direction.z, 0, (-1 + i) * -direction.x) + new Vector3(0, -1, 0);
            // Translate works in the cube's local space by default; the random rotation is only
            // set after this step.
            cube.transform.Translate(new Vector3(direction.x, 0, direction.z));
            // Range(1, 5) yields 1 to 4, so the yaw is 90, 180, 270 or 360 degrees.
            cube.transform.localEulerAngles = new Vector3(0, 90 * UnityEngine.Random.Range(1, 5), 0);
            // Casting 2 units upward from the buried cube finds what stands on the tile above it.
            RaycastHit[] hitColliders = Physics.RaycastAll(cube.transform.position, new Vector3(0, 1, 0), 2f);
            for (int j = 0; j < hitColliders.Length; j++)
            {
                victim = null;
                FloorScript script = hitColliders[j].collider.gameObject.GetComponentInChildren<FloorScript>();
                // A victim must stand on a floor, have another entity type, not be a prisoner, and
                // not be a summon owned by the caster.
                if (script != null && script.entityAbove != null && script.entityAbove is Character && ((Character)script.entityAbove).entityType != sourceCharacter.entityType)
                {
                    if(!(((Character)script.entityAbove).behavior is PrisonerBehavior))
                    {
                        if (!(((Character)script.entityAbove).behavior is SummonBehaviour) || (((Character)script.entityAbove).behavior is SummonBehaviour && ((Character)script.entityAbove).behavior.master != sourceCharacter))
                        {
                            victim = script.entityAbove as Character;
                            if (victim != null && !victims.Contains(victim))
                            {
                                victim.AddDamage(damageData);
                                // The offensive log line is skipped when the damage was reflected.
                                if (!victim.reflected)
                                {
                                    CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, victim, damageData));
                                }
                                // Slot i in the control's target array records who this cube hit.
                                iceSlabScript.target[i] = victim;
                                // When the attack is dodged, the Stun effects are added directly
                                // as buffs.
                                if (damageData.isDodged)
                                {
                                    for (int l = 0; l < damageData.effects.Count; l++)
                                    {
                                        if (damageData.effects[l].applyEffectName == "Stun")
                                        {
                                            victim.AddBuff(damageData.effects[l]);
                                        }
                                    }
                                }
                            }
                            // The scan stops at the first collider that passes the enemy checks,
                            // even if that character was already hit by an earlier cube.
                            break;
                        }
                    }
                  
                }
            }
            Debug.Log(damageData.isDodged);

            // A cube is kept when its tile is free in the collision map or it found a character
            // not hit before; otherwise it is destroyed.
            if (PathController.GetColisionMapState(cube.transform.position, 1) == false || (victim !=null && !victims.Contains(victim)))
            {
                if (victim == null)
                {
                    // On free ground the cube marks its tile as blocked and is registered as a
                    // skill entity on the floor tile at exactly its x and z.
                    PathController.ChangeCollisionMapTileState(new CollisionElement(cube.transform.position, true, 1));
                    iceSlabScript.cubes[i] = cube.transform.position;

                    Collider[] hitCol = Physics.OverlapSphere(cube.transform.position, 1, 4352);

                    for (int j = 0; j < hitCol.Length; j++)
                    {
                        FloorScript script = hitCol[j].GetComponentInChildren<FloorScript>();
                        // Positions are compared by exact float equality, so only a tile aligned
                        // with the cube matches, and it is used only if no skill entity is above
                        // it yet.
                        if (script != null && script.transform.position.x == cube.transform.position.x)
                        {
                            if (script.transform.position.z == cube.transform.position.z)
                            {
                                if (script.skillEntityAbove == null)
                                {
                                    target = null;
                                    target = script.entity;
                                    en = null;
                                    en = new SkillEntity(cube, target.room, false);
                                    target.room.interactableEntities.Add(en);
                                    target.gameObject.GetComponentInChildren<FloorScript>().skillEntityAbove = en;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A size-2 victim gets the IceSlabCube3 prefab, placed half a tile along +x
                    // and -z from the victim and one unit down.
                    if (victim.gridSize == 2)
                    {
                        GameObject.Destroy(cube);
                        cube = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("IceSlabCube3"));
                        cube.transform.position = victim.gameObject.transform.position + new Vector3(0.5f, 0, -0.5f) + new Vector3(0, -1, 0);
                        cube.transform.localEulerAngles = new Vector3(0, 90 * UnityEngine.Random.Range(1, 5), 0);
                    }
                    iceSlabScript.cubes[i] = cube.transform.position;
                    target = null;
                    // Under a victim, the skill entity is attached to the entity under that
                    // character and built with true as its third argument, while the free-ground
                    // case passes false.
                    target = victim.enitityUnderCharacter;
                    en = null;
                    en = new SkillEntity(cube, target.room, true);
                    target.room.interactableEntities.Add(en);
                    target.gameObject.GetComponentInChildren<FloorScript>().skillEntityAbove = en;
                }
                iceSlabScript.iceCubes[i] = cube;
                cube.transform.SetParent(iceSlab.transform);
            }
            else
            {
                // Vector3.zero marks an empty slot in the control's cube positions.
                iceSlabScript.cubes[i] = Vector3.zero;
                GameObject.Destroy(cube);
            }

            if (cube != null)
                LeanTween.move(cube, cube.transform.position + new Vector3(0f, 1f, 0f), animationTime);

            if (victim != null && !victims.Contains(victim))
                victims.Add(victim);

            temp++;
        }
        Global.characterSound.PlayIceSlabSound();
        // Waits twice the rise time before ending the act.
        yield return new WaitForSeconds(animationTime * 2);
        // For any caster other than the player, the skill's current cooldown is set to 5.
        if (sourceCharacter != Global.player)
        {
            this.damageData.skill.currentCooldown = 5;
        }
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }
    public override void ActionLog()
    {
    }
}
