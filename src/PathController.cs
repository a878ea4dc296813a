/*
 * Plans grid movement on a shared static collision map, where a true cell counts as a collision,
 * and turns the node lists it finds into world points for moves, doors, loot and range checks.
 * Most searches follow one order: write false over the mover's cells and often the goal's, ask the
 * lazily built Pathfinder for a route, then write those cells back, usually as true. Some calls
 * write back only part of what they freed, and those cells stay changed. Results go into the
 * shared static path list, so each search overwrites the last one. Grid x is the negated world x,
 * since world points are built as (-x, 0, y). Reach areas for 2x2 monsters come from physics
 * overlap boxes around floor colliders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathController
{
	#region Fields
	/// <summary>
	/// Holds the result of the latest search. Most pathing methods assign it, so its contents
	/// belong only to the last call and can be null after a failed search.
	/// </summary>
	private static List<Vector2> path = new List<Vector2>();
	/// <summary>
	/// Grid indexed [x, y]. A true entry makes CheckCollisionState report a collision. Assign it
	/// through collisionMap so the pathfinder is rebuilt with it.
	/// </summary>
	static bool[,] _collisionMap;
	/// <summary>
	/// Cached side length, read from dimension 0 of the map on first use while it is still 0.
	/// Replacing the map later does not refresh it.
	/// </summary>
	static int _dungeonSide;
	/// <summary>
	/// Built from the current map by the collisionMap setter, or lazily by the pathfinder property
	/// when still null.
	/// </summary>
	static Pathfinder _pathfinder;
	/// <summary>
	/// Scratch holder for the renderers of the tile ClearTiles is resetting.
	/// </summary>
	static MeshRenderer[] renders;
	static Color defaultColor = Color.white;
	static Color highlightColor = Color.magenta;
	/// <summary>
	/// Tiles that ClearTiles returns to defaultColor. ClearTiles empties the list once they are
	/// reset.
	/// </summary>
	static List<NoninteractableEntity> coloredTiles = new List<NoninteractableEntity>();
    /// <summary>
    /// Tiles painted through paintedTiles. The setter whitens the previous set before replacing it.
    /// </summary>
    static BaseEntity[] _paintedTiles;

    /// <summary>
    /// Lambda function for vision checking. Can be changed at any moment.
    /// sourcePosition and targetPosition.
    /// </summary>
    public static Func<Vector3, Vector3, bool> OnLineVision = (Vector3 sourcePosition, Vector3 targetPosition) =>
    {
        // True when the two positions share an x or a z value, so they lie on one row or column;
        // nothing between them is checked. Example: (-3,0,4) and (-3,0,9) pass, while (-3,0,4) and
        // (-4,0,5) do not.
        return sourcePosition.x == targetPosition.x || sourcePosition.z == targetPosition.z;
    };
	#endregion
	#region Properties
	/// <summary>
	/// Assigning the map also replaces the pathfinder. Even a temporary swap, as in the
	/// three-argument GetColisionMapState, builds a new Pathfinder on each assignment.
	/// </summary>
	public static bool[,] collisionMap
	{
		get { return _collisionMap; }
		set
		{
			_collisionMap = value;
			_pathfinder = new Pathfinder(collisionMap);
		}
	}

	public static int dungeonSide
	{
		get
		{
			// Reading this before any map is set throws, because GetLength is then called on a
			// null array.
			if (_dungeonSide == 0) {
				_dungeonSide = collisionMap.GetLength(0);
			}

			return _dungeonSide;
		}
	}

	static Pathfinder pathfinder
	{
		get
		{
			// Created on first use from the map in place at that moment. Later map assignments
			// replace it through the setter.
			if (_pathfinder == null) {
				_pathfinder = new Pathfinder(collisionMap);
			}

			return _pathfinder;
		}
	}

	public static BaseEntity[] paintedTiles
	{
        get { return _paintedTiles; }
		set
		{
            // Old tiles are whitened only when the new array differs. CompareBaseEntityArray
            // returns false for a null value, so assigning null also whitens the old set. Only the
            // first MeshRenderer found in each old tile's children is recolored.
            if (_paintedTiles != null && !CompareBaseEntityArray(_paintedTiles, value))
            {
                for (int i = 0; i < _paintedTiles.Length; i++)
                {
                    if (_paintedTiles[i] != null)
                        _paintedTiles[i].gameObject.GetComponentInChildren<MeshRenderer>().material.color = Color.white;
                }
            }
            _paintedTiles = value;
		}
	}
	#endregion
	#region Methods
	//Procedura do wyszukiwania drogi dla 2x2 i wiekszych
	private static List<Vector2> FindPath(Vector2 start, Vector2 end,int size)
	{
		// Runs size × size searches with offsets that accumulate, because x and y are never reset.
		// For size 2, start and end are shifted by (0,0), (0,1), (1,1) and (1,2) in turn. Only
		// list[0] is returned, the search made before any offset, so the result matches a plain
		// search from start to end, null included.
		List<List<Vector2>> list = new List<List<Vector2>>();
		int index1 = 0;
		int index2 = 0;
		do
		{
			index2 = 0;
			start.x = start.x + index1;
			end.x = end.x + index1;
			do
			{
				start.y = start.y + index2;
				end.y = end.y + index2;
				list.Add(pathfinder.FindPath(start, end));
				index2++;
			} while (index2 < size);
			index1++;
		} while (index1 < size);
		return list[0];
	}

	/// <summary>
	/// Picks the search by footprint. No character or a size of 1 uses a single-cell search, and
	/// larger sizes go through the size overload. A gridSize of 0 or less reaches the error log and
	/// returns null.
	/// </summary>
	public static List<Vector2> FindPath(Vector2 start, Vector2 end, Character character = null)
	{
		if (character == null || character.gridSize == 1)
			return pathfinder.FindPath(start, end);
		if (character != null && character.gridSize > 1)
			return FindPath(start, end, character.gridSize);
		Debug.LogError("wrong size");
		return null;
	}

	#region 2x2 Monster Tiles
	//This method returns a list of floors accessible to a 2x2 monster
	public static List<FloorScript> FindTilesFor2x2Monster(BaseEntity monster)
	{
		// fTiles gathers candidates from the four directions and the centre box, repeats included.
		// nTiles receives the same tiles with repeats removed.
		List<FloorScript> nTiles = new List<FloorScript>();
		List<FloorScript> fTiles = new List<FloorScript>();

		//Defines the monster center
		Vector2 center;

		//Getting the gameobject centre
		List<Vector2> vectorList = monster.GetCharacterGridCoordinates;
		// Cells whose x differs from |position.x| set center.y to position.z ∓ 0.5, depending on
		// whether their y lies below |position.z|. Other cells set center.x from position.x the
		// same way. Later cells overwrite values set by earlier ones.
		center = Vector2.zero;
		for (int i = 0; i < vectorList.Count; i++)
		{
			if (vectorList[i].x != Mathf.Abs(monster.gameObject.transform.position.x))
			{
				if (vectorList[i].y < Mathf.Abs(monster.gameObject.transform.position.z))
					center.y = monster.gameObject.transform.position.z - .5f;
				else
					center.y = monster.gameObject.transform.position.z + .5f;
			}
			else
			{
				if (vectorList[i].x < Mathf.Abs(monster.gameObject.transform.position.x))
					center.x = monster.gameObject.transform.position.x - .5f;
				else
					center.x = monster.gameObject.transform.position.x + .5f;
			}
		}

		//Temporarily removes monster from collision map
		ChangeCollisionMapTileState(new CollisionElement(monster as Monster, false));

		// The monster's cells were written free just above, so fSides does not count its own
		// footprint as blocked. The monster is written back only after the centre box is gathered.
		fTiles.AddRange(fSides(monster,center, 1, 0));
		fTiles.AddRange(fSides(monster,center, -1, 0));
		fTiles.AddRange(fSides(monster,center, 0, 1));
		fTiles.AddRange(fSides(monster,center, 0, -1));

		//Adds the tiles around the center
		List<FloorScript> list = new List<FloorScript>();
		// A box of half extent 0.75 spans 1.5 units, so from the centre it reaches the floors
		// under the 2x2 footprint itself. These floors are added without any collision check.
		Collider[] colliderArray = Physics.OverlapBox(new Vector3(center.x, 0, center.y), new Vector3(0.75f, 0.75f, 0.75f));
		for (int index = 0; index < colliderArray.Length; ++index)
		{
			if (colliderArray[index].gameObject.GetComponentInChildren<FloorScript>())
			{
				list.Add(colliderArray[index].gameObject.GetComponentInChildren<FloorScript>());
			}
		}
        fTiles.AddRange(list);

		//Bring back monster to collision map
		ChangeCollisionMapTileState(new CollisionElement(monster as Monster, true));

		//Fills nTiles with non repeating tiles to ensure no duplication of tiles
		for (int i = 0; i < fTiles.Count; i++)
		{
			// Each tile is appended and then compared with the entries before it, and removed on a
			// match, so the first occurrence is kept. The cost grows with the square of the
			// candidate count.
			nTiles.Add(fTiles[i]);
			if (i > 0)
				for (int j = 0; j < nTiles.Count - 1; j++)
				{
					if (nTiles[nTiles.Count-1] == nTiles[j])
						nTiles.RemoveAt(nTiles.Count-1);
				}
		}

		return nTiles;
	}

	/// <summary>
	/// Walks outward from the centre in one direction (xOffset or yOffset of ±1), testing 2x2
	/// blocks through 1.5-unit overlap boxes. A block counts only when at least 4 of its floor
	/// colliders are free, and the first block that fails ends the whole direction. From each
	/// accepted block it also branches both ways along the other axis, for up to maxDistance −
	/// distance steps, giving a diamond of reach. With maxDistance 3, the block at distance 1
	/// branches 2 steps, the one at distance 2 branches 1, and the one at distance 3 none.
	/// </summary>
	private static List<FloorScript> fSides(BaseEntity monster, Vector2 center, int xOffset, int yOffset)
	{
		Collider[] colliderArray;
		int state;

		List<FloorScript> list = new List<FloorScript>();
		for (int distance = 1; distance <= monster.maxDistance; distance++)
		{
			state = 0;
			colliderArray = Physics.OverlapBox(new Vector3(center.x + distance * xOffset, 0, center.y + distance * yOffset), new Vector3(0.75f, 0.75f, 0.75f));
			for (int index = 0; index < colliderArray.Length; ++index)
				if (colliderArray[index].gameObject.GetComponentInChildren<FloorScript>())
				{
					// Floor positions become grid cells by taking the absolute values of world x
					// and z, which matches the negated x used for world points elsewhere.
					if (!GetColisionMapState(new Vector2(Mathf.Abs(colliderArray[index].gameObject.transform.position.x),
						Mathf.Abs(colliderArray[index].gameObject.transform.position.z))) )
					{
						state++;
					}
				}
			// Fewer than 4 free floors means the 2x2 block does not fit. The break leaves the
			// distance loop, so nothing farther in this direction is gathered.
			if (state < 4)
				break;

			// Zeroed so the side branches start counting from 0. The adding pass below never
			// increments state.
			state = 0;
			for (int index = 0; index < colliderArray.Length; ++index)
				if (colliderArray[index].gameObject.GetComponentInChildren<FloorScript>())
				{
					if (!GetColisionMapState(new Vector2(Mathf.Abs(colliderArray[index].gameObject.transform.position.x),
						Mathf.Abs(colliderArray[index].gameObject.transform.position.z))))
					{
						list.Add(colliderArray[index].gameObject.GetComponent<FloorScript>());
					}
				}

			// Positive side branch. With xOffset set it steps along +y, otherwise along +x. A
			// block that fails the 4-free test stops only this branch.
			for (int i2 = 1; i2 <= monster.maxDistance - distance; i2++)
			{
				if (xOffset != 0)
					colliderArray = Physics.OverlapBox(new Vector3(center.x + distance * xOffset, 0, center.y + i2), new Vector3(0.75f, 0.75f, 0.75f));
				else
					colliderArray = Physics.OverlapBox(new Vector3(center.x + i2, 0, center.y + distance * yOffset), new Vector3(0.75f, 0.75f, 0.75f));
				for (int index = 0; index < colliderArray.Length; ++index)
					if (colliderArray[index].gameObject.GetComponentInChildren<FloorScript>())
					{
						if (!GetColisionMapState(new Vector2(Mathf.Abs(colliderArray[index].gameObject.transform.position.x),
							Mathf.Abs(colliderArray[index].gameObject.transform.position.z))) )
						{
							state++;
						}
					}
				if (state < 4)
					break;

				state = 0;
				for (int index = 0; index < colliderArray.Length; ++index)
					if (colliderArray[index].gameObject.GetComponentInChildren<FloorScript>())
					{
						if (!GetColisionMapState(new Vector2(Mathf.Abs(colliderArray[index].gameObject.transform.position.x),
							Mathf.Abs(colliderArray[index].gameObject.transform.position.z))))
						{
							list.Add(colliderArray[index].gameObject.GetComponent<FloorScript>());
						}
					}
			}

			// Negative side branch, mirroring the one above: it steps along −y or −x and keeps the
			// same stop rule.
			state = 0;
			for (int i2 = 1; i2 <= monster.maxDistance - distance; i2++)
			{
				if (xOffset != 0)
					colliderArray = Physics.OverlapBox(new Vector3(center.x + distance * xOffset, 0, center.y - i2), new Vector3(0.75f, 0.75f, 0.75f));
				else
					colliderArray = Physics.OverlapBox(new Vector3(center.x - i2, 0, center.y + distance * yOffset), new Vector3(0.75f, 0.75f, 0.75f));
				for (int index = 0; index < colliderArray.Length; ++index)
					if (colliderArray[index].gameObject.GetComponentInChildren<FloorScript>())
					{
						if (!GetColisionMapState(new Vector2(Mathf.Abs(colliderArray[index].gameObject.transform.position.x),
							Mathf.Abs(colliderArray[index].gameObject.transform.position.z))) )
						{
							state++;
						}
					}
				if (state < 4)
					break;

				state = 0;
				for (int index = 0; index < colliderArray.Length; ++index)
					if (colliderArray[index].gameObject.GetComponentInChildren<FloorScript>())
					{
						if (!GetColisionMapState(new Vector2(Mathf.Abs(colliderArray[index].gameObject.transform.position.x),
							Mathf.Abs(colliderArray[index].gameObject.transform.position.z))))
						{
							list.Add(colliderArray[index].gameObject.GetComponent<FloorScript>());
						}
					}
			}
		}
		return list;
	}
    #endregion 2x2 Monster Tiles
    /// <summary>
    /// Arrays count as equal when their lengths match and each index pair is either equal or has a
    /// null on one side. A null array on either side gives false. Example: [A, null] and [A, B] are
    /// equal, while [A, B] and [A, C] are not.
    /// </summary>
    private static bool CompareBaseEntityArray(BaseEntity[] arrayA, BaseEntity[] arrayB)
    {
        if (arrayA == null || arrayB == null)
            return false;
        if (arrayA.Length != arrayB.Length)
            return false;
        for (int i = 0; i < arrayA.Length; i++)
        {
            if (arrayA[i] != null && arrayB[i] != null && !arrayA[i].Equals(arrayB[i]))
                return false;
        }
        return true;
    }

    public static List<Vector2> GetPathTileLocations(Character character, Vector2 end)
    {
        // The character's own cells are written free so the search can leave them, then written
        // back as blocked. The route is also kept in path.
        ChangeCollisionMapTileState(new CollisionElement(character, false));
        path = FindPath(character.location, end, character);
        ChangeCollisionMapTileState(new CollisionElement(character, true));
        return path;
    }

    public static void ClearTiles()
    {
        for (int i = 0; i < coloredTiles.Count; i++)
        {
            // Every renderer under the tile is collected. ChangeTileColor skips any renderer whose
            // FloorScript is missing or has disabeColoring set.
            renders = coloredTiles[i].gameObject.transform.GetComponentsInChildren<MeshRenderer>();
            ChangeTileColor(renders, defaultColor);
        }

        coloredTiles.Clear();
    }

    private static void ChangeTileColor(MeshRenderer[] meshRenderers, Color color)
    {
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            // The FloorScript may sit on the renderer's object or on a parent. Renderers with
            // neither are left unchanged.
            FloorScript floor = meshRenderers[i].gameObject.GetComponentInParent<FloorScript>();

            if (floor != null && !floor.disabeColoring)
            {
                meshRenderers[i].transform.GetComponent<Renderer>().material.color = color;
            }
        }
    }

    /// <summary>
    /// Reroutes a character that is already moving. The player is skipped until it has entered the
    /// dungeon and recreation is allowed. Any character whose current action is not a MoveAction
    /// leaves path null.
    /// </summary>
    private static void ReCreatepath(Character character, Vector3 destination)
    {
        if (character == Global.player)
        {
            if (!Global.player.enteredDungeon || !Global.player.pathRecreateAllowed)
            {
                return;
            }
        }
        path = null;
        if (character.currentAction is MoveAction)
        {
            // BreakMovement drops the actions queued behind the running step, and the new search
            // starts at the cell where that step ends.
            Vector3 sourcePosition = BreakMovement(character);
            CombatController.movePlayer = false;
            // The start cell's state is flipped for the search and flipped back afterwards. A
            // blocked start (true) is searched as free and then set true again, while a free start
            // is searched as blocked and then set free.
            ChangeCollisionMapTileState(new CollisionElement(MathHelper.TranslateVector(sourcePosition), !GetColisionMapState(MathHelper.TranslateVector(sourcePosition), character.gridSize), character.gridSize));
            path = FindPath(MathHelper.TranslateVector(sourcePosition), MathHelper.TranslateVector(destination), character);
            ChangeCollisionMapTileState(new CollisionElement(MathHelper.TranslateVector(sourcePosition), !GetColisionMapState(MathHelper.TranslateVector(sourcePosition), character.gridSize), character.gridSize));
            // The arrow is redrawn toward the destination whether or not the search found a route.
            MovementArrow.DrawLinesPath(destination, true);
        }
    }

    /// <summary>
    /// Each element writes its state into a size × size block whose highest corner is its
    /// coordinate. For example, size 2 at (5,7) sets (5,7), (5,6), (4,7) and (4,6). The do-while
    /// writes at least one cell even for a size of 0 or less, and a block reaching below index 0
    /// makes the array access throw.
    /// </summary>
    public static void ChangeCollisionMapTileState(params CollisionElement[] elements)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            int collisionsChangedX = 0;
            int collisionsChangedY = 0;
            do
            {
                collisionsChangedY = 0;
                do
                {
                    collisionMap[(int)elements[i].coordinate.x - collisionsChangedX, (int)elements[i].coordinate.y - collisionsChangedY] = elements[i].state;
                    collisionsChangedY++;
                } while (collisionsChangedY < elements[i].size);
                collisionsChangedX++;
            } while (collisionsChangedX < elements[i].size);
        }
    }

    public static List<Vector2> CheckPathToDestination(Vector3 source, Vector3 destination, Character character)
    {
        // Frees only the single cells at source and destination, yet the search starts from
        // character.location. Both cells are written back as blocked.
        ChangeCollisionMapTileState(new CollisionElement(source, false), new CollisionElement(destination, false));
        path = FindPath(character.location, MathHelper.TranslateVector(destination), character);
        ChangeCollisionMapTileState(new CollisionElement(source, true), new CollisionElement(destination, true));

        if (path == null)
        {
            // The retry runs only for an idle character, or for one whose MoveAction starts away
            // from its own transform position and aims somewhere other than destination. Inside,
            // only characters larger than one cell retry.
            if (character.currentAction == null || (character.currentAction is MoveAction &&
                character.currentAction.GetSorcePosition != character.gameObject.transform.position && character.currentAction.targetPosition != destination))
            {
                if (character.gridSize > 1)
                {
                    // The destination's prior state is recorded so it can be restored exactly,
                    // while the character's own block is written back as blocked.
                    bool destinationState = GetColisionMapState(destination, character.gridSize);
                    ChangeCollisionMapTileState(new CollisionElement(character.location, false, character.gridSize), 
                        new CollisionElement(destination, false, character.gridSize));
                    path = FindPath(MathHelper.TranslateVector(source), MathHelper.TranslateVector(destination), character);
                    ChangeCollisionMapTileState(new CollisionElement(character.location, true, character.gridSize), 
                        new CollisionElement(destination, destinationState, character.gridSize));
                }
            }
        }
        
        return path;
    }

    public static List<Vector2> StairPosition(Vector3 source, Vector3 destination)
    {
        ChangeCollisionMapTileState(new CollisionElement(source, false), new CollisionElement(destination, false));
        path = FindPath(MathHelper.TranslateVector(source), MathHelper.TranslateVector(destination),null);
        ChangeCollisionMapTileState(new CollisionElement(destination, true));
        return path;
    }


    public static List<Vector2> CreatePath(Vector3 source, Vector3 destination, Character character)                                    
    {
        if (character is Player)
        {
            // && binds tighter than ||, so an opening door alone returns null. Otherwise null is
            // returned only while the running MoveAction already targets this destination's cell.
            if (Global.player.doorIsOpening || character.currentAction is MoveAction &&
                destination.TranslateVector().Equals((character.currentAction as MoveAction).targetLocation))
                return null;
        }

        ChangeCollisionMapTileState(new CollisionElement(character, false));
        // character.gridSize is an int, so this call goes straight to the private size overload
        // and bypasses the error check of the Character overload.
        path = FindPath(MathHelper.TranslateVector(source), MathHelper.TranslateVector(destination), character.gridSize);
        ChangeCollisionMapTileState(new CollisionElement(character, true));

        if (path == null)
        {
            if (character.currentAction == null || (character.currentAction is MoveAction &&
                character.currentAction.GetSorcePosition != character.gameObject.transform.position && character.currentAction.targetPosition != destination))
            {
                if (character.gridSize > 1)
                {
                // Same fallback as CheckPathToDestination: free both blocks, retry, then restore
                // the character as blocked and the destination to its recorded state.
                bool destinationState = GetColisionMapState(destination, character.gridSize);
                ChangeCollisionMapTileState(new CollisionElement(character.location, false, character.gridSize), 
                    new CollisionElement(destination, false, character.gridSize));
                path = FindPath(MathHelper.TranslateVector(source), MathHelper.TranslateVector(destination), character.gridSize);
                ChangeCollisionMapTileState(new CollisionElement(character.location, true, character.gridSize),  
                    new CollisionElement(destination, destinationState, character.gridSize));
                }
            }
        }
        return path;
    }

    /// <summary>
    /// Entry point for ordering a move. Several guards run in turn before the map is touched: a
    /// door opening or a duplicate target, a player acting out of turn, and immobilization. A found
    /// route goes to the dungeon controller as world points. When none is found, the character's
    /// behavior target is cleared.
    /// </summary>
    public static void CreatePath(Vector3 destination, Character character, Room room, Character target = null)
    {
        if (character is Player)
        {
            if (Global.player.doorIsOpening || character.currentAction is MoveAction &&
                destination.TranslateVector().Equals((character.currentAction as MoveAction).targetLocation))
                return;
        }
        // A player that is not the dungeon controller's current character cannot start a move.
        if (character is Player && Global.dungeonController.currentCharacter != character)
            return;
        if (character.characterStatus.Contains(CharacterStatus.Immobilized))
        {
            if (character is Player)
            {
                // Only the player gets feedback. The localized text goes to both the combat log
                // and the floating text, and other immobilized characters return silently.
                List<CombatLogText> combatLog = new List<CombatLogText>();
                combatLog.Add(new CombatLogText(I2.Loc.ScriptLocalization.Get("You are Immobilized")));
                CombatLog.inst.AddText(combatLog);
                CombatLog.inst.AddFloatingText(combatLog);
            }
            return;
        }

        if (character.GetActionCount > 0)
        {
            // Queued actions are scanned from last to first. A queued MoveAction already aimed at
            // this cell ends the call; otherwise ReCreatepath reroutes from the end of the running
            // step.
            for (int i = character.GetActionCount - 1; i >= 0; i--)
            { 
                if (character.GetAction(i) is MoveAction)
                {
                    if (destination.TranslateVector().Equals((character.GetAction(i) as MoveAction).targetLocation))
                        return;
                }
            }
            ReCreatepath(character, destination);
        }
        else
        {
            ChangeCollisionMapTileState(new CollisionElement(character, false));
            path = FindPath(character.location, MathHelper.TranslateVector(destination),character);
            ChangeCollisionMapTileState(new CollisionElement(character, true));
        }

        if (path == null)
        {
            // Unlike the other fallbacks, this one runs for any footprint, but only when the
            // destination block reports no collision. When a target is given, the destination is
            // freed and restored using the target's size.
            if (character.currentAction == null || (character.currentAction is MoveAction &&
                character.currentAction.GetSorcePosition != character.gameObject.transform.position && character.currentAction.targetPosition != destination))
            {
                bool destinationState = GetColisionMapState(destination, character.gridSize);
                if (!destinationState)
                {
                    ChangeCollisionMapTileState(new CollisionElement(character.location, false, character.gridSize), 
                        new CollisionElement(destination, false, target == null ? character.gridSize : target.gridSize));
                    path = FindPath(character.location, MathHelper.TranslateVector(destination),character);
                    ChangeCollisionMapTileState(new CollisionElement(character.location, true, character.gridSize),  
                        new CollisionElement(destination, destinationState, target == null ? character.gridSize : target.gridSize));

                    // The last node is dropped when more than one remains, so the character stops
                    // one cell short of the destination.
                    if ( path != null && path.Count > 1)
                        path.RemoveAt(path.Count-1);
                }
            }
        }
        if (path != null)
        {
            List<Vector3> sPath = new List<Vector3>();
            if (character.inCombat)
            {
                // In combat the route is cut to distanceLeft steps. A 5-node route with 3 steps
                // left moves through the first 3 nodes; out of combat the whole route is used.
                if (path.Count > character.distanceLeft)
                {
                    for (int index = 0; index < character.distanceLeft; index++)
                    {
                        // Each grid node becomes a world point by negating x and putting grid y on
                        // world z, at height 0.
                        sPath.Add(new Vector3(-path[index].x, 0, path[index].y));
                    }
                }
                else
                {
                    for (int index = 0; index < path.Count; index++)
                    {
                        sPath.Add(new Vector3(-path[index].x, 0, path[index].y));
                    }
                }
            }
            else
            {
                for (int index = 0; index < path.Count; index++)
                {
                    sPath.Add(new Vector3(-path[index].x, 0, path[index].y));
                }
            }
            Global.dungeonController.MovePlayer(character, sPath);
        }
        else
        {
            if (character.behavior.target != null)
                character.behavior.target = null;
        }
    }


    /// <summary>
    /// Plans the player's route for the movement arrow and returns it as world points. It moves no
    /// one.
    /// </summary>
    public static List<Vector3> CreatePathForArrow(Vector3 destination)
    {
        Character character = Global.player;
        // One element is reused by flipping its state: false frees the player's block for the
        // search, and true writes it back.
        CollisionElement localPlayerElement = new CollisionElement(character.location, false, character.gridSize);
        ChangeCollisionMapTileState(localPlayerElement);
        path = FindPath(character.location, MathHelper.TranslateVector(destination), character);
        localPlayerElement.state = !localPlayerElement.state;
        ChangeCollisionMapTileState(localPlayerElement);
        if (path == null)
        {
            // Fallback: the destination block is freed as well, then restored to its recorded
            // state. The final node is dropped so the route ends beside the destination.
            bool destinationState = GetColisionMapState(destination, character.gridSize);
            CollisionElement destinationColpaseElement = new CollisionElement(destination, false, character.gridSize);
            localPlayerElement.state = !localPlayerElement.state;
            ChangeCollisionMapTileState(localPlayerElement,destinationColpaseElement);
            path = FindPath(character.location, MathHelper.TranslateVector(destination), character);
            localPlayerElement.state = !localPlayerElement.state;
            destinationColpaseElement.state = destinationState;
            ChangeCollisionMapTileState(localPlayerElement);
            ChangeCollisionMapTileState(destinationColpaseElement);

            if (path != null && path.Count > 1)
                path.RemoveAt(path.Count - 1);
            // A single remaining node is discarded when the player is within 1.25 world units of
            // the destination. For example, a distance of 1.0 gives null and 2.0 keeps the node.
            if (path != null && path.Count == 1)
            {
                if (Vector3.Distance(character.gameObject.transform.position, destination) < 1.25f)
                    path = null;
            }
        }
        if (path != null)
        {
            List<Vector3> vector3 = new List<Vector3>();
            for (int i = 0; i < path.Count; i++)
            {
                // Nodes become world points through MathHelper.TranslateVector here, not through
                // the inline (-x, 0, y) form used for movement.
                vector3.Add(MathHelper.TranslateVector(path[i]));
            }
            return vector3;
        }
        return null;
    }


    /// <summary>
    /// Runs the same two-stage search as CreatePathForArrow for any entity. It goes through the
    /// private size overload, so a size below 1 still searches once instead of reaching the error
    /// log.
    /// </summary>
    public static List<Vector3> CreatePathForSelectedSource(BaseEntity source, Vector3 destination)
    {
        BaseEntity character = source;
        CollisionElement localPlayerElement = new CollisionElement(character.location, false, character.gridSize);
        ChangeCollisionMapTileState(localPlayerElement);
        path = FindPath(character.location, MathHelper.TranslateVector(destination), character.gridSize);
        localPlayerElement.state = !localPlayerElement.state;
        ChangeCollisionMapTileState(localPlayerElement);
        if (path == null)
        {
            bool destinationState = GetColisionMapState(destination, character.gridSize);
            CollisionElement destinationColpaseElement = new CollisionElement(destination, false, character.gridSize);
            localPlayerElement.state = !localPlayerElement.state;
            ChangeCollisionMapTileState(localPlayerElement, destinationColpaseElement);
            path = FindPath(character.location, MathHelper.TranslateVector(destination), character.gridSize);
            localPlayerElement.state = !localPlayerElement.state;
            destinationColpaseElement.state = destinationState;
            ChangeCollisionMapTileState(localPlayerElement);
            ChangeCollisionMapTileState(destinationColpaseElement);

            if (path != null && path.Count > 1)
                path.RemoveAt(path.Count - 1);
            if (path != null && path.Count == 1)
            {
                if (Vector3.Distance(character.gameObject.transform.position, destination) < 1.25f)
                    path = null;
            }
        }
        if (path != null)
        {
            List<Vector3> vector3 = new List<Vector3>();
            for (int i = 0; i < path.Count; i++)
            {
                vector3.Add(MathHelper.TranslateVector(path[i]));
            }
            return vector3;
        }
        return null;
    }

    /// <summary>
    /// Rechecks a queued move by freeing the source character, searching from the action's source
    /// position to its target cell and restoring the cells. When no route exists, it destroys the
    /// scene object named "Character Path", if present, and returns false.
    /// </summary>
    public static bool MovementValidation(BaseAction action)
    {
        ChangeCollisionMapTileState(new CollisionElement(action.GetSourceCharacter, false));
        path = FindPath(MathHelper.TranslateVector(action.GetSorcePosition), action.targetLocation, action.GetSourceCharacter);
        ChangeCollisionMapTileState(new CollisionElement(action.GetSourceCharacter, true));
        if (path == null)
        {
            if (GameObject.Find("Character Path") != null)
            {
                UnityEngine.Object.Destroy(GameObject.Find("Character Path"));
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Scans the size × size block ending at coordinate, laid out as ChangeCollisionMapTileState
    /// writes it. It reports a collision at the first blocked cell or the first index below 0; for
    /// size 2 at (0,3), the cell (-1,3) is hit and true is returned. Indices past the upper bound
    /// are not checked before the array is read.
    /// </summary>
    private static bool CheckCollisionState(Vector2 coordinate,int gridSize = 1)
    {
        int index = 0;
        int count = 0;
        do
        {
            count = 0;
            do
            {
                if (coordinate.x - index < 0 || coordinate.y - count < 0 || collisionMap[(int)coordinate.x - index, (int)coordinate.y - count])
                {
                    return true;
                }
                count++;
            } while (count < gridSize);
            index++;
        } while (index < gridSize);

        return false;
    }

    public static bool GetColisionMapState(Vector2[] coordinates, int size)
    {
        // Every coordinate is checked before the answer is read. The result is true when any of
        // their blocks reports a collision, and false for an empty array.
        List<bool> boolList = new List<bool>();
        for (int i = 0; i < coordinates.Length; i++)
        {
            boolList.Add(CheckCollisionState(new Vector2(coordinates[i].x, coordinates[i].y), size));
        }

        return boolList.Contains(true) ? true : false;
    }

    public static bool GetColisionMapState(Vector2 coordinates, int size = 1)
    {
        return CheckCollisionState(new Vector2(coordinates.x, coordinates.y), size);
    }

    public static bool GetColisionMapState(Vector2 coordinates, int size, bool[,] array)
    {
        // Swaps the other map in through the setter and back again. This replaces the shared map
        // while the check runs and rebuilds the pathfinder on both assignments.
        bool[,] oldCollisionMap = collisionMap;
        collisionMap = array;
        bool result = CheckCollisionState(new Vector2(coordinates.x, coordinates.y), size);
        collisionMap = oldCollisionMap;
        return result;
    }

    public static bool GetColisionMapState(Vector3 coordinates, int size)
    {
        return CheckCollisionState(MathHelper.TranslateVector(coordinates), size);
    }

    /// <summary>
    /// Lists the unit-step points from source toward target along one axis, leaving out source and
    /// ending on target, with y taken from target. Equal x walks along z; otherwise it walks along
    /// x with z fixed at source.z. Example: (0,0,0) to (0,0,-2) gives (0,0,-1) and (0,0,-2). The
    /// difference must be a whole number, or heading never equals the target and the loop does not
    /// end.
    /// </summary>
    public static List<Vector3> GetCoordinatesFromPath(Vector3 source, Vector3 target)                                                  
    {
        List<Vector3> vector3List= new List<Vector3>();
        // NaN compares unequal to everything, so the loop body always runs at least once.
        Vector3 heading = new Vector3(float.NaN, float.NaN, float.NaN);
        int index = 0;
        if (source.x == target.x)
        {
            while (heading.z != target.z)
            {
                heading = new Vector3(source.x, target.y, source.z + index);
                vector3List.Add(heading);
                if (source.z > target.z)
                {
                    index--;
                }
                else if (source.z < target.z)
                {
                    index++;
                }
                else
                {
                    // When start and end match, one point is added and then removed below, leaving
                    // an empty list.
                    break;
                }
            }
        }
        else
        {
            while (heading.x != target.x)
            {
                heading = new Vector3(source.x + index, target.y, source.z);
                vector3List.Add(heading);
                if (source.x > target.x)
                {
                    index--;
                }
                else if (source.x < target.x)
                {
                    index++;
                }
                else
                {
                    break;
                }
            }
        }
        vector3List.RemoveAt(0);
        return vector3List;
    }

    public static Vector3 BreakMovement(Character character)
    {
        // Passes start 1 and GetActionCount − 1 to RemoveAction, the entries behind the current
        // action, and returns where the current action ends. currentAction must not be null.
        character.RemoveAction(1, character.GetActionCount - 1);
        return character.currentAction.targetPosition;
    }

    /// <summary>
    /// Walks the character next to a door and then opens it. The character and destination[0] are
    /// freed for the search and written back as blocked. The last node, the door cell, is left out
    /// of the movement.
    /// </summary>
    public static void CreatePathToDoor(SimpleDoor interactableEntity, Vector3[] destination, Character character, Room room)
    {
        if (Global.player.dungeonLevelCompleted)
            return;
        if (character.GetActionCount > 0 && !(character.currentAction is OpenDoorAction))
        {
            Vector3 sourcePosition = BreakMovement(character);
            ChangeCollisionMapTileState(new CollisionElement(character, false), new CollisionElement(destination[0], false));
            // After an interrupted move, the search starts from MathHelper.TranslateVector applied
            // to the character itself.
            path = FindPath(MathHelper.TranslateVector(character), MathHelper.TranslateVector(destination[0]), character);
            ChangeCollisionMapTileState(new CollisionElement(character, true), new CollisionElement(destination[0], true));
        }
        else
        {
            ChangeCollisionMapTileState(new CollisionElement(character, false), new CollisionElement(destination[0], false));
            path = FindPath(character.location, MathHelper.TranslateVector(destination[0]), character);
            ChangeCollisionMapTileState(new CollisionElement(character, true), new CollisionElement(destination[0], true));
        }
        if (path == null)
            return;

        List<Vector3> sPath = new List<Vector3>();

        for (int index = 0; index < path.Count - 1; index++)
        {
            sPath.Add(new Vector3(-path[index].x, 0, path[index].y));
        }

        // An empty route skips MovePlayer, but PlayerOpenDoor still runs as long as the search
        // returned a route.
        if (sPath.Count != 0)
            Global.dungeonController.MovePlayer(character, sPath);
        Global.dungeonController.PlayerOpenDoor(interactableEntity, destination, room);
    }

    /// <summary>
    /// Single-destination variant. An interrupted move starts where the running step ends, with the
    /// character's full block freed around that point. MovePlayer is called even for an empty
    /// route, and no door opening follows.
    /// </summary>
    public static void CreatePathToDoor(SimpleDoor interactableEntity, Vector3 destination, Character character)
    {
        if (Global.player.dungeonLevelCompleted)
            return;
        if (character.GetActionCount > 0)
        {
            Vector3 sourcePosition = BreakMovement(character);
            CombatController.movePlayer = false;
            ChangeCollisionMapTileState(new CollisionElement(sourcePosition, false, character.gridSize), 
                new CollisionElement(destination, false, character.gridSize));
            path = FindPath(MathHelper.TranslateVector(sourcePosition), MathHelper.TranslateVector(destination), character);
            ChangeCollisionMapTileState(new CollisionElement(sourcePosition, true, character.gridSize),  
                new CollisionElement(destination, true, character.gridSize));
        }
        else
        {
            ChangeCollisionMapTileState(new CollisionElement(character, false),
                new CollisionElement(destination, false, character.gridSize));
            path = FindPath(character.location, MathHelper.TranslateVector(destination), character);
            ChangeCollisionMapTileState(new CollisionElement(character, true),
                new CollisionElement(destination, true, character.gridSize));
        }
        if (path == null)
            return;

        List<Vector3> sPath = new List<Vector3>();

        for (int index = 0; index < path.Count - 1; index++)
        {
            sPath.Add(new Vector3(-path[index].x, 0, path[index].y));
        }

        Global.dungeonController.MovePlayer(character, sPath);
    }

    /// <summary>
    /// Walks the character to a loot object and returns the world points sent to MovePlayer. It
    /// returns null when the player may not recreate paths, when the character is immobilized, or
    /// when no route exists.
    /// </summary>
    public static Vector3[] PathToLootObject(InteractableEntity interactableEntity, Vector3 destination, Character character, Room room, bool chestIsAtWall)
    {
        if (character.characterStatus.Contains(CharacterStatus.Immobilized) || Global.player.pathRecreateAllowed == false)
            return null;
        // Starts from the transform position. If a running move other than a door opening is cut
        // short, it starts where that step ends instead.
        Vector3 sourcePosition = character.gameObject.transform.position;

        if (character.GetActionCount > 0 && !(character.currentAction is OpenDoorAction))
        {
            sourcePosition = BreakMovement(character);
            CombatController.movePlayer = false;
        }

        ChangeCollisionMapTileState(new CollisionElement(character, false), new CollisionElement(destination, false));
        path = FindPath(MathHelper.TranslateVector(sourcePosition), MathHelper.TranslateVector(destination), character);
        ChangeCollisionMapTileState(new CollisionElement(character, true), new CollisionElement(destination, true));

        if (path == null)
            return null;

        List<Vector3> sPath = new List<Vector3>();

        // A chest at a wall keeps the final node in the route. Otherwise the last node is dropped,
        // so the character stops one cell before the destination.
        if (chestIsAtWall)
        {
            for (int index = 0; index < path.Count; index++)
            {
                sPath.Add(new Vector3(-path[index].x, 0, path[index].y));
            }
        }
        else
        {
            for (int index = 0; index < path.Count - 1; index++)
            {
                sPath.Add(new Vector3(-path[index].x, 0, path[index].y));
            }
        }
        Global.dungeonController.MovePlayer(character, sPath);
        return sPath.ToArray();
    }

    /// <summary>
    /// Searches only when the destination block is free for the character's size; otherwise path
    /// stays null. The character is written back as blocked in both cases.
    /// </summary>
    public static List<Vector2> PatrolInRoom(Character character,Vector2 destination)
    {
        ChangeCollisionMapTileState(new CollisionElement(character, false));
        path = null;
        if (!GetColisionMapState(destination, character.gridSize))
        {
            path = FindPath(character.location, destination, character);
        }
        ChangeCollisionMapTileState(new CollisionElement(character, true));
        return path;
    }

    public static List<Vector2> GetPathToAgropoint(Character character, Vector2 destination)
    {
        if (character == null)
            return null;
        // Frees the character and the destination block and searches, then writes back only the
        // character. The destination is blocked again only if a room floor at that cell has an
        // entity above it, using that entity's size; otherwise it stays free.
        ChangeCollisionMapTileState(new CollisionElement(character, false), new CollisionElement(destination, false, character.gridSize));
        path = FindPath(character.location, destination, character);
        ChangeCollisionMapTileState(new CollisionElement(character, true));
        NoninteractableEntity interactableEntity = null;
        for (int rindex = 0; rindex < Global.dungeonController.rooms.Count; rindex++)
        {
            if (Global.dungeonController.rooms[rindex].floors.TryGetValue(destination, out interactableEntity) && 
                interactableEntity.gameObject.GetComponentInChildren<FloorScript>().entityAbove != null)
            {
                ChangeCollisionMapTileState(new CollisionElement(destination, true, interactableEntity.gameObject.GetComponentInChildren<FloorScript>().entityAbove.gridSize));
                break;
            }
        }

        // Retries only when the first search failed and the destination block now reports no
        // collision. It repeats the same free, search and restore steps.
        if (path == null && !GetColisionMapState(destination, character.gridSize))
        {                                                                                                                           
            ChangeCollisionMapTileState(new CollisionElement(character, false), new CollisionElement(destination, false, character.gridSize));
            path = FindPath(character.location, destination, character);
            // interactableEntity holds the last TryGetValue output, which is null when the final
            // room has no floor at destination, so it is checked before use.
            if (interactableEntity != null && interactableEntity.gameObject.GetComponentInChildren<FloorScript>().entityAbove != null)
            {
                ChangeCollisionMapTileState(new CollisionElement(destination, true, interactableEntity.gameObject.GetComponentInChildren<FloorScript>().entityAbove.gridSize));
            }
            ChangeCollisionMapTileState(new CollisionElement(character, true));

        }
        return path;
    }

    /// <summary>
    /// returns the smallest distance between the grid sections of two entities
    /// </summary>
    public static float GetDistance(BaseEntity characterSource, BaseEntity characterTarget)
    {
        // Characters contribute every grid cell they cover, other entities only their location.
        // Example: cells (0,0) and (1,0) against a target at (3,0) give 2. If either side has no
        // cells, float.MaxValue is returned.
        Vector2[] sourcePositions = (characterSource is Character) ? (characterSource as Character).GetCharacterGridCoordinates.ToArray() 
            : new Vector2[]{characterSource.location};
        Vector2[] targetPositions = (characterTarget is Character) ? (characterTarget as Character).GetCharacterGridCoordinates.ToArray() 
            : new Vector2[]{ characterTarget.location };

        float distance = float.MaxValue;
        for (int sourceLocationIndex = 0; sourceLocationIndex < sourcePositions.Length; sourceLocationIndex++)
        {
            for (int targetLocationIndex = 0; targetLocationIndex < targetPositions.Length; targetLocationIndex++)
            {
                if (Vector2.Distance(sourcePositions[sourceLocationIndex], targetPositions[targetLocationIndex]) < distance)
                {
                    distance = Vector2.Distance(sourcePositions[sourceLocationIndex], targetPositions[targetLocationIndex]);
                }
            }
        }
        return distance;
    }

    public static float GetDistance(GameObject characterSource, GameObject characterTarget)
    {
        return Vector3.Distance(characterSource.transform.position, characterTarget.transform.position);
    }

    public static float GetDistance(Vector3 sourcePosition, Vector3 targetPosition)
    {
        return Vector3.Distance(sourcePosition, targetPosition);
    }

    /// <summary>
    /// Reports a straight row or column between any pair of cells, without checking obstacles; an
    /// entity against itself gives false. An entity's own cells take precedence, and array1 or
    /// array2 is used only when the matching entity is null. Example: cells (2,5) and (2,9) give
    /// true.
    /// </summary>
    public static bool CheckLineOfSide(BaseEntity sourceEntity, BaseEntity targetEntity, Vector2[] array1 = null, Vector2[] array2 = null)
    {
        if (sourceEntity == targetEntity && sourceEntity != null)
            return false;
        Vector2[] sourcePositions = array1;
        Vector2[] targetPositions = array2;
        if (sourceEntity != null)
            sourcePositions = (sourceEntity is Character) ? (sourceEntity as Character).GetCharacterGridCoordinates.ToArray() 
            : new Vector2[] { sourceEntity.location };
        if (targetEntity != null)
           targetPositions = (targetEntity is Character) ? (targetEntity as Character).GetCharacterGridCoordinates.ToArray()
            : new Vector2[] { targetEntity.location };

        if (sourcePositions == null || targetPositions == null)
            return false;

        for (int sourceLocationIndex = 0; sourceLocationIndex < sourcePositions.Length; sourceLocationIndex++)
        {
            for (int targetLocationIndex = 0; targetLocationIndex < targetPositions.Length; targetLocationIndex++)
            {
                if (sourcePositions[sourceLocationIndex].x == targetPositions[targetLocationIndex].x ||
                       sourcePositions[sourceLocationIndex].y == targetPositions[targetLocationIndex].y)
                {
                   return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Frees both characters, then searches only if the target's location is free for the source's
    /// size. Both characters are written back as blocked.
    /// </summary>
    public static List<Vector2> GetPathToCharacter(Character characterSource, Character characterTarget)
    {
        ChangeCollisionMapTileState(new CollisionElement(characterSource, false), new CollisionElement(characterTarget, false));
        path = null;
        if (! GetColisionMapState(characterTarget.location, characterSource.gridSize))
        {
            path = FindPath(characterSource.location, characterTarget.location, characterSource.gridSize);
        }

        ChangeCollisionMapTileState(new CollisionElement(characterSource, true), new CollisionElement(characterTarget, true));
        return path;
    }

    /// <summary>
    /// Frees the monster's size block and the door cell, then searches with no character, so the
    /// route is a single-cell one. Both the block and the cell are written back as blocked.
    /// </summary>
    public static List<Vector2> MonsterSpawnPath(Vector2 monster, Vector2 door,int size)
    {
        ChangeCollisionMapTileState(new CollisionElement(monster, false, size),  new CollisionElement(door, false));
        if (!GetColisionMapState(monster,size))
        {
            path = FindPath(monster, door,null);
        }
        ChangeCollisionMapTileState(new CollisionElement(monster, true, size), new CollisionElement(door, true));
        return path;
    }

    /// <summary>
    /// Decides whether source can reach target along a route of at most range nodes. A
    /// straight-line prefilter from the first tile under the source rejects distances above range +
    /// 1: with range 3, a distance of 4.0 continues and 4.1 returns false.
    /// </summary>
    public static bool CheckCombat(Character source, Character target,float range)
    {
        GameObject[] tiles = source.GetTilesUnderCharacter;
        if (tiles.Length == 0) 
        {
            return false;
        }

        float distanceToTarget = Vector2.Distance(MathHelper.TranslateVector(tiles[0].transform.position), MathHelper.TranslateVector(target));
        if (distanceToTarget > range + 1)
        {
            return false;
        }
        else
        {
            ChangeCollisionMapTileState(new CollisionElement(source.location, false, source.gridSize),
                new CollisionElement(target.location, false, target.gridSize)); //mark source and target for pathfinding
            // Every other character in the player's room (not the source's room) is written false
            // for the search and true again after it.
            for (int i = 0; i < Global.player.room.characters.Count; i++)
            {
                if (source != Global.player.room.characters[i] && target != Global.player.room.characters[i])
                    ChangeCollisionMapTileState(new CollisionElement(Global.player.room.characters[i].location, 
                        false,Global.player.room.characters[i].gridSize)); //marks the room occupants as unavailable for pathfinding

            }

            System.Array.Sort(tiles, delegate (GameObject x, GameObject y) //sorts the array of source tiles by distance to target in ascending order
            {
                return Vector3.Distance(x.transform.position, target.position).CompareTo(Vector3.Distance(y.transform.position, target.position));
            });
            List<Vector2> dPath = new List<Vector2>();
            // Allows up to 10 attempts: a failed search costs 1, and a success costs 10, which
            // ends the loop. Each found route is checked node by node against target.gridSize,
            // except the last node. The first blocked node is written true, remembered in dPath,
            // and the search runs again.
            int time = 10;
            while (time > 0)
            {
               path = FindPath(MathHelper.TranslateVector(tiles[0].transform.position),MathHelper.TranslateVector(target), source); //finds the path to the target and stores it in path
               if (path != null)
                {
                    for (int index = 0; index < path.Count - 1; index++)
                    {
                        if (GetColisionMapState(path[index], target.gridSize))
                        {
                            ChangeCollisionMapTileState(new CollisionElement(path[index], true));
                            dPath.Add(path[index]);      //adds a tile to the disabled tiles so that the path has to go around it
                            path = null; //the tile is not reachable and another path should be searched for
                            break;
                        }
                    }
                }
                time-= path == null? 1:10;

            }
            for (int i = 0; i < dPath.Count; i++)
            {
                ChangeCollisionMapTileState(new CollisionElement(dPath[i],false)); //frees the disabled tiles for pathfinding
            }
            for (int i = 0; i < Global.player.room.characters.Count; i++)
          {
                if (source != Global.player.room.characters[i] && target != Global.player.room.characters[i])
                    ChangeCollisionMapTileState(new CollisionElement(Global.player.room.characters[i].location, true, Global.player.room.characters[i].gridSize)); //frees the tiles for room occupants

            }
            ChangeCollisionMapTileState(new CollisionElement(source.location, true, source.gridSize),
                new CollisionElement(target.location, true,target.gridSize));

            // A route is in range when it has no more nodes than range. With range 3, a 3-node
            // route passes and a 4-node route fails.
            if (path != null && path.Count <= range)
                return true;//the character is in range

        }
        return false;
    }

    /// <summary>
    /// Method used to find a path to given tile.
    /// This method is aware of entities blocking the path.
    /// <returns>The path containing the specified tiles, it can be null if not such a path exist.</returns>
    /// </summary>
    public static List<Vector2> GetPathToCharacter(Vector2 characterSource, Vector2 characterTarget, Character character, int size = 1)
    {
        // Uses the same retry scheme as CheckCombat but leaves other characters alone. Both ends
        // are freed with their own sizes, and the nodes remembered in dPath are written false once
        // the attempts end.
        ChangeCollisionMapTileState(new CollisionElement(characterSource,false,character.gridSize), new CollisionElement(characterTarget,false,size));
        List<Vector2> dPath = new List<Vector2>();
        int time = 10;
        while (time > 0)
        {
            path = FindPath(characterSource, characterTarget, character);
            if (path != null)
            {
                for (int index = 0; index < path.Count - 1; index++)
                {
                    if (GetColisionMapState(path[index], character.gridSize))
                    {
                        ChangeCollisionMapTileState(new CollisionElement(path[index], true));
                        dPath.Add(path[index]);
                        path = null; //the path is not reachable and another path should be searched for another tile
                        break;
                    }
                }
            }
            // A success subtracts 10 and ends the loop at once. Each failure subtracts 1, so at
            // most 10 searches run.
            time -= path == null ? 1 : 10;

        }
        for (int i = 0; i < dPath.Count; i++)
        {
            ChangeCollisionMapTileState(new CollisionElement(dPath[i], false));
        }
        // Both ends are written back as blocked whatever their state was before the call.
        ChangeCollisionMapTileState(new CollisionElement(characterSource, true, character.gridSize), 
            new CollisionElement(characterTarget, true, size));
        return path;
    }

    /// <summary>
    /// Returns an array of the tiles that are not occupied by an entity and are located inside the range
    /// </summary>
    /// <param name="sourcePosition">The examined position</param>
    /// <param name="radius">Radius around the given position</param>
    /// <returns>Array of non occupied tiles</returns>
    public static FloorScript[] GetEmptyTiles(Vector3 sourcePosition, float radius, bool onlyStraightLines = false)
    {
        List<FloorScript> emptyTiles = new List<FloorScript>();
        // The sphere query is limited to layers 8 and 12 by the bit mask.
        Collider[] tiles = Physics.OverlapSphere(sourcePosition, radius, 1 << 8 | 1 << 12);
        for (int i = 0; i < tiles.Length; i++)
        {
            FloorScript floor = tiles[i].GetComponentInChildren<FloorScript>();
            // A floor qualifies when its entity is revealed and its grid cell reports no
            // collision. With onlyStraightLines set, it must also pass OnLineVision against
            // sourcePosition, comparing world positions.
            if (floor != null && floor.entity.isRevealed)
            {
                if (!CheckCollisionState(MathHelper.TranslateVector(tiles[i].transform.position)))
                {
                    if(onlyStraightLines && OnLineVision(sourcePosition,floor.entity.position))
                        emptyTiles.Add(floor);
                    else if(!onlyStraightLines)
                    emptyTiles.Add(floor);
                }
            }
        }
        return emptyTiles.ToArray();
    }
#endregion
}
