/*
 * Opens a door and, when a door master calls for it, steps through and closes it again. The
 * coroutine faces the door, sets the player's doorIsOpening flag and handles prison and entrance
 * door highlights. It also hands any unclaimed prisoners in the room to the player as liberator,
 * and may show a tutorial hint instead of opening. Opening frees the door tile, plays the
 * animation and sound, and reveals the neighbouring rooms. If a door master is alive, the
 * character moves into the doorway, takes one step toward that master and closes the door behind
 * it. Each of the three ending paths stops the character's act, finishes the action, clears
 * doorIsOpening and refreshes the door highlight.
 */
using System.Collections;
using UnityEngine;

public class OpenDoorAction : BaseAction
{
    private SimpleDoor door;

    private Vector3[] tilePositions;

    private Room room;

    /// <summary>
    /// Shows whether some door master qualifies. It is set by the scan before opening, reset, and
    /// then set again by a second scan after opening.
    /// </summary>
    private bool test;

    /// <summary>
    /// Holds the index of the last master that qualified in the most recent scan.
    /// </summary>
    int moveToMaster;

    public OpenDoorAction(Character source, BaseEntity target = null, params object[] actionParameters) : 
        base(source, target, actionParameters)
    {
        // The target must be a SimpleDoor, or the cast throws. actionParameters[0] must be the
        // Room, and the optional [1] holds tile positions, of which RevealRoom reads indices 1 and
        // 2.
        door = (SimpleDoor)target;

        room = (Room)actionParameters[0];

        if (actionParameters.Length > 1)
        {
            tilePositions = (Vector3[])actionParameters[1];
        }
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        sourceCharacter.faceDirection = MathHelper.GetDirectionEnum(sourceCharacter.gameObject.transform.position, door.gameObject.transform.position, 1);

        DoorScript doorScr = door.gameObject.GetComponentInChildren<DoorScript>();
        Global.player.doorIsOpening = true;

        test = false;
        
        // On level index 1, a prison door is marked opened and its flashing highlight is turned
        // off.
        if (Global.GetCurrentLevelIndex == 1 && door.gameObject.GetComponentInChildren<PrisonDoorScript>() != null)
        {
            door.gameObject.GetComponentInChildren<PrisonDoorScript>().opened = true;
            if (door.gameObject.GetComponentInChildren<HighlightScriptDoors>() != null)
            {
                door.gameObject.GetComponentInChildren<HighlightScriptDoors>().highlight.FlashingOff();
            }
        }

        // Every prisoner in the room that has no liberator yet gets the player as its liberator;
        // prisoners that already have one keep it.
        if (door.gameObject.GetComponentInChildren<PrisonDoorScript>() != null)
        {
            foreach (var c in room.characters)
            {
                if (c.behavior is PrisonerBehavior && ((PrisonerBehavior)c.behavior).liberator == null)
                {
                    ((PrisonerBehavior)c.behavior).liberator = Global.player;
                }
            }
        }
        if (door.gameObject.GetComponentInChildren<DungeonEnteranceDoor>() != null)
        {
            if (door.gameObject.GetComponentInChildren<HighlightScriptDoors>() != null)
            door.gameObject.GetComponentInChildren<HighlightScriptDoors>().highlight.FlashingOff();
        }
        // The first scan flags a master that is alive and unrevealed, or dead and revealed;
        // moveToMaster ends on the last such index. For example, masters [alive and revealed, dead
        // and revealed] give test true and moveToMaster 1. Masters that are alive and revealed, or
        // dead and unrevealed, do not count.
        if (door.master.Count != 0)
        {
            for (int i = 0; i < door.master.Count; i++)
            {
                if (door.master[i].health.current > 0 && door.master[i].isRevealed == false)
                {
                    test = true;
                    moveToMaster = i;
                }
               else if (door.master[i].health.current <= 0 && door.master[i].isRevealed == true)
                {
                    test = true;
                    moveToMaster = i;
                }
            }
        }
        bool tutorial = false;
        
        // Tutorial hints apply only to a closed door. In room 0, while level 0 is incomplete, each
        // weapon rack that is not empty shows the weapon hint. In a revealed room 3, through a
        // non-prison door, the prisoners are counted and the single or multiple rescue text is
        // shown. Either hint sets tutorial, which stops the door from opening.
        if(Global.dungeonEvent.currentCondition.conditionType == ConditionType.Tutorial && !door.doorState)
        {
            switch(room.roomID)
            {
                case 0:
                    // Weapon Rack
                    if(!Global.gameLevels[0].isCompleted)
                    {
                        for (int i = 0; i < room.interactableEntities.Count; i++)
                        {
                            if(room.interactableEntities[i].entityType == InteractableEntityType.WeaponRack && !room.interactableEntities[i].gameObject.GetComponentInChildren<LootObjectScript>().chestIsEmpty)
                            {
                                SpeechBubble.inst.ShowBubble(I2.Loc.ScriptLocalization.Get("TutorialWeapon"), sourceCharacter.speechBubble);
                                tutorial = true;
                            }
                        }
                    }
                    break;
                case 3:
                    // prisoner
                    if(room.roomRevealed && door.gameObject.GetComponentInChildren<PrisonDoorScript>() == null)
                    {
                        int count = 0;
                        for (int i = 0; i < room.characters.Count; i++)
                        {
                            if(room.characters[i].behavior is PrisonerBehavior)
                            {
                                ++count;
                                tutorial = true;
                            }
                        }
                        if(count > 0)
                            SpeechBubble.inst.ShowBubble(count == 1 ? I2.Loc.ScriptLocalization.Get("TutorialRescue") : I2.Loc.ScriptLocalization.Get("TutorialRescueMultiple"), sourceCharacter.speechBubble);
                    }
                    break;
                default:
                    break;
            }
        }

        // The door opens only when a master qualifies or there are no masters, and no tutorial
        // hint was shown. Otherwise control falls to the final ending path with the door still
        // shut.
        if (test == true || door.master.Count == 0)
        {
            if (!tutorial)
            {
                // test is reset so that the second scan, after opening, alone decides whether the
                // character passes through.
                test = false;
                // The door tile is freed in the collision map so it can be walked.
                PathController.ChangeCollisionMapTileState(new CollisionElement(door.location, false, 1));

                door.interactableAnimator.Play("Open");
                Global.uiController.highlightObject.HideLastHighlight();

                yield return new WaitForSeconds(0.2f);

                // A FakeDoor whose DungeonEnteranceDoor is not the entrance room plays the
                // player's exit animation. This line reads that component from the fake door
                // directly.
                if (door.entityType == InteractableEntityType.FakeDoor && door.gameObject.GetComponentInChildren<DungeonEnteranceDoor>().enteranceRoom == false)
                {
                    GameObject.FindObjectOfType<PlayerEnterExitScript>().PlayExitAnimation();
                }

                if (door.gameObject.GetComponentInChildren<PrisonDoorScript>() != null)
                {
                    Global.uiSound.PlayPrisonDoorSound();
                }
                else
                {
                    Global.uiSound.PlayDoorSound();
                }
                yield return new WaitForSeconds(0.2f);


                // The neighbouring rooms are revealed only when both a room and tile positions
                // were passed in.
                if (room != null && tilePositions != null)
                {
                    RevealRoom();
                }

                yield return new WaitForSeconds(0.8f);


                door.doorState = true;

                // The second scan counts any living master, revealed or not, and moveToMaster ends
                // on the last living index.
                if (door.master.Count != 0)
                {
                    for (int i = 0; i < door.master.Count; i++)
                    {
                        if (door.master[i].health.current > 0)
                        {
                            test = true;
                            moveToMaster = i;
                        }
                    }
                }

                // With a living master, the character gets one extra movement point and moves onto
                // the door's position.
                if (test == true)
                {
                    sourceCharacter.distanceLeft++;
                    new MoveAction(sourceCharacter, null, door.gameObject.transform.position).Execute();
                }
                // With no living master, the door's EntityId is set to NotInteractable and the
                // door stays open.
                if (!test && door.gameObject.GetComponentInChildren<EntityId>() != null)
                {
                    door.gameObject.GetComponentInChildren<EntityId>().state = EntityState.NotInteractable;
                }

                if(test == true)
                {
                    yield return new WaitForSeconds(1.0f);

                    // After one second, the code gathers colliders within 0.6 of the door on
                    // layers 8 and 12 and marks the door as closed in state. For the first
                    // collider that is neither at the character's position nor among tilePositions
                    // and has a non-empty path to the chosen master, the character takes the
                    // path's first step. The door then plays its close animation and is marked
                    // open again. Each such collider adds a movement point, even when no path is
                    // found.
                    Collider[] hitColliders = Physics.OverlapSphere(door.gameObject.transform.position, 0.6f, (1 << 8) | (1 << 12));
                    door.doorState = false;

                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (!hitColliders[i].gameObject.transform.position.EqualsOne(sourceCharacter.position, tilePositions))
                        {
                            sourceCharacter.distanceLeft++;
                            var path = PathController.GetPathToCharacter(sourceCharacter, door.master[moveToMaster]);
                            if (path != null)
                            {
                                if (path.Count > 0)
                                {
                                    new MoveAction(sourceCharacter, null, path[0].TranslateVector()).Execute();
                                    // This wait is MoveAction's animation time plus 0.01 seconds,
                                    // so the step has finished before the door closes.
                                    yield return new WaitForSeconds(0.2f / (int)Global.gameSpeed + 0.01f);
                                    door.interactableAnimator.Play("Close");
                                    Global.uiSound.PlayCloseDoorSound();
                                    door.doorState = true;
                                    break;
                                }
                            }                            
                        }
                    }
                    yield return new WaitForSeconds(0.2f/(int)Global.gameSpeed);
                    // The door tile is marked occupied again, whether or not the loop above closed
                    // the door.
                    PathController.ChangeCollisionMapTileState(new CollisionElement(door.location, true, 1));

                    sourceCharacter.StopAct();
                    status = ActionStatus.Finished;
                    Global.player.doorIsOpening = false;
                    if (door.gameObject.GetComponentInChildren<HighlightScriptDoors>() != null)
                    {
                        door.gameObject.GetComponentInChildren<HighlightScriptDoors>().ShowHighlight();
                        door.gameObject.GetComponentInChildren<HighlightScriptDoors>().HideHighlight();
                    }
                }
                else
                {
                    sourceCharacter.StopAct();
                    status = ActionStatus.Finished;
                    Global.player.doorIsOpening = false;
                    if (door.gameObject.GetComponentInChildren<HighlightScriptDoors>() != null)
                    {
                        door.gameObject.GetComponentInChildren<HighlightScriptDoors>().ShowHighlight();
                        door.gameObject.GetComponentInChildren<HighlightScriptDoors>().HideHighlight();
                    }

                }
                yield break;
            }
        }
        // This path is reached when opening was skipped, either because of a tutorial hint or
        // because no master qualified.
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
        Global.player.doorIsOpening = false;
        if (door.gameObject.GetComponentInChildren<HighlightScriptDoors>() != null)
        {
            door.gameObject.GetComponentInChildren<HighlightScriptDoors>().ShowHighlight();
            door.gameObject.GetComponentInChildren<HighlightScriptDoors>().HideHighlight();
        }

    }

    /// <summary>
    /// For each of tilePositions[1] and tilePositions[2], the first room that contains that tile is
    /// revealed through this door. tilePositions[0] is not read here.
    /// </summary>
    private void RevealRoom()
    {
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
        {
            if (Global.dungeonController.rooms[i].FindRoomByTile(tilePositions[1]))
            {
                Global.dungeonController.RoomRevial(Global.dungeonController.rooms[i], door, false);
                break;
            }
        }
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
        {
            if (Global.dungeonController.rooms[i].FindRoomByTile(tilePositions[2]))
            {
                Global.dungeonController.RoomRevial(Global.dungeonController.rooms[i], door, false);
                break;
            }
        }
    }

    public override void ActionLog()
    {
    }
}
