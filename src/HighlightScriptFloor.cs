/*
 * Gives hover feedback for a floor tile. Entering registers the tile, and any entity on it, with
 * the global highlight object and sets mouseIsOn. Update then draws the movement path to the tile
 * while FloorScript reports floorHighlighted and MovementArrow has no drawn path. A path to a tile
 * holding a character aims at whichever of that character's tiles has the shortest arrow path.
 * ShowHighlight and HideHighlight are separate entry points that raise or lower a revealed tile,
 * show or hide the skill arrow, and draw or remove path lines. Other hover scripts call
 * OnMouseEnter and OnMouseExitFromObjectAbove directly when the pointer is over an object on the
 * tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class HighlightScriptFloor: MonoBehaviour
{
	public GameObject _objectAbove;
	private bool aboveIsCharacter;
	/// <summary>
	/// 100 marks the height as not read yet, so a tile that really sits at height 100 is read again
	/// on every access.
	/// </summary>
	private float _y = 100;
	private float y
	{
		get
		{
			if(_y == 100)
			{
				_y = gameObject.transform.position.y;
			}
			return _y;
		}
	}
	private bool _isRevealed;
	/// <summary>
	/// Latches true once seen; it is only looked up while the tile's height equals 0.005 exactly
	/// and FloorScript has an entity.
	/// </summary>
	private bool isRevealed
	{
		get
		{
			if(!_isRevealed)
			{
				if (gameObject.transform.position.y == 0.005f && gameObject.GetComponent<FloorScript>().entity != null)
				{
					_isRevealed = gameObject.GetComponent<FloorScript>().entity.isRevealed;
				}
			}
			return _isRevealed;
		}
	}
	/// <summary>
	/// Set on enter and cleared on exit; Update draws nothing without it.
	/// </summary>
	private bool mouseIsOn;
	private FloorScript _floorScript;
	/// <summary>
	/// Fetched again on every access; the backing field is not reused.
	/// </summary>
	private FloorScript floorScript
	{
		get
		{
			_floorScript = gameObject.GetComponent<FloorScript>();
			return _floorScript;
		}
	}
	private bool drawed;
	public GameObject objectAbove
	{
		get
		{
			// Rescans whenever nothing is cached or the cached hit is a character. An interactable
			// entity at the same location takes precedence, and a character hit returns the
			// character's first child.
			if (_objectAbove == null || aboveIsCharacter)
			{
				FloorScript floorScript = gameObject.GetComponent<FloorScript>();

                for (int i = 0; i < floorScript.room.interactableEntities.Count; i++)
                {
                    if (floorScript.room.interactableEntities[i].location == floorScript.entity.location)
                    {
                        _objectAbove = floorScript.room.interactableEntities[i].gameObject;
                        aboveIsCharacter = false;
                        break;
                    }
                }
                
                if (_objectAbove == null || aboveIsCharacter)
                {
                    _objectAbove = null;
                    aboveIsCharacter = false;
                    for(int i = 0; i < floorScript.room.characters.Count; i++)
					{
						if(floorScript.room.characters[i].location == floorScript.entity.location)
						{
							_objectAbove = floorScript.room.characters[i].gameObject.transform.GetChild(0).gameObject;
							aboveIsCharacter = true;
							break;
						}
					}
                }
			}

			return _objectAbove;
		}
	}

	

	public void OnMouseEnter()
	{
		if (InputBlocker.inst.blockEnable)
		{
			return;
		}
		
		// Any exception in the hover logic is logged, and the hover is dropped.
		try{
			drawed = false;
			if(gameObject.GetComponent<MoveVertex>() != null && !gameObject.GetComponent<MoveVertex>().onInitialPosition)
			{
				return;
			}
			if (floorScript != null && floorScript.entity.location == Global.player.location)
			{
				return;
			}

			// Hover only registers on the player's turn, and not while a non-move action is
			// pending and CheckDoorAction returns true.
			if (Global.dungeonController.currentCharacter != Global.player)
			{
				return;
			}
			else if (Global.player.currentAction != null && !(Global.player.currentAction is MoveAction) && Global.player.CheckDoorAction())
			{
				return;
			}

			// Passing the entity above lets the highlight object treat the tile and its occupant
			// together.
			if (floorScript != null && floorScript.entityAbove != null)
			{
				Global.uiController.highlightObject.SetHighlight(gameObject, floorScript.entityAbove.gameObject);
				mouseIsOn = true;
			}
			else
			{
				Global.uiController.highlightObject.SetHighlight(gameObject, null);
				mouseIsOn = true;
			}
		}
		catch (System.Exception e)
        {
            Debug.LogError("Caught an exception at HighlightScriptFloor.cs: " + e.Message);
        }
		
	}

	public void Update()
	{
		if(floorScript.floorHighlighted && mouseIsOn && Global.dungeonController.currentCharacter == Global.player && MovementArrow.drawed == false)
		{
			if(gameObject.GetComponent<MoveVertex>() != null && !gameObject.GetComponent<MoveVertex>().onInitialPosition)
			{
				floorScript.floorHighlighted = false;
				return;
			}
			if (floorScript != null && floorScript.entity.location == Global.player.location)
			{
				floorScript.floorHighlighted = false;
				return;
			}
			if(floorScript != null && Global.dungeonController.combatDirectionController.overedTile != null)
			{
				// The flag is dropped when the combat controller's hovered tile is a different
				// tile or the player is captured, which stops further draws.
				if(Global.dungeonController.combatDirectionController.overedTile != floorScript || Global.player.characterStatus.Contains(CharacterStatus.Captured))
				{
					floorScript.floorHighlighted = false;
					return;
				}
			}
			FloorScript fs = gameObject.GetComponentInChildren<FloorScript>();
			Vector3 destinationPosition = gameObject.transform.position;

			// A character aims at its closest tile, an interactable entity that is not a
			// Decoration aims at this tile, an empty tile aims here, and a NotInteractable entity
			// or a Decoration gets no path.
			if(fs.entityAbove != null && fs.entityAbove is Character)
			{
				destinationPosition = GetClosestTilePosition(destinationPosition, fs.entityAbove);
				MovementArrow.DrawLinesPath(destinationPosition, true);
			}
			else if (fs.entityAbove != null && fs.entityAbove.gameObject.GetComponentInChildren<EntityId>().state != EntityState.NotInteractable)
			{
				if(!(fs.entityAbove is Decoration))
				{
					MovementArrow.DrawLinesPath(destinationPosition, true);
				}
				
			} else if (fs.entityAbove == null){
				MovementArrow.DrawLinesPath(destinationPosition, true);
			}
		}
	}

	public void OnMouseExit()
	{
		if (InputBlocker.inst.blockEnable)
		{
			return;
		}
		Global.uiController.highlightObject.RemoveHighlight(gameObject, false, false);
		mouseIsOn = drawed = false;
	}

	/// <summary>
	/// Unlike OnMouseExit, this skips the input-blocker check and leaves drawed unchanged.
	/// </summary>
	public void OnMouseExitFromObjectAbove()
	{
		Global.uiController.highlightObject.RemoveHighlight(gameObject, false, false);
		mouseIsOn = false;
	}

	public void ShowHighlight()
	{
		if (gameObject.GetComponent<MoveVertex>() != null && !gameObject.GetComponent<MoveVertex>().onInitialPosition)
		{
			return;
		}
		
		FloorScript fs = gameObject.GetComponentInChildren<FloorScript> ();
		if(fs.entity.isRevealed && gameObject.GetComponent<MoveVertex>() != null)
		{
			gameObject.GetComponent<MoveVertex>().MoveUp();
		}
		
		// A return value of -1 is treated as no active skill, so no arrow is shown.
		int tileIndex = CombatController.checkActiveSkillButton ();

		if(tileIndex != -1)
		{
			// The arrow goes to the character's movable object when the entity's type derives from
			// Character; otherwise it goes to the tile.
			if(fs != null && fs.entityAbove != null && fs.entityAbove.GetType().IsSubclassOf(typeof(Character)))
			{
				Global.arrow.ShowArrow(((Character)fs.entityAbove).movable.transform.position);
			}
			else
			{
				Global.arrow.ShowArrow(gameObject.transform.position);
			}
		}

		Vector3 destinationPosition = gameObject.transform.position;

		if (fs.entityAbove != null && fs.entityAbove is Character)
		{
			destinationPosition = GetClosestTilePosition(destinationPosition, fs.entityAbove);
			MovementArrow.DrawLinesPath(destinationPosition, true);
		}
		else if (fs.entityAbove != null && fs.entityAbove.gameObject.GetComponentInChildren<EntityId>().state != EntityState.NotInteractable)
		{
			if(!(fs.entityAbove is Decoration))
			{
				MovementArrow.DrawLinesPath(destinationPosition, true);
			}
		}
		else if (fs.entityAbove == null)
		{
			MovementArrow.DrawLinesPath(destinationPosition, true);
		}
	}

	public void HideHighlight()
	{
		if (gameObject.GetComponent<MoveVertex>() != null && !gameObject.GetComponent<MoveVertex>().onInitialPosition)
		{
			return;
		}
		FloorScript fs = gameObject.GetComponentInChildren<FloorScript> ();
		if(fs.entity.isRevealed && gameObject.GetComponent<MoveVertex>() != null)
		{
			gameObject.GetComponent<MoveVertex>().MoveDown();
		}
		Global.arrow.HideArrow ();
		MovementArrow.RemoveLines();
	}

	/// <summary>
	/// Measures the arrow path to each tile under the character, counting a failed path as 100, and
	/// returns the last tile that has the minimum. Example: lengths 3, none and 3 become 3, 100 and
	/// 3, so the third tile is returned. With no tiles, the given position comes back.
	/// </summary>
	private Vector3 GetClosestTilePosition(Vector3 destinationPosition, BaseEntity entityAbove)
	{
		GameObject[] tiles = ((Character)entityAbove).GetTilesUnderCharacter;
		List<int> pathDistances = new List<int> ();
		for (int index = 0; index < tiles.Length; index++)
		{
			List<Vector3> pathList = PathController.CreatePathForArrow (tiles [index].transform.position);
			if (pathList != null)
			{
				pathDistances.Add (pathList.Count);
			}
			else
			{
				pathDistances.Add (100);
			}
		}

		int minDistance = 100;
		for (int index = 0; index < pathDistances.Count; index++)
		{
			if(minDistance > pathDistances[index])
			{
				minDistance = pathDistances[index];
			}
		}

		
		for (int index = 0; index < pathDistances.Count; index++)
		{
			if(minDistance == pathDistances[index])
			{
				destinationPosition = tiles [index].transform.position;
			}
		}
		
		return destinationPosition;
	}
}
