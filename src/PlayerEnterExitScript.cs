/*
 * Scripts the player's walk into and out of a dungeon level through the room's fake door and its
 * stairs. On Start it refreshes the action bar, plays a move sound, blocks input and opens the
 * dungeon event window after half a second. The movementPath property collects the room's stairs,
 * sorted by distance from the player, plus the floor entities on free tiles beside the fake door,
 * and stores that door in the door field as a side effect. Both animation methods read
 * movementPath before door, then queue player actions ending in a FakeDoorAction or a
 * DungeonExitAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerEnterExitScript : MonoBehaviour {

    private SimpleDoor door;
    private List<BaseEntity> movementPath
    {
        get
        {
            List<BaseEntity> result = Global.player.room.GetStairs;
            // Sorting by ascending distance from the player's location puts the nearest stair at
            // index 0.
            result.Sort((BaseEntity x, BaseEntity y) =>
            {
                return Vector3.Distance((Vector3)Global.player.location, (Vector3)x.location).CompareTo(Vector3.Distance((Vector3)Global.player.location, (Vector3)y.location));
            });

            for (int i = 0; i < Global.player.room.interactableEntities.Count; i++)
            {
                // Only the first fake door in the room is handled, because the loop breaks after
                // it. With none, the list holds only stairs and door keeps its previous value.
                if (Global.player.room.interactableEntities[i].entityType == InteractableEntityType.FakeDoor)
                {
                    // The door is appended so it is the last element when its DungeonEnteranceDoor
                    // tiles are read; any exception there, such as a missing component, makes the
                    // whole property return null.
                    result.Add(Global.player.room.interactableEntities[i]);
                    door = (SimpleDoor)Global.player.room.interactableEntities[i];

                    List<GameObject> allPos;
                    try
                    {
                        allPos = new List<GameObject>(result[result.Count - 1].gameObject.GetComponentInChildren<DungeonEnteranceDoor>().GetNearestTiles);
                    }
                    catch (System.Exception)
                    {
                        return null;
                    }
                    for (int j = 0; j < allPos.Count; j++)
                    {
                        for (int k = 0; k < result.Count; k++)
                        {
                            // Tiles sharing a grid coordinate with a stair or the door are
                            // dropped, and j steps back so the element that moved into slot j is
                            // checked too.
                            if (MathHelper.TranslateVector(allPos[j].transform.position) == MathHelper.TranslateVector(result[k].gameObject.transform.position))
                            {
                                allPos.RemoveAt(j);
                                j--;
                                break;
                            }
                        }
                    }

                    result.Remove(door);

                    for (int j = 0; j < Global.player.room.noninteractableEnties.Count; j++)
                    {
                        for (int k = 0; k < allPos.Count; k++)
                        {
                            // Floor entities are matched to the remaining tiles by world position,
                            // not by grid coordinate.
                            if (allPos[k].transform.position == Global.player.room.noninteractableEnties[j].gameObject.transform.position)
                            {
                                result.Add(Global.player.room.noninteractableEnties[j]);
                            }
                        }
                    }
                    break;
                }
            }
            return result;
        }
    }

    void Start()
    {
        ActionBar.inst.UpdateEffects();
        ActionBar.inst.UpdateActionCount();
        Global.characterSound.PlayMoveSound();
        InputBlocker.inst.blockEnable = true;
        StartCoroutine(WaitCoroutine(0.5f));

    }

    public void PlayEnterAnimation()
    {
        InputBlocker.inst.blockEnable = true;
        Global.player.ClearActions();
        List<BaseEntity> entities = movementPath;
        for (int i = 0; i < entities.Count; i++)
        {
            if (entities[i] is SimpleDoor)
            {
                entities.RemoveAt(i);
            }

        }
        // For each path coordinate the matching entity's position is queued, using its StairScript
        // position when one exists. The search starts at index 1, so the list's first entry is
        // never matched. When nothing matches, pos keeps the previous target, or Vector3.zero at
        // first, and is queued again.
        List<Vector2> coods = PathController.CheckPathToDestination(Global.player.position, door.position, Global.player);
        Vector3 pos = Vector3.zero;
        for (int i = 0; i < coods.Count; i++)
        {
            for (int j = 1; j < entities.Count; j++)
            {
		if(MathHelper.TranslateVector(entities[j].position) == coods[i])
                {
		    if(entities[j].gameObject.GetComponentInChildren<StairScript>() != null)
                        pos = entities[j].gameObject.GetComponentInChildren<StairScript>().position;
                    else
                        pos = entities[j].gameObject.transform.position;
                    break;
                }
            }
            Global.player.AddAction(new MoveAction(Global.player, null, pos));
        }
        // The last entity in the list is the final step before the door action.
        Global.player.AddAction(new MoveAction(Global.player, null, entities[entities.Count-1].position));
        Global.player.AddAction(new FakeDoorAction(Global.player, door, false));
    }

    public void PlayExitAnimation()
    {
        Global.player.dungeonLevelCompleted = true;
        Global.player.pathRecreateAllowed = false;
        InputBlocker.inst.blockEnable = true;
        Character[] mersenaryPosition = Global.dungeonController.characters.ToArray();

        for (int j = 0; j < mersenaryPosition.Length; j++)
        {
            if (mersenaryPosition[j].behavior is SummonBehaviour)
            {
                SummonBehaviour behavior = ((SummonBehaviour)mersenaryPosition[j].behavior);

                if (behavior.master == Global.player)
                {
                    // Each summon owned by the player is desummoned at once, and the same action
                    // is also put first in its queue.
                    DesumonAction desummon = new DesumonAction(mersenaryPosition[j], null, new object[0]);
                    desummon.Execute();
                    mersenaryPosition[j].InsertAction(0, desummon);
                }
            }
        }
        List<BaseEntity> entities = movementPath;
        List<Vector2> stair = new List<Vector2>();

        for (int i = 0; i < entities.Count; i++)
        {
            // Keeps the longest chain from any entity toward the door, counting the entity itself,
            // and a tie keeps the earlier chain. With chains of 2 and then 3 stairs, the second
            // wins with 4 entries.
            if(PathController.StairPosition(entities[i].position, door.position) != null && PathController.StairPosition(entities[i].position, door.position).Count + 1 > stair.Count)
            {
                stair = new List<Vector2>();
                stair.Add(entities[i].location);
                stair.AddRange(PathController.StairPosition(entities[i].position, door.position));
            }
        }

        // After reversing, the starting entity's location comes last.
        stair.Reverse();

        Vector3 pos = Vector3.zero;
        Global.player.AddAction(new MoveAction(Global.player, null, door.position));
        for (int i = 0; i < stair.Count; i++)
        {
            for (int j = 1; j < entities.Count; j++)
            {
                if (MathHelper.TranslateVector(entities[j].position) == stair[i])
                {
                    if (entities[j].gameObject.GetComponentInChildren<StairScript>() != null)
                        pos = entities[j].gameObject.GetComponentInChildren<StairScript>().position;
                    else
                        pos = entities[j].gameObject.transform.position;
                    break;
                }
            }
            // A coordinate with no matching entity leaves pos unchanged; only Vector3.zero is
            // skipped, so an earlier target can be queued twice.
            if(pos != Vector3.zero)
                Global.player.AddAction(new MoveAction(Global.player, null, pos));
        }

        
        Global.player.AddAction(new DungeonExitAction(Global.player, null));
        Global.player.distanceLeft = Global.player.GetActionCount + 1;
    }

    IEnumerator WaitCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        DungeonEventScreen.inst.OpenWindow();
    }

}
