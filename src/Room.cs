/*
 * Builds one dungeon room from integer grids and controls how it is revealed. Each constructor
 * fills the grids, works out tile coordinates (from an offset, or from saved data), then calls
 * BuildRoom. BuildRoom creates geometry, props and characters through Global.dungeonController and
 * writes door, loot and stair tiles into Global.dungeonBuilder.dungeon. The roomRevealed setter
 * marks the whole room revealed at once. LineDropCoroutine instead merges the room's meshes and
 * drops tiles in rings spreading out from a door or the player. Both paths share the entity lists
 * and call RevealConnectedFloor, RevealConnectedDoors and PlayAnimation, whose per-entity
 * isRevealed flags decide whether an animation plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A room keeps its source grids and the entities built from them. noninteractableEnties holds the
/// geometry plus one extra FloorUnderWall entity for every wall tile.
/// </summary>
public class Room {
    public RoomBlueprint blueprint;
    public int roomID;
    /// <summary>
    /// GeometryEnums values indexed [row, column]. BuildRoom skips zero cells.
    /// </summary>
    public int[,] NonInteractableEntitiesArray;
    /// <summary>
    /// Props or GeometryEnums values in the same layout. The character pass reads it with the
    /// character grid's indices, so it must be at least as large as that grid.
    /// </summary>
    public int[,] InteractableEntitiesArray;
    /// <summary>
    /// CharactersEnums values per cell. The data-container constructor leaves this null, so no
    /// characters are built there.
    /// </summary>
    int[,] Characters;
    int[] characterIDs;
    /// <summary>
    /// Grid coordinates per cell: [i, j] holds offset plus (j, i). With offset (10, 4), cell [2, 3]
    /// holds (13, 6).
    /// </summary>
    public Vector2[,] roomTilePosition;
    /// <summary>
    /// Grid position of cell [0, 0]. The data-container constructor never sets it.
    /// </summary>
    Vector2 offset;
    public List<InteractableEntity> interactableEntities;
    public List<NoninteractableEntity> noninteractableEnties;
    /// <summary>
    /// Lazy cache behind floors. It is built on the first read and never rebuilt, so entities added
    /// later are not in it.
    /// </summary>
    private Dictionary<Vector2, NoninteractableEntity> _floors;
    /// <summary>
    /// Keyed by grid location and holding Floor and DrainFloor entities only, so the FloorUnderWall
    /// entities that share a wall's location do not collide. Dictionary.Add throws if two such
    /// floors share a location.
    /// </summary>
    public Dictionary<Vector2, NoninteractableEntity> floors {
        get {
            if (_floors == null) {
                _floors = new Dictionary<Vector2, NoninteractableEntity>();
                for (int i = 0; i < noninteractableEnties.Count; i++) {
                    if (noninteractableEnties[i].type == NonInteractableEntityType.Floor || noninteractableEnties[i].type == NonInteractableEntityType.DrainFloor) {
                        _floors.Add(noninteractableEnties[i].location, noninteractableEnties[i]);
                    }

                }
            }
            return _floors;
        }
    }
    private Dictionary<Vector2, NoninteractableEntity> _walls;
    /// <summary>
    /// Wall entities keyed by location, built once on first read like floors.
    /// </summary>
    public Dictionary<Vector2, NoninteractableEntity> walls {
        get {
            if (_walls == null) {
                _walls = new Dictionary<Vector2, NoninteractableEntity>();
                for (int i = 0; i < noninteractableEnties.Count; i++) {
                    if (noninteractableEnties[i].type == NonInteractableEntityType.Wall) {
                        _walls.Add(noninteractableEnties[i].location, noninteractableEnties[i]);
                    }
                }
            }
            return _walls;
        }
    }
    public List<Character> characters;
    /// <summary>
    /// Floor entities built from Enter cells, in grid order.
    /// </summary>
    public List<BaseEntity> roomEnters;
    public RoomType roomType;
    /// <summary>
    /// Guards CombineMesh so the room's meshes are merged only once.
    /// </summary>
    public bool meshCombined;
    /// <summary>
    /// Backing field. LineDropCoroutine writes it directly to skip the setter's instant reveal, so
    /// tiles can be revealed one ring at a time.
    /// </summary>
    private bool _roomRevealed;
    public List<int> adjacentRooms;

    /// <summary>
    /// Builds from raw grids. roomRevealed is set to false before BuildRoom; with false the setter
    /// only stores the flag.
    /// </summary>
    public Room(int[,] _NonInteractableEntitiesArray, int[,] _InteractableEntitiesArray, int[,] _Characters, Vector2 _offset, RoomType _roomType, int roomID) {
        roomTilePosition = new Vector2[_NonInteractableEntitiesArray.GetLength(0), _NonInteractableEntitiesArray.GetLength(1)];
        interactableEntities = new List<InteractableEntity>();
        noninteractableEnties = new List<NoninteractableEntity>();
        characters = new List<Character>();
        roomEnters = new List<BaseEntity>();
        adjacentRooms = new List<int>();

        this.roomID = roomID;
        NonInteractableEntitiesArray = _NonInteractableEntitiesArray;
        InteractableEntitiesArray = _InteractableEntitiesArray;
        Characters = _Characters;
        offset = _offset;
        roomType = _roomType;
        // Must run before BuildRoom, which reads roomTilePosition for every cell.
        setRoomTilePosition();
        roomRevealed = false;
        meshCombined = false;
        BuildRoom();
    }

    /// <summary>
    /// Builds from a blueprint. The blueprint is kept because BuildRoom reads its id for the
    /// player's room and its isBossRoom flag.
    /// </summary>
    public Room(RoomBlueprint roomBlueprint) {
        blueprint = roomBlueprint;
        roomTilePosition = new Vector2[roomBlueprint.roomArray.GetLength(0), roomBlueprint.roomArray.GetLength(1)];
        interactableEntities = new List<InteractableEntity>();
        noninteractableEnties = new List<NoninteractableEntity>();
        characters = new List<Character>();
        roomEnters = new List<BaseEntity>();
        adjacentRooms = new List<int>();

        meshCombined = false;
        offset = roomBlueprint.offset;
        roomID = roomBlueprint.id;
        NonInteractableEntitiesArray = roomBlueprint.roomArray;
        InteractableEntitiesArray = roomBlueprint.customRoom.entityArray;
        Characters = roomBlueprint.customRoom.characterArray;
        roomType = roomBlueprint.roomType;
        setRoomTilePosition();
        BuildRoom();
        // Runs after BuildRoom, but the value is false, so the setter touches no entity.
        roomRevealed = false;
    }

    /// <summary>
    /// Restores a saved room. Tile positions come from the container, so setRoomTilePosition is not
    /// called, and Characters stays null, so BuildRoom builds no characters.
    /// </summary>
    public Room(RoomDataContainer roomDataContainer) {
        roomTilePosition = roomDataContainer.roomTilePosition;
        interactableEntities = new List<InteractableEntity>();
        noninteractableEnties = new List<NoninteractableEntity>();
        characters = new List<Character>();
        roomEnters = new List<BaseEntity>();
        adjacentRooms = new List<int>();
        meshCombined = false;

        roomID = roomDataContainer.roomID;
        NonInteractableEntitiesArray = roomDataContainer.noninteractableEntiesArray;
        InteractableEntitiesArray = roomDataContainer.interactableEntiesArray;
        roomType = roomDataContainer.roomType;
        // Runs before BuildRoom. Even when the value is true, the setter finds empty entity lists,
        // so only the flag is stored.
        roomRevealed = roomDataContainer.roomRevealed;

        BuildRoom();
    }

    /// <summary>
    /// Setting true marks every geometry tile and prop revealed at once, without drop animations.
    /// Setting false only stores the flag and hides nothing.
    /// </summary>
    public bool roomRevealed {
        get {
            return _roomRevealed;
        }
        set {
            _roomRevealed = value;
            if (_roomRevealed) {
                for (int i = 0; i < noninteractableEnties.Count; i++) {
                    if (!noninteractableEnties[i].isRevealed) {
                        noninteractableEnties[i].isRevealed = true;
                    }
                }
                for (int i = 0; i < interactableEntities.Count; i++) {
                    if (!interactableEntities[i].isRevealed) {
                        interactableEntities[i].isRevealed = true;
                        // A door that has just been marked also triggers its neighbour tiles and
                        // doors through its world position. The floors were already marked by the
                        // loop above, so PlayAnimation takes its already-revealed path for them.
                        if (interactableEntities[i] is SimpleDoor) {
                            RevealConnectedFloor(interactableEntities[i].gameObject.transform.position);
                            RevealConnectedDoors(interactableEntities[i].gameObject.transform.position);
                        }
                    }
                }
                // Reveals any global character whose location equals a location of one of this
                // room's tiles. The cost is tiles times characters.
                for (int j = 0; j < noninteractableEnties.Count; j++) {
                    for (int i = 0; i < Global.dungeonController.characters.Count; i++) {
                        if (noninteractableEnties[j].location == Global.dungeonController.characters[i].location) {
                            Global.dungeonController.characters[i].isRevealed = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Geometry is removed with DestroyImmediate, while props go through Destroy, which waits until
    /// the end of the frame. Each prop's footprint is cleared in the collision map first. The lists
    /// still hold the destroyed entities afterwards.
    /// </summary>
    public void DestroyRoom() {
        for (int i = 0; i < noninteractableEnties.Count; i++) {
            GameObject.DestroyImmediate(noninteractableEnties[i].gameObject);
        }
        for (int i = 0; i < interactableEntities.Count; i++) {
            // Marks the prop's gridSize footprint at its location as free.
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(interactableEntities[i].location, false, interactableEntities[i].gridSize) });
            GameObject.Destroy(interactableEntities[i].gameObject);
        }
    }

    /// <summary>
    /// Animated reveal as a Unity coroutine. A first-time reveal merges meshes, hides this room's
    /// characters, collects nearby walls of unrevealed rooms, then drops tiles ring by ring from
    /// the origin, then drops the player, then touches connected rooms. An already-revealed
    /// corridor only waits 5 seconds. Any other already-revealed room goes straight to the
    /// highlight refresh.
    /// </summary>
    public IEnumerator LineDropCoroutine(BaseEntity door){
        if (!roomRevealed) {
            // Stays false while the reveal runs and is set true again near the end.
            revealEnded = false;

            CombineMesh();
            // Characters are cleared so the ring pass can drop them. PlayAnimation only animates
            // entities that are not yet revealed.
            for (int a = 0; a < characters.Count; a++) {
                characters[a].isRevealed = false;
            }
            _roomRevealed = true;
            // Widens the ActionBarMapView bounds to cover this room's tiles in world x and z. The
            // bounds only ever grow.
            for (int a = 0; a < noninteractableEnties.Count; a++) {
                if (ActionBarMapView.minX > noninteractableEnties[a].gameObject.transform.position.x) ActionBarMapView.minX = noninteractableEnties[a].gameObject.transform.position.x;
                if (ActionBarMapView.maxX < noninteractableEnties[a].gameObject.transform.position.x) ActionBarMapView.maxX = noninteractableEnties[a].gameObject.transform.position.x;
                if (ActionBarMapView.minZ > noninteractableEnties[a].gameObject.transform.position.z) ActionBarMapView.minZ = noninteractableEnties[a].gameObject.transform.position.z;
                if (ActionBarMapView.maxZ < noninteractableEnties[a].gameObject.transform.position.z) ActionBarMapView.maxZ = noninteractableEnties[a].gameObject.transform.position.z;
            }
            int x = 0;
            int y = 0;
            if (door == null) {
                // World x is the negated grid x and world z is the grid y. A player at world (-7,
                // 0, 3) gives tile (7, 3). The casts truncate toward zero.
                x = (int)-Global.player.gameObject.transform.position.x;
                y = (int)Global.player.gameObject.transform.position.z;
            }
            else {
                x = (int)door.location.x;
                y = (int)door.location.y;
            }
            var tile = new Vector2(x, y);
            float distance = 0;
            float aux = 0;
            float dis = 0;

            int greatest_distance = 0;

            List<NoninteractableEntity> vectors = new List<NoninteractableEntity>();
            // Two parallel lists: entry i pairs a neighbour room with the position of the prop
            // found next to this room.
            var connectedRooms = new { connectedRoom = new List<Room>(), connectedDoor = new List<Vector3>() };
            //Obtem as salas que devem ser reveladas.
            for (int i = 0; i < noninteractableEnties.Count; i++) {
                for (int j = 0; j < Global.dungeonController.rooms.Count; j++) {

                    //Gambi para os corredores do meio 
                    if (Global.dungeonController.rooms[j].roomType == RoomType.Coridor && roomType != RoomType.Coridor) {
                        continue;
                    }

                    // Revealed rooms and this room itself are never collected.
                    if (Global.dungeonController.rooms[j].roomRevealed || this == Global.dungeonController.rooms[j]) {
                        continue;
                    }
                    List<BaseEntity> entitys = new List<BaseEntity>();
                    entitys.AddRange(Global.dungeonController.rooms[j].interactableEntities.ToArray());
                    entitys.AddRange(Global.dungeonController.rooms[j].noninteractableEnties.ToArray());
                    for (int h = 0; h < entitys.Count; h++) {
                        // On a unit grid, 1.5 takes in straight and diagonal neighbours (diagonal
                        // is about 1.414) but not tiles two steps away.
                        if (Vector2.Distance(noninteractableEnties[i].location, entitys[h].location) < wallDistance && noninteractableEnties[i].type == NonInteractableEntityType.Floor) {
                            if (entitys[h] is InteractableEntity) {
                                // The same prop can be recorded once for each nearby floor tile,
                                // so the connected-room loop below may repeat for it.
                                connectedRooms.connectedDoor.Add(entitys[h].position);
                                connectedRooms.connectedRoom.Add(Global.dungeonController.rooms[j]);
                            }
                            NoninteractableEntity floorInst = null;
                            // Collects the neighbour room's Wall and FloorUnderWall entities lying
                            // within wallDistance of any Floor of this room. The whole scan
                            // repeats for every match, and the Contains check keeps vectors free
                            // of duplicates.
                            for (int z = 0; z < noninteractableEnties.Count; z++) {
                                var teste = Global.dungeonController.rooms[j].noninteractableEnties.ToArray();
                                for (int w = 0; w < teste.Length; w++) {
                                    if (noninteractableEnties[z].type == NonInteractableEntityType.Floor) {
                                        if (teste[w].type == NonInteractableEntityType.Wall || teste[w].type == NonInteractableEntityType.FloorUnderWall) {
                                            if (Vector2.Distance(noninteractableEnties[z].location, teste[w].location) < wallDistance && !vectors.Contains(teste[w])) {
                                                vectors.Add(teste[w]);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            // Neighbour walls come first, then all of this room's geometry. Every ring checks the
            // whole list.
            vectors.AddRange(noninteractableEnties);
            // Delay between rings. The total ring time is about greatest_distance times this
            // value.
            float timeToNextWave = Global.revealAnimationSpeed;
            // Finds the ring count and handles the origin tile. Only when door is the player does
            // the tile at distance 0 drop here, followed by one wait. No ring below covers
            // distance 0.
            for (int i = 0; i < vectors.Count; i++) {
                var item = vectors[i].location;
                dis = Vector2.Distance(tile, item);

                if (this == Global.dungeonController.rooms[0]) {
                    // For the first room in the dungeon's list, this call repeats once for every
                    // entry in vectors.
                    Global.dungeonController.WaitReveaMethod(this);
                }

                if (dis == 0 && door == Global.player) {
                    PlayAnimation(vectors[i]);
                    yield return new WaitForSeconds(timeToNextWave);
                }
                // greatest_distance becomes floor(dis) + 1 whenever dis exceeds it. For distances
                // 4.2 then 4.9 it becomes 5 and then stays 5, because 4.9 is not greater than 5.
                if (greatest_distance < dis) {
                    greatest_distance = (int)dis + 1;
                }
            }

            // Ring i covers tiles with i < dis <= i*1.05 + 1. Ring 0 covers (0, 1], ring 2 covers
            // (2, 3.1] and ring 3 covers (3, 4.15]. Upper bounds pass the next ring's start, so a
            // tile at 3.05 falls in rings 2 and 3; the second call finds it revealed and plays no
            // drop. With greatest_distance 5, the last ring reaches 5.2.
            for (int i = 0; i < greatest_distance; i++) {
                distance = i;
                aux = i * 1.05f + 1;
                for (int j = 0; j < vectors.Count; j++) {
                    var item = vectors[j].location;
                    dis = Vector2.Distance(tile, item);
                    if (distance < dis && dis <= aux) {
                        PlayAnimation(vectors[j]);
                        if (vectors[j].type == NonInteractableEntityType.Floor || vectors[j].type == NonInteractableEntityType.DrainFloor) {
                            vectors[j].isRevealed = true;
                        }
                        // Props standing on this tile drop with it. Doors also cascade to their
                        // neighbour tiles and doors.
                        for (int a = 0; a < interactableEntities.Count; a++) {
                            if (interactableEntities[a].location == vectors[j].location) {
                                PlayAnimation(interactableEntities[a]);
                                interactableEntities[a].isRevealed = true;
                                if (interactableEntities[a] is SimpleDoor) {
                                    RevealConnectedFloor(interactableEntities[a].gameObject.transform.position);
                                    RevealConnectedDoors(interactableEntities[a].gameObject.transform.position);
                                }
                            }
                        }
                        // Other characters on the tile drop here. The player is skipped here and
                        // dropped after all rings.
                        for (int c = 0; c < Global.dungeonController.characters.Count; c++) {
                            if (Global.dungeonController.characters[c].location == vectors[j].location) {
                                if (Global.dungeonController.characters[c] != Global.player) {
                                    PlayAnimation(Global.dungeonController.characters[c]);
                                    Global.dungeonController.characters[c].isRevealed = true;
                                }
                            }
                        }

                    }


                }
                yield return new WaitForSeconds(timeToNextWave);
            }

            // The player drops last, and the inventory view is refreshed when an inventory exists.
            for (int i = 0; i < characters.Count; i++) {
                if (characters[i] == Global.player) {
                    PlayAnimation(characters[i]);
                    characters[i].isRevealed = true;
                    if (Inventory.inst != null)
                        Inventory.inst.currentView.UpdateItems();
                }
            }

            // Each recorded neighbour room drops its tiles and doors around the recorded position,
            // 0.01 seconds apart. Those rooms keep roomRevealed false.
            for (int i = 0; i < connectedRooms.connectedRoom.Count; i++) {
                yield return new WaitForSeconds(0.01f);
                connectedRooms.connectedRoom[i].RevealConnectedFloor(connectedRooms.connectedDoor[i]);
                yield return new WaitForSeconds(0.01f);
                connectedRooms.connectedRoom[i].RevealConnectedDoors(connectedRooms.connectedDoor[i]);

            }
            // revealEnded turns true after this half second, and the coroutine then runs 4.5 more
            // seconds before finishing.
            yield return new WaitForSeconds(.5f);
            revealEnded = true;

            if (Global.player.inCombat) {
                Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                Global.player.gameObject.GetComponentInChildren<PathHighlight>().UpdateHighlight();
            }
            yield return new WaitForSeconds(4.5f);



        }
        else if (roomType == RoomType.Coridor) {
            yield return new WaitForSeconds(5f);
        }
        // Refreshes the path highlight unless the monster-range highlight is showing.
        if (Global.player.inCombat && !Global.isHighlightMonsterRange) {
            Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
            Global.player.gameObject.GetComponentInChildren<PathHighlight>().UpdateHighlight();
        }
        revealEnded = true;
    }

    /// <summary>
    /// True except during a first-time LineDropCoroutine reveal.
    /// </summary>
    public bool revealEnded = true;
    /// <summary>
    /// Neighbour radius in grid units. It covers the 8 surrounding tiles, since √2 ≈ 1.414 &lt; 1.5
    /// &lt; 2.
    /// </summary>
    float wallDistance = 1.5f;

    /// <summary>
    /// Builds a new list of Stairs geometry on each read.
    /// </summary>
    public List<BaseEntity> GetStairs {
        get {
            List<BaseEntity> stairs = new List<BaseEntity>();
            for (int i = 0; i < noninteractableEnties.Count; i++) {
                if (noninteractableEnties[i].type == NonInteractableEntityType.Stairs) {
                    stairs.Add(noninteractableEnties[i]);
                }
            }
            return stairs;
        }
    }

    /// <summary>
    /// Merges all MeshFilters of this room's geometry into one mesh under the "TableBackground"
    /// object, using GeometryMaterial. vertices[i] lists entity i's vertex indices in the merged
    /// mesh, counted in fs order. If entity 0 has filters of 4 and 24 vertices, it gets 0..27 and
    /// entity 1 starts at 28. These indices assume the merged mesh keeps fs order.
    /// </summary>
    public void CombineMesh() {
        if (!meshCombined) {
            meshCombined = true;
            GameObject parent = GameObject.Find("TableBackground");
            meshCombined = true;
            List<MeshFilter> fs = new List<MeshFilter>();
            List<List<int>> vertices = new List<List<int>>();
            int count = 0;
            int initCount = -1;
            for (int i = 0; i < noninteractableEnties.Count; i++) {
                if (initCount == -1) {
                    initCount = i;
                }
                // Deactivates the ChangeMovementPathTexture child first. GetComponentsInChildren
                // skips inactive objects by default, so that child's mesh stays out of fs.
                if (noninteractableEnties[i].gameObject.GetComponentInChildren<ChangeMovementPathTexture>() != null) {
                    noninteractableEnties[i].gameObject.GetComponentInChildren<ChangeMovementPathTexture>().gameObject.SetActive(false);
                }
                var _fs = noninteractableEnties[i].gameObject.GetComponentsInChildren<MeshFilter>();
                fs.AddRange(_fs);
                vertices.Add(new List<int>());
                for (int k = 0; k < _fs.Length; k++) {
                    for (int j = 0; j < _fs[k].mesh.vertices.Length; j++) {
                        vertices[i].Add(count);
                        count++;
                    }
                }
            }

            CombineInstance[] combine = new CombineInstance[fs.Count];
            for (int i = 0; i < fs.Count; i++) {
                combine[i].mesh = fs[i].sharedMesh;
                combine[i].transform = fs[i].transform.localToWorldMatrix;
            }
            GameObject go = new GameObject();
            go.transform.SetParent(parent.transform);
            go.AddComponent<MeshFilter>();
            var materials = new Material[] { Resources.Load<Material>("Materials/Geometry material/GeometryMaterial") };
            go.AddComponent<MeshRenderer>().sharedMaterials = materials;
            go.GetComponent<MeshFilter>().mesh = new Mesh();
            go.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
            go.GetComponent<MeshFilter>().mesh.Optimize();
            // Each entity with a MoveVertex gets its slice of the merged mesh. Unrevealed ones
            // call SetInitialPosition, which LineDropCoroutine relies on by calling CombineMesh
            // first. Revealed ones set onInitialPosition.
            for (int i = 0; i < noninteractableEnties.Count; i++) {
                var obj = noninteractableEnties[i];
                if (obj.gameObject.GetComponentInChildren<MoveVertex>() != null) {
                    obj.gameObject.GetComponentInChildren<MoveVertex>().SetVertices(go.GetComponent<MeshFilter>().mesh, vertices[i]);
                    if (!roomRevealed && !obj.isRevealed) {
                        obj.gameObject.GetComponentInChildren<MoveVertex>().SetInitialPosition();
                    }
                    else {
                        obj.gameObject.GetComponentInChildren<MoveVertex>().onInitialPosition = true;
                    }
                }
                // Every geometry object is set to height 0.005 whether or not it has a MoveVertex.
                obj.gameObject.transform.position = new Vector3(obj.gameObject.transform.position.x, 0.005f, obj.gameObject.transform.position.z);
            }
        }
    }

    /// <summary>
    /// Drops this room's geometry near a world point. Because &amp;&amp; binds tighter than ||,
    /// non-Floor entities match within 1 unit and Floor entities only within 0.5. A wall at
    /// distance 1 matches, but a floor at distance 1 does not.
    /// </summary>
    public void RevealConnectedFloor(Vector3 floor) {
        float distance = 0f;
        for (int i = 0; i < noninteractableEnties.Count; i++) {
            distance = Vector3.Distance(floor, noninteractableEnties[i].gameObject.transform.position);
            if (distance <= 1f && noninteractableEnties[i].type != NonInteractableEntityType.Floor || distance <= 0.5f) {
                // BuildRoom adds a wall's FloorUnderWall just before the wall. This check drops
                // that floor together with the wall when they share x and z.
                if (i > 0) {
                    if (noninteractableEnties[i - 1].gameObject.transform.position.x == noninteractableEnties[i].gameObject.transform.position.x
                    && noninteractableEnties[i - 1].gameObject.transform.position.z == noninteractableEnties[i].gameObject.transform.position.z) {
                        PlayAnimation(noninteractableEnties[i - 1]);
                    }

                }

                PlayAnimation(noninteractableEnties[i]);
            }
        }

    }

    /// <summary>
    /// Reveal connected doors
    /// </summary>
    /// <param name="door"></param>
    void RevealConnectedDoors(Vector3 door) {
        for (int i = 0; i < interactableEntities.Count; i++) {
            if (System.Enum.GetName(typeof(InteractableEntityType), interactableEntities[i].entityType).Contains("Door")) {
                if (interactableEntities[i].gameObject.transform.position == door) {
                    PlayAnimation(interactableEntities[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when one of this room's geometry objects sits at the given world position,
    /// compared with Unity's approximate Vector3 equality.
    /// </summary>
    public bool FindRoomByTile(Vector3 tile) {
        for (int i = 0; i < noninteractableEnties.Count; i++) {
            if (tile == noninteractableEnties[i].gameObject.transform.position) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first prop at the grid location whose GameObject still compares non-null, so
    /// destroyed props are skipped. Returns null when none matches.
    /// </summary>
    public InteractableEntity FindInteractableEntityByPosition(Vector2 tile) {
        for (int i = 0; i < interactableEntities.Count; i++) {
            if (interactableEntities[i].gameObject != null && tile == interactableEntities[i].location) {
                return interactableEntities[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Plays an entity's drop once and marks it revealed. Unrevealed geometry plays its MoveVertex
    /// animation and then "FloorDrop", or "WallDrop" for walls. If that MoveVertex has a
    /// globalMesh, the entity's own renderers are turned off; otherwise onInitialPosition is set.
    /// Other unrevealed entities pick a clip by kind and turn their renderers on. Already-revealed
    /// entities only update renderer visibility.
    /// </summary>
    void PlayAnimation(BaseEntity entity) {
        if (!entity.isRevealed) {
            if (entity is NoninteractableEntity) {

                if (entity.gameObject.GetComponentInChildren<MoveVertex>() != null) {
                    entity.gameObject.GetComponentInChildren<MoveVertex>().PlayAnimation();
                }
                var a = entity.gameObject.transform.GetComponent<Animation>();
                if (entity is NoninteractableEntity && ((NoninteractableEntity)entity).type != NonInteractableEntityType.Wall)
                    a.Play("FloorDrop");
                else
                    a.Play("WallDrop");
                entity.isRevealed = true;


                if (entity.gameObject.GetComponentInChildren<MoveVertex>() != null && entity.gameObject.GetComponentInChildren<MoveVertex>().globalMesh != null) {
                    var b = entity.gameObject.GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < b.Length; i++) {
                        b[i].GetComponent<Renderer>().enabled = false;
                    }
                }
                else if (entity.gameObject.GetComponentInChildren<MoveVertex>() != null) {
                    entity.gameObject.GetComponentInChildren<MoveVertex>().onInitialPosition = true;
                }
            }
            else {
                var a = entity.gameObject.transform.GetComponent<Animation>();
                if (entity is NoninteractableEntity && ((NoninteractableEntity)entity).type != NonInteractableEntityType.Wall)
                    a.Play("FloorDrop");
                else if (entity == Global.player)
                    a.Play("PlayerDrop");
                else if (entity is Monster && (((Monster)entity).gridSize % 2) == 0)
                    a.Play("PlayerDrop_Size2");
                else if (entity is Monster)
                    a.Play("MonsterDrop");
                else
                    a.Play("WallDrop");
                entity.isRevealed = true;

                EnableMeshRenderer(entity);
            }
        }
        else {
            // For a revealed entity whose MoveVertex is at its initial position and has a
            // globalMesh, each renderer is shown only when its shared material colour is not
            // white.
            if (entity.gameObject.GetComponentInChildren<MoveVertex>() != null) {
                if (entity.gameObject.GetComponentInChildren<MoveVertex>().onInitialPosition) {
                    if (entity.gameObject.GetComponentInChildren<MoveVertex>() != null && entity.gameObject.GetComponentInChildren<MoveVertex>().globalMesh != null) {
                        var b = entity.gameObject.GetComponentsInChildren<MeshRenderer>();
                        for (int i = 0; i < b.Length; i++) {
                            b[i].GetComponent<Renderer>().enabled = b[i].sharedMaterial.color == Color.white ? false : true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns on every child renderer and retags "Chip" children as "HideAtMapView".
    /// </summary>
    void EnableMeshRenderer(BaseEntity entity) {
        var a = entity.gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < a.Length; i++) {
            a[i].GetComponent<Renderer>().enabled = true;
            if (a[i].tag == "Chip") {
                a[i].tag = "HideAtMapView";
            }
        }
    }

    /// <summary>
    /// Row i maps to y = offset.y + i and column j maps to x = offset.x + j. The Vector3 initial
    /// value is replaced by offset straight away.
    /// </summary>
    void setRoomTilePosition() {
        Vector2 pos = new Vector3();
        pos = offset;
        for (int i = 0; i < roomTilePosition.GetLength(0); i++) {
            for (int j = 0; j < roomTilePosition.GetLength(1); j++) {
                roomTilePosition[i, j] = pos;
                pos.x++;

            }
            pos.x = offset.x;
            pos.y++;
        }
    }

    /// <summary>
    /// Three passes run in order: geometry, props, then characters. The boss linking in the
    /// character pass reads interactableEntities from the prop pass. RevealConnectedFloor depends
    /// on each FloorUnderWall being added just before its wall.
    /// </summary>
    void BuildRoom() {
        string entityName;
        Vector3 worldPosition;
        Vector2 localPosition;
        string a;
        for (int i = 0; i < NonInteractableEntitiesArray.GetLength(0); i++) {
            for (int j = 0; j < NonInteractableEntitiesArray.GetLength(1); j++) {
                if (NonInteractableEntitiesArray[i, j] != 0) {
                    entityName = Global.GetEnumName((GeometryEnums)NonInteractableEntitiesArray[i, j]);
                    // World x is the negated grid x and world z is the grid y, matching the
                    // conversion in LineDropCoroutine.
                    worldPosition = new Vector3(-roomTilePosition[i, j].x, 0, roomTilePosition[i, j].y);
                    localPosition = roomTilePosition[i, j];
                    NonInteractableEntityType type;
                    // Enter cells become Floor tiles and are also recorded in roomEnters below.
                    if (NonInteractableEntitiesArray[i, j] == (int)GeometryEnums.Floor || NonInteractableEntitiesArray[i, j] == (int)GeometryEnums.Enter) {
                        type = NonInteractableEntityType.Floor;
                    }
                    else if (NonInteractableEntitiesArray[i, j] == (int)GeometryEnums.DrainFloor) {
                        type = NonInteractableEntityType.DrainFloor;
                    }
                    else if (NonInteractableEntitiesArray[i, j] == (int)GeometryEnums.Stair) {
                        type = NonInteractableEntityType.Stairs;
                        // The dungeon grid is indexed [y, x].
                        Global.dungeonBuilder.dungeon[(int)roomTilePosition[i, j].y, (int)roomTilePosition[i, j].x] = (int)DungeonBuilder.TileType.stairs;
    }
    else {
                        // Any other nonzero geometry value becomes a Wall.
                        type = NonInteractableEntityType.Wall;
                    }
                    NoninteractableEntity noninteractableEntity = null;
                    noninteractableEntity = Global.dungeonController.AssembleNoninteractableEntity(entityName, worldPosition, localPosition, type, this);

                    // Each wall gets a floor underneath of type FloorUnderWall. Its FloorScript
                    // object is moved to layer 0, and the FloorScript, BoxCollider,
                    // HighlightScriptFloor and EntityId are removed. Destroy takes effect at the
                    // end of the frame.
                    if (type == NonInteractableEntityType.Wall) {
                        NoninteractableEntity floor = null;
                        floor = Global.dungeonController.AssembleNoninteractableEntity("Floor", worldPosition, localPosition, NonInteractableEntityType.FloorUnderWall, this);
                        floor.gameObject.GetComponentInChildren<FloorScript>().gameObject.layer = 0;
                        UnityEngine.Object.Destroy(floor.gameObject.GetComponentInChildren<FloorScript>());
                        UnityEngine.Object.Destroy(floor.gameObject.GetComponentInChildren<BoxCollider>());
                        UnityEngine.Object.Destroy(floor.gameObject.GetComponentInChildren<HighlightScriptFloor>());
                        UnityEngine.Object.Destroy(floor.gameObject.GetComponentInChildren<EntityId>());
                        noninteractableEnties.Add(floor);
                    }
                    noninteractableEnties.Add(noninteractableEntity);
                    if (NonInteractableEntitiesArray[i, j] == (int)GeometryEnums.Enter) {
                        // Enter builds a Floor tile with no wall, so the last entity added
                        // is the hall tile itself.
                        roomEnters.Add(noninteractableEnties[noninteractableEnties.Count - 1]);
                    }
                }

            }
        }

        for (int i = 0; i < InteractableEntitiesArray.GetLength(0); i++) {
            for (int j = 0; j < InteractableEntitiesArray.GetLength(1); j++) {
                // Empty and BossGateKey cells build no prop.
                if (InteractableEntitiesArray[i, j] != (int)GeometryEnums.Empty && InteractableEntitiesArray[i, j] != (int)GeometryEnums.BossGateKey) {
                    // Values above 111 are named through GeometryEnums and the rest through Props.
                    // The name is passed to AssembleInteractableEntity.
                    a = InteractableEntitiesArray[i, j] > 111 ? ((GeometryEnums)InteractableEntitiesArray[i, j]).ToString() : ((Props)InteractableEntitiesArray[i, j]).ToString();
                    worldPosition = new Vector3(-roomTilePosition[i, j].x, 0, roomTilePosition[i, j].y);
                    localPosition = roomTilePosition[i, j];
                    InteractableEntity interactableEntity = Global.dungeonController.AssembleInteractableEntity(a, worldPosition, localPosition, this);
                    interactableEntities.Add(interactableEntity);
                    // Doors and loot are recorded in the dungeon grid at [y, x].
                    if (interactableEntity is SimpleDoor) {
                        Global.dungeonBuilder.dungeon[(int)roomTilePosition[i, j].y, (int)roomTilePosition[i, j].x] = (int)DungeonBuilder.TileType.door;
                    } else if (interactableEntity.IsOrInherits<Loot>()) {
                        Global.dungeonBuilder.dungeon[(int)roomTilePosition[i, j].y, (int)roomTilePosition[i, j].x] = (int)DungeonBuilder.TileType.loot;
                    }
                }
            }
        }
        bool found = false;
        // Skipped when the grid is null, as for saved rooms, or empty.
        if (Characters != null && Characters.Length > 0) {
            for (int i = 0; i < Characters.GetLength(0); i++) {
                for (int j = 0; j < Characters.GetLength(1); j++) {
                    // Playable-character values: the selected one becomes Global.player, and the
                    // others become prisoners.
                    if (Player.playerEnums.Contains((CharactersEnums)Characters[i, j])) {
                        entityName = Global.GetEnumName((CharactersEnums)Characters[i, j]);
                        worldPosition = new Vector3(-roomTilePosition[i, j].x, 0, roomTilePosition[i, j].y);
                        localPosition = roomTilePosition[i, j];
                        if (Characters[i, j] == (int)SaveManager.inst.initialSave.selectedPlayer) {
                            // The Factory is given the current Global.player. The player gets an
                            // AudioListener, a PlayerBehavior, its start position with movable 5
                            // units above, and index 0 in the global character list.
                            Global.player = (Player)Character.Factory.Build((CharactersEnums)Characters[i, j], Global.player);
                            Global.player.gameObject.AddComponent<AudioListener>();
                            if (this.blueprint != null) {
                                SaveManager.inst.initialSave.GetPlayerData.originRoomID = (int)this.blueprint.id;
                                SaveManager.inst.initialSave.GetPlayerData.currentRoomID = (int)this.blueprint.id;
                            }
                            Global.player.behavior = new PlayerBehavior(Global.player);
                            Global.player.gameObject.transform.position = worldPosition;
                            Global.player.movable.transform.position = worldPosition + new Vector3(0, 5, 0);
                            AddCharacterToRoom(Global.player);
                            Global.player.isBeingSeen = true;
                            Global.dungeonController.characters.Insert(0, Global.player);
                            Global.player.entityType = DynamicEntityType.PC;

                        }
                        else {
                            // Other playable characters take saved data, a new ID from
                            // DungeonBuilder.characterID, full health and a PrisonerBehavior. They
                            // stay hidden until a reveal.
                            var character = Character.Factory.Build((CharactersEnums)Characters[i, j]);
                            character.entityType = DynamicEntityType.PC;
                            character = SaveManager.inst.initialSave.LoadCharacter(character);
                            character.ID = DungeonBuilder.characterID;
                            character.gameObject.transform.position = worldPosition;
                            character.health.ResetCurrentValue();
                            character.behavior = new PrisonerBehavior(character);
                            character.isRevealed = false;
                            AddCharacterToRoom(character);
                            Global.dungeonController.characters.Add(character);
                        }
                    }
                    else if (Characters[i, j] != (int)CharactersEnums.Empty) {
                        // A non-player character spawns as an NPC only where the prop grid is
                        // empty or holds Chest, DropRelic, SuperTreasureChest or BossChest.
                        // Otherwise the character is not built.
                        if (InteractableEntitiesArray[i, j] == (int)GeometryEnums.Empty ||
                            InteractableEntitiesArray[i, j] == (int)Props.Chest ||
                            InteractableEntitiesArray[i, j] == (int)Props.DropRelic ||
                            InteractableEntitiesArray[i, j] == (int)Props.SuperTreasureChest ||
                            InteractableEntitiesArray[i, j] == (int)Props.BossChest) {
                            worldPosition = new Vector3(-roomTilePosition[i, j].x, 0, roomTilePosition[i, j].y);
                            localPosition = roomTilePosition[i, j];
                            Character monster = Character.Factory.Build((CharactersEnums)Characters[i, j]);
                            monster.ID = DungeonBuilder.characterID;
                            monster.entityType = DynamicEntityType.NPC;
                            monster.gameObject.transform.position = worldPosition;
                            AddCharacterToRoom(monster);
                            Global.dungeonController.characters.Add(monster);
                            // In a blueprint boss room, a monster with BossBehavior becomes master
                            // of every Loot, where a later boss overwrites an earlier one. It is
                            // also added to every SimpleDoor's master list, which collects all
                            // bosses.
                            if (blueprint != null && blueprint.isBossRoom && monster.behavior.IsOrInherits<BossBehavior>()) {
                                for (int index = 0; index < interactableEntities.Count; index++) {
                                    if (interactableEntities[index].IsOrInherits<Loot>()) {
                                        (interactableEntities[index] as Loot).master = monster as Monster;
                                    }
                                    else if (interactableEntities[index].IsOrInherits<SimpleDoor>()) {
                                        (interactableEntities[index] as SimpleDoor).master.Add(monster as Monster);
                                    }
                                }
                            }
                            else if (monster.behavior is PrisonerBehavior) {
                                // A monster that already has PrisonerBehavior gets a new
                                // PrisonerBehavior bound to it.
                                monster.behavior = new PrisonerBehavior(monster);
                            }
                        }
                    }
                }

            }
        }


    }

    /// <summary>
    /// Adds the character only once and removes it from its previous room's list. It then sets both
    /// room and originRoom to this room, so originRoom follows every move made through this method.
    /// </summary>
    public void AddCharacterToRoom(Character character) {
        if (!characters.Contains(character)) {
            characters.Add(character);
        }
        if (character.room != null && character.room != this) {
            character.room.characters.Remove(character);
        }
        character.room = this;
        character.originRoom = this;
    }
}
