/*
 * Controls a door that opens only after the dungeon event is complete and that, in the room where
 * a Player stands at start, answers clicks with a speech bubble instead. On Start it adds or
 * reuses a highlighter, links to its entity and room, flags the entrance case and sets the door
 * open or closed without animation. Saved games restore the entrance and open flags through
 * SetObjectsLoadeData. The loaded flag then keeps the room checks from overriding them. Its room
 * and interactableEntity lookups match against this object's own position rather than a tile
 * array.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonEnteranceDoor : MonoBehaviour, IDoorParams, ISaveableData
{
    private float distance;
    private SimpleDoor _interactableEntity;
    /// <summary>
    /// True for the door of the room that holds the Player at start, or as restored from a save.
    /// </summary>
    public bool enteranceRoom;
    public HighlightingSystem.Highlighter highlight;
    /// <summary>
    /// Latches after the first InstanteOpenDoor call so later calls do nothing. Whichever of Start
    /// or SetObjectsLoadeData runs first decides the door's initial state.
    /// </summary>
    private bool doorAction;
    public bool doorOpened;
    /// <summary>
    /// Set by SetObjectsLoadeData so that SetDoorType and SetRoomStatus leave the restored flags
    /// alone.
    /// </summary>
    private bool loaded;
    public BaseEntity entity;
    private Room _room;

    public List<Vector2> positions = new List<Vector2>();

    /// <summary>
    /// checking for adjacent tiles
    /// </summary>
    public GameObject[] GetNearestTiles
    {
        get
        {
            // Each access runs a new overlap query with radius 0.6 and the same layer mask as
            // DoorScript, and returns every hit collider's GameObject.
            Collider[] nearTiles = Physics.OverlapSphere(interactableEntity.gameObject.transform.position, 0.6f, 4352);
            GameObject[] nearGameObject = new GameObject[nearTiles.Length];
            for (int i = 0; i < nearTiles.Length; i++)
            {
                nearGameObject[i] = nearTiles[i].gameObject;
            }
            return nearGameObject;
        }
    }
    public SimpleDoor interactableEntity
    {
        get
        {
            if (_interactableEntity == null)
            {
                // Same two-step search as DoorScript's, but it matches this object's position.
                for (int w = 0; w < room.roomEnters.Count; w++)
                {
                    if (room.roomEnters[w].gameObject.transform.position == gameObject.transform.position && room.roomEnters[w].GetType().IsSubclassOf(typeof(InteractableEntity)))
                    {
                        _interactableEntity = (SimpleDoor)room.roomEnters[w];
                        return _interactableEntity;
                    }
                }
                foreach (InteractableEntity interact in room.interactableEntities)
                {
                    for (int w = 0; w < room.roomEnters.Count; w++)
                    {
                        if (interact.gameObject.transform.position == room.roomEnters[w].gameObject.transform.position && interact.gameObject.transform.position == gameObject.transform.position && interact is SimpleDoor)
                        {
                            room.roomEnters.Add(interact);
                            _interactableEntity = (SimpleDoor)interact;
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
            // As in DoorScript, the last matching room wins, and a miss returns null and rescans
            // on the next access.
            if (_room == null)
            {
                for (int r = 0; r < Global.dungeonController.rooms.Count; r++)
                {
                    for (int o = 0; o < Global.dungeonController.rooms[r].interactableEntities.Count; o++)
                    {
                        if (Global.dungeonController.rooms[r].interactableEntities[o].gameObject.transform.position == gameObject.transform.position)
                        {
                            room = Global.dungeonController.rooms[r];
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

    // Use this for initialization
    void Start()
    {
        highlight = gameObject.GetComponent<HighlightingSystem.Highlighter>() ?? gameObject.AddComponent<HighlightingSystem.Highlighter>();
        EntityType();
        SetRoomStatus();
        // Passing !doorOpened closes a door that is not open and opens one that is.
        InstanteOpenDoor(!doorOpened);
    }

    public void SetDoorType()
    {
        // Marks the door as the entrance when any character in its room is a Player, without
        // touching doorOpened. It is skipped after a load.
        if (room != null && !loaded)
        {
            for (int i = 0; i < room.characters.Count; i++)
                if (room.characters[i] is Player)
                {
                    enteranceRoom = true;
                    return;
                }
        }
    }

    private void SetRoomStatus()
    {
        // The EntityId is marked NotInteractable on every call. A Player in the room then makes
        // this the entrance door and starts it open.
        gameObject.GetComponent<EntityId>().state = EntityState.NotInteractable;
        if (room != null && !loaded)
        {
            for (int i = 0; i < room.characters.Count; i++)
                if (room.characters[i] is Player)
                {
                    doorOpened = true;
                    enteranceRoom = true;
                    return;
                }
        }
    }

    public void OnMouseDown()
    {
        // A non-entrance door opens only when the dungeon event is complete, the player is out of
        // combat and no door is already opening.
        if (!enteranceRoom && Global.dungeonEvent.status == EventStatus.Complete && !Global.player.doorIsOpening)
        {
            if (Global.player.inCombat)
                return;
            distance = Vector2.Distance(Global.player.location, MathHelper.TranslateVector(gameObject.transform.position));
            // As in DoorScript, 1.1 lets an orthogonal neighbour at distance 1 open directly,
            // while a diagonal one at about 1.41 is pathed first.
            if (distance <= 1.1f)
            {
                Global.dungeonController.PlayerOpenDoor(interactableEntity);
                Global.player.movingTowardsExit = true;
            }
            else
            {
                // A path and its arrow are only created when CheckPathToDestination finds a route.
                if (PathController.CheckPathToDestination(Global.player.position, interactableEntity.position, Global.player) != null)
                {
                    PathController.CreatePathToDoor(interactableEntity, gameObject.transform.position, Global.player);
                    MovementArrow.DrawLinesPath(interactableEntity.position, false);
                }
                // If the player now has a queued MoveAction and the route still exists, the open
                // request and the exit flag are issued right away as well.
                if (Global.player.GetActionCount > 0 && Global.player.currentAction is MoveAction && PathController.CheckPathToDestination(Global.player.position, interactableEntity.position, Global.player) != null)
                {
                    Global.dungeonController.PlayerOpenDoor(interactableEntity);
                    Global.player.movingTowardsExit = true;
                }

            }
        }
        else if (!enteranceRoom && Global.dungeonEvent.status != EventStatus.Complete)
        {
            // An incomplete event posts the same localized notice to both the combat log and the
            // floating text.
            List<CombatLogText> textList = new List<CombatLogText>();
            textList.Add(new CombatLogText(I2.Loc.ScriptLocalization.Get("Complete dungeon objective for door open")));
            CombatLog.inst.AddText(textList);
            CombatLog.inst.AddFloatingText(textList);
        }
        else if (enteranceRoom && !InputBlocker.inst.blockEnable)
        {
            // The entrance door only answers with a speech bubble, and not while input is blocked.
            SpeechBubble.inst.ShowBubble(I2.Loc.ScriptLocalization.Get("EntranceDoor"), Global.player.speechBubble);
        }
    }

    private void InstanteOpenDoor(bool param)
    {
        if (doorAction)
            return;
        // true plays the close animation and sets the door tile's collision flag to true. false
        // plays the open animation and sets it to false.
        if (param)
        {
            gameObject.transform.GetComponentInParent<Animator>().Play("instanteCloseDoor");
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(interactableEntity.location, true, 1) });
        }
        else
        {
            gameObject.transform.GetComponentInParent<Animator>().Play("instanteOpenDoor");
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(interactableEntity.location, false, 1) });
        }

        doorAction = true;
    }
    /// <summary>
    /// checking for door's direction
    /// </summary>
    public void DoorDirection()
    {
        GameObject[] nearTiles = GetNearestTiles;
        gameObject.transform.parent.parent.localEulerAngles = Vector3.zero;
        // Unlike DoorScript, this counts every nearby collider, the door included, by whether its
        // x equals the first hit's x truncated to int. For example, hits at x 3, 3, 3, 2, 4 give
        // +1 and no turn, while hits at 3, 2, 4 give -1 and a 90 degree turn.
        int value = (int)nearTiles[0].transform.position.x;
        sbyte plus = 0;
        for (int i = 0; i < nearTiles.Length; i++)
        {
            if (nearTiles[i].transform.position.x == value)
                plus++;
            else
                plus--;
        }
        if (plus <= 0)
        {
            gameObject.transform.parent.parent.localEulerAngles = new Vector3(0, 90, 0);
        }
    }

    private void EntityType()
    {
        // Same lookup as DoorScript's, without registering bosses.
        EntityId id = gameObject.transform.parent.parent.GetComponent<EntityId>();
        if (id == null)
        {
            id = gameObject.transform.GetComponent<EntityId>();
            if (id == null)
            {
                return;
            }
        }
        entity = id.entity;
        room = id.room;
        room.roomEnters.Add(entity);
    }

    public bool CheckClick()
    {
        return true;
    }
    /// <summary>
    /// Method to get additional params to save(called when building)
    /// </summary>
    public DungeonObjectsContainer GetObjectsSaveData()
    {
        DungeonObjectsContainer data = new DungeonObjectsContainer();
        // The order matters: index 0 is enteranceRoom and index 1 is doorOpened, and
        // SetObjectsLoadeData reads them back that way.
        data.propertyList.Add(enteranceRoom);
        data.propertyList.Add(doorOpened);
        return data;
    }
    /// <summary>
    /// Method to get additional params to load(called when building)
    /// </summary>
    public void SetObjectsLoadeData(DungeonObjectsContainer data)
    {
        loaded = true;
        enteranceRoom = (bool)data.propertyList[0];
        doorOpened = (bool)data.propertyList[1];
        // Sets the restored state at once. Because doorAction latches, a later Start cannot change
        // it.
        InstanteOpenDoor(!doorOpened);
    }

    public void AddDoorAtributes(params object[] parametrs)
    {
        // Takes the same argument layout as DoorScript but ignores index 1, so doorOpened is not
        // changed.
        interactableEntity = (SimpleDoor)parametrs[0];
        room = (Room)parametrs[2];
    }
}
