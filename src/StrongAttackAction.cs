/*
 * Resolves a knock-back hit. The target is pushed along the line from the attacker's nearest tile
 * through the target, and it lands on the tile before a blocker or on the last free tile in front
 * of a wall. It is then animated there, damaged and re-registered on the collision map. Coroutine
 * finds the landing point with physics raycasts, using HasFloorInAttackDirection and GetFloor,
 * before any effect or tween plays, so targetPosition is final when LeanTween.move runs.
 * oldPosition is kept as a field so the collision update at the end can free the tile the target
 * left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class StrongAttackAction : SingleTargetSkillAction
{
    /// <summary>
    /// Target's position before the push; it is compared with the position after the snap to decide
    /// whether the collision map needs updating.
    /// </summary>
    private Vector3 oldPosition;

    public StrongAttackAction(Character source = null, BaseEntity target = null, params object[] actionParameters) 
        : base(source, target, actionParameters)
    {
        // Length of the push tween in seconds; the coroutine also waits exactly this long before
        // snapping the target in place.
        animationTime = 0.3f;
    }

    public override IEnumerator Coroutine()
    {
        if (sourceCharacter.behavior is IceGiantBoss)
        {
            Global.characterSound.PlayIceBigSwingSound();
        }
        else
        {
            Global.characterSound.PlayBigSwingSound();
        }

        GameObject[] tiles = sourceCharacter.GetTilesUnderCharacter;

        // Sorted by distance to the target so tiles[0] is the attacker's tile nearest the target,
        // which matters for characters covering more than one tile.
        Array.Sort(tiles, delegate (GameObject x, GameObject y) {
            return Vector3.Distance(x.transform.position, targetCharacter.position)
            .CompareTo(Vector3.Distance(y.transform.position, targetCharacter.position));
        });

        // Points from the attacker toward and beyond the target: an attacker tile at (2,0,3) and a
        // target at (3,0,3) give (1,0,0).
        Vector3 direction = GetDirection(targetCharacter.position, tiles[0].transform.position);

        // Casts from the target outward up to 20 units; RaycastAll returns hits in no set order,
        // hence the sort by distance so the loop walks tiles nearest-first.
        List<RaycastHit> hitColliders = new List<RaycastHit>(Physics.RaycastAll(targetCharacter.position, direction, 20f));

        hitColliders.Sort(delegate (RaycastHit x, RaycastHit y) {
            return Vector3.Distance(targetCharacter.position, x.transform.position)
            .CompareTo(Vector3.Distance(targetCharacter.position, y.transform.position));
        });

        oldPosition = targetCharacter.position;

        for (int i = 0; i < hitColliders.Count; i++)
        {
            FloorScript floorScript = GetFloor(hitColliders[i]);
            Vector2 temp = Vector2.zero;

            if (floorScript != null)
            {
                // Blocked tile: a skill entity that cannot be passed through, a door whose
                // doorState is true, a character, or any other interactable entity.
                if (floorScript.skillEntityAbove != null && floorScript.skillEntityAbove.canGoThrough == false ||
                    (floorScript.entityAbove != null && ((floorScript.entityAbove is SimpleDoor && 
                    (floorScript.entityAbove as SimpleDoor).doorState == true) || floorScript.entityAbove is Character) ||
                    (!(floorScript.entityAbove is SimpleDoor) &&
                    floorScript.entityAbove is InteractableEntity)))
                {
                    // Walks back to the nearest earlier hit that has a floor and lands there; with
                    // i = 0 the loop does not run and targetPosition is left unchanged.
                    for (int j = i; j > 0; j--)
                    {
                        FloorScript floor = GetFloor(hitColliders[j-1]);

                        if (floor)
                        {
                            // The landing tile is accepted only if a floor exists one step from
                            // the target's current position in the push direction.
                            if (HasFloorInAttackDirection(direction))
                            {
                                targetPosition = floor.transform.position;
                            }                             

                            break;
                        }
                    }

                    break;
                }

                bool wallDetected = false;

                // Grid key of the cell one step past this floor: a floor at (5,0,3) pushed along
                // (1,0,0) gives (6,3), which is looked up in every room's wall map.
                temp = new Vector2(Mathf.Abs(Mathf.RoundToInt(floorScript.gameObject.transform.position.x + direction.x)),
                                   Mathf.Abs(Mathf.RoundToInt(floorScript.gameObject.transform.position.z + direction.z)));

                List<Room> dungeonRooms = Global.dungeonController.rooms;
                
                for (int j = 0; j < dungeonRooms.Count; j++)
                {
                    // A wall stops the push on this tile, but only when nothing stands on it.
                    if (floorScript.entityAbove == null && dungeonRooms[j].walls.ContainsKey(temp))
                    {
                        if (HasFloorInAttackDirection(direction))
                        {
                            targetPosition = floorScript.transform.position;
                        }
                        
                        wallDetected = true;
                        break;
                    }
                }

                if (wallDetected)
                    break;
            }
        }

        GameObject effect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_StrongHit")) as GameObject;
        effect.transform.SetParent(targetCharacter.gameObject.transform);
        effect.transform.localPosition = Vector3.zero;

        HitAnimation(sourceCharacter, Mathf.RoundToInt(direction.x), Mathf.RoundToInt(direction.z));

        yield return new WaitForSeconds(0.15f);

        GameObject chip = targetCharacter.GetChildInGameobject("chip");

        LeanTween.move(targetCharacter.movable, targetPosition, animationTime);

        yield return new WaitForSeconds(animationTime);

        effect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_SmokePuffsAlt")) as GameObject;
        effect.transform.SetParent(targetCharacter.gameObject.transform);
        effect.transform.localPosition = Vector3.zero;

        // Moves the root to the landing point and zeroes the tweened child so the model is not
        // offset twice.
        targetCharacter.gameObject.transform.position = targetPosition;

        targetCharacter.movable.transform.localPosition = Vector3.zero;

        targetCharacter.AddDamage(damageData);

        // When the target moved, the vacated tile is freed and the landing tile is marked occupied.
        if (targetCharacter.position != oldPosition)
        {
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(oldPosition, false, targetCharacter.gridSize) });
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(targetCharacter.position, true, targetCharacter.gridSize) });
        }

        sourceCharacter.StopAct();

        status = ActionStatus.Finished;

        yield return new WaitForEndOfFrame();

    }

    private bool HasFloorInAttackDirection(Vector3 direction)
    {
        Collider[] hitColliders2 = Physics.OverlapSphere(new Vector3(targetCharacter.position.x + direction.x,
                                                 targetCharacter.position.y,
                                                 targetCharacter.position.z + direction.z), 0.2f);

        foreach (var cell in hitColliders2)
        {
            FloorScript floorScript = cell.GetComponent<FloorScript>();

            if (floorScript)
            {
                return true;
            }
        }

        return false;
    }

    private Vector3 GetDirection(Vector3 start, Vector3 end)
    {
        return (start - end).normalized;
    }

    private FloorScript GetFloor(RaycastHit ray)
    {
        return ray.collider.GetComponent<FloorScript>();
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
