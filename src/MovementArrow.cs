/*
 * Draws a chain of arrow meshes on the floor from the player to a destination, keeping all of its
 * state in static fields shared across calls. LoadPathResources must run first: it loads the
 * per-class texture sets and hooks RemoveLines to the action bar's button-change event.
 * DrawLinesPath asks PathController for points, destroys the previous pieces and builds one piece
 * per point. Each piece takes a mesh and texture from the player's class set and is turned to
 * point along the path; when the path bends, the previous piece is recast as a corner. RemoveLines
 * clears the pieces, and CreateFirstPathTile adds a marker at the move action's source position.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovementArrow
{
	/// <summary>
	/// Extra yaw in degrees for a last tile that sits off the destination: 180 when a bend rule
	/// matched, otherwise 90.
	/// </summary>
	static int turn;
	
	/// <summary>
	/// Per-class texture sets, used by slot: 0 for middle pieces, 1 for corners, 2 for the last
	/// piece, 3 for the first-tile marker and the alternate texture, and 4 or 5 for a turned last
	/// piece.
	/// </summary>
	static List<Texture2D> black = new List<Texture2D>();
	static List<Texture2D> blue = new List<Texture2D>();
	static List<Texture2D> red = new List<Texture2D>();
	static List<Texture2D> yellow = new List<Texture2D>();
	static List<Texture2D> brown = new List<Texture2D>();
	static List<Texture2D> green = new List<Texture2D>();
	static List<Texture2D> purple = new List<Texture2D>();
	public static List<GameObject> pathItems = new List<GameObject>();
	public static bool drawed = false;
	/// <summary>
	/// Three points describing a bend, with 1 the middle point, 2 the point after it and 3 the
	/// point before it; they persist between iterations and between calls.
	/// </summary>
	static Vector3 movePosition1 = new Vector3(0,0,0);
	static Vector3 movePosition2 = new Vector3(0,0,0);
	static Vector3 movePosition3 = new Vector3(0,0,0);
	
	/// <summary>
	/// Any class type not listed falls back to the black set.
	/// </summary>
	static List<Texture2D> main
	{
		get
		{
			switch (Global.player.type)
			{
			case CharactersEnums.Warrior: return brown;
			case CharactersEnums.Mage: return blue;
			case CharactersEnums.Warlock: return black;
			case CharactersEnums.Archer: return green;
			case CharactersEnums.Paladin: return yellow;
			case CharactersEnums.Summoner: return purple;
			case CharactersEnums.Rogue: return red;
			}
			
			return black;
		}
	}
	
	static Color color
	{
		get
		{
			switch (Global.player.type)
			{
			case CharactersEnums.Warrior: return new Color32(117,85,70,255);
			case CharactersEnums.Mage: return Color.blue;
			case CharactersEnums.Warlock: return new Color32(50,50,50,255);
			case CharactersEnums.Archer: return Color.green;
			case CharactersEnums.Paladin: return Color.yellow;
			case CharactersEnums.Summoner: return new Color32(160,32,244,255);
			case CharactersEnums.Rogue: return Color.red;
			}
			
			return Color.black;
		}
	}
	
	/// <summary>
	/// Template pieces built from resources Arrow1 to Arrow6, stored at indices 0 to 5 and indexed
	/// the same way as the texture sets.
	/// </summary>
	private static List<GameObject> _arrows = new List<GameObject> ();
	
	static List<GameObject> arrows
	{
		get
		{
			
			// Unity's == null is true for a destroyed object, so losing the first template
			// rebuilds all six and parks them at (100,100,100).
			if(_arrows.Count <= 0 || _arrows[0]  == null)
			{
				_arrows.Clear();
				for (int i = 1; i <= 6;i++)
					_arrows.Add(Object.Instantiate(ResourceManager.GetObject<GameObject>("Arrow"+i)) as GameObject );
				
				for (int i = 0; i < _arrows.Count;i++)
				{
					_arrows[i].transform.position = new Vector3(100,100,100);
					_arrows[i].GetComponent<MeshRenderer>().material = ResourceManager.GetObject<Material>("GeometryMaterialFade")as Material;
				}
			}
			
			return _arrows;
		}
	}
	
	static bool changeTile = false;
	static bool turnLast = false;
	
	public static bool dontDraw = false;

	/// <summary>
	/// Each set is loaded only while it is empty, so repeated calls do not reload anything.
	/// </summary>
	public static void LoadPathResources ()
	{
		
		if (black.Count <= 0)
			black = new List<Texture2D> (Resources.LoadAll<Texture2D> ("Sprites/MovementArrows/black"));
		
		if (red.Count <= 0)
			red = new List<Texture2D> (Resources.LoadAll<Texture2D> ("Sprites/MovementArrows/red"));
		
		if (green.Count <= 0)
		    green = new List<Texture2D> (Resources.LoadAll<Texture2D> ("Sprites/MovementArrows/green"));
		
		if (blue.Count <= 0)
			blue = new List<Texture2D> (Resources.LoadAll<Texture2D> ("Sprites/MovementArrows/blue"));
				
		if (brown.Count <= 0)
		brown = new List<Texture2D> (Resources.LoadAll<Texture2D> ("Sprites/MovementArrows/brown"));
		
		if (yellow.Count <= 0)
		yellow = new List<Texture2D> (Resources.LoadAll<Texture2D> ("Sprites/MovementArrows/yellow"));
		
		if (purple.Count <= 0)
		purple = new List<Texture2D> (Resources.LoadAll<Texture2D> ("Sprites/MovementArrows/purple"));


		  // Removing before adding leaves exactly one subscription, however often this runs.
		  ActionBar.inst.currentButtonChanged -=RemoveLines;
		  ActionBar.inst.currentButtonChanged += RemoveLines;
		  

		
	}
	
	
	
	
	
	public static void DrawLinesPath(Vector3 destination,bool isMouseOver)
	{

		// Any blocking condition only clears drawed; pieces from an earlier draw stay in the
		// scene.
		if(dontDraw || ActionBar.inst.HasSkillSelected() || (Global.player.currentAction is MoveAction && isMouseOver) 
		|| !Global.player.room.revealEnded || InputBlocker.inst.blockEnable || ActionBarMapView.activateMapView ||Global.player.inCombat)
		{
			drawed = false;
			return;
		}
		
		
		List<Vector3> path = PathController.CreatePathForArrow(destination);
		

		// A null path also leaves the earlier pieces in place.
		if (path == null)
		{
			drawed = false;
			return;
		}
	    if (pathItems.Count > 0) {
			for (int i = 0; i < pathItems.Count; i++) {
				Object.DestroyObject(pathItems[i]);
			}
			pathItems.Clear();
		}



		pathItems = new List<GameObject> ();
		
		
		// index always equals i; both are used interchangeably below.
		int index = 0;
		for(int i = 0; i < path.Count;i++)
		{
			// Every piece starts as a copy of the straight template, and its mesh may be replaced
			// later.
			pathItems.Add( Object.Instantiate (arrows[0]) as GameObject); 
			
			turnLast = false;
			
			pathItems[index].GetComponent<BoxCollider>().size = new Vector3(0,0.5f,0);
			pathItems[index].GetComponent<BoxCollider>().center = new Vector3(0,0.25f,0);
			pathItems [index].tag = "MovementPath";
			pathItems [index].name = "PathItem"+index;
			pathItems [index].layer = 10;
			
			Texture2D tempTexture;
			
			// With a one-point path, the first piece is also the last and takes this branch.
			if(index == path.Count-1) 
			{

								// The last piece uses the end mesh and texture. It also hands
								// ChangeMovementPathTexture its index, the alternate texture
								// main[3] and mesh arrows[3], and is flagged as the last tile.
								tempTexture = main[2];
								pathItems [index].GetComponent<MeshFilter>().mesh = arrows[2].GetComponent<MeshFilter>().mesh;
								pathItems [index].AddComponent<ChangeMovementPathTexture>();
								pathItems[index].GetComponent<ChangeMovementPathTexture>().i = index;
								pathItems [index].GetComponent<ChangeMovementPathTexture>().texture = main[3];
								pathItems [index].GetComponent<ChangeMovementPathTexture>().mesh = arrows[3].GetComponent<MeshFilter>().mesh;
								pathItems [index].GetComponent<ChangeMovementPathTexture>().lastTile = true;


				// The previous point counts as adjacent under 2 units; for the first point, the
				// player's position stands in. If neither holds, the three bend points keep their
				// earlier values.
				if (index >= 1 && (Vector3.Distance(path [i], path [i-1]) < 2))
				{
					movePosition1 = path [i];
					movePosition2 = destination;
					movePosition3 = path [i-1];
				} else if (index == 0 && (Vector3.Distance(path [i], Global.player.gameObject.transform.position) < 2))
				{
					movePosition1 = path [i];
					movePosition2 = destination;
					movePosition3 = Global.player.gameObject.transform.position;
				}
				
				// Only a last point off the destination's x/z gets a turned end piece. Example:
				// destination (3,0,5) with last point (2,0,5) enters here.
				if (destination.x != path [index].x || destination.z != path [index].z)
				{
					turn = 0;
					
					// Later matches overwrite earlier ones. Example: 1=(2,0,5), 2=(3,0,5),
					// 3=(2,0,6) matches only this rule, giving main[5], arrows[5] and turn 180.
					if (movePosition1.x < movePosition2.x && movePosition1.z == movePosition2.z && movePosition2.z < movePosition3.z)
					{
						turn = 180;
						tempTexture = main [5];
						pathItems [index].GetComponent<MeshFilter>().mesh = arrows[5].GetComponent<MeshFilter>().mesh;							
					}
					if (movePosition2.x < movePosition1.x && movePosition1.z == movePosition2.z && movePosition2.x < movePosition3.x && movePosition2.z < movePosition3.z)
					{
						turn = 180;
						tempTexture = main [4];
						pathItems [index].GetComponent<MeshFilter>().mesh = arrows[4].GetComponent<MeshFilter>().mesh;
					}
					if (movePosition1.x > movePosition2.x && movePosition1.z == movePosition2.z && movePosition2.z > movePosition3.z)
					{
						turn = 180;
						tempTexture = main [5];
						pathItems [index].GetComponent<MeshFilter>().mesh = arrows[5].GetComponent<MeshFilter>().mesh;
					}
					if (movePosition1.x == movePosition2.x && movePosition1.z < movePosition2.z && movePosition2.x < movePosition3.x)
					{
						turn = 180;
						tempTexture = main [4];
						pathItems [index].GetComponent<MeshFilter>().mesh = arrows[4].GetComponent<MeshFilter>().mesh;
					}
					if (movePosition1.x == movePosition2.x && movePosition1.z > movePosition2.z && movePosition2.x < movePosition3.x)
					{
						turn = 180;
						tempTexture = main [5];
						pathItems [index].GetComponent<MeshFilter>().mesh = arrows[5].GetComponent<MeshFilter>().mesh;
					}
					if (movePosition1.x == movePosition2.x && movePosition1.z > movePosition2.z && movePosition2.x > movePosition3.x)
					{
						turn = 180;
						tempTexture = main [4];
						pathItems [index].GetComponent<MeshFilter>().mesh = arrows[4].GetComponent<MeshFilter>().mesh;
					}
					
					if (movePosition1.x == movePosition2.x && movePosition1.z == movePosition3.z && movePosition3.z < movePosition2.z && movePosition1.x > movePosition3.x)
					{
						turn = 180;
						tempTexture = main [5];
						pathItems [index].GetComponent<MeshFilter>().mesh = arrows[5].GetComponent<MeshFilter>().mesh;
					}
					if (movePosition1.x < movePosition2.x && movePosition1.z == movePosition2.z && movePosition2.z > movePosition3.z)
					{
						turn = 180;
						tempTexture = main [4];
						pathItems [index].GetComponent<MeshFilter>().mesh = arrows[4].GetComponent<MeshFilter>().mesh;
					}
					// No rule matched, so the end piece keeps its mesh and is turned a quarter
					// instead.
					if (turn == 0)
						turn = 90;
					
					
					turnLast = true;
				}
			} else 
			{
				// Middle pieces use the straight texture and get the same
				// ChangeMovementPathTexture data, without the last-tile flag.
				tempTexture = main [0];
				pathItems [index].AddComponent<ChangeMovementPathTexture>();
				pathItems[index].GetComponent<ChangeMovementPathTexture>().i = index;
				pathItems [index].GetComponent<ChangeMovementPathTexture>().texture = main[3];
				pathItems [index].GetComponent<ChangeMovementPathTexture>().mesh = arrows[3].GetComponent<MeshFilter>().mesh;
				
				
			}
			
			changeTile = false;

			// Reading .material gives this renderer its own material instance, so the texture
			// change affects only this piece.
			pathItems [index].GetComponent<MeshRenderer>().material.mainTexture = tempTexture;
			 
			pathItems [index].transform.position = path [i]+new Vector3(0,0.01f,0);
			
			
			if (index >= 1)
			{
				Vector3 tempPath = path [i-1];
				// The piece faces the previous point at its own height, then the 180 added below
				// turns it to face along the path. Example: previous (2,0,5) and current (3,0,5)
				// end up facing +x.
				pathItems [index].transform.LookAt (new Vector3 (tempPath.x, pathItems [index].transform.position.y, tempPath.z));
			}
			else
				pathItems [index].transform.LookAt (new Vector3 (Global.player.gameObject.transform.position.x, pathItems [index].transform.position.y, Global.player.gameObject.transform.position.z));
			pathItems [index].transform.eulerAngles += new Vector3(0,180,0);
			
			
			// A last piece without a turn gets a fixed extra 90; a turned one gets the yaw chosen
			// above.
			if (index == path.Count-1 && turnLast == false)
			{
				pathItems [index].transform.eulerAngles += new Vector3(0,90,0);
			} else if (turnLast)
			{
				pathItems [index].transform.eulerAngles += new Vector3(0,turn,0);
			}
			
			
			
			if (index >= 1)
			{
				// A point two steps back under 2 units away means the previous piece sits on a
				// bend. Example: (2,0,5), (3,0,5), (3,0,6) are about 1.41 apart, so the middle
				// piece bends; (2,0,5), (3,0,5), (4,0,5) are exactly 2 apart, so it does not.
				if (index >= 2 && (Vector3.Distance(path [i], path [i-2]) < 2))
				{
					
					movePosition1 = path [i-1];
					movePosition2 = path [i];
					movePosition3 = path [i-2];
					changeTile = true;
				}else if (index == 1 && (Vector3.Distance(path [i], Global.player.gameObject.transform.position) < 2))
				{
					
					movePosition1 = path [i-1];
					movePosition2 = path [i];
					movePosition3 = Global.player.gameObject.transform.position;
					changeTile = true;
				}
				
				
				// The previous piece is recast as a corner: its yaw is reset to 90 and the angle
				// chosen below is added, with later matches winning and 0 as the default.
				if (changeTile)
				{
					changeTile = false;
					tempTexture = main [1];
					GameObject go = pathItems [index - 1] as GameObject;
					go.GetComponent<MeshFilter>().mesh = arrows[1].GetComponent<MeshFilter>().mesh;	
					go.transform.eulerAngles = new Vector3 (0, 90, 0);
					go.GetComponent<MeshRenderer>().material.mainTexture = tempTexture;
					
					
					int tempAngle = 0;
					
					if (movePosition1.x < movePosition2.x && movePosition1.z == movePosition2.z && movePosition2.z < movePosition3.z)
					{
						tempAngle = 0;
					}
					if (movePosition1.x < movePosition2.x && movePosition1.z == movePosition2.z && movePosition2.z > movePosition3.z)
					{
						tempAngle = 90;
					}
					if (movePosition2.x < movePosition1.x && movePosition1.z == movePosition2.z && movePosition2.x < movePosition3.x && movePosition2.z < movePosition3.z)
					{
						tempAngle = 270;
					}
					if (movePosition1.x > movePosition2.x && movePosition1.z == movePosition2.z && movePosition2.z > movePosition3.z)
					{
						tempAngle = 180;
					}
					if (movePosition1.x == movePosition2.x && movePosition1.z < movePosition2.z && movePosition2.x < movePosition3.x)
					{
						tempAngle = 0;
					}
					if (movePosition1.x == movePosition2.x && movePosition1.z > movePosition2.z && movePosition2.x < movePosition3.x)
					{
						tempAngle = 90;
					}
					if (movePosition1.x == movePosition2.x && movePosition1.z > movePosition2.z && movePosition2.x > movePosition3.x)
					{
						tempAngle = 180;
					}
					// Example: 1=(3,0,5), 2=(3,0,6), 3=(2,0,5) matches only this rule, so the
					// corner ends at yaw 90+270.
					if (movePosition1.x == movePosition2.x && movePosition1.z == movePosition3.z && movePosition3.z < movePosition2.z && movePosition1.x > movePosition3.x)
					{
						tempAngle = 270;
					}
					
					
					go.transform.eulerAngles += new Vector3 (0, tempAngle, 0);
					
					
					
				}
			}
			
			// Each piece is outlined in the class colour.
			pathItems [index].GetComponent<HighlightingSystem.Highlighter>().ConstantOn(color);
			index++;
		}
		drawed = true;

	}
	
	public static void RemoveLines ()
	{
		// While the player is carrying out a MoveAction outside combat, the path is left in place.
		if (Global.player.currentAction is MoveAction && !Global.player.inCombat)
			return;
		
		if (pathItems.Count > 0) {
			for (int i = 0; i < pathItems.Count; i++) {
				GameObject.Destroy (pathItems [i]);
			}
			pathItems.Clear ();
		}
		
		pathItems = new List<GameObject> ();
		drawed = false;
	}
	
	/// <summary>
	/// Adds a marker built from template 3 at the source position of the player's first action,
	/// treated as a MoveAction, and parents it under the given object.
	/// </summary>
	public static void CreateFirstPathTile(GameObject path)
	{

		GameObject tile = Object.Instantiate (arrows[3]) as GameObject;
		
		tile.GetComponent<BoxCollider>().size = new Vector3(0,0.5f,0);
		tile.GetComponent<BoxCollider>().center = new Vector3(0,0.25f,0);

		// Destroy takes effect at the end of the frame, so the component still exists for the rest
		// of this call.
		Component.Destroy(tile.GetComponent<HighlightScriptFloor>());

		tile.tag = "MovementPath";
		tile.name = "PathItem";
		tile.layer = 10;
		

			Texture2D tempTexture = main[3];
			tile.GetComponent<MeshRenderer>().material.mainTexture = tempTexture;
		 
			tile.transform.position = (Global.player.GetAction(0) as MoveAction).GetSorcePosition+new Vector3(0,0.01f,0);
		tile.transform.SetParent(path.transform);
		
	    tile.GetComponent<HighlightingSystem.Highlighter>().ConstantOn(color);

		tile.AddComponent<ChangeMovementPathTexture>();
		// The index -1 sets this marker apart from drawn pieces, which are numbered from 0.
		tile.GetComponent<ChangeMovementPathTexture>().i = -1;
	}

}
