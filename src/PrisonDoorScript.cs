/*
 * Handles a prison door: finding its room and door entity, deciding whether the player may open
 * it, reacting to a click, and turning the door model toward its corridor. The room and door
 * entity are found lazily by matching world positions and then cached, unless AddDoorAtributes
 * sets them first. A click is refused while any living non-prisoner NPC remains in the room;
 * otherwise the player opens the door when adjacent or is sent along a path to it. Setting opened
 * on level index 1 stops the door's flashing and, once no prisoners remain, starts non-empty
 * chests flashing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrisonDoorScript : MonoBehaviour, IDoorParams
{
    /// <summary>
    /// Only positions[0] is written here, in DoorDirection; the whole array is passed on when the
    /// door is opened or a path is created.
    /// </summary>
    public Vector3[] positions = new Vector3[3];

    bool doorState = false;
    bool _opened;
    bool horizontalDirection = false;

    float distance;

    SimpleDoor _interactableEntity;
    Room _room;

    public bool opened
    {
        get
        {
            return _opened;
        }
        set
        {
            _opened = value;

            // The highlight logic runs only when the door becomes open on level index 1; setting
            // false just stores the value.
            if (_opened && Global.GetCurrentLevelIndex == 1)
            {
                if (gameObject.GetComponentInChildren<PrisonDoorScript>() != null)
                {
                    if (gameObject.GetComponentInChildren<HighlightScriptDoors>() != null)
                    {
                        gameObject.GetComponentInChildren<HighlightScriptDoors>().highlight.FlashingOff();
                    }

                    // Any character with PrisonerBehavior still in the room keeps the chests from
                    // flashing.
                    bool noPrisoners = true;
                    for (int i = 0; i < room.characters.Count; i++)
                    {
                        if (room.characters[i].behavior is PrisonerBehavior)
                        {
                            noPrisoners = false;
                        }
                    }

                    if (noPrisoners)
                    {
                        for (int i = 0; i < room.interactableEntities.Count; i++)
                        {
                            if (room.interactableEntities[i].entityType == InteractableEntityType.Chest)
                            {
                                // Chests without a LootObjectScript, or already empty, are left
                                // alone.
                                if (room.interactableEntities[i].gameObject.GetComponent<LootObjectScript>() != null && !room.interactableEntities[i].gameObject.GetComponent<LootObjectScript>().chestIsEmpty)
                                {
                                    room.interactableEntities[i].gameObject.GetComponent<LootObjectScript>().highlighter.Startflashing();
                                }
                            }
                        }
                    }
                }

            }

        }
    }

    public SimpleDoor interactableEntity
    {
        get
        {
            // Looked up lazily. First it looks for a room entrance at positions[0]. Failing that,
            // it uses a SimpleDoor at positions[0] that shares a position with an entrance and appends it to
            // roomEnters, so the first loop finds it next time.
            if (_interactableEntity == null)
            {
                for (int i = 0; i < room.roomEnters.Count; i++)
                {
                    if (room.roomEnters[i].gameObject.transform.position == positions[0] && room.roomEnters[i].GetType().IsSubclassOf(typeof(InteractableEntity)))
                    {
                        _interactableEntity = (SimpleDoor)room.roomEnters[i];
                        return _interactableEntity;
                    }
                }
                foreach (InteractableEntity interactable in room.interactableEntities)
                {
                    for (int j = 0; j < room.roomEnters.Count; j++)
                    {
                        if (interactable.gameObject.transform.position == room.roomEnters[j].gameObject.transform.position && interactable.gameObject.transform.position == positions[0] && interactable is SimpleDoor)
                        {
                            room.roomEnters.Add(interactable);
                            _interactableEntity = (SimpleDoor)interactable;
                            return _interactableEntity;
                        }
                    }
                }

            }
            return _interactableEntity;
        }
        set
        {
            _interactableEntity = value;
        }
    }

    public Room room
    {
        get
        {
            // The search has no break, so when several rooms hold an interactable at this position
            // the last one wins. When none does, _room stays null and the scan reruns on each
            // access.
            if (_room == null)
            {
                for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
                {
                    for (int j = 0; j < Global.dungeonController.rooms[i].interactableEntities.Count; j++)
                    {
                        if (Global.dungeonController.rooms[i].interactableEntities[j].gameObject.transform.position == this.gameObject.transform.position)
                        {
                            room = Global.dungeonController.rooms[i];
                        }
                    }
                }
            }
            return _room;

        }
        set
        {
            _room = value;
        }
    }

    private bool canOpen
    {
        get
        {
            // Reading this property shows a message: a speech bubble over the player in the
            // tutorial, otherwise a combat log line with floating text. It returns at the first
            // living NPC without PrisonerBehavior, so each check shows at most one message.
            for (int j = 0; j < room.characters.Count; j++)
            {
                Character character = room.characters[j];
                if (character.entityType == DynamicEntityType.NPC && !(character.behavior is PrisonerBehavior) && character.health.current > 0)
                {
                    if (Global.dungeonEvent.currentCondition.conditionType == ConditionType.Tutorial)
                    {
                        SpeechBubble.inst.ShowBubble(I2.Loc.ScriptLocalization.Get("TutorialEnemy"), Global.player.speechBubble);
                    }
                    else
                    {
                        CombatLogText text = new CombatLogText(I2.Loc.ScriptLocalization.Get("open door condition 1"));
                        CombatLog.inst.AddText(text);
                        CombatLog.inst.AddFloatingText(new List<CombatLogText> { text });
                    }
                    return false;
                }
            }
            return true;
        }
    }

    void Start()
    {
        DoorDirection();
    }

    public void OnMouseDown()
    {
        // canOpen is evaluated first, so its message appears even when path recreation is not
        // allowed.
        if (canOpen && Global.player.pathRecreateAllowed)
        {
            this.distance = Vector3.Distance(Global.player.gameObject.transform.position, positions[0]);
            // The 1.1 limit admits a neighbouring tile at distance 1 but not a diagonal one at
            // about 1.41; Vector3.Distance also counts any height difference.
            if (this.distance <= 1.1f)
            {
                Global.dungeonController.PlayerOpenDoor(this.interactableEntity, this.positions, this.room);
            }
            else
            {
                // No new path is made while the player's current action is already an
                // OpenDoorAction.
                if (!(Global.player.currentAction is OpenDoorAction))
                {
                    PathController.CreatePathToDoor(this.interactableEntity, this.positions, Global.player, this.room);
                    MovementArrow.DrawLinesPath(this.gameObject.transform.position, false);
                }
            }
        }
    }

    public void DoorDirection()
    {
        Collider[] defaultColliders = Physics.OverlapSphere(interactableEntity.gameObject.transform.position, 0.6f, 4352);

        positions[0] = this.gameObject.transform.position;
        // The grandparent's rotation is reset first so each call decides the orientation from
        // scratch.
        this.gameObject.transform.parent.parent.localEulerAngles = Vector3.zero;

        horizontalDirection = false;
        // Colliders whose x equals the truncated x of the first one count +1, and others count -1.
        // Colliders at x = 4, 4, 5 give 1, so nothing turns; at 4, 5, 6 they give -1 and the
        // grandparent turns 90 degrees about y.
        int defaultvalue = (int)defaultColliders[0].gameObject.transform.position.x;
        int summ = 0;
        for (int i = 0; i < defaultColliders.Length; i++)
        {
            summ = defaultColliders[i].gameObject.transform.position.x == defaultvalue ? summ + 1 : summ - 1;
        }
        if (summ <= 0)
        {
            this.gameObject.transform.parent.parent.localEulerAngles = new Vector3(0, 90, 0);
            horizontalDirection = true;
        }
    }

    public void AddDoorAtributes(params object[] parametrs)
    {
        // parametrs[1] is not read; index 0 must hold a SimpleDoor and index 2 a Room for the
        // casts to succeed.
        interactableEntity = (SimpleDoor)parametrs[0];
        room = (Room)parametrs[2];
    }
}
