/*
 * Sends a freed prisoner to the exit room. The exit room and its door are found lazily and cached.
 * The coroutine frees the prisoner's tile, plays the rescue effect and sound, and tries the exit
 * room's floors from nearest to farthest from the exit door. It takes the first free, non-drain
 * floor that still leaves a path between every pair of doors in that room. After two seconds, the
 * prisoner is teleported there and added to the room. If no floor fits, its start tile is restored
 * and nothing else changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PrisonerReleaseAction : BaseAction
{
    /// <summary>
    /// The cached exit room, filled on the first read of exitRoom; exitDoor is set along with it.
    /// </summary>
    Room _exitRoom;
    InteractableEntity exitDoor;
    Vector2 startPos;

    public PrisonerReleaseAction(Character source, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
    }

    Room exitRoom
    {
        get
        {
            // The lookup runs only while nothing is cached. The break leaves only the inner loop,
            // so a later room with a matching door replaces an earlier one, and the last such room
            // wins. If no room matches, the lookup is repeated on the next read.
            if (_exitRoom == null)
            {
                foreach (var r in Global.dungeonController.rooms)
                {
                    foreach (var ent in r.interactableEntities)
                    {
                        if (ent == null || ent.gameObject == null)
                            continue;
                        var door = ent.gameObject.GetComponentInChildren<DungeonEnteranceDoor>();
                        // Unity's boolean conversion rejects a missing DungeonEnteranceDoor
                        // component, and only a door whose enteranceRoom is false marks the exit.
                        if (door && door.enteranceRoom == false)
                        {
                            _exitRoom = r;
                            exitDoor = ent;
                            break;
                        }
                    }
                }
            }
            return _exitRoom;
        }
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        startPos = sourceCharacter.location;
        // The start tile is freed at once. It is re-occupied if no floor is found, and cleared
        // again after a successful move.
        PathController.ChangeCollisionMapTileState(new CollisionElement(sourceCharacter.location, false, 1));
        Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_ResurrectionLight_Circle")).transform.position = sourceCharacter.gameObject.transform.position;
        Global.uiSound.PlayRescueSound();
        List<NoninteractableEntity> floorPositions = new List<NoninteractableEntity>(exitRoom.floors.Values);
        // Sorting nearest first means the first candidate that passes is the floor closest to the
        // exit door.
        floorPositions.Sort((x, y) =>
        {
            return Vector3.Distance(exitDoor.gameObject.transform.position, x.gameObject.transform.position).CompareTo(Vector3.Distance(exitDoor.gameObject.transform.position, y.gameObject.transform.position));
        });
        NoninteractableEntity floor = null;
        for (int f = 0; f < floorPositions.Count; f++)
        {

            if (floorPositions[f].type == NonInteractableEntityType.DrainFloor || PathController.GetColisionMapState(floorPositions[f].gameObject.transform.position, 1))
                continue;

            floor = floorPositions[f];
            // The candidate is marked occupied for a trial, so the door-path test below sees it as
            // an obstacle.
            PathController.ChangeCollisionMapTileState(new CollisionElement(floor.location, true, 1));
            bool canPass = true;
            // For every ordered pair of distinct SimpleDoors in the room, both door tiles are
            // cleared and a path is searched from one to the other; a null path rejects the
            // candidate. For example, with doors A and B, both B to A and A to B are checked. The
            // break ends only the inner loop.
            for (int i = 0; i < exitRoom.interactableEntities.Count; i++)
            {
                for (int j = 0; j < exitRoom.interactableEntities.Count; j++)
                {
                    if (exitRoom.interactableEntities[i] != exitRoom.interactableEntities[j] && exitRoom.interactableEntities[j] is SimpleDoor && exitRoom.interactableEntities[i] is SimpleDoor)
                    {
                        PathController.ChangeCollisionMapTileState(new CollisionElement(exitRoom.interactableEntities[i].location, false, 1), new CollisionElement(exitRoom.interactableEntities[j].location, false, 1));
                        if (PathController.FindPath(exitRoom.interactableEntities[j].location, exitRoom.interactableEntities[i].location) == null)
                        {
                            canPass = false;
                            break;
                        }
                    }
                }
            }
            // Closed doors, where doorState is false, are blocked again after the test, while open
            // doors keep their tiles clear.
            for (int i = 0; i < exitRoom.interactableEntities.Count; i++)
            {
                if (exitRoom.interactableEntities[i] is SimpleDoor && !((SimpleDoor)exitRoom.interactableEntities[i]).doorState)
                {
                    PathController.ChangeCollisionMapTileState(new CollisionElement(exitRoom.interactableEntities[i].location, true, 1));
                }
            }
            if (canPass)
                break;
            // A rejected candidate's tile is released before the next floor is tried.
            PathController.ChangeCollisionMapTileState(new CollisionElement(floor.location, false, 1));
            floor = null;
        }
        
        yield return new WaitForSeconds(2f);

        if (floor == null)
        {
            PathController.ChangeCollisionMapTileState(new CollisionElement(startPos, true, 1));
            status = ActionStatus.Finished;
            yield break;
        }

        // The chosen floor is already marked occupied from the trial. The prisoner faces down,
        // moves there, joins the exit room and takes the room's revealed state.
        sourceCharacter.faceDirection = Direction.bot;
        sourceCharacter.gameObject.transform.position = floor.gameObject.transform.position;
        exitRoom.AddCharacterToRoom(sourceCharacter);
        sourceCharacter.isRevealed = exitRoom.roomRevealed;
        PathController.ChangeCollisionMapTileState(new CollisionElement(startPos, false, 1));
        status = ActionStatus.Finished;

    }

    public override void ActionLog()
    {

    }
}
