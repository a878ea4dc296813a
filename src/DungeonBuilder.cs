/*
 * Builds a 55 by 55 integer dungeon map from room layouts loaded as JSON resources, then turns it
 * into rooms, geometry and a pathfinding collision map, and stores the map in the save data. Start
 * either restores a saved map or runs generation: GenerateDungeon() sets the tile-set materials,
 * then NewRoomGenerator picks, places and links rooms through GenerateDungeon(int), builds Room
 * objects, geometry and collision, checks door reachability and raises stairs. Placement and
 * corridor routing share the dungeon array, the roomBlueprints list and
 * PathController.collisionMap. They switch room floors between blocked and free so corridor paths
 * go around rooms. Any step that cannot finish throws DungeonGeneratorException, which Start
 * catches to clear the save entry and run itself again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using UnityEngine.UI;
/// <summary>
/// Class is responsible for generation of dungeon. Selects room from spesified directory,
/// places them in random order and generates map for player and characters.
/// </summary>
public class DungeonBuilder : MonoBehaviour
{
    /// <summary>
    /// Cell values of the dungeon map and the room grids: each is the room-data code of the same
    /// tile (GeometryEnums WallForDoor, Floor, СoridorFloor, Enter, Stair, prop, Wall, CoridorWall,
    /// SimpleDoor, Brazier), so AshPileScript's wall 10 and floor 1 read the same map. Void is a door
    /// place left unused: it blocks corridors and becomes wall (empty cells, 0, stay open).
    /// </summary>
    public enum TileType
    {
        /// <summary>
        /// During generation Void, Unwalkable and Corridor_Outline cells block corridor pathfinding
        /// (see UpdateCollisionAroundWalls); afterwards DungeonGeometryUpdate rewrites
        /// Corridor_Outline and Void to Unwalkable in every blueprint grid.
        /// </summary>
        Void = 11,
        Walkable = 1,
        /// <summary>
        /// Corridor cells come only from TranslateListToArray, which marks each step of a routed
        /// door-to-door path; DungeonGeometryUpdate later rewrites them to Walkable.
        /// </summary>
        Corridor = 2,
        /// <summary>
        /// Enter cells, and the empty cells next to them, are freed in the collision map by
        /// UpdateCollisionAroundEnters so corridor paths can start and end at doors.
        /// </summary>
        Enter = 3,
        stairs = 5,
        loot = 6,
        Unwalkable = 10,
        /// <summary>
        /// Corridor_Outline is written on empty cells around corridor cells, so a corridor gets
        /// walls and later corridors keep clear of it.
        /// </summary>
        Corridor_Outline = 12,
        door = 150,
        /// <summary>
        /// SetLightInRoom writes this code into a floor grid at tiles at least 7 cells apart.
        /// </summary>
        Brazier = 170
    }

    #region variables

    /// <summary>
    /// Number of rooms requested per level; Start overwrites it with a random value before
    /// generation.
    /// </summary>
    private int maxRoomCount = 10;
    /// <summary>
    /// Longest corridor path accepted by GetValidEnterIndex; ConnectTwoPartsOfRooms allows 13 + 13
    /// / 2 = 19 cells, with integer division.
    /// </summary>
    private byte maxCorridorLenght = 13;
    /// <summary>
    /// Shortest corridor path accepted by GetValidEnterIndex, counted before the path's last cell
    /// is removed.
    /// </summary>
    private byte minCorridorLenght = 2;
    /// <summary>
    /// Free margin kept at the map edge when rooms are placed, and the reach in cells around each
    /// Enter tile that is freed for corridor routing.
    /// </summary>
    private byte maxCorridorDistanceFromWall = 1;

    private bool playerPlaced = false;
    /// <summary>
    /// Backing value of characterID; being static, it keeps its value across builder instances
    /// until Start resets it.
    /// </summary>
    private static int _characterID = -1;
    private int _roomId = -1;

    private EventGenerator generator;
    private List<RoomBlueprint> roomBlueprints;
    private List<Monster> _allCharacters;
    private List<Props> _props;
    private PropsDropData _dropData;

    /// <summary>
    /// NewRoomGenerator sets this false on Global.dungeonBuilder before each QuestPropRandomizer
    /// call and drops the first pending quest prop only when this instance's value reads true
    /// afterwards.
    /// </summary>
    public bool removeQuestPropFromList;

    /// <summary>
    /// Filled once by FindWallPositions and returned unchanged on later calls.
    /// </summary>
    private List<Vector3> wallPositions;

    /// <summary>
    /// Grid of TileType codes, first index row and second index column; FillDungeonMap copies
    /// blueprint grids into it and Start stores the finished grid in the save data.
    /// </summary>
    public int[,] dungeon
    {
        get;
        set;
    }

    /// <summary>
    /// Id's are used in Unity for saving and reloading the game.
    /// </summary>
    private int roomId
    {
        set
        {
            _roomId = value;
        }
        get
        {
            // Each read advances the counter before returning it, so after Start sets 1 the first
            // read returns 2 and the next returns 3.
            _roomId++;
            return _roomId;
        }
    }

    /// <summary>
    /// Gets count of all characters excluding player from all room blueprints combined. Total data.
    /// </summary>
    private int getCharacterCountFromBlueprints
    {
        get
        {
            // Counts every non-zero cell of each blueprint's character grid whose code is not in
            // Player.playerEnums; a grid holding one player code and two monster codes adds 2.
            int result = 0;
            for (int k = 0; k < roomBlueprints.Count; k++)
            {
                int id;
                int[,] myArray = roomBlueprints[k].customRoom.characterArray;
                int rows = myArray.GetLength(0);
                int cols = myArray.GetLength(1);
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        id = myArray[i, j];
                        if (id != 0 && !Player.playerEnums.Contains((CharactersEnums)id))
                            result++;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Generator Character ID's every time call for the variale. Uses static method, so it is advised to call it only
    /// when generator the map or spawning an character in dungeon as savefiles uses this value to reset the data.
    /// </summary>
    public static int characterID
    {
        set
        {
            _characterID = value;
        }
        get
        {
            // Reading advances the counter, so after Start sets 0 the first read returns 1, and
            // any read, even one whose value is not used, consumes a number.
            _characterID++;
            return _characterID;
        }
    }

    public List<Monster> allMonsters
    {
        get
        {
            // Monsters are deserialized from every text asset under Characters/Monsters on the
            // first access only; later calls return the same list and the same Monster objects.
            if (_allCharacters == null)
            {
                _allCharacters = new List<Monster>();
                TextAsset[] json = Resources.LoadAll<TextAsset>("Characters/Monsters/");
                for (int i = 0; i < json.Length; i++)
                {
                    _allCharacters.Add(SaveManager.inst.Deserialize<CharacterContainer>(json[i]).LoadCharacter(new Monster(), false) as Monster);
                }
            }
            return _allCharacters;
        }
    }

    public List<Props> props
    {
        get
        {
            if (_props == null)
            {
                // Built once from the enum values in declaration order; the first value is removed
                // and the rest are cached for later calls.
                List<Props> props = new List<Props>((Props[])Enum.GetValues(typeof(Props)));
                props.RemoveAt(0); //None
                _props = props;
            }
            return _props;
        }
    }

    public PropsDropData propsDropData
    {
        get
        {
            // The drop table is read from the Rooms/PropsDropData asset the first time propData is
            // found null and kept afterwards.
            if (_dropData.propData == null)
            {
                _dropData.propData = new List<PropData>(SaveManager.inst.Deserialize<PropData[]>(Resources.Load<TextAsset>("Rooms/PropsDropData")));
            }
            return _dropData;
        }
    }

    #endregion

    #region methods

    /// <summary>
    /// Constant string with path to load dungeon rooms of the certain type.
    /// </summary>
    private static readonly string getPrisonRoomPath = "Rooms/Prison";
    /// <summary>
    /// Each path names a Resources folder; GetAllValidRooms loads every text asset in it as a
    /// CustomRoom and GenerateRoom picks one of them at random.
    /// </summary>
    private static readonly string getCommonRoomsPath = "Rooms/CommonRooms";
    private static readonly string getRoomsEnterPath = "Rooms/Enterance";
    private static readonly string getRoomsExitPath = "Rooms/Exit";
    private static readonly string getBossRoomsPath = "Rooms/BossRooms";
    private static readonly string getTutorialRoomsPath = "Rooms/TutorialRooms";
    private static readonly string getBossEnterPath = "Rooms/BossEnter";
    private static readonly string getBossExitPath = "Rooms/BossExit";

    /// <summary>
    /// DungeonGeneratorException cathced - dungeon generation is failed. Regenerate the dungeon.
    /// Executes every time just before scene is loaded.
    /// </summary>
    private void Start()
    {
        // Random.Range with int arguments excludes the upper bound, so 9 to 13 rooms are
        // requested.
        maxRoomCount = UnityEngine.Random.Range(9, 14);

        // Enable input blocker, dungeon started.
        InputBlocker.inst.blockEnable = true;
        Global.player.enteredDungeon = false;

        //Variables preset
        dungeon = new int[55,55];
        // Resetting both counters restarts numbering on every generation attempt, including the
        // reruns after a failed attempt.
        roomId = 1;
        characterID = 0;
        // A new array has every cell false, which the rest of this class treats as free; true
        // marks a blocked cell.
        PathController.collisionMap = new bool[dungeon.GetLength(0), dungeon.GetLength(1)];
        //Destroy all characters
        for (int i = 0; i < Global.dungeonController.characters.Count; i--, i++)
        {
            // The header's i--, i++ leaves i at 0, so each pass takes the first remaining
            // character while Remove shrinks the list, and the loop ends when the list is empty.
            Character character = Global.dungeonController.characters[i];
            // Enable back 3d chip
            character.chip.GetComponent<MeshRenderer>().enabled = true;
            // The character leaves its room and the controller list and its collision cells are
            // freed before its GameObject is destroyed immediately, so a new map does not inherit
            // blocked cells.
            character.room.characters.Remove(character);
            Global.dungeonController.characters.Remove(character);
            PathController.ChangeCollisionMapTileState(new CollisionElement(character.location, false, character.gridSize));
            DestroyImmediate(character.gameObject);
        }
		for(int i = 0; i < Global.dungeonController.rooms.Count; i++)
			Global.dungeonController.rooms[i].DestroyRoom();
		// Rooms are destroyed first and both lists are cleared so generation starts with no rooms
		// or characters registered.
		Global.dungeonController.rooms.Clear();
		Global.dungeonController.characters.Clear();
		//Level generation
		if (SaveManager.inst.initialSave.dungeonData == null || Global.reset || (SaveManager.inst.initialSave.dungeonData != null && (SaveManager.inst.initialSave.dungeonData.dungeonMap == null || SaveManager.inst.initialSave.selectedPlayer != SaveManager.inst.initialSave.dungeonData.selectedPlayer || SaveManager.inst.initialSave.dungeonData.level != Global.GetCurrentLevelIndex)))
		{
			// A new map is built when there is no saved dungeon, a reset was asked for, or the
			// saved map is missing or was built for another selected player or another level;
			// otherwise the else branch restores the saved dungeon.
			SaveManager.inst.initialSave.dungeonData = new DungeonDataContainer();
			try
			{
                GenerateDungeon();

                // The generated grid is stored together with the player and level it was built
                // for, which is what the check above compares on the next Start.
                SaveManager.inst.initialSave.dungeonData.dungeonMap = dungeon;
				SaveManager.inst.initialSave.dungeonData.selectedPlayer = SaveManager.inst.initialSave.selectedPlayer;
				SaveManager.inst.initialSave.dungeonData.level = Global.GetCurrentLevelIndex;
				// RevealFirstRoom runs only on a reset and clears Global.reset itself.
				if (Global.reset) RevealFirstRoom();
				Global.player.timeElapsed = 0;
				Global.player.enemiesDefeated = 0;
				Global.player.crystalDefeated = 0;
				Global.player.overallEnemiesCount = 0;
				// Counts every character that is neither the Player nor marked Captured; this
				// total feeds the level 1 limit below.
				for (int i = 0; i < Global.dungeonController.characters.Count; i++) 
					if (!(Global.dungeonController.characters[i] is Player) && !Global.dungeonController.characters[i].characterStatus.Contains(CharacterStatus.Captured)) 
						Global.player.overallEnemiesCount++;

                // Exception cathcer.
                if (Global.GetCurrentLevelIndex == 1 && Global.player.overallEnemiesCount > 3)
                {
                    // On level 1 a map with more than three such enemies is rejected: with
                    // overallEnemiesCount 4 the exception below reaches the catch and a new map is
                    // generated.
                    Debug.LogWarning("Error in DungeonBuilder.cs, Start() method");
                    throw new DungeonGeneratorException();
                }
		    }
		    catch(DungeonGeneratorException)
		    {
		        // Clearing the save entry makes the recursive Start take the generation branch
		        // again; the return keeps this failed call from running the rest of the method.
		        SaveManager.inst.initialSave.dungeonData = null;
		        this.Start();
		        return;
		    }
			Global.player.treasureLooted = 0;
			// The treasure total is the number of LootObjectScript instances present in the scene
			// after generation.
			Global.player.overallTreasureCount = FindObjectsOfType<LootObjectScript>().Length;
		}
		else 
		{
			// Restoring a saved dungeon skips generation, so input is unblocked here and the
			// player is marked as inside the dungeon; a generated level leaves both as set at the
			// top of Start.
			SaveManager.inst.initialSave.LoadData();
            InputBlocker.inst.blockEnable = false;
			Global.player.enteredDungeon = true;
		}
		Global.gamePaused = false;
		Global.dungeonEvent.status = EventStatus.Initialized;
        Monstropedia.inst.NewDungeonStarted();
        // FixCollisionHoles runs when DungeonLoaded is raised; only a Start call that reaches this
        // line subscribes it, since failed attempts return earlier.
        Global.dungeonController.DungeonLoaded += FixCollisionHoles;
    }

    /// <summary>
    /// Scene prefabs are positioned by physics tolerance and some positions are ignored. 
    /// Therefore fix set all values in collision map to unwalkable ones after geometry is set.
    /// </summary>
    public void FixCollisionHoles()
    {
        // All unwalkable positions are gathered once, before the grid scan compares against them.
        List<Vector3> unWalkables = FindUnwalkablePositions();

        for (int i = 0; i < dungeon.GetLength(0); i++)
        {
            for (int j = 0; j < dungeon.GetLength(1); j++)
            {
                // Cell (i, j) matches world position (-i, 0, j); for example cell (3, 7) is
                // compared with (-3, 0, 7).
                Vector3 texture = new Vector3(-i, 0, j);
                // Only cells still free are checked, and a cell holding a stair stays free even
                // when an unwalkable object rounds to its position.
                if (PathController.collisionMap[i, j] == false && !HasObjectInPosition<StairScript>(texture))
                {
                    foreach (Vector3 notWalkable in unWalkables)
                    {
                        if (notWalkable == texture)
                        {
                            // One matching object is enough to block the cell, so the search stops
                            // at the first match.
                            PathController.collisionMap[i, j] = true;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets all unwalkable (simple geometrical ones) objects rounded positions.
    /// </summary>
    private List<Vector3> FindUnwalkablePositions()
    {
        // Each child of GeometryLevel is expected to hold a Movable transform; GetChild order
        // decides the order of the result.
        var geometryLevel = transform.Find("GeometryLevel");
        var result = new List<Vector3>();
        for (int i = 0; i < geometryLevel.childCount; i++)
        {
            var mover = geometryLevel.GetChild(i).Find("Movable");
            var wall = mover.FindDeepChildByTag("Wall");
            // An object with a Wall-tagged descendant is always counted; otherwise its first
            // direct-child collider decides, and no collider, a FloorScript or a SpikeTrap on it
            // means the object is skipped.
            if (wall == null)
            {
                Collider collider = GetColliderInChildren(mover);
                if (!collider)
                    continue;
                FloorScript floor = collider.GetComponent<FloorScript>();
                if (floor)
                    continue;
                SpikeTrap spikes = collider.GetComponent<SpikeTrap>();
                if (spikes)
                    continue;
            }
            // The Movable's own position is rounded per axis, so only objects whose rounded y is 0
            // can match the y = 0 positions built in FixCollisionHoles.
            result.Add(new Vector3(Mathf.Round(mover.position.x), Mathf.Round(mover.position.y), Mathf.Round(mover.position.z)));
        }
        return result;
    }

    /// <summary>
    /// Gets child collider from unattached parent.
    /// </summary>
    private Collider GetColliderInChildren(Transform parent)
    {
        // Only direct children are checked, in order; the first child carrying a Collider is
        // returned and deeper descendants are ignored.
        for (int i = 0; i < parent.childCount; i++)
        {
            Collider collider = parent.GetChild(i).GetComponent<Collider>();
            if (collider)
                return collider;
        }
        return null;
    }

    /// <summary>
    /// Checks if there's an object with T type in the spesific tile. To exclude false positive the box size is x0.4 of the tile.
    /// </summary>
    public bool HasObjectInPosition<T>(Vector3 position)
    {
        // Half extents of 0.4 give a 0.8-unit box centred on the tile, so on the 1-unit grid small
        // colliders on neighbouring tiles are not reached.
        Vector3 halfExtents = new Vector3(0.4f, 0.4f, 0.4f);
        Collider[] hitColliders = Physics.OverlapBox(position, halfExtents);
        // GetComponent<T> is called on each collider's own GameObject, so a T attached only to a
        // parent or child of that object does not count.
        foreach (Collider collider in hitColliders)
            if (collider.GetComponent<T>() != null)
                return true;
        return false;
    }

    /// <summary>
    /// When level is regenerated it reveals the room, containing at least one door, that apears first.
    /// </summary>
    public void RevealFirstRoom()
    {
        // The flag is cleared before the search, so the reveal is tried once per reset even when
        // no room qualifies.
        Global.reset = false;
        foreach (var room in Global.dungeonController.rooms)
        {
            // Only the first unrevealed room containing the player is handled; the method returns
            // after it whether or not a door was found.
            if (room.characters.Contains(Global.player) && !room.roomRevealed)
            {
                for (int i = 0; i < room.interactableEntities.Count; i++)
                {
                    // A door is recognised by its InteractableEntityType name containing "Door",
                    // so every door type qualifies.
                    if (Enum.GetName(typeof(InteractableEntityType), room.interactableEntities[i].entityType).Contains("Door"))
                    {
                        if (!room.roomRevealed) Global.dungeonController.RoomRevial(room, Global.player, true);
                        else room.CombineMesh();
                        break;
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Gets count of all floor 2D array values -> 1;
    /// </summary>
    /// <param name="array"></param>
    private int GetFloorCount(int[,] array)
    {
        // Only cells equal to 1 (Walkable) are counted; walls, props, corridors and empty cells
        // are not.
        int count = 0, el = 0;
        int[,] myArray = array;
        int rows = myArray.GetLength(0);
        int cols = myArray.GetLength(1);
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                el = myArray[i, j];
                if (el == 1) count++;
            }
        }
        return count;
    }

    /// <summary>
    /// returns list of floor tiles that are at least maxDistance away from all given braziers
    /// </summary>
    /// <param name="array"></param>
    /// <param name="maxDistance"></param>
    private List<Vector2> GetValidFloorTiles(int[,] array, List<Vector2> brazierCoords, int maxDistance)
    {
        List<Vector2> coords = new List<Vector2>();
        for (int i = 0; i < array.GetLength(0); i++)
        {
            for (int j = 0; j < array.GetLength(1); j++)
            {
                // Only Walkable cells are candidates; a cell is kept when CheckItemsInGrid finds
                // it far enough from every brazier placed so far, so every floor cell qualifies
                // while the list is empty.
                if (array[i, j] == 1)
                {
                    if (CheckItemsInGrid(new Vector2(i, j), brazierCoords, maxDistance))
                        coords.Add(new Vector2(i, j));
                }
            }
        }
        return coords;
    }

    /// <summary>
    /// When room is generated as static light source prefab (f.e. Prison room, brazers), the method generates the furthest spots
    /// in the room, furthest from other light sources in accordance to a room size.
    /// </summary>
    /// <param name="floor"></param>
    private int[,] SetLightInRoom(int[,] floor)
    {
        List<Vector2> coords = null;
        int floorCount = GetFloorCount(floor);
        // One light per 45 floor cells plus one: 44 floor cells give 1 light, 100 give 100 / 45 +
        // 1 = 3.
        int lightCount = floorCount / 45 + 1;
        List<Vector2> brazierCoordinates = new List<Vector2>();
        int exception_timeout = 20;
        // While lights remain the loop runs; once lightCount is 0 it runs again only while timeout
        // remains, and then a room with exactly one valid tile gets one more brazier while any
        // other case breaks.
        while (lightCount > 0 || (exception_timeout > 0 && lightCount == 0))
        {
            coords = null;
            // The grid is scanned again on each pass, because the new brazier is no longer floor
            // and also rules out nearby tiles.
            coords = GetValidFloorTiles(floor, brazierCoordinates, 7);
            if (coords.Count == 1)
            {
                Vector2 coord = coords[0];
                floor[(int)coord.x, (int)coord.y] = (int)TileType.Brazier;
                brazierCoordinates.Add(coord);
                lightCount--;
            }
            else if (coords.Count > 1 && lightCount > 0)
            {
                // With several candidates the tile is chosen at random; with exactly one it is
                // taken directly by the branch above.
                int index = UnityEngine.Random.Range(0, coords.Count);
                Vector2 coord = coords[index];
                floor[(int)coord.x, (int)coord.y] = (int)TileType.Brazier;
                brazierCoordinates.Add(coord);
                lightCount--;
            }
            else
            {
                break;
            }
            exception_timeout--;
        }
        // The timeout reaches 0 only after 20 placements, so a room that needs 20 or more lights,
        // about 855 or more floor cells, causes a regeneration.
        if (exception_timeout <= 0)
        {
            Debug.LogWarning("Error in DungeonBuilder.cs, SetLightInRoom() method");
            throw new DungeonGeneratorException();
        }
        return floor;
    }

    /// <summary>
    /// Function checks the distance of the vec in 2D grid to all other coordinates.
    /// If no distance is smaller than maxDistance, the method returns true, 
    /// otherwise returns false.
    /// </summary>
    /// <param name="coordinate"></param>
    /// <param name="coordinates"></param>
    /// <param name="maxDistance"></param>
    private bool CheckItemsInGrid(Vector2 coordinate, List<Vector2> coordinates, int maxDistance)
    {
        for (int i = 0; i < coordinates.Count; i++)
        {
            // Distance is Euclidean in grid cells and equal distances pass: (0, 0) against (0, 7)
            // gives 7, which is not below 7, so the tile is accepted.
            float distance = Vector2.Distance(coordinate, coordinates[i]);
            if (distance < maxDistance)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Room generator. Generates room blueprints, randomizes their characters, entities and quest props,
    /// creates rooms, generates geometry, fills collision map, checks that doors of the rooms are
    /// connected and finally sets the stairs.
    /// </summary>
    private void NewRoomGenerator()
    {
        // The list must exist before GenerateDungeon(int) fills it with room blueprints and
        // corridor blueprints.
        roomBlueprints = new List<RoomBlueprint>();
        // Destroy all rooms
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
            Global.dungeonController.rooms[i].DestroyRoom();
        Global.dungeonController.rooms.Clear();
        // Generate rooms
        GenerateDungeon(maxRoomCount);
        // Map entities
        List<Props> quests = null;
        // Quest props are taken from the first condition of the current dungeon event; without a
        // prop list no quest placement runs.
        if (Global.dungeonEvent.GetConditions[0].propName != null)
        {
            quests = new List<Props>(Global.dungeonEvent.GetConditions[0].propName.ToArray());
        }
        // Every blueprint gets its characters randomized before any blueprint gets interactable
        // entities, and each blueprint is copied onto the dungeon map after its entity pass.
        for (int i = 0; i < roomBlueprints.Count; i++)
        {
            roomBlueprints[i].customRoom.CharacterEntityRandomizer();
        }
        for (int i = 0; i < roomBlueprints.Count; i++)
        {
            roomBlueprints[i].customRoom.InteractableEntityRandomizer();
            // When the first pass leaves propGCount at 0, InteractableEntityRandomizer is called
            // once more.
            if (roomBlueprints[i].customRoom.propGCount == 0)
            {
                roomBlueprints[i].customRoom.InteractableEntityRandomizer();
            }
            FillDungeonMap(roomBlueprints[i].roomArray, roomBlueprints[i].offset);
        }
        // Passes over the blueprints repeat until every quest prop is placed; each call offers
        // only the first pending prop, and the list shrinks only when removeQuestPropFromList
        // reads true.
        while (quests != null)
        {
            for (int i = 0; i < roomBlueprints.Count; i++)
            {
                // Boss rooms and blueprints with id 0 or 1 never receive quest props.
                if (!roomBlueprints[i].isBossRoom && roomBlueprints[i].id > 1)
                {
                    Global.dungeonBuilder.removeQuestPropFromList = false;
                    roomBlueprints[i].customRoom.QuestPropRandomizer(quests[0]);
                    if (removeQuestPropFromList) quests.Remove(quests[0]);
                }
                if (quests.Count == 0)
                {
                    quests = null;
                    break;
                }
            }
        }
        // Exception cathcer
        do
        {
            // The developer counter drops by one on each pass; while it stays positive the room
            // and character counts of this attempt are recorded and Start runs again, and once it
            // runs out with records present, GetData is called on them, roomData is cleared and
            // the attempt is rejected.
            DeveloperScript.instance.currentGenerationCount--;
            if (DeveloperScript.instance.currentGenerationCount > 0)
            {
                DeveloperScript.instance.roomData.SetData(roomBlueprints.Count);
                DeveloperScript.instance.characterData.SetData(getCharacterCountFromBlueprints);
                this.Start();
            }
            else if (DeveloperScript.instance.roomData != null)
            {
                DeveloperScript.instance.roomData.GetData();
                DeveloperScript.instance.characterData.GetData();
                DeveloperScript.instance.roomData = null;

                Debug.LogWarning("Error in DungeonBuilder.cs, NewRoomGenerator() method, 1");
                throw new DungeonGeneratorException();
            }
        } while (DeveloperScript.instance.currentGenerationCount > 0);
        // Load data to rooms
        // For every room with stairs this list contains its stairs, with the room's FakeDoor first.
        List<List<BaseEntity>> callbackedStairs = new List<List<BaseEntity>>();
        for (int i = 0; i < roomBlueprints.Count; i++)
        {
            // Staircase path generation
            Global.dungeonController.rooms.Add(new Room(roomBlueprints[i]));
            // Rooms whose layout defines stairs have their Stairs entities collected now, because
            // SetStairs needs these objects after geometry and collision exist.
            if (Global.dungeonController.rooms[Global.dungeonController.rooms.Count - 1].blueprint.customRoom.stairs != null)
            {
                Room room = Global.dungeonController.rooms[Global.dungeonController.rooms.Count - 1];
                List<BaseEntity> stairs = new List<BaseEntity>();
                for (int z = 0; z < room.noninteractableEnties.Count; z++)
                {
                    if (room.noninteractableEnties[z].type == NonInteractableEntityType.Stairs)
                    {
                        stairs.Add(room.noninteractableEnties[z]);
                    }
                }
                for (int z = 0; z < room.interactableEntities.Count; z++)
                {
                    if (room.interactableEntities[z].entityType == InteractableEntityType.FakeDoor)
                    {
                        // The FakeDoor is put at index 0 because SetStairs takes the first element
                        // as the door the stairs lead to.
                        stairs.Insert(0, room.interactableEntities[z]);
                        break;
                    }
                }
                callbackedStairs.Add(new List<BaseEntity>());
                callbackedStairs[callbackedStairs.Count - 1].AddRange(stairs);
            }
        }
        // Generate map
        DungeonMap.inst.GenerateGeometry(dungeon);
        // The collision map is refilled with SimpleDoor cells and character cells left free
        // (entityState false), so the door-to-door paths checked below can pass through doors.
        Room[] rooms_bp = Global.dungeonController.rooms.ToArray();
        // Collision map filling
        FillCollisionMap(false);

        // Check for not connected elements
        for (int i = 0; i < rooms_bp.Length; i++)
        {
            // Every ordered pair of distinct Room-type rooms is tested; corridors are skipped.
            for (int j = 0; j < rooms_bp.Length; j++)
            {
                if (i != j && rooms_bp[i].roomType == RoomType.Room && rooms_bp[j].roomType == RoomType.Room)
                {
                    for (int k = 0; k < rooms_bp[i].interactableEntities.Count; k++)
                    {
                        // Each SimpleDoor of room i other than FakeDoor and PrisonDoor types must
                        // reach every door of room j with the same entity type; a single missing
                        // path means the level is generated again.
                        if (rooms_bp[i].interactableEntities[k] is SimpleDoor && !rooms_bp[i].interactableEntities[k].entityType.EqualsOne(InteractableEntityType.FakeDoor, InteractableEntityType.PrisonDoor))
                        {
                            for (int l = 0; l < rooms_bp[j].interactableEntities.Count; l++)
                            {
                                if (rooms_bp[j].interactableEntities[l].entityType == rooms_bp[i].interactableEntities[k].entityType)
                                {
                                    List<UnityEngine.Vector2> check = PathController.FindPath(rooms_bp[i].interactableEntities[k].location, rooms_bp[j].interactableEntities[l].location, null);
                                    if (check == null)
                                    {
                                        Debug.LogWarning("Error in DungeonBuilder.cs, NewRoomGenerator() method, 2");
                                        throw new DungeonGeneratorException();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // After the check, doors and characters are blocked again, giving the collision map used
        // during play.
        FillCollisionMap(true);

        // To make it look normal, pass all callbacked creation of stairs.
        for (int h = 0; h < callbackedStairs.Count; h++)
        {
            SetStairs(callbackedStairs[h]);
        }
    }

    /// <summary>
    /// Sets the Y position of stair and scale of it, so that they look linear both in gameplay and Unity editor.
    /// </summary>
    /// <param name="stairs"></param>
    private void SetStairs(List<BaseEntity> stairs)
    {
        // A null or empty list is ignored.
        if (stairs == null || stairs.Count == 0)
            return;
        // First item is always an interactable chest or FakeDoor.
        InteractableEntity door = (InteractableEntity)stairs[0];
        // The first element is taken out as the target door, so the rest must be stairs; the
        // removal also changes the list passed in by the caller.
        stairs.RemoveAt(0);
        // Calculate the longest posible path
        List<Vector2> longestPath = new List<Vector2>();
        for (int i = 0; i < stairs.Count; i++)
        {
            // A stair counts only when StairPosition returns a path; the stair plus its path
            // replaces the best so far when longer, so paths of 2 and 4 cells give lengths 3 and 5
            // and the second wins.
            if (PathController.StairPosition(stairs[i].position, door.position) != null)
            {
                if (PathController.StairPosition(stairs[i].position, door.position).Count + 1 > longestPath.Count)
                {
                    longestPath = new List<Vector2>();
                    longestPath.Add(stairs[i].location);
                    longestPath.AddRange(PathController.StairPosition(stairs[i].position, door.position));
                }
            }
        }
        // And lengthen the longest path.
        List<BaseEntity> lengthenedStairs = new List<BaseEntity>();
        for (int i = 0; i < longestPath.Count; i++)
        {
            // Stairs are gathered in path order, and any stair whose location is not on the
            // longest path is left out of the height pass.
            for (int j = 0; j < stairs.Count; j++)
            {
                if (longestPath[i] == stairs[j].location)
                {
                    lengthenedStairs.Add(stairs[j]);
                    break;
                }
            }
        }
        // The path list starts at the chosen stair, so after Reverse that stair is last and gets
        // the greatest height.
        lengthenedStairs.Reverse();
        stairs = lengthenedStairs;
        // Set Positions of stairs
        float Y_Value = stairs.Count > 1 ? 0.75f / (stairs.Count - 1) : 0f;
        // Heights rise evenly from 0 to 0.75: with 4 stairs the step is 0.75 / 3 = 0.25, giving 0,
        // 0.25, 0.5 and 0.75; a single stair gets step 0 and stays at height 0.
        Vector3 vec3 = Vector3.zero;
        for (int i = 0; i < stairs.Count; i++)
        {
            vec3 = stairs[i].movable.transform.position;
            vec3.y = Y_Value * i;
            stairs[i].movable.transform.position = vec3;
            // The new height is written both to the movable transform and to the StairScript
            // inside the stair object.
            stairs[i].gameObject.GetComponentInChildren<StairScript>().position = vec3;
            Transform[] transforms = stairs[i].movable.GetComponentsInChildren<Transform>();
            foreach (Transform transform in transforms)
            {
                if (transform.name == "FloorWalls")
                {
                    vec3 = transform.localScale;
                    // The FloorWalls depth is one step plus the stair's height plus half a step;
                    // for the third of four stairs that is 0.25 + 0.5 + 0.125 = 0.875.
                    vec3.z = Y_Value + stairs[i].movable.transform.position.y + Y_Value / 2;
                    transform.localScale = vec3;
                    stairs[i].gameObject.GetComponentInChildren<StairScript>().scale = vec3;
                    break;
                }
            }
        }
        // The door is put back at the front of the local list.
        stairs.Insert(0, door);
    }

    /// <summary>
    /// Method for generating dungeon map, whiach comes in hand with room meshes.
    /// </summary>
    /// <param name="roomNumber"></param>
    private void GenerateDungeon(int roomNumber)
    {
        ActionBar.inst.UpdateEffects();
        ActionBar.inst.UpdateActionCount();
        // Room enums
        roomBlueprints.Clear();
        // Ids count up from 0 in the order blueprints are added below, before shuffling; corridor
        // blueprints later take the previous last id plus one.
        byte roomBlueprintID = 0;
        ConditionType condition = Global.dungeonEvent.currentCondition.condition.condition;
        // Tutorial condition, load all tutorial rooms.
        if (condition.EqualsOne(ConditionType.Tutorial))
        {
            // A tutorial level uses every tutorial room, and setting roomNumber to 0 adds no
            // further rooms.
            TextAsset[] tutorialRooms = Resources.LoadAll<TextAsset>(getTutorialRoomsPath);
            for (int i = 0; i < tutorialRooms.Length; i++)
            {
                roomBlueprints.Add(new RoomBlueprint(SaveManager.inst.Deserialize<CustomRoom>(tutorialRooms[i])));
                roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
                ++roomBlueprintID;
            }
            roomNumber = 0;
        }
        // Defeat boss condition, load boss room.
        else if (condition.Equals(ConditionType.DefeatBoss))
        {
            // A DefeatBoss level starts with one boss room, the only blueprint marked isBossRoom.
            roomBlueprints.Add(GenerateRoom(getBossRoomsPath));
            roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
            roomBlueprints[roomBlueprints.Count - 1].isBossRoom = true;
            ++roomBlueprintID;
            --roomNumber;
        }
        // Rescue prisoners condition, load prison cell room.
        else if (condition.EqualsOne(ConditionType.RescueNPC))
        {
            roomBlueprints.Add(GenerateRoom(getPrisonRoomPath));
            roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
            ++roomBlueprintID;
            --roomNumber;
        }
        // Levels with captured players get a prison room
        if (Global.gameLevels[Global.GetCurrentLevelIndex - 1].capturedPlayers.Length > 0 && !condition.EqualsOne(ConditionType.RescueNPC) && !condition.EqualsOne(ConditionType.Tutorial))
        {
            // A level with captured players gets a prison room, unless it is a tutorial or the
            // RescueNPC branch has already added one.
            roomBlueprints.Add(GenerateRoom(getPrisonRoomPath));
            roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
            ++roomBlueprintID;
            --roomNumber;
        }
        //Other rooms.
        if (roomNumber > 0)
        {
            // Boss levels add an entrance and an exit room and then stop, whatever count remains.
            if (condition.Equals(ConditionType.DefeatBoss))
            {
                roomBlueprints.Add(GenerateRoom(getBossEnterPath));
                roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
                ++roomBlueprintID;
                --roomNumber;
                // Boss exit room
                roomBlueprints.Add(GenerateRoom(getBossExitPath));
                roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
                ++roomBlueprintID;
                --roomNumber;
                roomNumber = 0;
            }
            else
            {
                // Generate pridifined position rooms
                roomBlueprints.Add(GenerateRoom(getRoomsEnterPath));
                roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
                ++roomBlueprintID;
                --roomNumber;
                roomBlueprints.Add(GenerateRoom(getRoomsExitPath));
                roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
                ++roomBlueprintID;
                --roomNumber;
                // Generate all other rooms
                for (byte i = 0; i < roomNumber; i++)
                {
                    // Common rooms fill what is left: with 10 requested on a RescueNPC level the
                    // prison leaves 9, entrance and exit leave 7, and 7 common rooms bring the
                    // total to 10.
                    roomBlueprints.Add(GenerateRoom(getCommonRoomsPath));
                    roomBlueprints[roomBlueprints.Count - 1].id = roomBlueprintID;
                    ++roomBlueprintID;
                }
            }
        }
        // Shuffling decides which blueprint PlaceRooms puts first, at the map centre.
        roomBlueprints.Shuffle();
        PlaceRooms();
        SetRoomEnters();
        // Rooms are first drawn with their floors blocked, so corridors routed by
        // GetValidEnterIndex go around rooms and enter them only through freed Enter cells.
        MapUpdate(true);
        // Each Room-type blueprint with at least one enter is linked to its chosen unconnected
        // room; corridor blueprints appended meanwhile are skipped by the type check.
        for (int i = 0; i < roomBlueprints.Count; i++)
        {
            if (roomBlueprints[i].enterCount > 0 && roomBlueprints[i].roomType == RoomType.Room)
                GetValidEnterIndex(roomBlueprints[i]);
        }
        // With floors free again, CheckRoomConnection can find paths through rooms and corridors.
        MapUpdate(false);
        if (!CheckRoomConnection())
            ConnectRooms();
        // Runs last, after every corridor blueprint exists.
        DungeonGeometryUpdate();
    }

    /// <summary>
    /// Method for updationg tile types in the map. Needed while loading walls and entities in the game and for 
    /// pathfinding in particular.
    /// </summary>
    private void DungeonGeometryUpdate()
    {
        foreach (var bp in this.roomBlueprints)
        {
            for (int i = 0; i < bp.roomArray.GetLength(0); i++)
            {
                for (int j = 0; j < bp.roomArray.GetLength(1); j++)
                {
                    // Only blueprint grids are rewritten here; the dungeon array keeps the old
                    // codes until FillDungeonMap copies the grids again.
                    if (bp.roomArray[i, j] == (int)TileType.Corridor_Outline || bp.roomArray[i, j] == (int)TileType.Void)
                        bp.roomArray[i, j] = (int)TileType.Unwalkable;
                    else if (bp.roomArray[i, j] == (int)TileType.Corridor)
                        bp.roomArray[i, j] = (int)TileType.Walkable;
                }
            }
        }
    }

    /// <summary>
    /// Connect non connected parts of level. Used so that there wouldn't be no dead ends.
    /// </summary>
    private void ConnectRooms()
    {
        List<List<RoomBlueprint>> specialList = new List<List<RoomBlueprint>>();
        // Rooms are redrawn with floors blocked before grouping so the corridors added next are
        // routed around them.
        MapUpdate(true);
        // Groups are taken from connectedBlueprints lists: the first blueprint's list is always
        // added, later Room-type blueprints only when no group contains them yet.
        for (int i = 0; i < roomBlueprints.Count; i++)
            if (specialList.Count == 0 || (!CheckListOfListContent(specialList, roomBlueprints[i]) && roomBlueprints[i].roomType == RoomType.Room))
                specialList.Add(roomBlueprints[i].connectedBlueprints);

        // Corridors are added only when more than one separate group exists.
        if (specialList.Count > 1)
            ConnectTwoPartsOfRooms(specialList);
    }

    /// <summary>
    /// Connects non connected room areas with corridor.
    /// </summary>
    /// <param name="list"></param>
    private void ConnectTwoPartsOfRooms(List<List<RoomBlueprint>> list)
    {
        while (list.Count > 1)
        {
            // Each pass links group 0 to the closest free door place in any other group, using the
            // door places of the first member of each group.
            List<Vector2> firstRoomBlueprintCoordinates = list[0][0].GetConnectedBlueprintsWorldDoorCoordinates;
            List<Vector2> combinedValidCoordinates = new List<Vector2>();
            for (int i = 1; i < list.Count; i++)
            {
                combinedValidCoordinates.AddRange(list[i][0].GetConnectedBlueprintsWorldDoorCoordinates);
            }
            if (list.Count > 1)
            {
                // A group with no free door places cannot be linked, so the level is generated
                // again.
                if (firstRoomBlueprintCoordinates.Count == 0 || combinedValidCoordinates.Count == 0)
                {
                    Debug.LogWarning("Error in DungeonBuilder.cs, ConnectTwoPartsOfRooms() method, 1");
                    throw new DungeonGeneratorException();
                }
            }
            Vector2[] result = GetClosestPoints(firstRoomBlueprintCoordinates, combinedValidCoordinates);
            RoomBlueprint blueprintSource = null;
            RoomBlueprint blueprintTarget = null;
            try
            {
                // Any failure while finding blueprints or adding doors, such as GetBlueprint
                // returning null for an unmatched point, becomes a regeneration through the catch
                // below.
                blueprintSource = GetBlueprint(result[0]);
                blueprintTarget = GetBlueprint(result[1]);
                result[0] = blueprintSource.GetValidWallForDoor(result[0]);
                result[1] = blueprintTarget.GetValidWallForDoor(result[1]);
                result[0] = blueprintSource.AddRoomConnnection(result[0], blueprintTarget);
                result[1] = blueprintTarget.AddRoomConnnection(result[1], blueprintSource);
            }
            catch (Exception)
            {
                Debug.LogWarning("Error in DungeonBuilder.cs, ConnectTwoPartsOfRooms() method, 2");
                throw new DungeonGeneratorException();
            }
            // Freeing the enters again lets the new doors' cells be endpoints of the path.
            UpdateCollisionAroundEnters();
            List<Vector2> path = PathController.FindPath(result[0], result[1], null);
            path = validatePath(path, result, blueprintSource, blueprintTarget);
            // With maxCorridorLenght 13 the accepted limit is 19 cells; longer or missing paths
            // restart generation.
            if (path == null || path.Count > (maxCorridorLenght + maxCorridorLenght / 2)) // if path is larger than one and a half corridor, is means, that there's error with the pathfind.
            {
                Debug.LogWarning("Error in DungeonBuilder.cs, ConnectTwoPartsOfRooms() method, 3");
                throw new DungeonGeneratorException();
            }
            // The last path cell is dropped before the path is stored on both new connections and
            // drawn as a corridor.
            path.RemoveAt(path.Count - 1);
            blueprintSource.connectedRooms[blueprintSource.connectedRooms.Count - 1].pathToConnectedDoors = path;
            blueprintTarget.connectedRooms[blueprintTarget.connectedRooms.Count - 1].pathToConnectedDoors = path;
            TranslateListToArray(path);

            if (list.Count > 1)
            {
                for (int i = 1; i < list.Count; i++)
                {
                    // Groups containing the target blueprint are merged into group 0, shrinking
                    // the group count toward 1.
                    if (list[i].Contains(blueprintTarget))
                    {
                        list[0].AddRange(list[i]);
                        list.RemoveAt(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// gets the closest points from the two lists.
    /// </summary>
    /// <param name="listOfCoordinatesA"></param>
    /// <param name="listOfCoordinatesB"></param>
    private Vector2[] GetClosestPoints(List<Vector2> listOfCoordinatesA, List<Vector2> listOfCoordinatesB)
    {
        // 666 is larger than any distance on the 55 by 55 map, whose diagonal is about 77.8, so
        // the first qualifying pair is taken; when no pair qualifies both points stay at (0, 0).
        float distance = 666;
        Vector2[] vector = new Vector2[2];
        for (int i = 0; i < listOfCoordinatesA.Count; i++)
        {
            for (int j = 0; j < listOfCoordinatesB.Count; j++)
            {
                // Pairs whose rooms are already linked according to CheckRoomConnection(source,
                // target) are skipped; among equal distances the first pair found is kept.
                if (Vector2.Distance(listOfCoordinatesA[i], listOfCoordinatesB[j]) < distance &&
                    !CheckRoomConnection(GetBlueprint(listOfCoordinatesA[i]), GetBlueprint(listOfCoordinatesB[j])))
                {
                    distance = Vector2.Distance(listOfCoordinatesA[i], listOfCoordinatesB[j]);
                    vector[0] = listOfCoordinatesA[i];
                    vector[1] = listOfCoordinatesB[j];
                }
            }
        }
        return vector;
    }

    // Returns corresponding blueprint from 2d vector array index
    private RoomBlueprint GetBlueprint(Vector2 coordinates)
    {
        // The first blueprint in list order whose door places include the point is returned; null
        // when none does.
        foreach (RoomBlueprint blueprint in roomBlueprints)
        {
            if (blueprint.GetAllValidWorldCoordinatesForDoor.Contains(coordinates))
                return blueprint;
        }
        return null;
    }

    /// <summary>
    /// Check if the object is in one of the items of the list
    /// </summary>
    /// <param name="list"></param>
    /// <param name="obj"></param>
    private bool CheckListOfListContent<T>(List<List<T>> list, T obj)
    {
        for (int j = 0; j < list.Count; j++)
            if (list[j].Contains(obj))
                return true;
        return false;
    }

    /// <summary>
    /// Fills the dungeon map and updates the collision map around rooms.
    /// </summary>
    /// <param name="unwalkableRoom"></param>
    private void MapUpdate(bool unwalkableRoom)
    {
        // Blueprints are copied in list order, so a later blueprint's non-zero cell overwrites an
        // earlier one at the same place.
        for (int i = 0; i < roomBlueprints.Count; i++)
            FillDungeonMap(roomBlueprints[i].roomArray, roomBlueprints[i].offset);
        SetCollisionAroundRooms(unwalkableRoom);
    }

    /// <summary>
    /// Enters need to be connected with other rooms.
    /// </summary>
    private void SetCollisionAroundRooms(bool unwalkableRoom)
    {
        UpdateCollisionAroundWalls(unwalkableRoom);
        UpdateCollisionAroundEnters();
    }

    private void UpdateCollisionAroundEnters()
    {
        // Each Enter cell is freed, and so is each empty cell up to maxCorridorDistanceFromWall
        // away along the four axes; with the value 1 a door frees itself and up to four adjacent
        // empty cells.
        for (int x = 0; x < dungeon.GetLength(0); x++)
        {
            for (int y = 0; y < dungeon.GetLength(1); y++)
            {
                if (dungeon[x, y] == (int)TileType.Enter)
                {
                    PathController.collisionMap[x, y] = false;

                    for (int i = 1; i <= maxCorridorDistanceFromWall; i++)
                    {
                        if (x + i < dungeon.GetLength(0))
                            if (dungeon[x + i, y] == 0)
                                PathController.collisionMap[x + i, y] = false;
                        if (y + i < dungeon.GetLength(1))
                            if (dungeon[x, y + i] == 0)
                                PathController.collisionMap[x, y + i] = false;
                        if (x - i >= 0)
                            if (dungeon[x - i, y] == 0)
                                PathController.collisionMap[x - i, y] = false;
                        if (y - i >= 0)
                            if (dungeon[x, y - i] == 0)
                                PathController.collisionMap[x, y - i] = false;
                    }
                }
            }
        }
    }

    private void UpdateCollisionAroundWalls(bool unwalkableRoom)
    {
        // The scan skips a border of maxCorridorDistanceFromWall cells, so map-edge cells keep
        // their state here.
        for (int x = maxCorridorDistanceFromWall; x < dungeon.GetLength(0) - maxCorridorDistanceFromWall; x++)
        {
            for (int y = maxCorridorDistanceFromWall; y < dungeon.GetLength(1) - maxCorridorDistanceFromWall; y++)
            {
                if (dungeon[x, y] == (int)TileType.Corridor_Outline || dungeon[x, y] == (int)TileType.Unwalkable || dungeon[x, y] == (int)TileType.Void)
                {
                    // Wall-like cells are always blocked.
                    PathController.collisionMap[x, y] = true;
                    for (int i = 1; i < maxCorridorDistanceFromWall; i++)
                    {
                        if (x + i < dungeon.GetLength(0))
                            if (dungeon[x + i, y] == 0)
                                PathController.collisionMap[x + i, y] = true;
                        if (y + i < dungeon.GetLength(1))
                            if (dungeon[x, y + i] == 0)
                                PathController.collisionMap[x, y + i] = true;
                        if (x - i >= 0)
                            if (dungeon[x - i, y] == 0)
                                PathController.collisionMap[x - i, y] = true;
                        if (y - i >= 0)
                            if (dungeon[x, y - i] == 0)
                                PathController.collisionMap[x, y - i] = true;
                        if (x + i < dungeon.GetLength(0) && y + i < dungeon.GetLength(1))
                            if (dungeon[x + i, y + i] == 0)
                                PathController.collisionMap[x + i, y + i] = true;
                        if (x - i >= 0 && y + i < dungeon.GetLength(1))
                            if (dungeon[x - i, y + i] == 0)
                                PathController.collisionMap[x - i, y + i] = true;
                        if (x - i >= 0 && y - i >= 0)
                            if (dungeon[x - i, y - i] == 0)
                                PathController.collisionMap[x - i, y - i] = true;
                        if (x + i < dungeon.GetLength(0) && y - i >= 0)
                            if (dungeon[x + i, y - i] == 0)
                                PathController.collisionMap[x + i, y - i] = true;
                    }
                }
                else if (dungeon[x, y] == (int)TileType.Walkable)
                {
                    // Room floor follows unwalkableRoom, blocked while corridors are routed and
                    // free for connection checks; corridor cells are always free, and any other
                    // code keeps its current state.
                    PathController.collisionMap[x, y] = unwalkableRoom;
                }
                else if (dungeon[x, y] == (int)TileType.Corridor)
                {
                    PathController.collisionMap[x, y] = false;
                }
            }
        }
    }

    private void TranslateListToArray(List<Vector2> list)
    {
        // Starting min at 666 and max at zero works because path coordinates lie inside the 55 by
        // 55 map.
        Vector2 min = new Vector2(666, 666);
        Vector2 max = Vector2.zero;

        foreach (Vector2 v in list)
        {
            if (min.x > v.x)
            {
                min.x = v.x;
            }
            if (max.x < v.x)
            {
                max.x = v.x;
            }
            if (min.y > v.y)
            {
                min.y = v.y;
            }
            if (max.y < v.y)
            {
                max.y = v.y;
            }
        }

        Vector2 d = max - min;
        // The local array spans the path's bounding box plus one cell on each side: a path (10,5),
        // (11,5), (12,5) has d = (2, 0) and gives a 5 by 3 array with corridor cells at [1..3, 1].
        int[,] arr = new int[(int)d.x + 3, (int)d.y + 3];

        byte x = 0;
        byte y = 0;
        for (int i = 0; i < list.Count; i++)
        {
            x = (byte)(list[i].x - min.x);
            y = (byte)(list[i].y - min.y);
            arr[x + 1, y + 1] = (int)TileType.Corridor;
        }
        // After this step local index (0, 0) stands for map cell min - 1; in the example min
        // becomes (9, 4).
        min.x--;
        min.y--;

        for (int i = 0; i < arr.GetLength(0); i++)
        {
            for (int k = 0; k < arr.GetLength(1); k++)
            {
                if (arr[i, k] == 0)
                {
                    // Outline goes only on cells empty in both the local array and the dungeon
                    // map, so existing room walls and other corridors stay as they are.
                    if (!CheckGeometryValue(new Vector2(min.x + i, min.y + k)))
                    {
                        if ((i + 1 < arr.GetLength(0) && arr[i + 1, k] == (int)TileType.Corridor)
                           || (k + 1 < arr.GetLength(1) && arr[i, k + 1] == (int)TileType.Corridor)
                           || (i - 1 >= 0 && arr[i - 1, k] == (int)TileType.Corridor)
                           || (k - 1 >= 0 && arr[i, k - 1] == (int)TileType.Corridor)
                           || (i + 1 < arr.GetLength(0) && k + 1 < arr.GetLength(1) && arr[i + 1, k + 1] == (int)TileType.Corridor)
                           || (i + 1 < arr.GetLength(0) && k - 1 >= 0 && arr[i + 1, k - 1] == (int)TileType.Corridor)
                           || (i - 1 >= 0 && k + 1 < arr.GetLength(1) && arr[i - 1, k + 1] == (int)TileType.Corridor)
                           || (i - 1 >= 0 && k - 1 >= 0 && arr[i - 1, k - 1] == (int)TileType.Corridor)
                           )
                        {
                            arr[i, k] = (int)TileType.Corridor_Outline;
                        }
                    }
                }
            }
        }
        // Path x is the map row, so the offset is built as (min.y, min.x) for FillDungeonMap,
        // which adds offset.y to rows: local [1, 1] lands on map cell (10, 5) in the example.
        roomBlueprints.Add(new RoomBlueprint(arr, new Vector2(min.y, min.x), RoomType.Coridor, list));
        // The corridor takes the previous last blueprint's id plus one.
        roomBlueprints[roomBlueprints.Count - 1].id = (byte)(roomBlueprints[roomBlueprints.Count - 2].id + 1);
        // Redrawing at once blocks this corridor's outline, so the next corridor is routed around
        // it.
        MapUpdate(true);
    }

    // true - all ok, false - doors are not connected. if the porperty returns false dungeon generation will be cancelled and retryed once again.
    private bool CheckRoomConnection()
    {
        // For each ordered pair of distinct Room-type blueprints a path between their passable
        // tiles is sought; the pair is linked both ways when a path exists and they were not
        // linked yet, otherwise result becomes false.
        List<Vector2> path = new List<Vector2>();
        bool result = true;
        for (int i = 0; i < roomBlueprints.Count; i++)
        {
            for (int j = 0; j < roomBlueprints.Count; j++)
            {
                if (roomBlueprints[i] != roomBlueprints[j] && roomBlueprints[i].roomType == RoomType.Room && roomBlueprints[j].roomType == RoomType.Room)
                {
                    path = PathController.FindPath(roomBlueprints[i].GetPassableTile, roomBlueprints[j].GetPassableTile, null);
                    if (!roomBlueprints[i].connectedBlueprints.Contains(roomBlueprints[j]) && path != null)
                    {
                        roomBlueprints[i].connectedBlueprints.Add(roomBlueprints[j]);
                        roomBlueprints[j].connectedBlueprints.Add(roomBlueprints[i]);
                    }
                    else
                        result = false;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns true at once if any of source's connections leads to target; for any other
    /// connection it returns true when target's connectedBlueprints contains source; with no
    /// connections it returns false.
    /// </summary>
    private bool CheckRoomConnection(RoomBlueprint source, RoomBlueprint target)
    {
        // check through room connected blueprints.
        for (int i = 0; i < source.connectedRooms.Count; i++)
        {
            if (source.connectedRooms[i].connectedRoomBlueprint != target)
            {
                for (int j = 0; j < target.connectedBlueprints.Count; j++)
                {
                    if (target.connectedBlueprints[j] == source)
                        return true;
                }
            }
            else
                return true;
        }
        return false;
    }

    private bool CheckForOtherConnections(Vector2 position)
    {
        foreach (RoomBlueprint blueprints in roomBlueprints)
        {
            foreach (ConnectedRoom connected in blueprints.connectedRooms)
            {
                for (int j = 0; j < connected.pathToConnectedDoors.Count; j++)
                {
                    // A distance of at most 1 matches the cell itself and its four axis
                    // neighbours; diagonal cells, at about 1.41, do not match.
                    if (Vector2.Distance(position, connected.pathToConnectedDoors[j]) <= 1)
                        return true;
                }
            }
        }
        return false;
    }

    private bool CheckGeometryValue(Vector2 vec)
    {
        // A corridor on the map's edge would put its outline off the map: the level is generated again.
        if (vec.x < 0 || vec.y < 0 || vec.x >= dungeon.GetLength(0) || vec.y >= dungeon.GetLength(1))
        {
            Debug.LogWarning("Error in DungeonBuilder.cs, CheckGeometryValue() method");
            throw new DungeonGeneratorException();
        }
        // Any non-zero code counts as occupied.
        if (dungeon[(int)vec.x, (int)vec.y] != 0)
            return true;
        return false;
    }

    // Generates random room, based on directory
    private RoomBlueprint GenerateRoom(string path)
    {
        try
        {
            List<CustomRoom> rooms = GetAllValidRooms(path);
            CustomRoom room = new CustomRoom();
            // Random.Range with int bounds excludes rooms.Count, so each valid layout is equally
            // likely.
            room = rooms[UnityEngine.Random.Range(0, rooms.Count)];
            return new RoomBlueprint(room);
        }
        catch (Exception)
        {
            List<CustomRoom> rooms = GetAllValidRooms(path);
            CustomRoom room = new CustomRoom();
            room = rooms[UnityEngine.Random.Range(0, rooms.Count)];
            return new RoomBlueprint(room);
        }
    }

    /// <summary>
    /// Load all valid rooms to a List container at spesified path.
    /// </summary>
    private List<CustomRoom> GetAllValidRooms(string path)
    {
        TextAsset[] jsons = Resources.LoadAll<TextAsset>(path);
        List<CustomRoom> customRooms = new List<CustomRoom>();
        for (int i = 0; i < jsons.Length; i++)
        {
            customRooms.Add(SaveManager.inst.Deserialize<CustomRoom>(jsons[i]));
            // The asset name is stored on the deserialized layout.
            customRooms[customRooms.Count - 1].fileName = jsons[i].name;
        }
        List<CustomRoom> validRooms = new List<CustomRoom>();
        for (int i = 0; i < customRooms.Count; i++)
        {
            // Layouts failing CheckRoomLevel are left out; when none pass the list is empty.
            if (customRooms[i].CheckRoomLevel())
            {
                CustomRoom room = new CustomRoom();
                room = customRooms[i];
                validRooms.Add(room);
            }
        }
        return validRooms;
    }

    /// <summary>
    /// Fills the list of nearest rooms of each room, sorted by the distance between room centers.
    /// The first item (the room itself) is removed.
    /// </summary>
    private void SetRoomEnters()
    {
        for (int i = 0; i < roomBlueprints.Count; i++)
        {
            for (int j = 0; j < roomBlueprints.Count; j++)
            {
                // Each list also includes the room itself at distance 0 from its own centre.
                roomBlueprints[i].nearestRooms.Add(new NearestRoom(roomBlueprints[j], Vector2.Distance(roomBlueprints[j].roomRect.center, roomBlueprints[i].roomRect.center)));
            }
            roomBlueprints[i].nearestRooms.Sort((NearestRoom x, NearestRoom y) => { return x.distance.CompareTo(y.distance); });
            // After the ascending sort the room itself, at distance 0, comes first and is removed.
            roomBlueprints[i].nearestRooms.RemoveAt(0);
        }
    }

    /// <summary>
    /// Finds the closest door positions between the room and other not yet connected rooms,
    /// picks one of them, adds the connection to both rooms and places the corridor path
    /// to the dungeon map. Throws if no valid path is found.
    /// </summary>
    /// <param name="blueprint"></param>
    private void GetValidEnterIndex(RoomBlueprint blueprint)
    {
        Triplet<List<Vector2[]>, List<float>, List<int>> valuesIndex = new Triplet<List<Vector2[]>, List<float>, List<int>>(new List<Vector2[]>(), new List<float>(), new List<int>());
        // f holds this room's door places and f1 those of each candidate room.
        List<Vector2> f = blueprint.GetAllValidWorldCoordinatesForDoor;
        List<Vector2> f1 = new List<Vector2>();
        float distance = float.MaxValue;
        List<Vector2[]> coord = new List<Vector2[]>();
        for (byte i = 0; i < roomBlueprints.Count; i++)
        {
            // Candidates are other Room-type blueprints not already connected to this one.
            if (blueprint != roomBlueprints[i] && roomBlueprints[i].roomType == RoomType.Room && !CheckRoomConnection(blueprint, roomBlueprints[i]))
            {
                f1 = roomBlueprints[i].GetAllValidWorldCoordinatesForDoor;
                for (int j = 0; j < f.Count; j++)
                {
                    for (int f0 = 0; f0 < f1.Count; f0++)
                    {
                        // A pair is recorded only when closer than every pair recorded before, so
                        // distanceList strictly decreases and its last entry is the closest pair
                        // over all candidate rooms.
                        if (Vector2.Distance(f[j], f1[f0]) < distance)
                        {
                            distance = Vector2.Distance(f[j], f1[f0]);
                            valuesIndex.distanceList.Add(distance);
                            valuesIndex.coorinateList.Add(new Vector2[2] { f[j], f1[f0] });
                            valuesIndex.indexList.Add(i);
                        }
                    }
                }
            }
        }
        /*
         * Breaks the loop if the previous closest door is 2 x larger than the current index. 
         * Break index if greater than previous index.
         * Not working in some cases (especially room biome maps) as this index sometimes needs to be 
         * the same -> no break; -> leave room with one connection.
        */
        int rndmMarker = 0;
        // Walking back from the closest entry, the first entry at least twice as far marks a cut;
        // a random entry after the cut is taken, excluding the closest when others lie between:
        // distances 10, 6, 4, 3 cut at 6 and pick index 2, distance 4. With no cut index 0 is
        // used.
        int current = valuesIndex.distanceList.Count - 1;
        for (int i = current - 1; i >= 0; i--)
        {
            if ((valuesIndex.distanceList[current] * 2) <= valuesIndex.distanceList[i])
            {
                int tmp_index = current - (i + 1);
                if (tmp_index > 0)
                    rndmMarker = UnityEngine.Random.Range(i + 1, current);
                else
                    rndmMarker = UnityEngine.Random.Range(i + 1, current + 1);
                break;
            }
        }
        Vector2[] coordinates = null;
        try
        {
            // If no pair was recorded, index 0 does not exist and the catch turns that into a
            // regeneration.
            coordinates = valuesIndex.coorinateList[rndmMarker];
        }
        catch (Exception)
        {
            Debug.LogWarning("Error in DungeonBuilder.cs, GetValidEnterIndex() method, 1");
            throw new DungeonGeneratorException();
        }
        RoomBlueprint targetBlueprint = roomBlueprints[valuesIndex.indexList[rndmMarker]];
        // Both points are moved to valid wall cells for doors before the connection is added to
        // both blueprints.
        coordinates[0] = blueprint.GetValidWallForDoor(coordinates[0]);
        coordinates[1] = targetBlueprint.GetValidWallForDoor(coordinates[1]);
        coordinates[0] = blueprint.AddRoomConnnection(coordinates[0], targetBlueprint);
        coordinates[1] = targetBlueprint.AddRoomConnnection(coordinates[1], blueprint);
        // Enters are freed again so the new doors can be path endpoints.
        UpdateCollisionAroundEnters();
        List<Vector2> path = PathController.FindPath(coordinates[0], coordinates[1], null);
        path = validatePath(path, coordinates, blueprint, targetBlueprint);
        // Paths longer than 13 or shorter than 2 cells restart generation.
        if (path == null || path.Count > maxCorridorLenght || path.Count < minCorridorLenght)
        {
            Debug.LogWarning("Error in DungeonBuilder.cs, GetValidEnterIndex() method, 2");
            throw new DungeonGeneratorException();
        }
        // The last path cell is dropped before the path is stored on both connections and drawn as
        // a corridor.
        path.RemoveAt(path.Count - 1);
        blueprint.connectedRooms[blueprint.connectedRooms.Count - 1].pathToConnectedDoors = path;
        targetBlueprint.connectedRooms[targetBlueprint.connectedRooms.Count - 1].pathToConnectedDoors = path;
        TranslateListToArray(path);
    }

    /// <summary>
    /// Path validation, if the first and the last coords of the list are in bounds 1 to door coords.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="coordinates"></param>
    /// <param name="blueprint1"></param>
    /// <param name="blueprint2"></param>
    /// <returns></returns>
    private List<Vector2> validatePath(List<Vector2> list, Vector2[] coordinates, RoomBlueprint blueprint1, RoomBlueprint blueprint2)
    {
        // Both ends must lie within distance 1 of the door points, which means the door cell or an
        // axis neighbour; a null path throws as well.
        if (list != null &&
            Vector2.Distance(list[0], coordinates[0]) <= 1 && Vector2.Distance(list[list.Count - 1], coordinates[1]) <= 1)
        {
            return list;
        }
        Debug.LogWarning("Error in DungeonBuilder.cs, validatePath() method");
        throw new DungeonGeneratorException();
    }

    private Vector2 getRandomPointInCircle(float radius)
    {
        // Adding two uniform values and folding the sum above 1 back gives a radius factor that
        // peaks at 1, spreading points evenly over the disc's area.
        float t = 2f * Mathf.PI * UnityEngine.Random.Range(0f, 1f);
        float u = UnityEngine.Random.Range(0f, 1f) + UnityEngine.Random.Range(0f, 1f);
        float r = u > 1 ? 2 - u : u;
        // Absolute values and truncation to int give non-negative whole coordinates within radius.
        int x = (int)Mathf.Abs(radius * r * Mathf.Cos(t));
        int y = (int)Mathf.Abs(radius * r * Mathf.Sin(t));
        return new Vector2(x, y);
    }

    /// <summary>
    /// Places the first room in the center of the map (or at its predefined position). For every other room
    /// all positions that don't overlap placed rooms are collected and the one closest to a random placed room
    /// is taken. If no position is found, dungeon generation is rerun.
    /// </summary>
    private void PlaceRooms()
    {
        Rect rect = new Rect();
        // The first room's corner goes at the middle cell, (27, 27) on the 55 by 55 map, unless
        // its layout gives a predefined position.
        int column = dungeon.GetLength(1) / 2;
        int row = dungeon.GetLength(0) / 2;
        roomBlueprints[0].offset = roomBlueprints[0].customRoom.predefinedPosition != Vector2.zero ? roomBlueprints[0].customRoom.predefinedPosition
                                                                                                  : new Vector2(column, row);
        roomBlueprints[0].roomRect = new Rect(roomBlueprints[0].offset, roomBlueprints[0].GetArraySize);
        List<Rect> roomRects = new List<Rect>();
        roomRects.Add(roomBlueprints[0].roomRect);
        Vector2 roomPosition = Vector2.zero;
        List<Rect> xRooms = new List<Rect>();
        bool isOverlap;
        for (int i = 1; i < roomBlueprints.Count; i++)
        {
            // For each later room every corner position leaving maxCorridorDistanceFromWall free
            // at the map edge is tried.
            column = dungeon.GetLength(0) - maxCorridorDistanceFromWall - roomBlueprints[i].roomArray.GetLength(0);
            for (int o = maxCorridorDistanceFromWall; o < column; o++)
            {
                row = dungeon.GetLength(1) - maxCorridorDistanceFromWall - roomBlueprints[i].roomArray.GetLength(1);
                for (int j = maxCorridorDistanceFromWall; j < row; j++)
                {
                    // Rect x is the column and y the row, matching FillDungeonMap's use of
                    // offset.x for the second array index.
                    roomPosition.x = j;
                    roomPosition.y = o;
                    rect = new Rect(roomPosition, roomBlueprints[i].GetArraySize);
                    isOverlap = false;
                    for (int k = 0; k < roomRects.Count; k++)
                    {
                        // In Unity's Rect.Overlaps rectangles that only share an edge do not
                        // overlap, so rooms may be placed side by side.
                        if (roomRects[k].Overlaps(rect))
                        {
                            isOverlap = true;
                            break;
                        }
                    }
                    if (!isOverlap)
                    {
                        xRooms.Add(rect);
                    }
                }
            }
            if (xRooms.Count > 0)
            {
                rect = GetValidRect(xRooms, roomRects);
                // A non-zero predefinedPosition on the layout is used instead of the chosen free
                // spot.
                roomBlueprints[i].offset = roomBlueprints[i].customRoom.predefinedPosition != Vector2.zero ? roomBlueprints[i].customRoom.predefinedPosition
                                                                                                           : rect.position;
                roomBlueprints[i].roomRect = new Rect(roomBlueprints[i].offset, roomBlueprints[i].GetArraySize);
                roomRects.Add(roomBlueprints[i].roomRect);
                xRooms.Clear();
            }
            else
            {
                // No free spot for this room means generation starts over.
                Debug.LogWarning("Error in DungeonBuilder.cs, PlaceRooms() method");
                throw new DungeonGeneratorException();
            }
        }
    }

    private Rect GetValidRect(List<Rect> validList, List<Rect> roomRects)
    {
        // A randomly chosen placed room is the anchor, and the free spot whose centre is closest
        // to it is returned; among equal distances the first is kept.
        Rect rectSource = roomRects[UnityEngine.Random.Range(0, roomRects.Count)];
        float distance = float.MaxValue;
        Rect closest = new Rect();
        for (int i = 0; i < validList.Count; i++)
        {
            float distance_closest = Vector2.Distance(rectSource.center, validList[i].center);
            if (distance > distance_closest)
            {
                distance = distance_closest;
                closest = validList[i];
            }
        }
        return closest;
    }

    private void FillDungeonMap(int[,] array, Vector2 offset)
    {
        int rows = array.GetLength(0);
        int cols = array.GetLength(1);
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                if (array[i, j] != 0)
                {
                    try
                    {
                        // Zero cells are skipped so they never overwrite what other blueprints
                        // wrote; offset.y moves rows and offset.x moves columns.
                        dungeon[i + (int)offset.y, j + (int)offset.x] = array[i, j];
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Exception caught at DungeonBuilder.cs while dilling dungeon map: " + e.Message);
                        dungeon[i + (int)offset.y, j + (int)offset.x] = array[i, j];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Set material textures for every type of the level.
    /// </summary>
    private void GenerateDungeon()
    {
        Texture[] textures = ResourceManager.textures;
        Material[] mats = new Material[] { ResourceManager.GetObject<Material>("GeometryMaterial"), ResourceManager.GetObject<Material>("GeometryMaterial_Mobile"), ResourceManager.GetObject<Material>("TableTexture") };
        ResourceManager.tileSetTexture = null;
        // Levels 1 to 10 use the first TileSetType, levels 11 to 20 the second, and so on.
        TileSetType type = (TileSetType)((Global.GetCurrentLevelIndex - 1) / 10);
        for (int j = 0; j < mats.Length; j++)
        {
            // Emission is switched off first and switched on again only when a matching emission
            // texture is found.
            mats[j].DisableKeyword("_EMISSION");
            for (int i = 0; i < textures.Length; i++)
            {
                // Materials whose names contain "Geometry" get the TileSet and TileSetEM textures;
                // the table material gets the Table and TableNM textures.
                if (mats[j].name.Contains("Geometry"))
                {
                    if (textures[i].name == type.ToString() + "TileSet") mats[j].mainTexture = textures[i];
                    else if (textures[i].name == type.ToString() + "TileSetEM")
                    {
                        mats[j].EnableKeyword("_EMISSION");
                        mats[j].SetTexture("_EMISSION", textures[i]);
                    }
                }
                else
                {
                    if (textures[i].name == type.ToString() + "Table")
                    {
                        mats[j].mainTexture = textures[i];
                        // The table texture is tiled 5 by 5 for every tile set except Default.
                        if (type != TileSetType.Default) mats[j].mainTextureScale = new Vector2(5, 5);
                        else mats[j].mainTextureScale = Vector2.one;
                    }
                    else if (textures[i].name == type.ToString() + "TableNM")
                    {
                        mats[j].SetTexture("_BumpMap", textures[i]);
                    }
                }
            }
        }
        // Room generation runs only after the materials are set.
        NewRoomGenerator();
    }

    /// <summary>
    /// Collision map is generated after geometry map has benn built. Since all rooms are
    /// counted with all entities, collision map is filled by looping all rooms with entities.
    /// </summary>
    private void FillCollisionMap(bool entityState = true)
    {
        // A fresh map starts with every cell free; only entities and walls listed in the rooms are
        // marked below.
        PathController.collisionMap = new bool[dungeon.GetLength(0), dungeon.GetLength(1)];
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
        {
            // More or less neccessary to calculate character possible position here.
            // Only path to these calculated spots will be able to find a path.
            for (int j = 0; j < Global.dungeonController.rooms[i].characters.Count; j++)
            {
                // Character cells take entityState, covering each character's gridSize.
                PathController.ChangeCollisionMapTileState(new CollisionElement(Global.dungeonController.rooms[i].characters[j].location, entityState, Global.dungeonController.rooms[i].characters[j].gridSize));
            }
            for (int j = 0; j < Global.dungeonController.rooms[i].interactableEntities.Count; j++)
            {
                try
                {
                    // Spike traps are skipped so they stay walkable; SimpleDoor cells take
                    // entityState and every other interactable blocks one cell.
                    if (Global.dungeonController.rooms[i].interactableEntities[j].entityType != InteractableEntityType.SpikeTrap)
                        PathController.ChangeCollisionMapTileState(new CollisionElement(Global.dungeonController.rooms[i].interactableEntities[j].location,
                            Global.dungeonController.rooms[i].interactableEntities[j] is SimpleDoor ? entityState : true, 1));
                }
                catch (Exception)
                {
                    // Any error while marking an entity restarts generation.
                    Debug.LogWarning("Error in DungeonBuilder.cs, FillCollisionMap() method");
                    throw new DungeonGeneratorException();
                }
            }
            // Only walls here, Other noninteractables (instant collision) are not counted.
            for (int j = 0; j < Global.dungeonController.rooms[i].noninteractableEnties.Count; j++)
            {
                // Only Wall entities block among non-interactables.
                if (Global.dungeonController.rooms[i].noninteractableEnties[j].type == NonInteractableEntityType.Wall)
                {
                    PathController.ChangeCollisionMapTileState(new CollisionElement(Global.dungeonController.rooms[i].noninteractableEnties[j].location, true, 1));
                }
            }
        }
    }

    /// <summary>
    /// Method executes only is needed. Basically all objects have not been destroyed in the scene
    /// are static and will never change their positions, therefore save them in collection after all methods have 
    /// been loaded and further the collection needs only to be called.
    /// </summary>
    public List<Vector3> FindWallPositions()
    {
        // After the first call the cached list is returned, and the scene is not scanned again.
        if (wallPositions != null)
            return wallPositions;
        var geometryLevel = transform.Find("GeometryLevel");
        wallPositions = new List<Vector3>();
        for (int i = 0; i < geometryLevel.childCount; i++)
        {
            var mover = geometryLevel.GetChild(i).Find("Movable");
            if (!mover) continue; //In the Editor
            var wall = mover.FindDeepChildByTag("Wall");
            if (wall != null)
            {
                // The Wall-tagged object's own position is rounded, not the Movable's as in
                // FindUnwalkablePositions.
                Vector3 pos = new Vector3(Mathf.Round(wall.position.x), Mathf.Round(wall.position.y), Mathf.Round(wall.position.z));
                wallPositions.Add(pos);
            }
        }
        return wallPositions;
    }

    #endregion
}
