using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Class that represents current room.
/// </summary>
public class RoomBlueprint
{
    /// <summary>
    /// World coordinates swap offset axes: world.x = local.x + offset.y, world.y = local.y +
    /// offset.x. Local (2,5) with offset (10,3) gives world (5,15).
    /// </summary>
    public List<Vector2> originList;
    public byte id;
    public int enterCount;
    public Vector2 offset;
    public RoomType roomType;
    public Rect roomRect;
    public CustomRoom customRoom;
    public bool isBossRoom; //some kind of information for spawning specific room's enemies
    public List<ConnectedRoom> connectedRooms = new List<ConnectedRoom>();  //all doors from given room (include doors invalid for path generation
    public List<NearestRoom> nearestRooms = new List<NearestRoom>();        //used for connecting rooms and generate paths using DijkstrasMap algorithm
    public List<RoomBlueprint> connectedBlueprints = new List<RoomBlueprint>();     //connected rooms using DijkstrasMap algorithm


    public RoomBlueprint(CustomRoom customRoom)                              //core room
    {
        // Must be assigned first, because roomArray and every wall lookup read through customRoom.
        this.customRoom = customRoom;
        this.roomArray = customRoom.roomArray;
        this.roomType = RoomType.Room;
        // Target door count; AddRoomConnection lowers it once per Room connection.
        enterCount = MathHelper.NormalDistribution(customRoom.doorCount.minValue, customRoom.doorCount.maxValue);
        // Every blueprint lists itself first in connectedBlueprints.
        connectedBlueprints.Add(this);
        customRoom.RoomSetUp();
    }

    public RoomBlueprint(int[,] nonInteractableArray, Vector2 offset, RoomType roomType)   //path
    {
        this.customRoom = new CustomRoom();
        this.roomArray = nonInteractableArray;
        this.offset = offset;
        this.roomType = roomType;
        connectedBlueprints.Add(this);
    }
    
    public RoomBlueprint(int[,] nonInteractableArray, Vector2 offset, RoomType roomType, List<Vector2> originListWithPath)
    {
        // Created before roomArray is assigned, because the property stores the array inside
        // customRoom.
        this.customRoom = new CustomRoom();
        this.offset = offset;
        this.roomType = roomType;
        this.originList = originListWithPath;
        roomArray = nonInteractableArray;   //0 = nothing, 1 = pass
        connectedBlueprints.Add(this);
    }

    /// <summary>
    /// The array lives in customRoom, so customRoom must be set before any read or write.
    /// </summary>
    public int[,] roomArray
    {
        get { return customRoom.roomArray; }
        set { customRoom.roomArray = value; }
    }

    /// <summary>
    /// Returns the first door's world coordinate if any connection exists. Otherwise it scans for
    /// the first tile where GetColisionMapState(..., 1) is false. If every tile fails, the last
    /// scanned tile is returned. An empty array yields Vector2.zero.
    /// </summary>
    public Vector2 GetPassableTile  //to main room or path
    {
        get
        {
            var coordinates = Vector2.zero;
            if (connectedRooms.Count > 0)
            {
                coordinates = connectedRooms[0].doorCoordinates;
            }
            else
            {
                for (int x = 0; x < roomArray.GetLength(0); x++)
                {
                    for (int y = 0; y < roomArray.GetLength(1); y++)
                    {
                        coordinates.x = x + offset.y;
                        coordinates.y = y + offset.x;
                        if (!PathController.GetColisionMapState(coordinates, 1)) return coordinates;
                    }
                }
            }
            return coordinates;
        }
    }

    /// <summary>
    /// GetValue doorCoordinates from connectedBluePrint
    /// </summary>
    /// <value>All doorCoordinates from connected blueprints</value>
    public List<Vector2> GetConnectedBlueprintsWorldDoorCoordinates
    {
        get
        {
            // Each getter call builds a fresh list, so extending it never changes any wall's
            // candidates.
            var w = GetAllValidWorldCoordinatesForDoor;
            for (int i = 0; i < connectedBlueprints.Count; i++)
            {
                w.AddRange(connectedBlueprints[i].GetAllValidWorldCoordinatesForDoor);
            }
            return w;
        }
    }

    /// <summary>
    /// Local, respect to room offest, coordinates
    /// </summary>
    /// <value>List of coordinates that are possible positions for door</value>
    public List<Vector2> GetAllValidLocalCoordinatesForDoor
    {
        get
        {
            var list = new List<Vector2>();
            // Rooms use wall candidates and corridors use every tile equal to 1. Other room types
            // give an empty list.
            if (roomType == RoomType.Room)
            {
                for (int i = 0; i < customRoom.wallList.Count; i++)
                {
                    list.AddRange(customRoom.wallList[i].possibleDoorCoordinates);
                }
            }
            else if (roomType == RoomType.Coridor)
            {
                for (int i = 0; i < roomArray.GetLength(0); i++)
                {
                    for (int j = 0; j < roomArray.GetLength(1); j++)
                    {
                        if (roomArray[i, j] == 1)
                        {
                            list.Add(new Vector2(i, j));
                        }
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// World coordinates that respect to room offset, containing all possible door coordinates of the room walls
    /// </summary>
    /// <value>All possible door coordinates in world space</value>
    public List<Vector2> GetAllValidWorldCoordinatesForDoor
    {
        get
        {
            var list = new List<Vector2>();
            // Only Room types yield coordinates here. Corridors and other types return an empty
            // list.
            if (roomType == RoomType.Room)
            {
                for (int i = 0; i < customRoom.wallList.Count; i++)
                {
                    if(customRoom.wallList[i].possibleDoorCoordinates.Count > 0)
                    {
                        for (int j = 0; j < customRoom.wallList[i].possibleDoorCoordinates.Count; j++)
                        {
                            list.Add(new Vector2(customRoom.wallList[i].possibleDoorCoordinates[j].x + offset.y, customRoom.wallList[i].possibleDoorCoordinates[j].y + offset.x));
                        }
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Return 2D array size with room.roomArray.GetLength(0) + 1; (the same for x axe)
    /// world coordinates for door accuracy
    /// </summary>
    public Vector2 GetArraySize
    {
        get
        {
            // Axes are swapped and each is grown by one: a [4,6] array gives (7,5).
            return new Vector2(roomArray.GetLength(1) + 1, roomArray.GetLength(0) + 1);
        }
    }

    /// <summary>
    /// True if any connection still has connectedDoor set. New connections default to true.
    /// </summary>
    public bool GetRoomConnectionStatus
    {
        get
        {
            for (int i = 0; i < connectedRooms.Count; i++)
            {
                if (connectedRooms[i].connectedDoor) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// World door coordinates, in the order the connections were added.
    /// </summary>
    public Vector2[] GetDoorCoordinates
    {
        get
        {
            Vector2[] vectors = new Vector2[connectedRooms.Count];
            for (int i = 0; i < connectedRooms.Count; i++)
            {
                vectors[i] = connectedRooms[i].doorCoordinates;
            }
            return vectors;
        }
    }

    /// <summary>
    /// Return connected room seed position
    /// </summary>
    public Vector2 AddRoomConnnection(Vector2 doorCoordinates, RoomBlueprint roomBlueprint)
    {
        var vector = doorCoordinates;
        vector.x += offset.y;                                                   //DijkstrasMap offset != Custom room offset
        vector.y += offset.x;
        if (roomType == RoomType.Room)
        {
            // Marks the door in the global dungeon at world coordinates. A door outside its bounds
            // throws here.
            Global.dungeonBuilder.dungeon[(int)vector.x, (int)vector.y] = 3;      //world door coordinates
            // Takes local coordinates, not the shifted vector.
            ClearPossibleDoorCoordinates(doorCoordinates);
            // Has no lower bound, so extra connections push it below zero.
            enterCount--;                                                      //util for checker
        }
        // The constructor writes the door into customRoom.entityArray at the local coordinates. It
        // throws DungeonGeneratorException when they are out of range.
        connectedRooms.Add(new ConnectedRoom(vector, this, doorCoordinates, roomBlueprint));
        return vector;
    }

    /// <summary>
    /// Expects local coordinates. If no wall lists the tile, nothing changes.
    /// </summary>
    public void ClearPossibleDoorCoordinates(Vector2 doorCoordinates)
    {
        for (int i = 0; i < customRoom.wallList.Count; i++)
        {
            if (customRoom.wallList[i].possibleDoorCoordinates.Contains(doorCoordinates))
            {
                // Other tiles equal to 3 on this wall become 11 before the door is written, so the
                // new door tile is not overwritten.
                for (int j = 0; j < customRoom.wallList[i].wallCoordinates.Count; j++)
                {
                    if (roomArray[(int)customRoom.wallList[i].wallCoordinates[j].x, (int)customRoom.wallList[i].wallCoordinates[j].y] == 3)
                    {
                        roomArray[(int)customRoom.wallList[i].wallCoordinates[j].x, (int)customRoom.wallList[i].wallCoordinates[j].y] = 11;
                    }
                }
                roomArray[(int)doorCoordinates.x, (int)doorCoordinates.y] = 3;
                // Clearing the list stops this wall from taking a second door.
                customRoom.wallList[i].possibleDoorCoordinates.Clear();
            }
        }
    }
    /// <summary>
    /// Add connection with a door on given local coordinates
    /// </summary>
    public void CreateConnectedRoom(Vector2 coordinates)
    {
        // Unlike AddRoomConnection, this skips the global dungeon mark and the enterCount change.
        // It also applies to every room type and leaves connectedRoomBlueprint null.
        var sendCoordinates = coordinates;
        coordinates.x += offset.y;                                                   //DijkstrasMap offset != Custom room offset
        coordinates.y += offset.x;
        ClearPossibleDoorCoordinates(sendCoordinates);
        connectedRooms.Add(new ConnectedRoom(coordinates, this, sendCoordinates));
        return;
    }

    /// <summary>
    /// Check if there is connection with specified RoomBlueprint
    /// </summary>
    public bool CheckRoomConnection(RoomBlueprint blueprint)
    {
        // Compares references. Connections with a null blueprint never match a non-null argument.
        foreach (var item in connectedRooms)
        {
            if (item.connectedRoomBlueprint == blueprint)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Return Vector2 colliding with valid wall
    /// </summary>
    /// <param name="coordinates">In world coordinates system expressed - when functions is called, coodinates are recalculated internally to match local coordinate system</param>
    public Vector2 GetValidWallForDoor(Vector2 coordinates)
    {
        // Converts world to local with swapped axes, matching the addition used elsewhere.
        coordinates.x -= offset.y;
        coordinates.y -= offset.x;
        List<Vector2> list = null;
        for (int i = 0; i < customRoom.wallList.Count; i++)
        {
            if (customRoom.wallList[i].possibleDoorCoordinates.Contains(coordinates))
            {
                // If several walls list the tile, the last matching wall wins.
                list = customRoom.wallList[i].possibleDoorCoordinates;
            }
        }
        if(list != null)
        {
            // Picks a random candidate; the max bound is exclusive. The result is in local
            // coordinates.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        // No wall lists the tile, so the converted local input is returned.
        return coordinates;
    }
}
