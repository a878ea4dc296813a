/*
 * Builds a short line of wall cubes across the direction from the caster toward the target. Each
 * cube that lands on a free, revealed floor tile with no skill entity on it is marked in collision
 * map layer 1 and registered as a skill entity in that tile's room. Cubes that fail these checks
 * are destroyed. One cube then gets a box trigger spanning the cubes that remain, sized by how
 * many end cubes were dropped. The parent object is tweened up to tile height and the most
 * recently created controller gets its on-create hit. The constructor only sets timing and notes a
 * door target, and Coroutine must run to its end to mark the action Finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoneWallAction : SingleTargetSkillAction
{ 
    private Vector3 direction;
    private bool canPlace = false;
    private int duration = 5;
    List<GameObject> boneWalls = new List<GameObject>();
    private SimpleDoor door = null;
    private Character temp;
    private BoneWallControler boneWallControler;
    private BaseEntity target;
    private SkillEntity en;
    private int count;
    private int colliderPosition;
    private BoxCollider trigger;
    private bool test = false;


    /// <summary>
    /// animationTime shrinks as game speed rises. For example, a speed of 2 gives 0.125 / 2 =
    /// 0.0625 seconds.
    /// </summary>
    public BoneWallAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        animationTime = 0.125f / (int)Global.gameSpeed;
        if (target is SimpleDoor)
        {
            door = target as SimpleDoor;
        }
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayBoneWallSound();
        GameObject[] tiles = sourceCharacter.GetTilesUnderCharacter;
        // Sorting by distance to the target puts the caster tile nearest the target at tiles[0].
        // That tile anchors both the wall line and the search for the trigger cube.
        System.Array.Sort(tiles, (x, y) => (Vector3.Distance(x.transform.position, targetEntity.position).CompareTo(Vector3.Distance(y.transform.position, targetEntity.position))));
        // This local hides the field of the same name, and everything below reads the local.
        Vector3 direction = (targetEntity.position - tiles[0].transform.position).normalized;
        // The wall length comes from parameter slot 2 at max skill level and from slot 1
        // otherwise. count keeps the full length, while colliderPosition starts equal to it and
        // loses one for each dropped end cube.
        count = colliderPosition = (int)actionParameters[damageData.skill.maxLevel ? 2 : 1];
        // This empty parent collects the placed cubes so the later tween moves the whole wall at
        // once. It starts at the caster's position.
        GameObject boneWall = new GameObject();
        boneWall.name = "BoneWall";
        boneWall.tag = "Skill";
        boneWall.transform.position = sourceCharacter.gameObject.transform.position;
        boneWall.transform.parent = Global.levelGeometry.transform;
        for (int i = 0; i < count; i++)
        {
            GameObject cube = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("BoneWallCube"));
            // Offsets run along the perpendicular axis: x uses round(direction.z) and z uses
            // round(direction.x). With count 3, -count/2 is -1, giving offsets -1, 0 and 1. With
            // count 4 the offsets are -2 to 1, so even lengths sit one unit to one side. Every
            // cube starts one unit below tile height.
            cube.transform.position = tiles[0].transform.position + new Vector3((-count / 2 + i) * Mathf.RoundToInt(direction.z), 0, (-count / 2 + i) * Mathf.RoundToInt(direction.x)) + new Vector3(0, -1f, 0);
            // This steps the cube one unit along the rounded facing direction, in the cube's local
            // axes, so the wall stands in front of the anchor tile.
            cube.transform.Translate(new Vector3(Mathf.RoundToInt(direction.x), 0, Mathf.RoundToInt(direction.z)));
            // A tile already blocked in layer 1 skips all placement. The cube is destroyed, and if
            // it is the first or last cube the trigger span shrinks by one.
            if (!PathController.GetColisionMapState(cube.transform.position, 1))
            {
                // The state written is the negation of the free state just read, so the tile is
                // marked occupied before the floor checks run.
                PathController.ChangeCollisionMapTileState(new CollisionElement(MathHelper.TranslateVector(cube), !PathController.GetColisionMapState(MathHelper.TranslateVector(cube), 1), 1));

                test = false;
                // The search covers floor colliders within radius 1 on layers 8 and 12. test is
                // reset for every cube and ends true only when the cube is registered on a tile.
                Collider[] hitCol = Physics.OverlapSphere(cube.transform.position, 1f, 1 << 8 | 1 << 12);
                for (int j = 0; j < hitCol.Length; j++)
                {
                    FloorScript script = hitCol[j].GetComponentInChildren<FloorScript>();
                    if (script != null)
                    {
                        if (script.transform.position.x == cube.transform.position.x)
                        {
                            if (script.transform.position.z == cube.transform.position.z)
                            {
                                // On an unrevealed tile the cube is removed and its collision mark
                                // cleared. test stays false, so the failure branch below runs for
                                // this cube as well.
                                if (!script.entity.isRevealed)
                                {
                                    Destroy(cube);                                   
                                    PathController.ChangeCollisionMapTileState(new CollisionElement(cube.transform.position, false, 1));
                                    break;
                                }
                            }
                        }
                    }

                    if (script != null)
                    {
                        if (script.transform.position.x == cube.transform.position.x)
                        {
                            if (script.transform.position.z == cube.transform.position.z)
                            {
                                // A tile is taken only when no skill entity sits above it. The
                                // cube's controller receives the caster, the damage data and a
                                // duration from parameter slot 3. It is registered in the floor's
                                // room and set as the floor's skillEntityAbove, so later walls see
                                // this tile as occupied.
                                if (script.skillEntityAbove == null)
                                {
                                    cube.AddComponent<BoneWallControler>();
                                    boneWallControler = cube.GetComponent<BoneWallControler>();
                                    boneWallControler.master = sourceCharacter;
                                    boneWallControler.damage = damageData;
                                    boneWallControler.duration = (int)actionParameters[3];
                                    target = null;
                                    target = script.entity;
                                    en = null;
                                    en = new SkillEntity(cube, target.room, false);
                                    target.room.interactableEntities.Add(en);
                                    target.gameObject.GetComponentInChildren<FloorScript>().skillEntityAbove = en;

                                    test = true;
                                    break;
                                }                                                                    
                            }                            
                        }  
                    }

                }
                // Only registered cubes are parented and recorded. The rest are destroyed and
                // their collision mark cleared.
                if (test)
                {
                    cube.transform.SetParent(boneWall.transform);
                    boneWalls.Add(cube);
                }
                else
                {
                    Debug.Log("Destroyed " + cube.transform.position);
                    Destroy(cube);
                    PathController.ChangeCollisionMapTileState(new CollisionElement(MathHelper.TranslateVector(cube), false, 1));
                    // Only a dropped first or last cube shortens the trigger. For example, with
                    // count 3 and the first cube blocked, colliderPosition becomes 2, while a
                    // dropped middle cube leaves it at 3.
                    if (i == 0 || i == count - 1)
                        colliderPosition -= 1;
                }
            }
            else
            {
                Destroy(cube);
                if (i == 0 || i == count - 1)
                    colliderPosition -= 1;
            }
        }

        //trigger
        int collider = colliderPosition / 2;
        bool minusValue = false;
        bool changeValue = true;
        for (int i = 0; i < boneWalls.Count; i++)
        {
            
            if (boneWalls[i].transform.position.x == tiles[0].transform.position.x + Mathf.RoundToInt(direction.x))
            {
                if (boneWalls[i].transform.position.z == tiles[0].transform.position.z + Mathf.RoundToInt(direction.z))
                {
                    trigger = boneWalls[i].AddComponent<BoxCollider>();
                    for(int j = 0; j < boneWalls.Count; j++)
                    {
                        // For neighbours one index away, a cube 2 units toward -x or +z sets
                        // minusValue. A cube 2 units toward -z, when there are more than two
                        // cubes, clears both flags.
                        if (Mathf.Abs(i - j) == 1)
                        {
                            if (boneWalls[i].transform.position.x - 2f == boneWalls[j].transform.position.x || boneWalls[i].transform.position.z + 2f == boneWalls[j].transform.position.z)
                            {
                                minusValue = true;
                                break;
                            }
                            else if (boneWalls[i].transform.position.z - 2f == boneWalls[j].transform.position.z && boneWalls.Count > 2)
                            {
                                
                                changeValue = false;
                                minusValue = false;
                                break;
                            }
                        }
                        // Walls of at most four cubes also compare cubes two indices apart when
                        // the direction lies along an axis. A cube 2 units toward +z or +x clears
                        // both flags, and anything else sets minusValue.
                        if (boneWalls.Count <= 4 && Mathf.Abs(i - j) == 2)
                        {
                            if (direction.z == 0 || direction.x == 0)
                            {
                                if (boneWalls[i].transform.position.z + 2f == boneWalls[j].transform.position.z || boneWalls[i].transform.position.x + 2f == boneWalls[j].transform.position.x)
                                {
                                    changeValue = false;
                                    minusValue = false;
                                    break;
                                }
                                else
                                {
                                    minusValue = true;
                                    break;
                                }
                            }
                        }
                        if (i == boneWalls.Count - 2 && boneWalls.Count <= 4)
                        {
                            if (boneWalls[i].transform.position.z - 1f == boneWalls[j].transform.position.z)
                            {
                                changeValue = false;
                                minusValue = false;
                                break;
                            }

                        }
                    }
                    // In short walls where changeValue is still true, a trigger cube at index 0 to
                    // 2 defaults to the minus side. The outer break stops the search after the
                    // first cube in front is handled.
                    if (i <= 2 && boneWalls.Count <= 4 && changeValue == true)
                    {
                        minusValue = true;
                        break;
                    }
                    break;
                }
            }



        }
        // If no cube stands directly in front, the trigger falls back to the first placed cube.
        if (trigger == null)
        {
            if (boneWalls != null && boneWalls.Count > 0)
                trigger = boneWalls[0].AddComponent<BoxCollider>();
        }
        // With no cubes placed the cast ends here: the empty parent is destroyed and the action
        // finishes with no tween or hit.
        if (trigger == null)
        {
            Destroy(boneWall);
            sourceCharacter.StopAct();
            MovementArrow.RemoveLines();
            status = ActionStatus.Finished;
            yield break;
        }

        // A wall facing along x runs along z, so the trigger is 2 wide across x and
        // colliderPosition + 1 long on z. With count 3 and nothing dropped the length is 4, which
        // is even, so the trigger is centred. With one end dropped the length is 3, so the centre
        // moves half a unit toward the side minusValue picks.
        if (Mathf.RoundToInt(direction.x) != 0)
        {
            trigger.size = new Vector3(2f, 0f, colliderPosition + 1);
            if ((colliderPosition + 1) % 2 == 0)
            {
                trigger.center = new Vector3(0f, 0f, 0f);
            }else if(minusValue == true)
            {
                trigger.center = new Vector3(0f, 0f, -0.5f);
            }else
            {
                trigger.center = new Vector3(0f, 0f, 0.5f);
            }
            
        }
        else
        {
           
            trigger.size = new Vector3(colliderPosition + 1, 0f, 2f);
            if ((colliderPosition + 1) % 2 == 0)
            {
                trigger.center = new Vector3(0f, 0f, 0f);
            }
            else if (minusValue == true)
            {
                trigger.center = new Vector3(-0.5f, 0f, 0f);
            }
            else
            {
                trigger.center = new Vector3(0.5f, 0f, 0f);
            }

        }
        //trigger

        LeanTween.move(boneWall, sourceCharacter.gameObject.transform.position + new Vector3(0, 1, 0), animationTime);
        // The wait is twice the tween time. boneWallControler holds the controller of the last
        // cube registered, so only that cube triggers HitOnCreate.
        yield return new WaitForSeconds(animationTime * 2);
        boneWallControler.HitOnCreate();
        sourceCharacter.StopAct();
        MovementArrow.RemoveLines();
        status = ActionStatus.Finished;
    }


    /// <summary>
    /// The combat log gets the targetless skill text.
    /// </summary>
    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
