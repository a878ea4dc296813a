/*
 * Builds and shows a full-screen map of the current dungeon as a grid of UI image cells, one for
 * each square of the saved dungeon layout. GenerateGeometry first calls Initialize to clone a
 * template cell for every square into the dungeonMap dictionary. It then records the entity
 * standing on each square and picks a DungeonMapEnum symbol from the entity type and, for walls,
 * from the codes of the eight neighbouring cells, before removing all-zero rows and columns.
 * EnableWindow later moves characters in revealed rooms, redraws every cell, centres the view on
 * the player and switches the action bar into map mode, while DisableObj, the close button and
 * Escape undo that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DungeonMap : MonoBehaviour
{
	//static references
	private static DungeonMap _inst;
	private Canvas _canvas;
	/// <summary>
	/// Template cell that Initialize clones once per square; see the cell property for how it is
	/// built and rebuilt.
	/// </summary>
	private GameObject _cell;
	/// <summary>
	/// Working symbol for the square GenerateGeometry is visiting. It is reset to -1 for every
	/// square, so a square that matches no rule never inherits the previous square's symbol.
	/// </summary>
	private DungeonMapEnum mapEnum;
	/// <summary>
	/// Never assigned here, so it keeps the int default of 0; it is the code the wall rules compare
	/// against as space.
	/// </summary>
	private int space;

	/// <summary>
	/// Sprite array filled on the first read of tiles and reused after that.
	/// </summary>
	private Sprite[] _tiles;
	/// <summary>
	/// Keyed by (row, column) of the saved layout, which is (location.y, location.x) of an entity.
	/// Entries for rows and columns removed by the trimming pass at the end of GenerateGeometry are
	/// gone from the dictionary.
	/// </summary>
	public Dictionary<Vector2, DungeonMapCell> dungeonMap;

	/// <summary>
	/// mapObject holds the cell layout and gridObject the other grid; both are picked by child
	/// order in Awake and are offset together when the view is centred.
	/// </summary>
	private GameObject mapObject;
	private GameObject gridObject;

	private List<BaseEntity> mapEntities;

	/// <summary>
	/// Player's map cell, the map RectTransform and the grid RectTransform, cached by EnableWindow
	/// so that MoveAtStart can repeat the same centring later.
	/// </summary>
	private RectTransform tr;
	private RectTransform mapObj;
	private RectTransform gridObj;
	
	/// <summary>
	/// Set to false by every GenerateGeometry; the first EnableWindow after that sets it to true
	/// and schedules MoveAtStart once.
	/// </summary>
	bool firstTimeShow;

    /// <summary>
    /// Codes the symbol rules compare neighbouring cells' type values against; changing one changes
    /// which neighbours every rule matches.
    /// </summary>
    int wall = 10;
    int floor = 1;
    int drainFloor = 4;
    int enterance = 3;
    int stair = 5;
    int prop = 6;

	Mask baseMask;
	Mask exitMask;

	/// <summary>
	/// Resolves the singleton lazily: first any loaded DungeonMap, then the view registered as
	/// "DungeonMap" on the UserInterfaceCamera's DoNotDestroyObject. Whichever object is found is
	/// marked to survive scene loads. If GameObject.Find finds no UserInterfaceCamera, the
	/// GetComponent call throws a NullReferenceException.
	/// </summary>
	public static DungeonMap inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = FindObjectOfType<DungeonMap>();
				if (_inst == null)
				{
					DoNotDestroyObject container = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>();
					_inst = container.views["DungeonMap"].GetComponent<DungeonMap>();
				}

				DontDestroyOnLoad(_inst.gameObject);
			}

			return _inst;
		}
	}
	
	private Canvas canvas
	{
		// Fetched from this object on first use and cached for later reads.
		get { return _canvas ?? (_canvas = GetComponent<Canvas>()); }
	}

	/// <summary>
	/// Template cell, created on demand: a new GameObject at half scale with an Image, placed under
	/// the MultiContentScrollRect child (searched including inactive children). GenerateGeometry
	/// destroys it after cloning, and Unity's overloaded == makes a destroyed object compare equal
	/// to null, so the next access builds a fresh template.
	/// </summary>
	private GameObject cell
	{
		get { 
			//instantiate object if _cell == null;
			if(_cell == null){
				_cell = Instantiate(new GameObject());
				// Clones made in Initialize copy this half scale; EnableWindow later forces
				// children of the map back to it.
				_cell.transform.localScale = new Vector3(.5f, .5f, 1);
				_cell.AddComponent<Image>();
				_cell.transform.SetParent(gameObject.GetComponentInChildren<MultiContentScrollRect>(true).gameObject.transform);
			}
			return _cell;
		}
	}

	public Sprite[] tiles
	{
		get
		{
			// Loaded from Resources only while _tiles is null, so the disk lookup happens once.
			if (_tiles == null)
				_tiles = Resources.LoadAll<Sprite>("Sprites/DugeonMap/DungeonMapAtlas");

			return _tiles;
		}
	}

	/// <summary>
	/// Hooks the child Button so a click closes the map and plays the click sound.
	/// </summary>
	void Start(){
		GetComponentInChildren<Button>().onClick.AddListener (delegate {
			DisableObj();
			Global.uiSound.ButtonClick();
		});

		// Hides the map 0.3 s after it starts. Invoke looks the method up by its name string, so
		// renaming DisableObj would silently stop this call.
		Invoke ("DisableObj", .3f);
	}
	
	/// <summary>
	/// Closes the map: plays the close sound, clears activeScreen so EnableWindow may open a screen
	/// again, deactivates the object and re-enables the pause and inventory controls that
	/// EnableWindow turned off. The canvas stays enabled and its sorting order goes back to 250,
	/// which EnableWindow lowers to 108.
	/// </summary>
	public void DisableObj(){
		Global.uiSound.CloseUISound();
		Global.activeScreen = ActiveScreenType.None;
		gameObject.SetActive (false);
		canvas.enabled = true;
		ActionBar.inst.pause.enabled = true;
		ActionBar.inst.inventory.enabled = true;
		canvas.sortingOrder = 250;
	}

	void Awake(){
		Transform[] masks = transform.gameObject.GetComponentsInChildren<Transform> ();

		// Finds the Base and Exit masks by child name; if several children share a name, the last
		// one in hierarchy order wins.
		for (int i = 0; i < masks.Length; i++) {
			if(masks[i].name == "Base"){
				baseMask = masks[i].gameObject.GetComponent<Mask>();
			}else if(masks[i].name == "Exit"){
				exitMask = masks[i].gameObject.GetComponent<Mask>();
			}
		}

		// The first DungeonMap to wake becomes the shared instance and any other destroys its own
		// GameObject. Destroy takes effect at the end of the frame, so the grid lookup below still
		// runs on a duplicate.
		if (_inst == null) {
			_inst = this;
			DontDestroyOnLoad (this);
		} else {
			if(this != _inst){
				Destroy(gameObject);
			}	
		}

		//grab a reference to the map grid
		GridLayoutGroup[] comps = GetComponentsInChildren<GridLayoutGroup>();
		// Relies on child order. GetComponentsInChildren returns active components in hierarchy
		// order, so the first GridLayoutGroup becomes the grid and the second the map. Fewer than
		// two active ones throws IndexOutOfRangeException.
		mapObject = comps[1].gameObject;
		gridObject = comps[0].gameObject;
	}

	/// <summary> 
	/// Destroys the old cells and creates a new cell for every square of the saved dungeon.
	/// </summary>
	void Initialize(){
		//if we already have a dungeonMap, get rid of it
		if (dungeonMap != null) {
			// Old cell objects are destroyed before the dictionary is replaced, so regenerating
			// leaves no stale cells in the scroll content.
			foreach(DungeonMapCell c in dungeonMap.Values){
				Destroy(c.mapCell);
			}
		}

		dungeonMap = new Dictionary<Vector2, DungeonMapCell> ();

		// The cell count comes from the saved dungeon layout, not from the array passed to
		// GenerateGeometry. Each element gets one cell, so a 20x30 layout makes 600 cells keyed
		// (0,0) through (19,29).
		int[,] dungeonCells = SaveManager.inst.initialSave.dungeonData.dungeonMap;
		for(int i = 0; i < dungeonCells.GetLength(0); i++){
			for(int j = 0; j < dungeonCells.GetLength(1); j++){
				// Reading cell creates the template on first use, so this test is also what builds
				// it.
				if (cell != null) {
					GameObject temp = Instantiate(cell);
					DungeonMapCell c = new DungeonMapCell(temp);
					// Each clone is reset to the origin, named after its row and column, and
					// parented beside the template under the scroll content.
					temp.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
					temp.name = string.Format("<{0}> <{1}>", i, j);
					temp.transform.SetParent(cell.transform.parent);
					// Keys are unique per (i, j), so Add never meets a duplicate within one pass.
					dungeonMap.Add(new Vector2(i, j), c);
				}
			}
		}
	}

	#region Geometry
	/// <summary>
	/// This is where the next Geometry is built.
	/// </summary>
	/// <param name="array">Array.</param>
	public void GenerateGeometry(int[,] array){
        // Initialize rebuilds every cell, so symbols and entities from an earlier call do not
        // carry over.
        Initialize();

        Room[] rooms = Global.dungeonController.rooms.ToArray (); //Get the rooms

		// Every cell's entity is cleared before the rooms are stamped in, so only entities listed
		// in the rooms now are drawn.
		foreach(DungeonMapCell c in dungeonMap.Values){
			c.entity = null;
		}

		// Each room is written in three passes: non-interactables, then interactables, then
		// characters. A later write replaces an earlier one on the same tile, so a character
		// standing on a loot tile is what the cell keeps, and later rooms override earlier ones.
		for(int i = 0; i < rooms.Length; i++){

			for(int j = 0; j < rooms[i].noninteractableEnties.Count; j++){ //Based on all other entities, set the cell entities as such
				// Entity locations are (x, y) while keys are (row, column), so the components are
				// swapped: an entity at location (3, 7) lands in key (7, 3). A location outside
				// the saved layout throws KeyNotFoundException.
				Vector2 loc = new Vector2(rooms[i].noninteractableEnties[j].location.y, rooms[i].noninteractableEnties[j].location.x);
				dungeonMap[loc].entity = rooms[i].noninteractableEnties[j];
			}

			for(int k = 0; k < rooms[i].interactableEntities.Count; k++){
				Vector2 loc = new Vector2(rooms[i].interactableEntities[k].location.y, rooms[i].interactableEntities[k].location.x);
				dungeonMap[loc].entity = rooms[i].interactableEntities[k];
			}
			
			for(int l = 0; l < rooms[i].characters.Count; l++){
				Vector2 loc = new Vector2(rooms[i].characters[l].location.y, rooms[i].characters[l].location.x);
				dungeonMap[loc].entity = rooms[i].characters[l];
			}
		}

		// The array must be no larger than the saved layout, because every position is read from
		// dungeonMap with the indexer, which throws for a missing key.
		for(int x = 0; x < array.GetLength(0); x++){ //the map
			for(int y = 0; y < array.GetLength(1); y++){ 
				// The key is (x, y), the same order Initialize uses, so x walks the array's first
				// dimension and is the key's first component.
				Vector2 position = new Vector2(x, y);
				DungeonMapCell cell = dungeonMap[position];

				// The cell and the working mapEnum both start at -1, and that value is kept
				// whenever no rule below assigns a symbol.
				cell.dungeonEnum = mapEnum = (DungeonMapEnum)(-1);

				// Empty squares and squares on the outer border keep -1, which also keeps all
				// eight neighbour lookups below inside the grid. For a 10x10 array, only x and y
				// from 1 to 8 get past this test.
				if(cell.entity == null || x-1 < 0 || x+1 >= array.GetLength(0) || y-1 < 0 || y+1 >= array.GetLength(1)){//control it so nothing gets checked at edge of grid
					continue;
				}

				// Front and back are the previous and next row (x-1, x+1); left and right are the
				// previous and next column (y-1, y+1).
				DungeonMapCell cellInFront = dungeonMap[new Vector2(position.x - 1, position.y)];
				DungeonMapCell cellInBack = dungeonMap[new Vector2(position.x + 1, position.y)];
				DungeonMapCell cellLeft = dungeonMap[new Vector2(position.x, position.y - 1)];
				DungeonMapCell cellRight = dungeonMap[new Vector2(position.x, position.y + 1)];

				// Corner names pair the row side with the column side: FrontTop is (x-1, y-1),
				// FrontBot (x-1, y+1), BackTop (x+1, y-1) and BackBot (x+1, y+1). Top means the
				// lower column index and Bot the higher one.
				DungeonMapCell cellFrontTopCorner = dungeonMap[new Vector2(position.x-1, position.y-1)];
				DungeonMapCell cellFrontBotCorner = dungeonMap[new Vector2(position.x-1, position.y+1)];
				DungeonMapCell cellBackTopCorner = dungeonMap[new Vector2(position.x+1, position.y-1)];
				DungeonMapCell cellBackBotCorner = dungeonMap[new Vector2(position.x+1, position.y+1)];

				//Wall stuff
				if(cell.entity is NoninteractableEntity && ((NoninteractableEntity)cell.entity).type == NonInteractableEntityType.Wall){
					
					//Horizontal Outer Walls
					//This section checks which type of entity surrounds the current(cell.) entity
					//and applies the corresponding DungeonMapEnum
					if(wall.EqualsAll(cellInFront.type, cellInBack.type)
					&& cellRight.type.EqualsOne(floor, drainFloor, prop, enterance, stair)
					&& cellLeft.type == space){
						// The wall rules form one else-if chain tested in order, and the first
						// test that matches decides the symbol, so a new pattern must go before
						// any broader test that would also match it. Trace: a wall with walls in
						// front and behind, floor on its right and space on its left stops here as
						// RightWall.
						mapEnum = DungeonMapEnum.RightWall;
					} else if (wall.EqualsAll(cellInFront.type, cellInBack.type)
					           && cellLeft.type.EqualsOne(floor, drainFloor, prop, enterance, stair)
					           && cellRight.type == space){
						mapEnum = DungeonMapEnum.LeftWall;
					}

					//Vertical Outer Walls
					//This section checks which objects surround the entity and applys it a given enumaration
					//accordingly. 
					else if(wall.EqualsAll(cellLeft.type, cellRight.type)
					        && cellInBack.type.EqualsOne(floor, drainFloor, prop, enterance, stair)
					        && cellInFront.type == space){
						mapEnum = DungeonMapEnum.BottomWall;
					} else if (wall.EqualsAll(cellLeft.type, cellRight.type)
					           && cellInFront.type.EqualsOne(floor, drainFloor, prop, enterance, stair)
					           && cellInBack.type == space){
						mapEnum = DungeonMapEnum.TopWall;
					}
					
					//Corners
					else if(wall.EqualsAll(cellInFront.type, cellRight.type, cellLeft.type)
					        && cellInBack.type == space){
						// Walls in front, left and right with space behind: the front corners
						// decide the dots. With both front corners floor or stair the result is
						// LeftRightTopDots; with only FrontTop floor it is TopLeftExternalCorner.
						if(cellFrontTopCorner.type.EqualsOne(floor, stair)
						   && cellFrontBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.LeftRightTopDots;
						} else if (cellFrontTopCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopLeftExternalCorner;
						} else if (cellFrontBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopRightExternalCorner;
						} else if (cellBackBotCorner.type.EqualsOne(stair, floor) 
						           && cellBackTopCorner.type.EqualsOne(stair, floor)){
							mapEnum = DungeonMapEnum.TopWallLeftRightBotDots;
						} else {
							mapEnum = DungeonMapEnum.TopWall;
						}
					}else if(wall.EqualsAll(cellInBack.type, cellRight.type, cellLeft.type)
					         && cellInFront.type == space){
						// Mirror of the case above, for walls behind and on both sides with space
						// in front. In the second test && binds tighter than ||, so it holds for a
						// floor or stair BackBot corner, or for the four-wall run together with
						// space at FrontBot.
						if(cellBackTopCorner.type.EqualsOne(floor, stair)
						   && cellBackBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.LeftRightBotDots;
						}else if(cellBackBotCorner.type.EqualsOne(floor, stair)
						         || wall.EqualsAll(cellRight.type, cellBackBotCorner.type, cellInBack.type, cellBackTopCorner.type)
						         && cellFrontBotCorner.type == space){
							mapEnum = DungeonMapEnum.BotRightExternalCorner;
						}else if (cellBackTopCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.BotLeftExternalCorner;
						} else {
							mapEnum = DungeonMapEnum.BottomWall;
						}
					}else if(wall.EqualsAll(cellInBack.type, cellInFront.type, cellLeft.type)
					         && cellRight.type == space){
						// Walls in front, behind and on the left with space on the right; the
						// front corners, then the back-bottom corner, pick between dotted and
						// external-corner symbols.
						if(cellFrontTopCorner.type.EqualsOne(floor, stair)
						   && cellBackTopCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.LeftTopBotDots;
						} else if(wall.EqualsAll(cellFrontTopCorner.type)){ 
							mapEnum = DungeonMapEnum.BotLeftExternalCorner;
						} else if (cellFrontTopCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopLeftExternalCorner;
						} else if (wall == cellFrontBotCorner.type) {
							mapEnum = DungeonMapEnum.BotLeftExternalCorner;
						} else if (space == cellFrontBotCorner.type) {
							mapEnum = DungeonMapEnum.TopLeftExternalCorner;
						} else {
							mapEnum = DungeonMapEnum.LeftWall;
						}
					}else if(wall.EqualsAll(cellInBack.type, cellInFront.type, cellRight.type)
					         && cellLeft.type == space){
						// Walls in front, behind and on the right with space on the left. Here the
						// BackBot corner also accepts prop for the two-dot symbol.
						if(cellFrontBotCorner.type.EqualsOne(floor, stair)
						   && cellBackBotCorner.type.EqualsOne(floor, stair, prop)){
							mapEnum = DungeonMapEnum.RightTopBotDots;
						}else if (cellBackBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.BotRightExternalCorner;
						} else if (cellFrontBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopRightExternalCorner;
						} else if (wall == cellFrontBotCorner.type) {
							mapEnum = DungeonMapEnum.BotLeftExternalCorner;
						} else {
							mapEnum = DungeonMapEnum.RightWall;
						}
					}else if(wall.EqualsAll(cellRight.type, cellInBack.type)
					         && space.EqualsAll(cellFrontTopCorner.type, cellLeft.type)){
						if(wall.EqualsAll(cellLeft.type, cellInBack.type, cellInFront.type)){
							mapEnum = DungeonMapEnum.RightWall;
						}else{
							mapEnum = DungeonMapEnum.BotRightExternalCorner;
						}
					}else if(wall.EqualsAll(cellLeft.type, cellInBack.type)
					         && space.EqualsAll(cellFrontBotCorner.type, cellRight.type)){
						mapEnum = DungeonMapEnum.BotLeftExternalCorner;
					}else if(wall.EqualsAll(cellRight.type, cellInFront.type)
					         && space.EqualsAll(cellBackTopCorner.type, cellLeft.type)){
						if(wall.EqualsAll(cellInFront.type, cellLeft.type, cellInBack.type)){
							mapEnum = DungeonMapEnum.LeftWall;
						}else{
							mapEnum = DungeonMapEnum.TopRightExternalCorner;
						}
					}else if(wall.EqualsAll(cellLeft.type, cellInFront.type)
					         && space.EqualsAll(cellBackBotCorner.type, cellRight.type)){
						mapEnum = DungeonMapEnum.TopLeftExternalCorner;
					}else if(wall.EqualsAll(cellLeft.type, cellInFront.type)
					         && cellFrontTopCorner.type.EqualsOne(floor, drainFloor, prop, enterance, stair)
					         && cellRight.type.EqualsOne(space, floor, stair)){

						// Left and front are walls and the FrontTop corner is walkable; whether
						// the cell behind is a wall or floor then picks between a right wall with
						// dots and an inner corner.
						if (cellInBack.type == wall && cellBackTopCorner.type.EqualsOne(floor, stair)
									&& cellFrontTopCorner.type.EqualsOne(floor, stair)) {
							mapEnum = DungeonMapEnum.RightWallTopBotDots;
							
						} else if(wall == cellInBack.type){
							mapEnum = DungeonMapEnum.RightWallWithTopDot;
						}else if (cellInBack.type == floor){
							mapEnum = DungeonMapEnum.BotRightinnerCornerWithDot;
						}else if (cellBackBotCorner.type.EqualsOne(stair, floor)){
							mapEnum = DungeonMapEnum.BotRightinnerCornerWithDot;
						}else {
							mapEnum = DungeonMapEnum.TopLeftExternalCorner;
						}
					}else if(wall.EqualsAll(cellRight.type, cellInFront.type)
					         && cellFrontBotCorner.type.EqualsOne(floor, drainFloor, prop, enterance, stair)
					         && cellLeft.type.EqualsOne(space, floor, stair)){
						
						if (cellInBack.type == wall && cellFrontBotCorner.type.EqualsOne(floor, stair)
						    && cellBackBotCorner.type.EqualsOne(floor, stair)) {
							mapEnum = DungeonMapEnum.LeftWallTopBotDots;
							
						} else if(wall == cellInBack.type){
							mapEnum = DungeonMapEnum.LeftWallWithTopDot;
						}else if (cellBackTopCorner.type == wall){
							mapEnum = DungeonMapEnum.TopRightExternalCorner;
						}else {
							mapEnum = DungeonMapEnum.BotLeftInnerCornerWithDot;
						}
					} else if(wall.EqualsAll(cellLeft.type, cellInBack.type)
					          && cellBackTopCorner.type.EqualsOne(floor, drainFloor, prop, enterance, stair)
					          && cellRight.type.EqualsOne(space, floor, stair)){
						if(wall == cellInFront.type){
							mapEnum = DungeonMapEnum.RightWallWithBotDot;
						}else if(cellFrontBotCorner.type == wall){
							mapEnum = DungeonMapEnum.BotLeftExternalCorner;
						}else{
							mapEnum = DungeonMapEnum.TopRightInnerCornerWithDot;
						}
					}else if(wall.EqualsAll(cellRight.type, cellInBack.type)
					         && cellBackBotCorner.type.EqualsOne(floor, drainFloor, prop, enterance, stair)
					         && cellLeft.type.EqualsOne(space, floor, stair)){
						if(wall == cellInFront.type){
							mapEnum = DungeonMapEnum.LeftWallWithBotDot;
						}else if (cellInFront.type == floor){
							mapEnum = DungeonMapEnum.TopLeftInnerCornerWithDot;
						}else if (cellFrontTopCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopLeftInnerCornerWithDot;
						}else {
							mapEnum = DungeonMapEnum.BotRightExternalCorner;
						}
					}else if(wall.EqualsAll(cellLeft.type, cellInFront.type)
					         && cellFrontTopCorner.type.EqualsOne(space, floor)
					         && cellFrontTopCorner.type == space){
						// Taken together, the two FrontTop tests above admit only a space corner.
						if(cellBackTopCorner.type == wall && cellInBack.type == wall 
						    && cellBackBotCorner.type != space  
						   && cellRight.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.RightWall;
						}
						else if(wall.EqualsAll(cellFrontBotCorner.type, cellInBack.type, cellLeft.type)
							&& !cellRight.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.BotLeftExternalCorner;
						} else if(wall == cellInBack.type && cellFrontBotCorner.type.EqualsOne(floor, prop, stair)
						          && cellBackTopCorner.type.EqualsOne(stair, floor)){
							mapEnum = DungeonMapEnum.TopRightAndBotLeftDot;
						}else if(wall == cellInBack.type && cellFrontBotCorner.type.EqualsOne(floor, prop, stair)){
							mapEnum = DungeonMapEnum.TopRightExternalCorner;
						} else if(wall == cellInBack.type){
							mapEnum = DungeonMapEnum.RightWallWithBotDot;
						} else if(wall == cellRight.type && cellInBack.type.EqualsOne(floor, stair)
						          && cellFrontBotCorner.type.EqualsOne(floor, prop, stair)){
							mapEnum = DungeonMapEnum.BotWallRightTopDot;
						} else if(wall == cellRight.type && cellInBack.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.BottomWall;
						} else{
							mapEnum = DungeonMapEnum.BotRightinnerCorner;
						}
					} else if(wall.EqualsAll(cellRight.type, cellInFront.type)
					          && cellFrontBotCorner.type.EqualsOne(space, floor)
					          && cellFrontBotCorner.type == space){
						if(floor.EqualsAll(cellFrontTopCorner.type, cellFrontBotCorner.type)){
							mapEnum = DungeonMapEnum.LeftRightTopDots;
						}else if(cellInBack.type == wall && cellBackBotCorner.type.EqualsOne(floor, stair)
						         && cellBackTopCorner.type.EqualsOne(floor, stair)
						         && !cellLeft.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.LeftRightBotDots;
						}else if(wall.EqualsAll(cellLeft.type, cellInBack.type, cellInFront.type, cellRight.type)
						         && cellFrontTopCorner.type.EqualsOne(floor, stair)
						         && cellBackBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopLeftAndBotRightDot;
						}else if(wall.EqualsAll(cellLeft.type, cellInBack.type, cellInFront.type, cellRight.type)
						         && cellBackBotCorner.type.EqualsOne(stair, floor)){
							mapEnum = DungeonMapEnum.BotRightExternalCorner;
						}else if(wall.EqualsAll(cellLeft.type, cellInBack.type, cellInFront.type, cellRight.type)
						         && cellBackTopCorner.type.EqualsOne(stair, floor)){
							mapEnum = DungeonMapEnum.BotLeftExternalCorner;
						}else if(wall.EqualsAll(cellLeft.type, cellInBack.type, cellInFront.type, cellRight.type)){
							mapEnum = DungeonMapEnum.TopLeftExternalCorner;
						}else if(wall.EqualsAll(cellLeft.type, cellRight.type)
						         && cellInBack.type.EqualsOne(floor, stair)
						         && cellFrontTopCorner.type.EqualsOne(floor, prop ,stair)){
							mapEnum = DungeonMapEnum.BotWallLeftTopDot;
						}else if(wall.EqualsAll(cellLeft.type, cellRight.type)
						         && cellInBack.type.EqualsOne(floor, stair)
						         && cellFrontBotCorner.type.EqualsOne(floor, prop ,stair)){
							mapEnum = DungeonMapEnum.BotWallRightTopDot;
						}else if(wall.EqualsAll(cellLeft.type, cellRight.type)
						         && (stair.EqualsAll(cellInBack.type, cellBackTopCorner.type) || 
						             floor.EqualsAll(cellInBack.type, cellBackTopCorner.type) || 
						             floor.EqualsAll(cellInBack.type, cellBackBotCorner.type) || 
						             stair.EqualsAll(cellInBack.type, cellBackBotCorner.type))){
							mapEnum = DungeonMapEnum.BottomWall;
						}else if(cellLeft.type.EqualsOne(floor, stair)
						         && !cellInBack.type.EqualsOne(floor, stair)
						         && cellBackBotCorner.type == floor){
							mapEnum = DungeonMapEnum.LeftWallWithBotDot;
						}else if(cellLeft.type.EqualsOne(floor, stair)
						         && !cellInBack.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.LeftWall;
						}else {
							mapEnum = DungeonMapEnum.BotLeftInnerCorner;
						}
					} else if(wall.EqualsAll(cellLeft.type, cellInBack.type)
					          && cellBackTopCorner.type.EqualsOne(space, floor) && cellBackTopCorner.type == space){
						
						if(cellFrontBotCorner.type.EqualsOne(stair, floor)
						   && cellFrontTopCorner.type.EqualsOne(stair, floor)
						   && wall.EqualsAll(cellRight.type, cellInFront.type)){
							mapEnum = DungeonMapEnum.LeftRightTopDots;
							
						}else if(wall.EqualsAll(cellInFront.type, cellRight.type, cellInBack.type, cellLeft.type)
						         && floor.EqualsAll(cellFrontBotCorner.type, cellBackBotCorner.type)){
							mapEnum = DungeonMapEnum.LeftTopBotDots;
						}else if(wall.EqualsAll(cellInFront.type, cellRight.type)
						         && cellBackBotCorner.type.EqualsOne(floor, stair)
						         && cellFrontTopCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopLeftAndBotRightDot;

						}else if(wall.EqualsAll(cellInFront.type, cellRight.type)
						         && cellBackBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.BotRightExternalCorner;
						}else if(wall.EqualsAll(cellInFront.type, cellRight.type)
						         && cellFrontBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopRightExternalCorner;
						}else if(wall.EqualsAll(cellInFront.type, cellRight.type)){
							mapEnum = DungeonMapEnum.TopLeftExternalCorner;
						}else if(cellInFront.type.EqualsOne(floor, stair)
						         && floor != cellRight.type && cellBackBotCorner.type == floor){
							mapEnum = DungeonMapEnum.TopWallRightBotDot;
						}else if(cellInFront.type.EqualsOne(floor, stair)
						         && floor != cellRight.type && cellBackTopCorner.type == floor){
							mapEnum = DungeonMapEnum.TopWallLeftBotDot;
						}else if(cellInFront.type.EqualsOne(floor, stair)
						           && !cellRight.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopWall;
						}else if(cellRight.type.EqualsOne(floor, stair)
						         && cellInFront.type == wall){
							mapEnum = DungeonMapEnum.RightWall;
						} else {
							mapEnum = DungeonMapEnum.TopRightInnerCorner;
						}
					}else if(wall.EqualsAll(cellRight.type, cellInBack.type)
					         && cellBackBotCorner.type.EqualsOne(space, floor)
					         && cellBackBotCorner.type == space){
						// && binds tighter than ||, so this holds when the left is a wall and
						// FrontBot is not floor, or when the front is floor or stair and the left
						// is neither.
						if(wall == cellLeft.type && cellFrontBotCorner.type != floor
						   || cellInFront.type.EqualsOne(floor, stair)
						   && !cellLeft.type.EqualsOne(floor, stair)){
							if(cellBackTopCorner.type.EqualsOne(floor, prop, stair)
							   && cellInFront.type.EqualsOne(floor, stair)){
								mapEnum = DungeonMapEnum.TopWallLeftBotDot;
							} else if(cellBackTopCorner.type.EqualsOne(stair, floor)){
								mapEnum = DungeonMapEnum.BotLeftExternalCorner;
							} else if(wall == cellInBack.type && wall == cellRight.type
							          && wall != cellLeft.type){
								mapEnum = DungeonMapEnum.TopLeftInnerCorner;
							}else if(cellFrontTopCorner.type.EqualsOne(stair, floor)
							         && cellInFront.type.Equals(wall)){
								mapEnum = DungeonMapEnum.TopLeftExternalCorner;
							}else{
								mapEnum = DungeonMapEnum.TopWall;
							}
						}else if(cellFrontBotCorner.type.EqualsOne(floor, stair)
						         && cellBackTopCorner.type.EqualsOne(stair, floor)
						         && wall.EqualsAll(cellInFront.type, cellInBack.type, cellLeft.type, cellRight.type)){
							mapEnum = DungeonMapEnum.TopRightAndBotLeftDot;
						}else if(cellFrontBotCorner.type == floor
						         && cellInFront.type == wall){
							mapEnum = DungeonMapEnum.TopRightExternalCorner;
						}else if(wall == cellInFront.type){
							mapEnum = DungeonMapEnum.LeftWall;
						}else {
							mapEnum = DungeonMapEnum.TopLeftInnerCorner;
						}
					} else {

						// Used for walls that matched none of the patterns above. It is also
						// tested in order, and if none of its tests match, mapEnum stays -1.
						if((wall == cellInFront.type || wall == cellInBack.type)
						   && cellRight.type.EqualsOne(stair, wall)
						   && space == cellLeft.type){
							if(wall == cellFrontBotCorner.type){
								mapEnum = DungeonMapEnum.BotLeftExternalCorner;
							} else {
								mapEnum = DungeonMapEnum.RightWall;
							}
						}else if((wall == cellInFront.type || wall == cellInBack.type)
						         && cellLeft.type.EqualsOne(stair, wall)
						         && space == cellRight.type){
							mapEnum = DungeonMapEnum.LeftWall;
						}else if((wall == cellLeft.type || wall == cellRight.type)
						         && cellInBack.type.EqualsOne(stair, wall)
						         && space == cellInFront.type){ 
							mapEnum = DungeonMapEnum.BottomWall;
						}else if(wall.EqualsAll(cellInFront.type, cellRight.type, cellLeft.type, cellFrontTopCorner.type)
						         && space == cellInBack.type){
							mapEnum = DungeonMapEnum.TopRightExternalCorner;
						}else if((wall == cellLeft.type || wall == cellRight.type)
						         && cellInFront.type.EqualsOne(stair, wall)
						         && space == cellInBack.type){
							mapEnum = DungeonMapEnum.TopWall;
						}else if(wall.EqualsAll(cellRight.type, cellInFront.type, cellInBack.type)
						         && cellFrontBotCorner.type.EqualsOne(floor, stair)
						         && cellBackBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.RightTopBotDots;
						}else if(wall.EqualsAll(cellLeft.type, cellInFront.type, cellInBack.type)
						         && floor.EqualsAll(cellFrontTopCorner.type, cellBackTopCorner.type)){
							mapEnum = DungeonMapEnum.LeftTopBotDots;
						}else if(wall == cellInBack.type
						         && stair.NotEqualsAll(cellBackTopCorner.type, cellBackBotCorner.type)
						         && wall.NotEqualsAll(cellRight.type, cellLeft.type, cellInFront.type)){
							mapEnum = DungeonMapEnum.TopCorner;
						}else if(wall == cellInFront.type
						         && stair.NotEqualsAll(cellFrontTopCorner.type, cellFrontBotCorner.type)
						         && wall.NotEqualsAll(cellRight.type, cellLeft.type, cellInBack.type)){
							mapEnum = DungeonMapEnum.BottomCorner;
						}else if(wall == cellRight.type
						         && stair.NotEqualsAll(cellBackBotCorner.type, cellFrontBotCorner.type)
						         && wall.NotEqualsAll(cellInBack.type, cellLeft.type, cellInFront.type)){
							mapEnum = DungeonMapEnum.LeftCorner;
						}else if(wall == cellLeft.type
						         && stair.NotEqualsAll(cellFrontTopCorner.type, cellBackTopCorner.type)
						         && wall.NotEqualsAll(cellInBack.type, cellRight.type, cellInFront.type)){
							mapEnum = DungeonMapEnum.RightCorner;
						}else if(wall.EqualsAll(cellLeft.type, cellRight.type) 
						         || wall.EqualsAll(cellLeft.type, cellRight.type, cellInFront.type)
						         || wall.EqualsAll(cellLeft.type, cellRight.type, cellInBack.type)){
							if(cellFrontBotCorner.type.EqualsOne(stair, floor) 
							   && cellFrontTopCorner.type.EqualsOne(stair, floor)
							   && wall.EqualsAll(cellRight.type, cellLeft.type, cellInFront.type, cellInBack.type, cellBackBotCorner.type, cellBackTopCorner.type)){
								mapEnum = DungeonMapEnum.LeftRightTopDots;
							} else if(cellFrontTopCorner.type.EqualsOne(floor, stair)
							          && wall.EqualsAll(cellInFront.type, cellInBack.type, cellLeft.type, cellRight.type)){
								mapEnum = DungeonMapEnum.TopLeftExternalCorner;
							} else if(cellBackBotCorner.type.EqualsOne(stair, floor) 
							          && cellBackTopCorner.type.EqualsOne(stair, floor)
							          && wall == cellInBack.type && cellInFront.type.EqualsOne(stair, floor)){
								mapEnum = DungeonMapEnum.TopWallLeftRightBotDots;
							} else if(cellFrontTopCorner.type.EqualsOne(stair, floor, prop) 
							          && cellFrontBotCorner.type.EqualsOne(stair, floor)
							          && cellInFront.type == wall){
								mapEnum = DungeonMapEnum.BotWallLeftRightTopDots;
							} else if(cellFrontBotCorner.type.EqualsOne(floor, prop, stair)
							          && cellInFront.type == wall && cellInBack.type.EqualsOne(stair, floor)){
								mapEnum = DungeonMapEnum.BotWallRightTopDot;
							} else if(cellFrontTopCorner.type.EqualsOne(floor, prop, stair)
							          && cellInFront.type == wall){
								mapEnum = DungeonMapEnum.BotWallLeftTopDot;
							} else if(wall == cellInFront.type
							          && cellInBack.type.EqualsOne(floor, stair)){
								mapEnum = DungeonMapEnum.BottomWall;
							} else if(cellFrontBotCorner.type.EqualsOne(floor, stair)
							          && !cellInFront.type.EqualsOne(stair, floor)
							          && !cellInBack.type.EqualsOne(stair, floor)){
								mapEnum = DungeonMapEnum.TopRightExternalCorner;
							} else if(wall.EqualsAll(cellLeft.type, cellInFront.type)
							          && floor.Equals(cellBackBotCorner.type)
							          && floor.Equals(cellBackTopCorner.type)){
								mapEnum = DungeonMapEnum.LeftRightBotDots;
							} else if(wall.EqualsAll(cellLeft.type, cellInFront.type)
							          && floor.Equals(cellBackBotCorner.type)){
								mapEnum = DungeonMapEnum.BotRightExternalCorner;
							} else if(wall.EqualsAll(cellLeft.type, cellInFront.type)
							          && floor.Equals(cellBackTopCorner.type)){
								mapEnum = DungeonMapEnum.BotLeftExternalCorner;
							} else if(wall.EqualsAll(cellLeft.type, cellInFront.type)){
								mapEnum = DungeonMapEnum.BotRightinnerCorner;
							} else if(cellInFront.type.EqualsOne(floor, stair)
							          && !cellInBack.type.EqualsOne(floor, stair)
							          && cellBackBotCorner.type.EqualsOne(prop, floor, stair)){
								mapEnum = DungeonMapEnum.TopWallRightBotDot;
							} else if(cellInFront.type.EqualsOne(floor, stair)
							          && !cellInBack.type.EqualsOne(floor, stair)
							          && cellBackTopCorner.type.EqualsOne(prop, floor, stair)){
								mapEnum = DungeonMapEnum.TopWallLeftBotDot;
							} else if(cellInFront.type.EqualsOne(floor, stair)
							          && !cellInBack.type.EqualsOne(floor, stair)){
								mapEnum = DungeonMapEnum.TopWall;
							} else {
								mapEnum = DungeonMapEnum.TopBottomWals;
							}
						}else if(wall.EqualsAll(cellInFront.type, cellInBack.type)
						         || wall.EqualsAll(cellLeft.type, cellInBack.type, cellInFront.type)
						         || wall.EqualsAll(cellInFront.type, cellRight.type, cellInBack.type)){
							// A wall between walls in front and behind: floor on both sides, or
							// stair on one side with no wall on either side (&& binds before ||),
							// gives LeftRightWalls. Otherwise the walkable side and its dotted
							// corner choose a one-sided wall.
							if(floor.EqualsAll(cellLeft.type, cellRight.type) 
							   || stair.EqualsOne(cellRight.type, cellLeft.type) && !wall.EqualsOne(cellRight.type, cellLeft.type)){
								mapEnum = DungeonMapEnum.LeftRightWalls;
							} else {
								if(cellLeft.type.EqualsOne(floor, stair)
								   && cellFrontBotCorner.type.Equals(floor)){
									mapEnum = DungeonMapEnum.LeftWallWithTopDot;
								}else if(cellLeft.type.EqualsOne(floor, stair)
								         && cellBackBotCorner.type.Equals(floor)){
									mapEnum = DungeonMapEnum.LeftWallWithBotDot;
								}else if(cellLeft.type.EqualsOne(floor, stair)
								         && cellBackBotCorner.type.Equals(wall) && cellFrontBotCorner.type == space){
									mapEnum = DungeonMapEnum.BotLeftInnerCorner;
								}else if(cellLeft.type.EqualsOne(floor, stair)
								        && cellFrontBotCorner.type.Equals(wall) && cellBackBotCorner.type == space){
									mapEnum = DungeonMapEnum.TopLeftInnerCorner;
								}else if(cellLeft.type.EqualsOne(floor, stair)){
									mapEnum = DungeonMapEnum.LeftWall;
								}else if(cellRight.type.EqualsOne(floor, stair)
								   && cellFrontTopCorner.type.Equals(floor)){
									mapEnum = DungeonMapEnum.RightWallWithTopDot;
								}else if(cellRight.type.EqualsOne(floor, stair)
								         && cellBackTopCorner.type.Equals(floor)){
									mapEnum = DungeonMapEnum.RightWallWithBotDot;
								}else if(cellRight.type.EqualsOne(floor, stair)){
									mapEnum = DungeonMapEnum.RightWall;
								}else{
									mapEnum = DungeonMapEnum.LeftRightWalls;
								}
							}
						}else if(wall.EqualsAll(cellRight.type)
						         && floor.EqualsAll(cellInFront.type, cellLeft.type)
						         && stair.EqualsAll(cellBackBotCorner.type)){
							mapEnum = DungeonMapEnum.LeftCorner;
						}else if(wall.EqualsAll(cellInBack.type, cellBackBotCorner.type, cellBackTopCorner.type, cellLeft.type)
						         && floor.EqualsAll(cellRight.type, cellFrontBotCorner.type)){
							mapEnum = DungeonMapEnum.TopRightInnerCorner;
						}else if(wall.EqualsAll(cellInBack.type, cellBackBotCorner.type, cellRight.type)
						         && floor.EqualsAll(cellLeft.type, cellInFront.type, cellFrontTopCorner.type)){
							mapEnum = DungeonMapEnum.TopLeftInnerCorner;
						}else if(wall.EqualsAll(cellInFront.type, cellRight.type, cellFrontBotCorner.type)
						         && floor.EqualsAll(cellInBack.type, cellBackTopCorner.type, cellBackBotCorner.type)){
							mapEnum = DungeonMapEnum.BotLeftInnerCorner;
						}else if(wall.EqualsAll(cellLeft.type, cellInBack.type, cellBackTopCorner.type)
						         && floor.EqualsAll(cellFrontTopCorner.type, cellInFront.type, cellFrontBotCorner.type)){
							mapEnum = DungeonMapEnum.TopRightInnerCorner;
						}else if(wall.EqualsAll(cellInFront.type, cellLeft.type, cellFrontTopCorner.type)
						         && (floor.EqualsAll(cellInBack.type, cellBackTopCorner.type, cellRight.type)
						             || floor.EqualsAll(cellInBack.type, cellBackBotCorner.type, cellRight.type))){
							mapEnum = DungeonMapEnum.BotRightinnerCorner;
						}else if(wall.Equals(cellInBack.type)
						         && (floor.EqualsAll(cellRight.type, cellInFront.type)
						             || floor.EqualsAll(cellLeft.type, cellInFront.type))){
							if(cellLeft.type == wall){
								mapEnum = DungeonMapEnum.TopRightInnerCorner;
							}else{
								mapEnum = DungeonMapEnum.TopCorner;
							}
						}else if(wall.Equals(cellRight.type)
						         && cellFrontTopCorner.type.EqualsOne(floor, stair)
						         && cellInFront.type.EqualsOne(floor, stair)
						         && cellLeft.type.EqualsOne(floor, stair)
						         && cellInBack.type.EqualsOne(floor, stair)
						         && cellBackTopCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.LeftCorner;
						}else if(wall.EqualsAll(cellInFront.type, cellRight.type, cellFrontBotCorner.type)
						         && floor.EqualsAll(cellInBack.type, cellBackTopCorner.type)){
							mapEnum = DungeonMapEnum.BotLeftInnerCorner;
						}else if(wall.EqualsAll(cellInFront.type, cellLeft.type)
						         && floor.EqualsAll(cellInBack.type, cellBackBotCorner.type, cellFrontBotCorner.type)){
							mapEnum = DungeonMapEnum.BotRightinnerCorner;
						}else if(wall == cellInFront.type
						         && cellInBack.type.EqualsOne(stair, floor)
						         && cellBackTopCorner.type.EqualsOne(stair, floor)
						         && cellBackBotCorner.type.EqualsOne(stair, floor)
						         && cellLeft.type.EqualsOne(stair, floor)
						         && cellRight.type.EqualsOne(stair, floor)){
							mapEnum = DungeonMapEnum.BottomCorner;
						}else if(wall == cellLeft.type
						         && cellInFront.type.EqualsOne(floor, stair)
						         && cellInBack.type.EqualsOne(floor, stair)
						         && cellRight.type.EqualsOne(floor, stair)
						         && cellFrontBotCorner.type.EqualsOne(floor, stair)
						         && cellBackBotCorner.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.RightCorner;
						}else if(cellInFront.type.EqualsOne(floor, stair)
						         && cellLeft.type.EqualsOne(floor, stair)
						         && cellFrontTopCorner.type.EqualsOne(floor, stair)
						         && cellFrontBotCorner.type.EqualsOne(floor, stair)
						         && cellRight.type.EqualsOne(floor, stair)){
							mapEnum = DungeonMapEnum.TopCorner;
						}else if(cellLeft.type.EqualsOne(stair, floor)
						         && cellFrontTopCorner.type.EqualsOne(stair, floor)
						         && cellInFront.type.EqualsOne(stair, floor)){
							mapEnum = DungeonMapEnum.TopLeftInnerCorner;
						}else if(stair.EqualsAll(cellInFront.type, cellLeft.type, cellFrontBotCorner.type)){
							mapEnum = DungeonMapEnum.TopRightInnerCorner;
						}else if(stair.EqualsAll(cellRight.type, cellBackBotCorner.type) 
						         && wall.EqualsAll(cellInFront.type, cellLeft.type)){
							mapEnum = DungeonMapEnum.BotRightinnerCorner;
						}else if(stair.EqualsAll(cellLeft.type, cellBackTopCorner.type, cellInBack.type) 
						         && wall.EqualsAll(cellInFront.type, cellRight.type)){
							mapEnum = DungeonMapEnum.BotLeftInnerCorner;
						}else if(cellInFront.type.EqualsOne(floor, stair) &&
						         cellFrontBotCorner.type.EqualsOne(floor, stair) &&
						         wall.EqualsAll(cellInBack.type, cellLeft.type)){
							mapEnum = DungeonMapEnum.TopRightInnerCorner;
						}else if(stair.EqualsAll(cellInBack.type, cellBackBotCorner.type)
						         && wall.EqualsAll(cellInFront.type, cellLeft.type)){
							mapEnum = DungeonMapEnum.BotRightinnerCorner;
						}
					}
				}else if(cell.entity.IsOrInherits<SimpleDoor>()){

					// A door with a stair on any of its four sides is the entrance or exit, chosen
					// by the DungeonEnteranceDoor in its children; if that component is missing,
					// reading enteranceRoom throws a NullReferenceException. Other doors are
					// horizontal when walls sit in front and behind, and vertical otherwise.
					if(stair.EqualsOne(cellInFront.type, cellInBack.type, cellRight.type, cellLeft.type)){
						if(cell.entity.gameObject.GetComponentInChildren<DungeonEnteranceDoor>().enteranceRoom){
							
							mapEnum = DungeonMapEnum.Entrance;
						} else {
							mapEnum = DungeonMapEnum.Exit;
						}
					} else if(wall.EqualsAll(cellInFront.type, cellInBack.type)){
						mapEnum = DungeonMapEnum.ClosedHorizontalDoor;
					} else {
						mapEnum = DungeonMapEnum.ClosedVerticalDoor;
					}
				}else if(cell.entity is Loot && !(cell.entity is Decoration)){
					// Decorations are excluded from this branch even though they are Loot; an
					// anvil is shown as a point of interest instead of loot.
					if(((Loot)cell.entity).entityType == InteractableEntityType.Anvil){
						mapEnum = DungeonMapEnum.PointOfInterest;
					} else {
						mapEnum = DungeonMapEnum.Loot;
					}
				}else if(cell.entity is QuestInteractableEntity){
					

					// A point of interest is shown when there is no CrystalHandler or its current
					// health is above 0; a crystal at 0 or below keeps -1.
					if (cell.entity.gameObject.GetComponentInChildren<CrystalHandler>() != null 
					    &&  cell.entity.gameObject.GetComponentInChildren<CrystalHandler>().health.current > 0){
						mapEnum = DungeonMapEnum.PointOfInterest;
					} else if(cell.entity.gameObject.GetComponentInChildren<CrystalHandler>() == null) {
						mapEnum = DungeonMapEnum.PointOfInterest;
					}

				}else if(cell.entity is NoninteractableEntity && ((NoninteractableEntity)cell.entity).type == NonInteractableEntityType.Stairs){
					// Stairs with a stair on the left or right are drawn horizontal; a run of
					// stairs stacked along x gets VerticalStairs.
					if(stair.EqualsOne(cellLeft.type, cellRight.type)){
						mapEnum = DungeonMapEnum.HorizontalStairs;
					} else {
						mapEnum = DungeonMapEnum.VerticalStairs;
					}
				}else if(cell.entity is Player){
					// A Player with PrisonerBehavior is drawn as the assistant, and any other
					// Player as the player.
					if(((Player)cell.entity).behavior.IsOrInherits<PrisonerBehavior>()){
						mapEnum = DungeonMapEnum.Assistant;
					} else {
						mapEnum = DungeonMapEnum.Player;
					}
				}else if (cell.entity is Monster){
					// Monsters are tested for boss first, then for prisoner (drawn as the
					// assistant); any other monster is an enemy.
					if(((Monster)cell.entity).behavior.IsOrInherits<BossBehavior>()){
						mapEnum = DungeonMapEnum.Boss;
					} else if(((Monster)cell.entity).behavior.IsOrInherits<PrisonerBehavior>()){
						mapEnum = DungeonMapEnum.Assistant;
					} else {
						mapEnum = DungeonMapEnum.Enemy;
					}
				}

				// Written back for every square that got past the border test, including those
				// that kept -1.
				cell.dungeonEnum = mapEnum;
			}
		}

		// The map grid's constraint count is set to the array's full first dimension before
		// trimming; the count of remaining rows is set further down.
		GridLayoutGroup mLayout = mapObject.GetComponent<GridLayoutGroup>();
		mLayout.constraintCount = array.GetLength(0);
		// this.cell is the template property, because the local cell above hides it inside the
		// loop. Destroying it keeps the template out of the map, and the next Initialize builds a
		// new one.
		Destroy(this.cell);

		//Get rid of null squares
		List<Vector2> emptyData = new List<Vector2>();
		// rows goes down by one for each all-zero row; cols is never reduced.
		int rows = array.GetLength(0);
		int cols = array.GetLength(1);

		for(int i = 0; i < array.GetLength(0); i++){
			// allNull starts false, turns true at the first nonzero element, and then stays true
			// because it is only reassigned while false. Whatever the name says, false after the
			// loop means every element of the row was 0.
			bool allNull = false;
			for(int j = 0; j < cols; j++){
				if(!allNull){
					allNull = array[i, j] == 0 ? false : true;
				}
			}

			// An all-zero row queues all its positions for removal and lowers rows. In a 6x8 array
			// whose rows 0 and 5 are all zero, 16 positions are queued and rows ends at 4.
			if(!allNull){

				for(int j = 0; j < cols; j++){
					emptyData.Add(new Vector2(i, j));
				}

				rows--;
			}
		}
			
		// Columns use the same test; positions already queued by a row are skipped, so none is
		// queued twice.
		for(int i = 0; i < cols; i++){
			bool allNull = false;
			for(int j = 0; j < array.GetLength(0); j++){
				if(!allNull){
					allNull = array[j, i] == 0 ? false : true;
				}
			}
			
			if(!allNull){
				for(int j = 0; j < array.GetLength(0); j++){
					if(!emptyData.Contains(new Vector2(j, i))){
						emptyData.Add(new Vector2(j, i));
					}
				}
			}
		}

		// Unlike the search in Awake, this one includes inactive children; the second
		// GridLayoutGroup found gets the count of rows that remain.
		GridLayoutGroup effect = GetComponentsInChildren<GridLayoutGroup>(true)[1];
		effect.constraintCount = rows;

		// Each queued cell loses its image GameObject and its dictionary entry, so a later indexer
		// lookup of one of those positions throws KeyNotFoundException.
		for(int i = 0; i < emptyData.Count; i++){
			DungeonMapCell currentCell = dungeonMap[emptyData[i]];
			Destroy(currentCell.image.gameObject);
			dungeonMap.Remove(emptyData[i]);
		}

		// Makes the next EnableWindow schedule MoveAtStart again.
		firstTimeShow = false;
	}
	#endregion

	//controls
	public void Update(){
		// Update runs only while the object is active, so Escape closes the map only when it is
		// shown; it also clears the action bar's openMenu flag.
		if(Input.GetKeyUp(KeyCode.Escape)){
			DisableObj();
			ActionBar.inst.openMenu = false;
		}
	}
	
	/// <summary>
	/// Toggles the map: if it is showing it closes, otherwise it opens only when no other screen is
	/// active and the player is not heading for the exit.
	/// </summary>
	public void EnableWindow(){

		if(gameObject.activeSelf){
			DisableObj();
		} else {

			// A player walking to the exit blocks opening; with no player at all, this test
			// passes.
			if(Global.player != null &&  Global.player.movingTowardsExit){
				return;
			}

			// Opening is refused without feedback while any other screen holds activeScreen.
			if(Global.activeScreen == ActiveScreenType.None){
				Global.uiSound.OpenUISound();
				canvas.worldCamera = Global.uiCamera;
				canvas.enabled = true;
				SpeechBubble.inst.HideBubble();
				Global.activeScreen = ActiveScreenType.DungeonMap;

				// Puts map children back to half scale and zero depth. The loop stops at the first
				// child already at half scale, so only the children before it are reset.
				for(int i = 0; i < mapObject.transform.childCount; i++){
					if(mapObject.transform.GetChild(i).localScale != Vector3.one/2){
						RectTransform childTr = mapObject.transform.GetChild(i).GetComponent<RectTransform>();
						childTr.anchoredPosition3D = new Vector3(childTr.anchoredPosition3D.x, childTr.anchoredPosition3D.y,0);
						childTr.localScale = Vector3.one/2;
					}else{
						break;
					}
				}

				Vector2 playerLocation = Global.player.location;
				// Same (y, x) swap as in GenerateGeometry: the player's cell is under key
				// (location.y, location.x). The location is used without rounding, so it must hold
				// whole numbers to match a key.
				tr = dungeonMap[new Vector2(playerLocation.y, playerLocation.x)].mapCell.GetComponent<RectTransform>();

				mapObj = mapObject.GetComponent<RectTransform>();
				gridObj = gridObject.GetComponent<RectTransform>();
				// The grid is placed on the map first, then each is reset and offset by minus the
				// player cell's local position. With the cell at (120, -80), both get
				// anchoredPosition (-120, 80), which brings the player's cell to the anchor.
				gridObj.position = mapObj.position;

				mapObj.anchoredPosition = new Vector2(0,0);

				mapObj.anchoredPosition = new Vector3(mapObj.anchoredPosition.x - tr.localPosition.x, 
				                                      mapObj.anchoredPosition.y - tr.localPosition.y);

				gridObj.anchoredPosition = new Vector2(0,0);

				gridObj.anchoredPosition = new Vector3(gridObj.anchoredPosition.x - tr.localPosition.x, 
				                                       gridObj.anchoredPosition.y - tr.localPosition.y);

				Room[] rooms = Global.dungeonController.rooms.ToArray ();
				for(int i = 0; i < rooms.Length; i++){
					// Only rooms already revealed have their characters moved; characters in other
					// rooms stay where GenerateGeometry put them.
					if(rooms[i].roomRevealed){
						for(int j = 0; j < rooms[i].characters.Count; j++){
							// playerLocation is reused here for each character. Rounding snaps the
							// position to a tile, and the axes are swapped to match the keys, so a
							// character at (4.6, 2.2) is looked up at (2, 5).
							playerLocation.x = Mathf.Round(rooms[i].characters[j].location.y);
							playerLocation.y = Mathf.Round(rooms[i].characters[j].location.x);
						
							// A character found on a tile that does not already hold it is drawn
							// there with its own symbol. The tile it came from is cleared, and a door
							// tile gets its door back.
							if(dungeonMap.ContainsKey(playerLocation) && dungeonMap[playerLocation].entity != rooms[i].characters[j]){
								// The whole map is scanned, since the character's previous tile is
								// not recorded anywhere else.
								foreach(DungeonMapCell oldCell in dungeonMap.Values){
									if(oldCell.entity == rooms[i].characters[j]){
										oldCell.entity = null;
									}
								}
								DungeonMapCell movedCell = dungeonMap[playerLocation];
								movedCell.entity = rooms[i].characters[j];
								if(movedCell.entity is Player){
									// Symbols follow GenerateGeometry's character rules: a
									// prisoner Player or Monster is the assistant, a boss Monster
									// is the boss, any other Player is the player and anything
									// else is an enemy.
									movedCell.dungeonEnum = ((Player)movedCell.entity).behavior.IsOrInherits<PrisonerBehavior>() ? DungeonMapEnum.Assistant : DungeonMapEnum.Player;
								} else if(movedCell.entity is Monster && ((Monster)movedCell.entity).behavior.IsOrInherits<BossBehavior>()){
									movedCell.dungeonEnum = DungeonMapEnum.Boss;
								} else if(movedCell.entity is Monster && ((Monster)movedCell.entity).behavior.IsOrInherits<PrisonerBehavior>()){
									movedCell.dungeonEnum = DungeonMapEnum.Assistant;
								} else {
									movedCell.dungeonEnum = DungeonMapEnum.Enemy;
								}
							}
						}
					}
				}
					
				// Every remaining cell redraws from its entity and dungeonEnum. A failure is
				// logged with its message and retried once; a second failure escapes EnableWindow,
				// and the steps after this loop do not run.
				foreach(DungeonMapCell c in dungeonMap.Values){
					try{
						c.UpdateCell();
					}catch(System.Exception e){
						Debug.LogError("Caught an exception in DungeonMap.cs while trying to update a cell: " + e.Message);
						c.UpdateCell();
					}
				}

				// Only the first opening after a generate schedules MoveAtStart, 0.03 s later, and
				// it reads tr.localPosition again at that time. Invoke finds the method by its
				// name string.
				if(!firstTimeShow){
					firstTimeShow =true;
					Invoke ("MoveAtStart", .03f);
				}
				// Pause and inventory stay off while the map is open; DisableObj turns them back
				// on.
				ActionBar.inst.pause.enabled = false;
				ActionBar.inst.inventory.enabled = false;
				ActionBar.inst.dungeonMap.enabled = true;
				ToolTip.inst.HideToolTip (null);
				// Sorting order drops to 108 while the map is open and goes back to 250 in
				// DisableObj. The object is activated last, after the cells have been updated.
				canvas.sortingOrder = 108;
				gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Repeats EnableWindow's centring with the cached tr, mapObj and gridObj, so it must run only
	/// after EnableWindow has set them. Unlike EnableWindow, it does not first move the grid onto
	/// the map.
	/// </summary>
	void MoveAtStart(){
		mapObj.anchoredPosition = new Vector2(0,0);
		
		mapObj.anchoredPosition = new Vector3(mapObj.anchoredPosition.x - tr.localPosition.x, 
		                                      mapObj.anchoredPosition.y - tr.localPosition.y);
		
		gridObj.anchoredPosition = new Vector2(0,0);
		
		gridObj.anchoredPosition = new Vector3(gridObj.anchoredPosition.x - tr.localPosition.x, 
		                                       gridObj.anchoredPosition.y - tr.localPosition.y);
	}
}
