/*
 * Drops a rock onto a floor tile chosen near the target, as a skill action. The constructor writes
 * the log line. Coroutine calls DoAction to pick a tile into freeFloorTile. If that tile does not
 * sit at the world origin, it spawns an actor with a rock raised above the tile and tweens the
 * rock down. On landing, the rock becomes an interactable entity in the source's room and blocks
 * its collision cells. Whether or not a rock fell, monster sources then record combat data, the
 * source stops acting and the status becomes Finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RockDropAction : SingleTargetSkillAction {

    /// <summary>
    /// Starts as an empty object at the origin. Coroutine reads a position of Vector3.zero as "no
    /// tile chosen", so an empty object left in place by DoAction means no drop.
    /// </summary>
    GameObject freeFloorTile = new GameObject();
    /// <summary>
    /// World position of the chosen tile, copied from freeFloorTile once DoAction has run.
    /// </summary>
    Vector3 coor = Vector3.zero;
    public RockDropAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) {
        // The skill is logged here at construction, because ActionLog below is empty.
        CombatLog.inst.AddText(TargetlessSkillLog());
    }

    public override IEnumerator Coroutine () {
        DoAction();
        coor = freeFloorTile.transform.position;
        // Skips only the drop when no tile was chosen; the Monstropedia, StopAct and status steps
        // after this block still run.
        if (coor != Vector3.zero) {
            float rndTime = UnityEngine.Random.Range(1f, 1.8f);
            var actor = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Actor"));
            actor.transform.position = Vector3.zero;
            var movable = actor.transform.GetChild(0);
            GameObject rock = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Rock"));
            rock.transform.parent = movable;
            // Places the rock 5 units above the actor's movable child, so the tween below drops it
            // from that height onto the tile.
            rock.transform.localPosition = new Vector3(0f, 5f, 0f);
            actor.transform.parent = Global.geometryLevel;
            actor.transform.position = coor;
            // Moves the rock to the tile's x and z at height 0.005 over 0.5 seconds, easing in.
            // The delegate runs on completion, about when the coroutine's 0.5 second wait ends.
            LeanTween.move(rock, new Vector3(coor.x, 0.005F, coor.z), 0.5f).setEase(LeanTweenType.easeInSine).onComplete = delegate () {
                // The rock is parented under the actor's movable child, so this search also
                // reaches the rock's own mesh renderers.
                var renderers = actor.gameObject.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer rend in renderers)
                    rend.GetComponent<Renderer>().enabled = false;
                Props rockType = Props.Chest;
                InteractableEntity rockSc = null;
                // Both enums are parsed by the name "Rock", so an enum without that member throws
                // ArgumentException here.
                rockType = (Props)Enum.Parse(typeof(Props), "Rock");
                rockSc = new QuestInteractableEntity(rock, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), "Rock"));
                EntityId entityId = rock.AddComponent<EntityId>();
                entityId.entity = rockSc;
                // The room comes from the source character, and the rock is also added to that
                // room's interactable list.
                entityId.room = this.sourceCharacter.room;
                entityId.state = EntityState.IsInteractable;
                rock.AddComponent<HighlightScriptInteractable>();
                this.sourceCharacter.room.interactableEntities.Add(rockSc);
                rockSc.isRevealed = true;
                rockSc.movable = movable.gameObject;
                rockSc.name = rockSc.entityType.ToString();
                // Marks the rock's grid cells as blocked so that pathing treats them as occupied.
                PathController.ChangeCollisionMapTileState(new CollisionElement(rockSc.location, true, rockSc.gridSize));
                // The Rock prefab must carry a RockHandler; without one, GetComponent returns null
                // and this call throws.
                rock.gameObject.GetComponent<RockHandler>().OnDrop();
            };
            yield return new WaitForSeconds(0.5f);
        }

        // Only Monster sources feed their damage data into Monstropedia combat statistics.
        if (sourceCharacter is Monster) {
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
        }
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    /// <summary>
    /// Chooses the tile in two passes. First it collects colliders in a box with 1-unit half
    /// extents around the target and sorts them nearest first. It keeps the first "Floor" tile that
    /// is free on the collision map and shares exact x and z with one of the room's noninteractable
    /// entities. Then, if a path from target to source exists and its first step is not one of the
    /// source's own cells, that step's tile replaces the first choice.
    /// </summary>
    void DoAction() {
        Collider[] tilesUnderCharacter = Physics.OverlapBox(new Vector3(this.targetCharacter.gameObject.transform.position.x, this.targetCharacter.gameObject.transform.position.y, this.targetCharacter.gameObject.transform.position.z), new Vector3(1f, 1f, 1f));
        List<Vector2> path = PathController.GetPathToCharacter(targetCharacter, sourceCharacter);
        Array.Sort(tilesUnderCharacter, 
            delegate (Collider x, Collider z) {
                return Vector3.Distance(this.targetCharacter.position, x.transform.position).CompareTo(Vector3.Distance(this.targetCharacter.position, z.transform.position));
            });
        // Resets the choice on each call, so a tile picked by an earlier call is not reused.
        this.freeFloorTile = new GameObject();
        for (int i = 0; i < tilesUnderCharacter.Length; i++) {
            if (tilesUnderCharacter[i].gameObject.name.Contains("Floor")) {
                // The collision map is keyed by the absolute x and the raw z of the tile.
                Vector2 vector = new Vector2(Mathf.Abs(tilesUnderCharacter[i].gameObject.transform.position.x), tilesUnderCharacter[i].gameObject.transform.position.z);
                if (PathController.GetColisionMapState(vector, 1) == false) {
                    bool nullTile = false;
                    for (int j = 0; j < sourceCharacter.room.noninteractableEnties.Count; j++) {
                        if (sourceCharacter.room.noninteractableEnties[j].gameObject.transform.position.x == tilesUnderCharacter[i].gameObject.transform.position.x) {
                            if (sourceCharacter.room.noninteractableEnties[j].gameObject.transform.position.z == tilesUnderCharacter[i].gameObject.transform.position.z) {
                                nullTile = true;
                                break;
                            }
                        }
                    }
                    // Tiles with no noninteractable entity at exactly the same x and z are passed
                    // over.
                    if (nullTile == false) { continue; }
                    freeFloorTile = tilesUnderCharacter[i].gameObject;
                    break;
                }
            }
        }
        if (path != null) {
            bool stepPath = false;
            for (int i = 0; i < sourceCharacter.GetCharacterGridCoordinates.Count; i++) {
                // A match means the path's first step lies under the source itself, so no override
                // happens.
                if (path[0] == sourceCharacter.GetCharacterGridCoordinates[i]) {
                    stepPath = true;
                    break;
                }
            }
            if (stepPath == false) {
                // When this applies, it overrides whatever the first pass chose, even a tile it
                // already found.
                NoninteractableEntity floorScript = Global.dungeonController.FindTileByLocation(path[0]);
                freeFloorTile = floorScript.gameObject;
            }
        }
    }

    public override void ActionLog()
    {
    }
}
