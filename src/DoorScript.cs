/*
 * Drives a clickable door tile. On Start it links to its entity and room, turns the door model to
 * fit the neighbouring floor and stair tiles, and fills positions with the door tile and the tile
 * on each side. Start runs EntityType, DoorDirection and AdjacentTiles in that order because
 * AdjacentTiles reads the horizontalDirection flag that DoorDirection sets. The room and
 * interactableEntity lookups are lazy and match world positions against positions[0], unless
 * AddDoorAtributes supplies them first. A click opens the door at once when the player stands next
 * to it, or builds a path to it, unless a living boss in master is in combat.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoorScript : MonoBehaviour, IClickable, IDoorParams
{
    /// <summary>
    /// Set by DoorDirection and read by AdjacentTiles to decide whether the side tiles lie along x
    /// or along z.
    /// </summary>
    private bool horizontalDirection = false;
    private float distance;
    private SimpleDoor _interactableEntity;
    /// <summary>
    /// Index 0 is the door tile flattened to y 0, and indices 1 and 2 are the tiles on either side.
    /// AdjacentTiles fills them, and RevealRoom reads the side tiles.
    /// </summary>
    public Vector3[] positions = new Vector3[3];
    public bool doorOpened;
    /// <summary>
    /// Holds the room's boss, added by EntityType. While any entry has health above zero and is in
    /// combat, OnMouseDown will not open the door.
    /// </summary>
    public List<Character> master = new List<Character>();
    public BaseEntity entity;
    private Room _room;
    /// <summary>
    /// Click gate for the boss check. It is only recomputed when master is non-empty, so with no
    /// bosses it keeps its last value.
    /// </summary>
    private bool test = true;

    public SimpleDoor interactableEntity
    {
        get
        {
            // The result is cached only once found. While nothing matches, every access scans
            // again. The door tile is matched in roomEnters first. Failing that, a SimpleDoor in
            // interactableEntities at positions[0] that shares a position with a roomEnters entry is
            // appended to roomEnters and cached.
            if (_interactableEntity == null)
            {
                for (int w = 0; w < room.roomEnters.Count; w++)
                {
                    if (room.roomEnters[w].gameObject.transform.position == positions[0] && room.roomEnters[w].GetType().IsSubclassOf(typeof(InteractableEntity)))
                    {
                        _interactableEntity = (SimpleDoor)room.roomEnters[w];
                        return _interactableEntity;
                    }
                }
                foreach (InteractableEntity interact in room.interactableEntities)
                {
                    for (int w = 0; w < room.roomEnters.Count; w++)
                    {
                        if (interact.gameObject.transform.position == room.roomEnters[w].gameObject.transform.position && interact.gameObject.transform.position == positions[0] && interact is SimpleDoor)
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
            // Scans every room without breaking, so the last room whose interactable entities
            // include an object at positions[0] wins. If nothing matches, null is returned and the
            // scan repeats on the next access.
            if (_room == null)
            {
                for (int r = 0; r < Global.dungeonController.rooms.Count; r++)
                {
                    for (int o = 0; o < Global.dungeonController.rooms[r].interactableEntities.Count; o++)
                    {
                        if (Global.dungeonController.rooms[r].interactableEntities[o].gameObject.transform.position == positions[0])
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
        EntityType();
        DoorDirection();
        AdjacentTiles();
        // Copies the entity's stored state. A door that is already open skips the animation, is
        // made passable and revealed at once, and loses its parent HighlightScriptDoors component.
        doorOpened = interactableEntity.doorState;

        if (doorOpened)
        {
            InstanteOpenDoor();
            interactableEntity.doorState = true;
            Object.Destroy(gameObject.GetComponentInParent<HighlightScriptDoors>());
        }
    }
    public void OnMouseDown()
    {
        // Doors that have a DungeonEnteranceDoor parent are skipped here, and so is any click
        // while the player is teleporting to the exit.
        if (gameObject.GetComponentInParent<DungeonEnteranceDoor>() == null && !Global.player.teleportingToExit)
        {
            if (master.Count != 0)
            {
                test = true;
                for (int i = 0; i < master.Count; i++)
                {
                    if (master[i].health.current > 0 && master[i].inCombat)
                    {
                        test = false;
                        break;
                    }
                }
            }
            // Opening also needs path recreation to be allowed and no other door opening.
            if (!doorOpened && test && Global.player.pathRecreateAllowed && !Global.player.doorIsOpening)
            {
                distance = Vector3.Distance(Global.player.gameObject.transform.position, positions[0]);
                // For example, a player one tile away along x at the same height gives 1.0 and
                // opens directly. A diagonal neighbour gives about 1.41 and is pathed to the door
                // first, with the movement arrow drawn.
                if (distance <= 1.1f)
                {
                    Global.dungeonController.PlayerOpenDoor(interactableEntity, positions, room);
                }
                else
                {
                    PathController.CreatePathToDoor(interactableEntity, positions, Global.player, room);
                    MovementArrow.DrawLinesPath(interactableEntity.position, false);
                }
            }
            else if (master != null && master.Count > 0)
            {            
                // Reached when the door is already open or gated, but the bubble only appears if
                // the room has a boss registered.
                SpeechBubble.inst.ShowBubble(I2.Loc.ScriptLocalization.Get("EntranceDoor"), Global.player.speechBubble);
            }
        }
    }

    public void OpenDoor()
    {
        // Unlike OnMouseDown, this skips the boss and click checks. It only refuses while a door
        // is opening or when the door entity has a DungeonEnteranceDoor child flagged as the
        // entrance room.
        if (Global.player.doorIsOpening)
        {
            return;
        }
        DungeonEnteranceDoor enterDoor = interactableEntity.gameObject.GetComponentInChildren<DungeonEnteranceDoor>();
        if (enterDoor != null && enterDoor.enteranceRoom)
        {
            return;
        }
        distance = Vector3.Distance(Global.player.gameObject.transform.position, positions[0]);
        if (distance <= 1.1f)
        {
            Global.dungeonController.PlayerOpenDoor(interactableEntity, positions, room);
        }
        else
        {
            PathController.CreatePathToDoor(interactableEntity, positions, Global.player, room);
        }
    }

    private void InstanteOpenDoor()
    {
        gameObject.transform.GetComponentInParent<Animator>().Play("instanteOpenDoor");
        // The door tile gets the same false collision flag that DungeonEnteranceDoor uses when it
        // opens a door. RevealRoom then shows the rooms on both sides.
        PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(interactableEntity.location, false, 1) });
        RevealRoom();
    }
    /// <summary>
    /// checking for stairs and door's direction
    /// </summary>
    public void DoorDirection()
    {
        Collider[] nearTiles = Physics.OverlapSphere(interactableEntity.gameObject.transform.position, 0.6f, 4352);
        // The fourth ancestor's rotation is reset before counting, so a repeated call starts from
        // zero instead of keeping an old 90 degree turn.
        gameObject.transform.parent.parent.parent.parent.localEulerAngles = Vector3.zero;
        horizontalDirection = false;
        // Floor or stair neighbours that share the door's x add one, and those that share its z
        // subtract one. For example, floors north and south give +2 and the door keeps zero
        // rotation, while floors east and west give -2 and it turns 90 degrees.
        int plus = 0;
        for (int i = 0; i < nearTiles.Length; i++)
        {
            FloorScript floor = nearTiles[i].GetComponent<FloorScript>();
            // Skips the door's own collider, which shares both x and z.
            if (interactableEntity.gameObject.transform.position.x == nearTiles[i].gameObject.transform.position.x)
            {
                if (interactableEntity.gameObject.transform.position.z == nearTiles[i].gameObject.transform.position.z)
                {
                    continue;
                }
            }
            if (nearTiles[i].gameObject.transform.position.x == interactableEntity.gameObject.transform.position.x)
            {
                // Because && binds tighter than ||, a tile counts when its name contains Floor and
                // it has a FloorScript, or when its name contains Stair.
                if (nearTiles[i].name.Contains("Floor") && floor != null || nearTiles[i].name.Contains("Stair"))
                {
                    plus++;
                    continue;
                }
            }
            if (nearTiles[i].gameObject.transform.position.z == interactableEntity.gameObject.transform.position.z)
            {
                if (nearTiles[i].name.Contains("Floor") && floor != null || nearTiles[i].name.Contains("Stair"))
                {
                    plus--;
                }
            }
        }
        // A tie, including no counted neighbours, also selects the turned, horizontal layout.
        if (plus <= 0)
        {
            gameObject.transform.parent.parent.parent.parent.localEulerAngles = new Vector3(0, 90, 0);
            horizontalDirection = true;
        }
    }

    private void EntityType()
    {
        // Looks for EntityId on the grandparent first and then on this object. Without either,
        // entity stays unset and room is left to the lazy lookup.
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
        // Registering the entity in roomEnters makes it the first place the interactableEntity
        // lookup searches.
        room.roomEnters.Add(entity);

        if (room.characters != null)
        {
            for (int i = 0; i < room.characters.Count; i++)
            {
                // Only the first character whose behaviour is or inherits BossBehavior is added,
                // both to the door entity's master list and to this component's.
                if (room.characters[i].behavior.IsOrInherits<BossBehavior>())
                {
                    interactableEntity.master.Add((Character)(room.characters[i]) as Monster);
                    master.Add((Character)(room.characters[i]) as Monster);
                    break;
                }
            }
        }
    }
    public void AdjacentTiles()
    {
        // For example, an ancestor at (4, 0.5, 7) with a vertical door gives (4,0,7), (4,0,8) and
        // (4,0,6). A horizontal door gives (4,0,7), (5,0,7) and (3,0,7).
        Vector3 parentPosition = gameObject.transform.parent.parent.parent.parent.position;
        Vector3 vector = new Vector3(parentPosition.x, 0, parentPosition.z);
        positions[0] = vector;
        if (horizontalDirection)
        {
            positions[1] = new Vector3(vector.x + 1, 0, vector.z);
            positions[2] = new Vector3(vector.x - 1, 0, vector.z);
        }
        else
        {
            positions[1] = new Vector3(vector.x, 0, vector.z + 1);
            positions[2] = new Vector3(vector.x, 0, vector.z - 1);
        }
    }
    /// <summary>
    /// When player opens the door
    /// </summary>
    private void RevealRoom()
    {
        // Each side tile reveals only the first room that contains it. There are two loops so that
        // both sides are handled even when they lie in different rooms.
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
        {
            if (Global.dungeonController.rooms[i].FindRoomByTile(positions[1]))
            {
                Global.dungeonController.RoomRevial(Global.dungeonController.rooms[i], interactableEntity, false);
                break;
            }
        }
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
        {
            if (Global.dungeonController.rooms[i].FindRoomByTile(positions[2]))
            {
                Global.dungeonController.RoomRevial(Global.dungeonController.rooms[i], interactableEntity, false);
                break;
            }
        }
    }

    public bool CheckClick()
    {
        // Always reports the door as clickable.
        return true;
    }

    public void AddDoorAtributes(params object[] parametrs)
    {
        // Expects the door entity, its open flag and its room at indices 0, 1 and 2. Setting them
        // before Start fills the lazy caches so their scans are skipped.
        interactableEntity = (SimpleDoor)parametrs[0];
        doorOpened = (bool)parametrs[1];
        room = (Room)parametrs[2];
    }
}
