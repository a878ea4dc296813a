/*
 * Holds one room's layout as three parallel integer grids of equal size: geometry in roomArray,
 * occupants in characterArray and objects in entityArray. A bool grid of blocked cells is rebuilt
 * from all three by UpdateRoomCollision. The geometry grid is parsed lazily from the
 * comma-separated strings in savableArray the first time roomArray is read, and the character and
 * entity getters size themselves from that parsed field, so roomArray must be read or set before
 * either of them. RoomSetUp fills the grids from the authored layers, then turns and mirrors all
 * three grids together and traces the walls. CharacterEntityRandomizer adds random monsters that
 * can path to at least one CharacterMarker cell (those markers are written by SetDoors) and
 * snapshots their footprints in characterArrayForProps, which the prop randomizers read; until it
 * runs, no footprint is kept free of props, and prop placement uses PathController's shared
 * collisionMap to reject layouts that cut off a marker.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using Random = UnityEngine.Random;

/// <summary>
/// Serialized with XmlSerializer: fields marked XmlIgnore are left out of the XML, and the geometry
/// travels as the savableArray strings instead of as a grid.
/// </summary>
public class CustomRoom
{
    [XmlIgnore]
    public string fileName;
    /// <summary>
    /// Backing store for roomArray, indexed [row of savableArray, value position within that row].
    /// </summary>
    [XmlIgnore]
    private int[,] _roomArray;
    [XmlIgnore]
    private int[,] _characterArray;
    /// <summary>
    /// Copy of characterArray taken by CharacterEntityRandomizer while every spawned monster still
    /// covers its whole gridSize square, before footprints are reduced to one cell; prop placement
    /// treats its nonzero cells as occupied. Null until that method gets past its early return.
    /// </summary>
    public int[,] characterArrayForProps;
    [XmlIgnore]
    private int[,] _entityArray;
    /// <summary>
    /// True marks a blocked cell; rebuilt wholesale by UpdateRoomCollision and read by
    /// CheckCollisionState, CollectValidList and DrainFloorSpawner.
    /// </summary>
    private bool[,] _roomCollision;
    /// <summary>
    /// One string per grid row, values separated by commas. Column count is the number of commas in
    /// the first row, so a row needs a trailing comma for its last value to be counted: "1, 1, 11,"
    /// has three commas and yields three values, while "1,2,3" yields only 1 and 2.
    /// </summary>
    public List<string> savableArray;

    /// <summary>
    /// Authored characters placed by SetEntities: prisoners go to prison-cell coordinates, player
    /// entries get the selected player, and anything else is looked up as a monster and stamped
    /// with its footprint.
    /// </summary>
    public CharacterData[] characterLayer;
    /// <summary>
    /// Must be non-null before SetEntities runs; its entities go straight into entityArray, and its
    /// propEnum and propCount drive prop randomizing.
    /// </summary>
    public EntityDataLayer entityDataLayer;
    /// <summary>
    /// When non-null, SetEntities starts by replacing entityArray with a fresh grid holding only
    /// these lights, and GenerateSpiderWebs is allowed to run.
    /// </summary>
    public LightSource[] lightSourceLayer;
    /// <summary>
    /// Each cell's validPrisonerCoordinates list is consumed as coordinates are handed out, so a
    /// coordinate is never given to two prisoners.
    /// </summary>
    public List<PrisonCell> prisonCells;

    /// <summary>
    /// Reset at the start of every SetEntities call; collects every prison coordinate assigned
    /// during that call.
    /// </summary>
    [XmlIgnore]
    public List<Vector2> usedCellCoordinates;

    public bool rotatable = true;
    public bool flippable = true;
    public bool commonRoom = true;

    /// <summary>
    /// Entries whose enum name contains "Door" are written into entityArray, all others into
    /// roomArray, at their authored location.
    /// </summary>
    public Stair[] stairs;

    /// <summary>
    /// Rebuilt from scratch by CalculateRoomWalls; RecalculateRoomWall refreshes one entry in
    /// place.
    /// </summary>
    public List<Wall> wallList = new List<Wall>();

    [XmlIgnore]
    public int[,] roomArray
    {
        // Parses savableArray on first read only. Every row must have at least as many values as
        // the first row has commas, and any extra values in a longer row would index past the
        // grid; later edits to savableArray are not seen once the grid exists.
        get
        {
            if (_roomArray == null)
            {
                _roomArray = new int[savableArray.Count, Regex.Matches(savableArray[0], ",").Count];
                var tempArray = new int[_roomArray.GetLength(1)];
                for (var i = 0; i < _roomArray.GetLength(0); i++)
                {
                    tempArray = StringToInt(savableArray[i]);
                    for (var j = 0; j < tempArray.Length; j++)
                    {
                        _roomArray[i, j] = tempArray[j];
                    }
                }
            }

            return _roomArray;
        }
        // Replaces the grid without touching savableArray, and does not resize characterArray,
        // entityArray or the collision grid.
        set { _roomArray = value; }
    }

    [XmlIgnore]
    public int[,] characterArray
    {
        // Sizes itself from the _roomArray field rather than the roomArray property, so reading it
        // before roomArray has been read or set dereferences null.
        get
        {
            if (_characterArray == null)
            {
                _characterArray = new int[_roomArray.GetLength(0), _roomArray.GetLength(1)];
            }

            return _characterArray;
        }
        set { _characterArray = value; }
    }

    [XmlIgnore]
    public int[,] entityArray
    {
        get
        {
            if (_entityArray == null)
            {
                _entityArray = new int[_roomArray.GetLength(0), _roomArray.GetLength(1)];
            }

            return _entityArray;
        }
        // Assigning a whole grid also rebuilds the collision grid. Writes to single cells go
        // through the getter and do not, which is why the randomizers call UpdateRoomCollision
        // explicitly after element writes.
        set
        {
            _entityArray = value;
            UpdateRoomCollision();
        }
    }

    private bool[,] roomCollision
    {
        // The grid allocated here is replaced at once, because UpdateRoomCollision assigns a new
        // grid sized from the current roomArray.
        get
        {
            if (_roomCollision == null)
            {
                _roomCollision = new bool[roomArray.GetLength(0), roomArray.GetLength(1)];
                UpdateRoomCollision();
            }


            return _roomCollision;
        }
        set { _roomCollision = value; }
    }

    /// <summary>
    /// Compared with Euclidean distance, so a cell is excluded when it is the marker itself, one of
    /// its four side neighbours (distance 1) or one of its four diagonals (about 1.41); a cell two
    /// steps away (distance 2) stays usable.
    /// </summary>
    private float minimalDistanceToDoor => 1.5f;

    /// <summary>
    /// Zero asks RoomSetUp to pick a random number of quarter turns; afterwards it holds the count
    /// actually applied, which may again be zero.
    /// </summary>
    public int rotateCount;
    public bool flipped;
    public Vector2 predefinedPosition;

    /// <summary>
    /// Finds the first wall whose cells include wallCoordinate and rebuilds its door candidates
    /// from the cells that currently hold 11 in roomArray, then stops. When no wall contains the
    /// coordinate, nothing changes.
    /// </summary>
    public void RecalculateRoomWall(Vector2 wallCoordinate)
    {
        for (var i = 0; i < wallList.Count; i++)
        {
            if (wallList[i].wallCoordinates.Contains(wallCoordinate))
            {
                wallList[i].possibleDoorCoordinates.Clear();
                for (var j = 0; j < wallList[i].wallCoordinates.Count; j++)
                {
                    if (roomArray[(int) wallList[i].wallCoordinates[j].x,
                            (int) wallList[i].wallCoordinates[j].y] == 11)
                    {
                        wallList[i].possibleDoorCoordinates.Add(wallList[i].wallCoordinates[j]);
                    }
                }

                return;
            }
        }
    }
    
    /// <summary>
    /// Rebuilds wallList from runs of Wall or WallForDoor cells, first along the second index and
    /// then along the first. Work is done on tempMap, a copy: cells of a traced run are zeroed
    /// there so that a later cell inside the run cannot start a duplicate, but the last cell of
    /// each run is restored so that it can still start a perpendicular run at a corner.
    /// </summary>
    public void CalculateRoomWalls()
    {
        wallList.Clear();
        var tempMap = (int[,]) roomArray.Clone();
        var value = 0;
        
        for (var i = 0; i < roomArray.GetLength(0); i++) //Vertical walls
        {
            for (var j = 0; j < roomArray.GetLength(1); j++)
            {
                value = tempMap[i, j];
                // A run starts only when the next cell holds the same value as this one; each cell
                // of the run that is WallForDoor is also recorded as a possible door.
                if (value == (int)GeometryEnums.Wall || value == (int)GeometryEnums.WallForDoor)
                {
                    if (j + 1 < roomArray.GetLength(1) && tempMap[i, j + 1] == value)//Check belowside.
                    {
                        var wall = new Wall();
                        tempMap[i, j] = value;
                        for (var k = j; k < roomArray.GetLength(1); k++)
                        {
                            wall.wallCoordinates.Add(new Vector2(i, k));
                            if (roomArray[i, k] == (int) GeometryEnums.WallForDoor)
                            {
                                wall.possibleDoorCoordinates.Add(new Vector2(i, k));//Door coordinates in this wall                        
                            }
                            tempMap[i, k] = 0;
                            // The run ends at the room edge or at the first cell that is 0 in
                            // tempMap, so it continues across any nonzero value.
                            if (k + 1 >= roomArray.GetLength(1) ||//We reached end of the room
                                k + 1 < roomArray.GetLength(1) && tempMap[i, k + 1] == 0)//We reached end of the wall.
                            {
                                tempMap[i, k] = roomArray[i, k];
                                wallList.Add(wall);
                                break;
                            }
                        }
                    }
                }
                if (value == (int)GeometryEnums.Wall || value == (int)GeometryEnums.WallForDoor)
                {
                    if (i + 1 < roomArray.GetLength(0) && tempMap[i + 1, j] == value)//Check bottomside.
                    {
                        var wall = new Wall();
                        tempMap[i, j] = value;
                        for (var k = i; k < roomArray.GetLength(0); k++)
                        {
                            wall.wallCoordinates.Add(new Vector2(k, j));
                            if (roomArray[k, j] == (int) GeometryEnums.WallForDoor)
                            {
                                wall.possibleDoorCoordinates.Add(new Vector2(k, j));//Door coordinates in this wall                        
                            }
                            tempMap[k, j] = 0;

                            if (k + 1 >= roomArray.GetLength(0) ||//We reached end of the room
                                k + 1 < roomArray.GetLength(0) && tempMap[k + 1, j] == 0)//We reached end of the wall.
                            {
                                tempMap[k, j] = roomArray[k, j];
                                wallList.Add(wall);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Authored layers are placed first in unrotated coordinates, then all three grids are turned
    /// and mirrored together so they stay aligned, and walls are traced last on the final geometry.
    /// The collision grid is not turned here; the methods that read it call UpdateRoomCollision
    /// first.
    /// </summary>
    public void RoomSetUp()
    {
        SetEntities();

        if (rotatable)
        {
            // Random.Range with int arguments excludes its upper bound, so a random pick is 0 to 3
            // quarter turns.
            var temp = rotateCount == 0 ? Random.Range(0, 4) : rotateCount;
            rotateCount = temp;
            for (var i = 0; i < temp; i++)
            {
                // Backing fields are assigned directly, so the entityArray setter and its
                // collision rebuild do not run here.
                _roomArray = RotateArray(_roomArray);
                _characterArray = RotateArray(_characterArray);
                _entityArray = RotateArray(_entityArray);
            }
        }

        if (flippable)
        {
            // Only rolls 51 to 99 flip, which is 49 of the 100 possible values.
            if (Random.Range(0, 100) > 50)
            {
                this.flipped = true;
                // FlippArray mirrors the grid in place along its first index and returns the same
                // array.
                _roomArray = FlippArray(_roomArray);
                _characterArray = FlippArray(_characterArray);
                _entityArray = FlippArray(_entityArray);
            }
        }

        CalculateRoomWalls();
    }
    
    /// <summary>
    /// A cell is free only when roomArray holds 1 and both entityArray and characterArray hold 0;
    /// any other combination blocks it. A new grid sized from the current roomArray is assigned
    /// each time, so its size follows rotation.
    /// </summary>
    private void UpdateRoomCollision()
    {
        roomCollision = new bool[roomArray.GetLength(0), roomArray.GetLength(1)];
        for (var i = 0; i < roomCollision.GetLength(0); i++)
        {
            for (var j = 0; j < roomCollision.GetLength(1); j++)
            {
                roomCollision[i, j] = !(roomArray[i, j] == 1 && entityArray[i, j] == 0 && characterArray[i, j] == 0);
            }
        }
    }
    
    /// <summary>
    /// Treats coordinate as the bottom-right anchor of a gridSize-by-gridSize square reaching
    /// toward lower indices, and returns false if any of its cells is blocked or below index 0. For
    /// gridSize 2 at (3,5) it checks (3,5), (3,4), (2,5) and (2,4); since both loops are do-while,
    /// a gridSize of 0 or 1 checks only the anchor.
    /// </summary>
    private bool CheckCollisionState(Vector2 coordinate, int gridSize)
    {
        var colMinus = 0;
        var rowMinus = 0;
        do
        {
            rowMinus = 0;
            do
            {
                if (coordinate.x - colMinus < 0 || coordinate.y - rowMinus < 0 || roomCollision[(int)coordinate.x - colMinus, (int)coordinate.y - rowMinus])
                {
                    return false;
                }

                rowMinus++;
            } while (rowMinus < gridSize);

            colMinus++;
        } while (colMinus < gridSize);

        return true;
    }

    /// <summary>
    /// Quarter turn: the result has swapped dimensions, and its row r is input column (columns - 1
    /// - r) read down the input rows. A 2x3 input [[a,b,c],[d,e,f]] becomes [[c,f],[b,e],[a,d]], a
    /// counter-clockwise turn when the first index is drawn as rows.
    /// </summary>
    private int[,] RotateArray(int[,] inputArray)
    {
        var rotatedArray = new int[inputArray.GetLength(1), inputArray.GetLength(0)];

        int column, row = 0;
        for (var i = inputArray.GetLength(1) - 1; i >= 0; i--)
        {
            column = 0;
            for (var j = 0; j < inputArray.GetLength(0); j++)
            {
                rotatedArray[row, column] = inputArray[j, i];
                column++;
            }

            row++;
        }

        return rotatedArray;
    }

    /// <summary>
    /// Same mapping as the int overload, for bool grids.
    /// </summary>
    private bool[,] RotateArray(bool[,] inputArray)
    {
        var rotatedArray = new bool[inputArray.GetLength(1), inputArray.GetLength(0)];

        int column, row = 0;
        for (var i = inputArray.GetLength(1) - 1; i >= 0; i--)
        {
            column = 0;
            for (var j = 0; j < inputArray.GetLength(0); j++)
            {
                rotatedArray[row, column] = inputArray[j, i];
                column++;
            }

            row++;
        }

        return rotatedArray;
    }

    /// <summary>
    /// Reverses the order along the first index in place and returns the same array. With three
    /// rows, rows 0 and 2 swap and row 1 stays.
    /// </summary>
    private int[,] FlippArray(int[,] inputArray)
    {
        var colomnCount = inputArray.GetLength(0);

        for (int j = inputArray.GetLength(1), i = 0; i < j; i++)
        {
            for (int z = 0; z < colomnCount / 2; z++)
            {
                var tmp = inputArray[z, i];
                inputArray[z, i] = inputArray[colomnCount - z - 1, i];
                inputArray[colomnCount - z - 1, i] = tmp;
            }
        }

        return inputArray;
    }

    private bool[,] FlippArray(bool[,] inputArray)
    {
        var colomnCount = inputArray.GetLength(0);

        for (int j = inputArray.GetLength(1), i = 0; i < j; i++)
        {
            for (int z = 0; z < colomnCount / 2; z++)
            {
                var tmp = inputArray[z, i];
                inputArray[z, i] = inputArray[colomnCount - z - 1, i];
                inputArray[colomnCount - z - 1, i] = tmp;
            }
        }

        return inputArray;
    }

    /// <summary>
    /// Removes spaces, then cuts off one value before each comma, so the count of results equals
    /// the count of commas. "1, 11, 0," becomes "1,11,0," and then [1, 11, 0]. An empty or
    /// non-numeric piece, such as the one between two adjacent commas, makes Int32.Parse throw.
    /// </summary>
    private int[] StringToInt(string str)
    {
        str = str.Replace(" ", string.Empty);
        var intArray = new int[Regex.Matches(str, ",").Count];
        for (int i = 0; i < intArray.Length; i++)
        {
            var tempStr = str.Substring(0, str.IndexOf(","));
            str = str.Substring(str.IndexOf(",") + 1);
            intArray[i] = Int32.Parse(tempStr);
        }

        return intArray;
    }

    /// <summary>
    /// True when the current level lies inside any inclusive roomLevel range; an empty array gives
    /// false.
    /// </summary>
    public bool CheckRoomLevel()
    {
        for (var i = 0; i < roomLevel.Length; i++)
        {
            if (Global.GetCurrentLevelIndex >= roomLevel[i].minValue &&
                Global.GetCurrentLevelIndex <= roomLevel[i].maxValue)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Collects cells holding 1 that are not blocked and whose four side neighbours are neither 11
    /// in roomArray nor 120 in entityArray, then writes 4 into a randomly picked, non-repeating
    /// subset of them. The subset size comes from MathHelper.NormalDistribution(0, 3) and is capped
    /// by the number of candidates. The grid returned is roomArray itself; SetEntities ignores it.
    /// </summary>
    private int[,] DrainFloorSpawner()
    {
        var validCoordinates = new List<Vector2>();
        // Refreshes the blocked grid first so the check at the end of the condition reflects the
        // entities and characters already placed.
        UpdateRoomCollision();
        var serviceAbscent = MathHelper.NormalDistribution(0, 3);
        
        for (var i = 0; i < roomArray.GetLength(0); i++)
        {
            for (var j = 0; j < roomArray.GetLength(1); j++)
            {
                if (roomArray[i, j] == 1)
                {
                    // For a cell on the grid's border, a neighbour index falls outside the array;
                    // the exception is caught and logged, and that cell is not added.
                    try
                    {
                        if (roomArray[i + 1, j] != 11 && entityArray[i + 1, j] != 120 &&
                            roomArray[i, j + 1] != 11 && entityArray[i, j + 1] != 120 &&
                            roomArray[i - 1, j] != 11 && entityArray[i - 1, j] != 120 &&
                            roomArray[i, j - 1] != 11 && entityArray[i, j - 1] != 120 && !roomCollision[i, j])
                        {
                            validCoordinates.Add(new Vector2(i, j));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Caught an exception at CustomRoom.cs: " + e.Message);
                    }
                }
            }
        }

        for (var i = 0; i < serviceAbscent; i++)
        {
            if (validCoordinates.Count > 0)
            {
                var temp = Random.Range(0, validCoordinates.Count);
                var vector = validCoordinates[temp];
                roomArray[(int) vector.x, (int) vector.y] = 4;

                validCoordinates.RemoveAt(temp);
            }
        }

        return roomArray;
    }

    /// <summary>
    /// Order matters: LightEntityRandomizer replaces entityArray with a fresh grid, so it runs
    /// before anything else writes entities. Prisoners, players and authored monsters are placed
    /// next, then rescue-condition prisoners and captured players, then the authored entities.
    /// Floor changes come only when the room has no prison cells, and the collision grid is rebuilt
    /// last.
    /// </summary>
    private void SetEntities()
    {
        usedCellCoordinates = new List<Vector2>();

        if (lightSourceLayer != null)
        {
            LightEntityRandomizer();
        }

        if (stairs != null)
        {
            for (var i = 0; i < stairs.Length; i++)
            {
                // The test is on the enum's name text, so any stair entry whose name contains
                // "Door" goes to the entity grid.
                if (stairs[i].entity.ToString().Contains("Door"))
                {
                    entityArray[(int) stairs[i].location.x, (int) stairs[i].location.y] = (int) stairs[i].entity;
                }
                else
                {
                    roomArray[(int) stairs[i].location.x, (int) stairs[i].location.y] = (int) stairs[i].entity;
                }
            }
        }

        if (characterLayer != null)
        {
            foreach (var character in characterLayer)
            {
                // GetCoordinateInCell needs at least one free prisoner coordinate across all
                // cells; with none left it indexes an empty list and throws.
                if (character.isPrisoner && prisonCells != null && prisonCells.Count > 0)
                {
                    var vector2 = GetCoordinateInCell();

                    characterArray[(int) vector2.x, (int) vector2.y] = (int) character.characterEnum;
                    usedCellCoordinates.Add(vector2);
                }
                else if (Player.playerEnums.Contains(character.characterEnum) || character.characterEnum == CharactersEnums.Player)
                {
                    characterArray[(int) character.arrayCoordinates.x, (int) character.arrayCoordinates.y] =
                        (int) SaveManager.inst.initialSave.selectedPlayer;
                }
                else
                {
                    // The footprint covers the gridSize square ending at arrayCoordinates, so
                    // authored monsters need coordinates of at least gridSize - 1 in both indices.
                    SetMonsterInCharacterArray(character.arrayCoordinates,
                        GetMonsterByEnum(character.characterEnum), true);
                }

                // Runs after every character and scans the whole grid, shrinking every footprint
                // to one cell; for a lone 2x2 monster anchored at (5,5), cells (4,4), (4,5) and
                // (5,4) end as Empty and only (5,5) keeps its type.
                for (int i = 0; i < characterArray.GetLength(0); i++)
                {
                    for (var j = 0; j < characterArray.GetLength(1); j++)
                    {
                        if (characterArray[i, j] != 0)
                        {
                            SetMonsterInCharacterArray(new Vector2(i, j),
                                GetMonsterByEnum((CharactersEnums) characterArray[i, j]), false);
                        }
                    }
                }
            }

            if (prisonCells != null && prisonCells.Count > 0)
            {
                // Tutorial conditions are cast to RescueCondition as well; if the cast gives null,
                // reading totalCount throws. prisonerEnum needs at least totalCount entries.
                if (Global.dungeonEvent.currentCondition.conditionType == ConditionType.RescueNPC ||
                      Global.dungeonEvent.currentCondition.conditionType == ConditionType.Tutorial)
                {
                    prisonCells.Shuffle();
                    var ac = Global.dungeonEvent.currentCondition as RescueCondition;
                    for (var i = 0; i < ac.totalCount; i++)
                    {
                        var vector2 = GetCoordinateInCell();
                        characterArray[(int) vector2.x, (int) vector2.y] = (int) ac.prisonerEnum[i];
                        usedCellCoordinates.Add(vector2);
                    }
                }
            }
        }

        if (prisonCells != null && prisonCells.Count > 0)
        {
            // Cells holding fewer captured players come first; capturedPlayers must be non-null on
            // every cell here because Count is read.
            prisonCells.Sort((x, y) => x.capturedPlayers.Count.CompareTo(y.capturedPlayers.Count));
            
            // Reads the save entry at GetCurrentLevelIndex - 1, so a level index of 0 would index
            // -1.
            foreach (var playerEnums in SaveManager.inst.initialSave.gameLevels[Global.GetCurrentLevelIndex-1].capturedPlayers)
            {
                var vector2 = GetCoordinateInCell();
                characterArray[(int) vector2.x, (int) vector2.y] = (int) playerEnums;
                usedCellCoordinates.Add(vector2);
            }

            // Each cell's own captured players go only into that cell's remaining coordinates, one
            // distinct coordinate per player; more players than coordinates makes the indexing
            // throw.
            for (var i = 0; i < prisonCells.Count; i++)
            {
                if (prisonCells[i].capturedPlayers != null && prisonCells[i].validPrisonerCoordinates.Count > 0)
                {
                    for (var j = 0; j < prisonCells[i].capturedPlayers.Count; j++)
                    {
                        var random = Random.Range(0, prisonCells[i].validPrisonerCoordinates.Count);
                        characterArray[(int) prisonCells[i].validPrisonerCoordinates[random].x,
                            (int) prisonCells[i].validPrisonerCoordinates[random].y] = (int) prisonCells[i]
                            .capturedPlayers[j];
                        usedCellCoordinates.Add(prisonCells[i].validPrisonerCoordinates[random]);
                        prisonCells[i].validPrisonerCoordinates.RemoveAt(random);
                    }
                }
            }
        }

        // entityDataLayer must be non-null; these authored entities overwrite any light or door
        // value already at their cells.
        if (entityDataLayer.entities != null)
        {
            foreach (var entity in entityDataLayer.entities)
            {
                entityArray[(int) entity.arrayCoordinates.x, (int) entity.arrayCoordinates.y] =
                    (int) entity.geometryEnum;
            }
        }

        if (prisonCells == null || prisonCells.Count == 0)
        {
            // Only the first condition in the list is checked.
            if (Global.dungeonEvent.conditions[0].conditionType != ConditionType.DefeatBoss)
            {
                DrainFloorSpawner();
            }
        }

        UpdateRoomCollision();
    }


    /// <summary>
    /// Flattens every cell's remaining coordinates, picks one uniformly, then removes it from each
    /// list that holds it, since the inner break only leaves the current cell's loop. That removal
    /// is what stops a coordinate being handed out twice; with no coordinates left the pick throws.
    /// </summary>
    private Vector2 GetCoordinateInCell()
    {
        var validCoordinates = new List<Vector2>();
        for (var i = 0; i < prisonCells.Count; i++)
        {
            for (var j = 0; j < prisonCells[i].validPrisonerCoordinates.Count; j++)
            {
                validCoordinates.Add(prisonCells[i].validPrisonerCoordinates[j]);
            }
        }

        var random = validCoordinates[Random.Range(0, validCoordinates.Count)];
        for (var i = 0; i < prisonCells.Count; i++)
        {
            for (var j = 0; j < prisonCells[i].validPrisonerCoordinates.Count; j++)
            {
                if (prisonCells[i].validPrisonerCoordinates[j] == random)
                {
                    prisonCells[i].validPrisonerCoordinates.RemoveAt(j);
                    break;
                }
            }
        }

        return random;
    }

    /// <summary>
    /// roomLevel is read by CheckRoomLevel; enemyCount bounds the random monster count, and a
    /// maxValue of 0 turns monster spawning off.
    /// </summary>
    public ValueRange doorCount;
    public ValueRange[] roomLevel;
    public ValueRange enemyCount;

    /// <summary>
    /// Random monsters are added until the count drawn from enemyCount is reached or no candidate
    /// anchors remain. Each try picks a random anchor where the current monster's square is free
    /// and keeps it only if the monster can path to at least one CharacterMarker cell. After a
    /// success the next monster is drawn and candidates are recomputed for its grid size, while a
    /// failed anchor is just dropped. With no markers every candidate passes, because
    /// CheckPassabilityForMonsters returns true for an empty door list.
    /// </summary>
    public void CharacterEntityRandomizer()
    {
        if (enemyCount.maxValue == 0)
        {
            return;
        }

        var characterMarkers = new List<Vector2>();
        for (var i = 0; i < entityArray.GetLength(0); i++)
        {
            for (var j = 0; j < entityArray.GetLength(1); j++)
            {
                if (entityArray[i, j] == (int) GeometryEnums.CharacterMarker)
                {
                    characterMarkers.Add(new Vector2(i, j));
                }
            }
        }

        var countForSpawn = 0;
        var countForStop = 0;

        var monsterCount = MathHelper.NormalDistribution(enemyCount.minValue, enemyCount.maxValue);
        // GetValidMonsters must return at least one monster; Random.Range(0, 0) gives 0 and
        // indexing an empty array throws.
        var validMonsters = GetValidMonsters();

        var validList = new List<Vector2>();
        Monster monster = null;
        var vector = Vector2.zero;
        var random = 0;

        UpdateRoomCollision();
        monster = validMonsters[Random.Range(0, validMonsters.Length)];

        validList = CollectValidList(monster.gridSize);
        while (countForSpawn < monsterCount && validList.Count > 0)
        {
            random = Random.Range(0, validList.Count);
            vector = validList[random];
            if (CheckPassabilityForMonsters(characterMarkers, vector, monster))
            {
                SetMonsterInCharacterArray(vector, monster, true);
                UpdateRoomCollision();
                countForSpawn++;
                monster = validMonsters[Random.Range(0, validMonsters.Length)];

                validList = CollectValidList(monster.gridSize);
                UpdateRoomCollision();
            }
            else
            {
                validList.RemoveAt(random);
                if(validList.Count == 0)
                    Debug.Log("No more room");
                countForStop++;
            }
        }

        UpdateRoomCollision();
        // Snapshot taken while every spawned monster still fills its whole square, so prop
        // placement can keep off all of its cells.
        characterArrayForProps = new int[characterArray.GetLength(0), characterArray.GetLength(1)];
        for (var i = 0; i < characterArray.GetLength(0); i++)
        {
            for (var j = 0; j < characterArray.GetLength(1); j++)
            {
                characterArrayForProps[i, j] = characterArray[i, j];
            }
        }

        // Shrinks footprints back to single cells in the live grid; the same pass as in
        // SetEntities.
        for (var i = 0; i < characterArray.GetLength(0); i++)
        {
            for (var j = 0; j < characterArray.GetLength(1); j++)
            {
                if (characterArray[i, j] != 0)
                {
                    SetMonsterInCharacterArray(new Vector2(i, j),
                        GetMonsterByEnum((CharactersEnums) characterArray[i, j]), false);
                }
            }
        }
    }

    /// <summary>
    /// With value true, writes the monster's type over its gridSize square ending at coordinate
    /// (toward lower indices). With false, writes Empty over that square and then puts the type
    /// back on the anchor alone. A null monster, as GetMonsterByEnum returns for an unknown type,
    /// changes nothing.
    /// </summary>
    private void SetMonsterInCharacterArray(Vector2 coordinate, Monster monster, bool value)
    {
        if (monster == null)
        {
            return;
        }

        var col = 0;
        var row = 0;
        do
        {
            row = 0;
            do
            {
                characterArray[(int) coordinate.x - col, (int) coordinate.y - row] = value
                    ? (int) monster.type
                    : (int) CharactersEnums.Empty;
                row++;
            } while (row < monster.gridSize);

            col++;
        } while (col < monster.gridSize);

        if (!value)
        {
            characterArray[(int) coordinate.x, (int) coordinate.y] = (int) monster.type;
        }
    }

    /// <summary>
    /// Writes defaultValue over the size-by-size square ending at coordinate and returns the same
    /// array.
    /// </summary>
    private int[,] ClearUnnessesaryValues(int[,] array, Vector2 coordinate, int size, int defaultValue)
    {
        var col = 0;
        var row = 0;
        do
        {
            row = 0;
            do
            {
                array[(int) coordinate.x - col, (int) coordinate.y - row] = defaultValue;
                row++;
            } while (row < size);

            col++;
        } while (col < size);

        return array;
    }

    /// <summary>
    /// Every anchor whose square of the given size is free in the current blocked grid; callers
    /// must rebuild that grid first for the result to match the live layers.
    /// </summary>
    private List<Vector2> CollectValidList(int size)
    {
        var validList = new List<Vector2>();
        for (var i = 0; i < roomCollision.GetLength(0); i++)
        {
            for (var j = 0; j < roomCollision.GetLength(1); j++)
            {
                if (CheckCollisionState(new Vector2(i, j), size))
                {
                    validList.Add(new Vector2(i, j));
                }
            }
        }

        return validList;
    }
    
    /// <summary>
    /// Assigning a new grid through the setter clears all earlier entities and rebuilds collision.
    /// Each light then goes to a randomized cell near its authored coordinate, and a later light on
    /// the same cell overwrites an earlier one.
    /// </summary>
    private void LightEntityRandomizer()
    {
        entityArray = new int[roomArray.GetLength(0), roomArray.GetLength(1)];
        for (var i = 0; i < lightSourceLayer.Length; i++)
        {
            var newCoordinate = GetValidCoordinates(lightSourceLayer[i].arrayCoordinates,
                lightSourceLayer[i].colRange, lightSourceLayer[i].rowRange);
            entityArray[(int) newCoordinate.x, (int) newCoordinate.y] = (int) lightSourceLayer[i].geometryEnum;
        }
    }

    /// <summary>
    /// Builds the whole-number range coordinates.y - rowRange.minValue to coordinates.y +
    /// rowRange.maxValue and the same range for x with colRange, then picks from each.
    /// Random.Range(0, Count - 1) excludes its upper bound, so the last value in a list is never
    /// picked: x 5 with colRange 1..1 gives [4, 5, 6] and yields 4 or 5. A list with a single value
    /// keeps the authored coordinate; the result is not clamped to the grid.
    /// </summary>
    private Vector2 GetValidCoordinates(Vector2 coordinates, ValueRange rowRange, ValueRange colRange)
    {
        var colList = new List<int>();
        var rowList = new List<int>();
        for (var i = Mathf.RoundToInt(coordinates.y - rowRange.minValue);
            i <= Mathf.RoundToInt(coordinates.y + rowRange.maxValue);
            i++)
        {
            colList.Add(i);
        }

        for (var i = Mathf.RoundToInt(coordinates.x - colRange.minValue);
            i <= Mathf.RoundToInt(coordinates.x + colRange.maxValue);
            i++)
        {
            rowList.Add(i);
        }

        Vector2 randomVector = new Vector2(rowList.Count > 1 ? rowList[Random.Range(0, rowList.Count - 1)] : coordinates.x,
            colList.Count > 1 ? colList[Random.Range(0, colList.Count - 1)] : coordinates.y);
        return randomVector;
    }

    /// <summary>
    /// Marks every roomArray cell holding 3 with CharacterMarker in entityArray; these markers are
    /// the doors that monster spawning and prop placement keep reachable. Writes go through the
    /// getter, so collision is not rebuilt here.
    /// </summary>
    public void SetDoors()
    {
        for (var i = 0; i < roomArray.GetLength(0); i++)
        {
            for (var j = 0; j < roomArray.GetLength(1); j++)
            {
                if (roomArray[i, j] == 3)
                {
                    entityArray[i, j] = (int) GeometryEnums.CharacterMarker;
                }
            }
        }
    }

    /// <summary>
    /// Uses each monster's first level range. A monster whose range contains the current level is
    /// always taken; the rest may still be taken by chance when the level is just past their range.
    /// </summary>
    public Monster[] GetValidMonsters()
    {
        var levelIndex = Global.GetCurrentLevelIndex;
        var maxClamp = 100;
        float exceptionChancePercent = 50;
        var validMonsterList = new List<Monster>();

        for (var i = 0; i < Global.dungeonBuilder.allMonsters.Count; i++)
        {
            // maxClamp rounds minValue up to the next multiple of ten (12 gives 20). A minValue of
            // 0 or below, or over 100, leaves the value set for the previous monster, starting
            // from 100.
            if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 0 &&
                Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 10)
            {
                maxClamp = 10;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 10 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 20)
            {
                maxClamp = 20;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 20 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 30)
            {
                maxClamp = 30;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 30 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 40)
            {
                maxClamp = 40;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 40 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 50)
            {
                maxClamp = 50;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 50 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 60)
            {
                maxClamp = 60;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 60 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 70)
            {
                maxClamp = 70;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 70 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 80)
            {
                maxClamp = 80;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 80 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 90)
            {
                maxClamp = 90;
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue > 90 &&
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= 100)
            {
                maxClamp = 100;
            }

            if (Global.dungeonBuilder.allMonsters[i].levelRange[0].minValue <= levelIndex &&
                Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue >= levelIndex)
            {
                validMonsterList.Add(Global.dungeonBuilder.allMonsters[i]);
                continue;
            }

            // The clamp test lets a monster through only when the level is 1 to 9 below its
            // maxClamp. With minValue 12 and maxValue 15 (clamp 20), level 18 passes and falls in
            // the +3 branch below; levels 20 and 21 are skipped.
            if (Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue == 0 ||
                Global.dungeonBuilder.allMonsters[i].behavior.behaviourType == "PrisonerBehavior" ||
                maxClamp - levelIndex >= 10 || maxClamp - levelIndex <= 0 ||
                Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue <= 1)
            {
                continue;
            }

            // Rolls 0 to 100 inclusive: the +1/+2 branch accepts 51 of 101 rolls, +3/+4 accepts
            // 26, +5/+6 accepts 13, and 7 or more levels past accepts 7. Levels below minValue
            // match no branch and are left out.
            if (Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue + 1 == levelIndex ||
                Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue + 2 == levelIndex)
            {
                var chance = Random.Range(0, 101);
                if (chance <= 50)
                {
                    validMonsterList.Add(Global.dungeonBuilder.allMonsters[i]);
                }
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue + 3 == levelIndex ||
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue + 4 == levelIndex)
            {
                var chance = Random.Range(0, 101);
                if (chance <= 25)
                {
                    validMonsterList.Add(Global.dungeonBuilder.allMonsters[i]);
                }
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue + 5 == levelIndex ||
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue + 6 == levelIndex)
            {
                var chance = Random.Range(0, 101);
                if (chance <= 12)
                {
                    validMonsterList.Add(Global.dungeonBuilder.allMonsters[i]);
                }
            }
            else if (Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue + 7 <= levelIndex ||
                     Global.dungeonBuilder.allMonsters[i].levelRange[0].maxValue + 8 <= levelIndex)
            {
                var chance = Random.Range(0, 101);
                if (chance <= 6)
                {
                    validMonsterList.Add(Global.dungeonBuilder.allMonsters[i]);
                }
            }
        }

        return validMonsterList.ToArray();
    }

    /// <summary>
    /// First monster whose type matches, or null when none does or the list is null.
    /// </summary>
    private Monster GetMonsterByEnum(CharactersEnums mosterEnum)
    {
        if (Global.dungeonBuilder.allMonsters != null)
        {
            for (var i = 0; i < Global.dungeonBuilder.allMonsters.Count; i++)
            {
                if (Global.dungeonBuilder.allMonsters[i].type == mosterEnum)
                {
                    return Global.dungeonBuilder.allMonsters[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Skipped when there is no prop list or propCount.maxValue is 0; spider webs are still tried.
    /// Marker cells become doors, and cells unfit for props are set to -1 so GetValidPropCoordinate
    /// skips them. Then up to a drawn count of props are placed one at a time on a clone of
    /// entityArray, and a clone is committed only when CheckRoomPassability accepts it. Finally
    /// every remaining -1 is reset to 0.
    /// </summary>
    public void InteractableEntityRandomizer()
    {
        if (entityDataLayer.propEnum != null && entityDataLayer.propCount.maxValue != 0)
        {
            var tempStair = new List<Vector2>();
            for (var i = 0; i < entityArray.GetLength(0); i++)
            {
                for (var j = 0; j < entityArray.GetLength(1); j++)
                {
                    if (entityArray[i, j] == (int) GeometryEnums.CharacterMarker)
                    {
                        tempStair.Add(new Vector2(i, j));
                        // Door markers become Floor so the pathfinder treats them as walkable.
                        roomArray[i, j] = (int) GeometryEnums.Floor;
                    }
                }
            }

            Vector2 coordinate;
            var propCoordinates = new List<Vector2>();

            for (var i = 0; i < entityArray.GetLength(0); i++)
            {
                for (var j = 0; j < entityArray.GetLength(1); j++)
                {
                    if (entityArray[i, j] == 0 && entityArray[i, j] != (int) Props.Container)
                    {
                        coordinate.x = i;
                        coordinate.y = j;

                        // Empty cells off Floor, under a monster footprint, or within
                        // minimalDistanceToDoor of a marker become -1 so they are not offered.
                        // With no markers this loop never runs and nothing is excluded.
                        for (var z = 0; z < tempStair.Count; z++)
                        {
                            if (roomArray[i, j] != (int) GeometryEnums.Floor ||
                                characterArrayForProps != null && characterArrayForProps[i, j] != 0 || 
                                Vector2.Distance(coordinate, tempStair[z]) < minimalDistanceToDoor)
                            {
                                entityArray[i, j] = -1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Cells already holding something are gathered here and passed along as
                        // forbiddenCoords.
                        propCoordinates.Add(new Vector2(i, j));
                    }
                }
            }

            int[,] clonedEntityArray = (int[,]) entityArray.Clone();
            var roomPropCount = MathHelper.NormalDistribution(entityDataLayer.propCount.minValue,
                entityDataLayer.propCount.maxValue);

            var width = 0;
            var height = 0;
            
            // Each pass re-clones the committed grid, so a rejected try never leaves marks behind.
            for (var i = 0; i < roomPropCount; i++)
            {
                clonedEntityArray = (int[,]) entityArray.Clone();
                var validPropsCoordinates = new List<Vector2>(GetValidPropCoordinate(clonedEntityArray));
                if (validPropsCoordinates == null || validPropsCoordinates.Count == 0)
                {
                    break;
                }

                // A failed try shrinks the list by one and leaves j unchanged, so at most the
                // list's original length of tries are made; a success clears the list and ends the
                // loop.
                for (var j = 0; j < validPropsCoordinates.Count; j++)
                {
                    var hasSpace = true;

                    var random = Random.Range(0, validPropsCoordinates.Count);
                    coordinate = validPropsCoordinates[random];
                    // A prop is drawn again on every try, so a retry may test a different prop at
                    // a different spot.
                    var propData = GetProp();


                    // Single-cell props go on the chosen cell, except Stove and Wheel. These go on
                    // a Floor cell whose neighbour at second index minus one is Wall,
                    // where neither cell is a marker or part of a footprint (-666); a spot that
                    // is not 0 fails like a WoodPile footprint. An empty wall list makes the index
                    // throw.
                    if (propData.height * propData.width == 1)
                    {
                        width = propData.width;
                        height = propData.height;
                        if (propData.propEnum == Props.Stove || propData.propEnum == Props.Wheel)
                        {
                            var validWall = new List<Vector2>();
                            for (var j1 = 0; j1 < roomArray.GetLength(0); j1++)
                            {
                                for (var z = 1; z < roomArray.GetLength(1); z++)
                                {
                                    if (roomArray[j1, z - 1] == (int) GeometryEnums.Wall &&
                                        roomArray[j1, z] == (int) GeometryEnums.Floor &&
                                        entityArray[j1, z] != (int) GeometryEnums.CharacterMarker &&
                                        entityArray[j1, z - 1] != (int) GeometryEnums.CharacterMarker &&
                                        entityArray[j1, z] != -666 &&
                                        entityArray[j1, z - 1] != -666)
                                    {
                                        validWall.Add(new Vector2(j1, z));
                                    }
                                }
                            }

                            random = Random.Range(0, validWall.Count);
                            coordinate = validWall[random];
                            hasSpace = clonedEntityArray[(int) coordinate.x, (int) coordinate.y] == 0;
                        }

                        clonedEntityArray[(int) coordinate.x, (int) coordinate.y] = (int) propData.propEnum;
                    }
                    else if (propData.propEnum == Props.WoodPile)
                    {
                        var validWall = new List<Vector2>();
                        for (var j1 = 0; j1 < roomArray.GetLength(0); j1++)
                        {
                            for (var z = 1; z < roomArray.GetLength(1); z++)
                            {
                                if (roomArray[j1, z - 1] == (int) GeometryEnums.Wall &&
                                    roomArray[j1, z] == (int) GeometryEnums.Floor &&
                                    entityArray[j1, z] != (int) GeometryEnums.CharacterMarker &&
                                    entityArray[j1, z - 1] != (int) GeometryEnums.CharacterMarker &&
                                    entityArray[j1, z] != -666 &&
                                    entityArray[j1, z - 1] != -666 &&
                                    (characterArrayForProps == null || characterArrayForProps[j1, z] == 0 &&
                                    characterArrayForProps[j1, z - 1] == 0))
                                {
                                    validWall.Add(new Vector2(j1, z));
                                }
                            }
                        }

                        random = Random.Range(0, validWall.Count);
                        coordinate = validWall[random];

                        width = propData.width;
                        height = propData.height;

                        for (var z = 0; z < Mathf.Abs(width); z++)
                        {
                            for (var j1 = 0; j1 < Mathf.Abs(height); j1++)
                            {
                                try
                                {
                                    if (clonedEntityArray[(int) coordinate.x - z, (int) coordinate.y - j1] != 0)
                                    {
                                        hasSpace = false;
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A footprint reaching past the grid edge throws on indexing
                                    // and is treated as having no space; break only leaves the
                                    // inner loop.
                                    hasSpace = false;
                                }
                            }
                        }

                        if (hasSpace)
                        {
                            for (var z = 0; z < Mathf.Abs(width); z++)
                            {
                                for (var j1 = 0; j1 < Mathf.Abs(height); j1++)
                                {
                                    clonedEntityArray[(int) coordinate.x - z, (int) coordinate.y - j1] =
                                        (int) propData.propEnum;
                                }
                            }
                        }
                    }
                    else
                    {
                        width = propData.width;
                        height = propData.height;

                        for (var z = 0; z < Mathf.Abs(width); z++)
                        {
                            for (var j1 = 0; j1 < Mathf.Abs(height); j1++)
                            {
                                try
                                {
                                    if (clonedEntityArray[(int) coordinate.x - z, (int) coordinate.y - j1] != 0)
                                    {
                                        hasSpace = false;
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    hasSpace = false;
                                }
                            }
                        }

                        if (hasSpace)
                        {
                            for (var z = 0; z < Mathf.Abs(width); z++)
                            {
                                for (var j1 = 0; j1 < Mathf.Abs(height); j1++)
                                {
                                    clonedEntityArray[(int) coordinate.x - z, (int) coordinate.y - j1] =
                                        (int) propData.propEnum;
                                }
                            }
                        }
                    }

                    // Passability is checked on the clone that already contains the new prop; on
                    // success the same array gets the footprint's -666 marks and becomes
                    // entityArray through the setter, rebuilding collision.
                    if (!hasSpace || !CheckRoomPassability(tempStair, coordinate, clonedEntityArray,
                            out clonedEntityArray, propCoordinates, new Vector2(width, height)))
                    {
                        clonedEntityArray = (int[,]) entityArray.Clone();
                        validPropsCoordinates.RemoveAt(j--);
                        continue;
                    }

                    // Counts every committed prop across calls of both randomizers; it is never
                    // reset in this class.
                    propGCount++;
                    entityArray = clonedEntityArray;

                    validPropsCoordinates.Clear();
                }
            }
            
            for (var i = 0; i < clonedEntityArray.GetLength(0); i++)
            {
                for (var j = 0; j < clonedEntityArray.GetLength(1); j++)
                {
                    if (clonedEntityArray[i, j] == -1)
                    {
                        clonedEntityArray[i, j] = 0;
                    }
                }
            }

            entityArray = clonedEntityArray;
        }

        GenerateSpiderWebs();
    }

    /// <summary>
    /// Places exactly one qProp with the same door preparation as InteractableEntityRandomizer, but
    /// with no prop-kind or footprint logic. width and height stay 0, so CheckRoomPassability
    /// writes no -666 marks. The builder's removeQuestPropFromList flag is set only when the prop
    /// is committed. With no prop list, only the collision grid is rebuilt.
    /// </summary>
    public void QuestPropRandomizer(Props qProp)
    {
        if (entityDataLayer.propEnum != null)
        {
            var tempStair = new List<Vector2>();
            for (var i = 0; i < entityArray.GetLength(0); i++)
            {
                for (var j = 0; j < entityArray.GetLength(1); j++)
                {
                    if (entityArray[i, j] == (int) GeometryEnums.CharacterMarker)
                    {
                        tempStair.Add(new Vector2(i, j));
                        roomArray[i, j] = (int) GeometryEnums.Floor;
                    }
                }
            }

            Vector2 coordinate;
            var propCoordinates = new List<Vector2>();

            for (var i = 0; i < entityArray.GetLength(0); i++)
            {
                for (var j = 0; j < entityArray.GetLength(1); j++)
                {
                    // Unlike InteractableEntityRandomizer, there is no Container test here; any
                    // empty cell is checked for exclusion.
                    if (entityArray[i, j] == 0)
                    {
                        coordinate.x = i;
                        coordinate.y = j;

                        for (var z = 0; z < tempStair.Count; z++)
                        {
                            // characterArrayForProps stays null when CharacterEntityRandomizer
                            // returned early (zero enemyCount.maxValue); no footprint is excluded then.
                            if (roomArray[i, j] != (int) GeometryEnums.Floor ||
                                characterArrayForProps != null && characterArrayForProps[i, j] != 0 ||
                                Vector2.Distance(coordinate, tempStair[z]) < minimalDistanceToDoor)
                            {
                                entityArray[i, j] = -1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        propCoordinates.Add(new Vector2(i, j));
                    }
                }
            }

            int[,] clonedEntityArray = null;
            var roomPropCount = 1;

            var width = 0;
            var height = 0;

            for (var i = 0; i < roomPropCount; i++)
            {
                // Assigned before the empty check, so the -1 cleanup below still has a grid when
                // no free cell exists.
                clonedEntityArray = (int[,]) entityArray.Clone();
                var validPropsCoordinates = new List<Vector2>(GetValidPropCoordinate(clonedEntityArray));
                if (validPropsCoordinates == null || validPropsCoordinates.Count == 0)
                {
                    break;
                }

                for (var j = 0; j < validPropsCoordinates.Count; j++)
                {
                    var hasSpace = true;

                    var random = Random.Range(0, validPropsCoordinates.Count);
                    coordinate = validPropsCoordinates[random];
                    clonedEntityArray[(int) coordinate.x, (int) coordinate.y] = (int) qProp;

                    if (!hasSpace || !CheckRoomPassability(tempStair, coordinate, clonedEntityArray,
                            out clonedEntityArray, propCoordinates, new Vector2(width, height)))
                    {
                        clonedEntityArray = (int[,]) entityArray.Clone();
                        validPropsCoordinates.RemoveAt(j--);
                        continue;
                    }

                    propGCount++;
                    Global.dungeonBuilder.removeQuestPropFromList = true;
                    entityArray = clonedEntityArray;

                    validPropsCoordinates.Clear();
                }
            }
            
            for (var i = 0; i < clonedEntityArray.GetLength(0); i++)
            {
                for (var j = 0; j < clonedEntityArray.GetLength(1); j++)
                {
                    if (clonedEntityArray[i, j] == -1)
                    {
                        clonedEntityArray[i, j] = 0;
                    }
                }
            }

            entityArray = clonedEntityArray;
        }

        UpdateRoomCollision();
    }

    /// <summary>
    /// Runs only when the room has lights and the level is 40 or below. A candidate is an interior
    /// cell holding 1 with no entity and four nonzero neighbours, at least two of which match Wall.
    /// Three walls need exactly one Floor or DrainFloor neighbour, and two walls need exactly two.
    /// Cells whose opposite neighbours match in pairs are then dropped: walls left and right with
    /// floor above and below is skipped, a corner of two adjacent walls is kept, and four walls
    /// pass the count test but are dropped by the pair test.
    /// </summary>
    private void GenerateSpiderWebs()
    {
        if (lightSourceLayer == null || Global.GetCurrentLevelIndex > 40)
        {
            return;
        }

        var vectors = new List<Vector2>();
        for (var i = 0; i < roomArray.GetLength(0); i++)
        {
            for (var j = 0; j < roomArray.GetLength(1); j++)
            {
                if (i - 1 >= 0 && i + 1 < roomArray.GetLength(0) && j - 1 >= 0 && j + 1 < roomArray.GetLength(1))
                {
                    if (roomArray[i - 1, j] != 0 && roomArray[i + 1, j] != 0 && roomArray[i, j] == 1 &&
                        roomArray[i, j - 1] != 0 && roomArray[i, j + 1] != 0)
                    {
                        if (entityArray[i, j] != 0) continue;

                        var emptyCount = 0;
                        var neighborCount = 0;
                        emptyCount += roomArray[i, j - 1].EqualsOne((int) GeometryEnums.Wall) ? 1 : 0;
                        emptyCount += roomArray[i, j + 1].EqualsOne((int) GeometryEnums.Wall) ? 1 : 0;
                        emptyCount += roomArray[i + 1, j].EqualsOne((int) GeometryEnums.Wall) ? 1 : 0;
                        emptyCount += roomArray[i - 1, j].EqualsOne((int) GeometryEnums.Wall) ? 1 : 0;

                        if (emptyCount < 2) continue;

                        neighborCount += roomArray[i, j - 1].EqualsOne((int) GeometryEnums.Floor,
                            (int) GeometryEnums.DrainFloor)
                            ? 1
                            : 0;
                        neighborCount += roomArray[i, j + 1].EqualsOne((int) GeometryEnums.Floor,
                            (int) GeometryEnums.DrainFloor)
                            ? 1
                            : 0;
                        neighborCount += roomArray[i + 1, j].EqualsOne((int) GeometryEnums.Floor,
                            (int) GeometryEnums.DrainFloor)
                            ? 1
                            : 0;
                        neighborCount += roomArray[i - 1, j].EqualsOne((int) GeometryEnums.Floor,
                            (int) GeometryEnums.DrainFloor)
                            ? 1
                            : 0;

                        if ((neighborCount != 1 && emptyCount == 3) || (neighborCount != 2 && emptyCount == 2))
                        {
                            continue;
                        }

                        if (roomArray[i - 1, j] == roomArray[i + 1, j] && roomArray[i, j - 1] == roomArray[i, j + 1])
                            continue;

                        vectors.Add(new Vector2(i, j));
                    }
                }
            }
        }

        // The count comes from MathHelper.NormalDistribution(0, 4) and stops early when candidates
        // run out; each placed cell is removed so no cell is used twice.
        var generateCount = MathHelper.NormalDistribution(0, 4);
        for (var i = 0; i < generateCount; i++)
        {
            if (vectors.Count == 0)
                break;
            var tempCoordinates = Random.Range(0, vectors.Count);
            // The prop depends on the level bracket: up to 10, up to 20, up to 30, up to 40. Cell
            // writes here do not rebuild collision.
            if (Global.GetCurrentLevelIndex <= 10)
            {
                entityArray[(int) vectors[tempCoordinates].x, (int) vectors[tempCoordinates].y] =
                    (int) Props.SpiderWebLamp;
            }
            else if (Global.GetCurrentLevelIndex <= 20)
            {
                entityArray[(int) vectors[tempCoordinates].x, (int) vectors[tempCoordinates].y] =
                    (int) Props.SpiderWebFloor;
            }
            else if (Global.GetCurrentLevelIndex <= 30)
            {
                entityArray[(int) vectors[tempCoordinates].x, (int) vectors[tempCoordinates].y] = (int) Props.ChainLamp;
            }
            else if (Global.GetCurrentLevelIndex <= 40)
            {
                entityArray[(int) vectors[tempCoordinates].x, (int) vectors[tempCoordinates].y] =
                    (int) Props.GarmboyLampLight;
            }

            vectors.RemoveAt(tempCoordinates);
        }
    }

    /// <summary>
    /// 1 when the room cell at coordinates matches one of enumValues through EqualsOne, else 0.
    /// </summary>
    private int CheckArrayValue(Vector2 coordinates, params GeometryEnums[] enumValues)
    {
        return roomArray[(int) coordinates.x, (int) coordinates.y].EqualsOne(enumValues) ? 1 : 0;
    }

    /// <summary>
    /// Starts from the builder's prop list without SpikeTrap when the first condition is
    /// DefeatBoss. If the room's layer includes Random, props whose drop data has a level range
    /// excluding the current level are removed; props with no drop-data entry stay. Otherwise the
    /// layer's own list is used as is, so the SpikeTrap removal does not apply. GetPropByChance
    /// makes the final pick.
    /// </summary>
    private PropData GetProp()
    {
        var propEnum = new List<Props>(Global.dungeonBuilder.props.ToArray());
        if (Global.dungeonEvent.conditions[0].conditionType == ConditionType.DefeatBoss)
        {
            propEnum.Remove(Props.SpikeTrap);
        }

        if (entityDataLayer.propEnum.Contains(Props.Random))
        {
            var level = Global.GetCurrentLevelIndex;

            for (var i = 0; i < propEnum.Count; i++)
                for (int j = 0; j < Global.dungeonBuilder.propsDropData.propData.Count; j++)
                {
                    if (propEnum[i] == Global.dungeonBuilder.propsDropData.propData[j].propEnum)
                    {
                        if (Global.dungeonBuilder.propsDropData.propData[j].levelRange.minValue <= level &&
                            Global.dungeonBuilder.propsDropData.propData[j].levelRange.maxValue >= level)
                        {
                            continue;
                        }

                        // Stepping i back after the removal keeps the next prop from being
                        // skipped; break leaves the drop-data scan for this prop.
                        propEnum.RemoveAt(i);
                        i--;
                        break;
                    }
                }
        }
        else
        {
            propEnum = entityDataLayer.propEnum;
        }

        return Global.dungeonBuilder.propsDropData.GetPropByChance(propEnum);
    }

    /// <summary>
    /// Only cells holding 0 qualify, so -1 exclusions, -666 footprint cells, markers and existing
    /// props are never offered.
    /// </summary>
    private Vector2[] GetValidPropCoordinate(int[,] array)
    {
        var validCoordinates = new List<Vector2>();
        for (var i = 0; i < array.GetLength(0); i++)
        {
            for (var j = 0; j < array.GetLength(1); j++)
            {
                if (array[i, j] == 0)
                {
                    validCoordinates.Add(new Vector2(i, j));
                }
            }
        }

        return validCoordinates.ToArray();
    }

    /// <summary>
    /// Rebuilds the shared PathController.collisionMap with only Floor and DrainFloor walkable
    /// and every prop cell blocked. For each door it then requires that each prop is reachable and
    /// that every character can still reach that door. On success the new prop's footprint cells
    /// other than its anchor are set to -666 in the caller's array, since outArray is the same
    /// array as inArray. With no doors it returns true.
    /// </summary>
    private bool CheckRoomPassability(List<Vector2> doorCoordinates, Vector2 newPropCoordinate, int[,] inArray,
        out int[,] outArray, List<Vector2> forbiddenCoords, Vector2 size)
    {
        // Only Floor and DrainFloor are walkable in this map, so marker cells count only because
        // the randomizers set them to Floor beforehand.
        var localCollisionMap = new bool[roomArray.GetLength(0), roomArray.GetLength(1)];
        outArray = inArray;
        for (var i = 0; i < roomArray.GetLength(0); i++)
        {
            for (var j = 0; j < roomArray.GetLength(1); j++)
            {
                localCollisionMap[i, j] = !(roomArray[i, j] == (int) GeometryEnums.Floor ||
                                            roomArray[i, j] == (int) GeometryEnums.DrainFloor);
            }
        }

        PathController.collisionMap = localCollisionMap;

        var propCoordinates = new List<Vector2>();
        var characterCoordinates = new List<Vector2>();
        for (var i = 0; i < entityArray.GetLength(0); i++)
        {
            for (var j = 0; j < entityArray.GetLength(1); j++)
            {
                // A nonzero cell that is not -1 and not a door counts as a prop, footprint cells
                // marked -666 included; a character is listed only where no prop is counted.
                if (inArray[i, j] != 0 && inArray[i, j] != -1 && !doorCoordinates.Contains(new Vector2(i, j)))
                {
                    propCoordinates.Add(new Vector2(i, j));
                }
                else if (characterArray[i, j] != 0)
                {
                    characterCoordinates.Add(new Vector2(i, j));
                }
            }
        }

        propCoordinates.ForEach(coordinate => { PathController.collisionMap[(int) coordinate.x, (int) coordinate.y] = true; });


        List<Vector2> path = new List<Vector2>();
        for (var i = 0; i < propCoordinates.Count; i++)
        {
            for (var j = 0; j < doorCoordinates.Count; j++)
            {
                // The prop's own cell is opened just long enough to start a path from it, then
                // closed again before characters are checked, so character paths treat the prop as
                // blocked.
                PathController.collisionMap[(int)propCoordinates[i].x, (int)propCoordinates[i].y] = false;
                path = PathController.FindPath(propCoordinates[i], doorCoordinates[j], null);
                if (path != null)
                {
                    PathController.collisionMap[(int)propCoordinates[i].x, (int)propCoordinates[i].y] = true;
                    // Every prop in the room, not just the new one, must reach every door, and all
                    // characters are checked again for each door.
                    for (var z = 0; z < characterCoordinates.Count; z++)
                    {
                        path = PathController.FindPath(characterCoordinates[z], doorCoordinates[j], null);
                        if (path == null)
                        {
                            PathController.collisionMap[(int) propCoordinates[i].x, (int) propCoordinates[i].y] = true;
                            return false;
                        }
                    }
                }
                else
                {
                    PathController.collisionMap[(int) propCoordinates[i].x, (int) propCoordinates[i].y] = true;
                    return false;
                }
            }

            // Leaves PathController.collisionMap with every prop blocked when the method returns.
            PathController.collisionMap[(int) propCoordinates[i].x, (int) propCoordinates[i].y] = true;
        }

        // Size (1,1) or (0,0) writes nothing. Size (2,3) at anchor (6,8) marks five cells: (6,7),
        // (6,6), (5,8), (5,7) and (5,6).
        for (var i = 0; i < Mathf.Abs(size.x); i++)
        {
            for (var j = 0; j < Mathf.Abs(size.y); j++)
            {
                if (i == 0 && j == 0)
                {
                    continue;
                }

                outArray[(int) newPropCoordinate.x - i, (int) newPropCoordinate.y - j] = -666;
            }
        }

        return true;
    }

    /// <summary>
    /// True as soon as MonsterSpawnPath returns a non-null path from the anchor to any one door for
    /// the monster's grid size; false only when every door fails. An empty door list leaves the
    /// starting value true.
    /// </summary>
    private bool CheckPassabilityForMonsters(List<Vector2> doorCoordinates, Vector2 newMonsterCoordinate,
        Character monster)
    {
        var passabilityState = true;
        for (var j = 0; j < doorCoordinates.Count; j++)
        {
            if (PathController.MonsterSpawnPath(newMonsterCoordinate, doorCoordinates[j], monster.gridSize) == null)
            {
                passabilityState = false;
            }
            else
            {
                passabilityState = true;
                break;
            }
        }

        if (passabilityState)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Incremented by both prop randomizers on each committed placement.
    /// </summary>
    public int propGCount = 0;
}
