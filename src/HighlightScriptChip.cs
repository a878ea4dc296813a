/*
 * Sits on a character's container object and routes mouse events to the model in its first child:
 * clicks go to the child's ModelClickHandler, and hover goes to the child's HighlightScript and to
 * the floor tile beneath. Hover splits three ways: ordinary non-player characters get the combat
 * highlight and tile hover, prisoners not yet captured get the grey prisoner outline, and the
 * rest, such as the player model or captured prisoners, reset the cursor and point the combat
 * direction controller at the character's tile. ClearHighlight follows the same split on exit.
 * Both methods first reset prisonerHighlight to false, so each pass starts in combat mode.
 */
using UnityEngine;

public class HighlightScriptChip: MonoBehaviour
{
	/// <summary>
	/// Read again from UpdateCharacterRoom on every enter and clear; it decides which branch runs.
	/// </summary>
	private Character characterScript;
	protected HighlightingSystem.Highlighter h;
	protected HighlightingSystem.Highlighter h1;

	private void OnMouseDown()
	{
		GameObject chip = gameObject.transform.GetChild(0).gameObject;
		if(chip != null)
		{
			chip.gameObject.GetComponent<ModelClickHandler> ().OnMouseDown ();
		}
	}


	public void OnMouseEnter()
	{
		// While input is blocked, hover is ignored entirely, including the flag reset below.
		if (InputBlocker.inst.blockEnable)
		{
			return;
		}
		GameObject chip = gameObject.transform.GetChild (0).gameObject;

		if (chip != null) {
			// Reset before branching so a previous prisoner hover does not leave HighlightScript
			// in grey mode.
			chip.gameObject.GetComponent<HighlightScript> ().prisonerHighlight = false;
			characterScript = chip.gameObject.GetComponentInParent<UpdateCharacterRoom> ().thisCharacter;
		}

		// Dying characters get no hover, but the flag has already been reset at this point.
		if (characterScript.isDying)
		{
			return;
		}


		if (chip != null && chip.name != "Player(Clone)" && !(characterScript.behavior is PrisonerBehavior))
		{
			if (chip.gameObject.GetComponent<HighlightScript>() != null)
			{
				chip.gameObject.GetComponent<HighlightScript>().OnMouseEnter();

			}
			// Tile hover happens only when the character is linked to an EntityId and the map view
			// is off.
			if (chip.gameObject.GetComponentInParent<UpdateCharacterRoom>().entityId != null)
			{
				if (!ActionBarMapView.activateMapView)
				{
					// Converts this object's position into the key form used by the rooms' floor
					// tables; the first room that holds the key wins.
					Vector2 pos = MathHelper.TranslateVector(transform.position);
                    for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
                    {
                        NoninteractableEntity floor = null;
                        if (Global.dungeonController.rooms[i].floors.TryGetValue(pos, out floor))
                        {
                            // Both tile scripts are entered: HighlightScriptFloor registers the
                            // highlight and FloorScript handles its own hover.
                            floor.gameObject.GetComponentInChildren<HighlightScriptFloor>().OnMouseEnter();
                            floor.gameObject.GetComponentInChildren<FloorScript>().OnMouseEnter();
                            break;
                        }
                    }


				}
			}
			
		}
		else if (characterScript != null && characterScript.behavior is PrisonerBehavior && !characterScript.characterStatus.Contains(CharacterStatus.Captured))
		{
			// The flag must be set before the call, so that HighlightScript takes its grey
			// prisoner branch.
			chip.gameObject.GetComponent<HighlightScript>().prisonerHighlight = true;
			chip.gameObject.GetComponent<HighlightScript>().OnMouseEnter();

			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
			if (chip.gameObject.GetComponentInParent<UpdateCharacterRoom>().entityId != null)
			{
				if (!ActionBarMapView.activateMapView)
				{
					Vector2 pos = MathHelper.TranslateVector(transform.position);
                    for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
                    {
                        NoninteractableEntity floor = null;
                        if (Global.dungeonController.rooms[i].floors.TryGetValue(pos, out floor))
                        {
                            floor.gameObject.GetComponentInChildren<HighlightScriptFloor>().OnMouseEnter();
                            floor.gameObject.GetComponentInChildren<FloorScript>().OnMouseEnter();
                            break;
                        }
                    }


				}
			}
		}
		else
		{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
			// While the mouse button is held, only overedTile moves, so selectedTile keeps the
			// tile where the press began.
			if (!Global.dungeonController.combatDirectionController.isMouseButtonDown)
			{
				if (transform.gameObject.GetComponentInParent<UpdateCharacterRoom>().entityId != null)
				{
					Global.dungeonController.combatDirectionController.selectedTile = transform.gameObject.GetComponentInParent<UpdateCharacterRoom> ().entityId.GetComponent<FloorScript> ();
					Global.dungeonController.combatDirectionController.overedTile = transform.gameObject.GetComponentInParent<UpdateCharacterRoom>().entityId.GetComponent<FloorScript>();

				}
			}
			else
			{
				if (transform.gameObject.GetComponentInParent<UpdateCharacterRoom>().entityId != null)
				{
					Global.dungeonController.combatDirectionController.overedTile = transform.gameObject.GetComponentInParent<UpdateCharacterRoom>().entityId.GetComponent<FloorScript>();

				}
			}
		}
	}


	public void OnMouseExit()
	{
		if (InputBlocker.inst.blockEnable)
		{
			return;
		}
		ClearHighlight();
	}

	/// <summary>
	/// Public, so callers can clear hover without a real mouse exit; unlike OnMouseExit it does not
	/// check the input blocker.
	/// </summary>
	public void ClearHighlight()
	{
		GameObject chip = gameObject.transform.GetChild(0).gameObject;

		if (chip != null)
		{
			chip.gameObject.GetComponent<HighlightScript>().prisonerHighlight = false;
			characterScript = chip.gameObject.GetComponentInParent<UpdateCharacterRoom>().thisCharacter;
		}

		Vector2 pos = MathHelper.TranslateVector(transform.position);
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
        {
            NoninteractableEntity floor = null;
            if (Global.dungeonController.rooms[i].floors.TryGetValue(pos, out floor))
            {
                // Clearing floorHighlighted stops HighlightScriptFloor.Update from redrawing a
                // path to this tile.
                floor.gameObject.GetComponentInChildren<FloorScript>().floorHighlighted = false;
                break;
            }
        }

		if (chip != null && chip.name != "Player(Clone)" && !(characterScript.behavior is PrisonerBehavior))
		{
			chip.gameObject.GetComponent<HighlightScript>().OnMouseExit();
		}
		else if (characterScript != null && characterScript.behavior is PrisonerBehavior && !characterScript.characterStatus.Contains(CharacterStatus.Captured))
		{
			// Prisoner mode makes HighlightScript only drop the outlines, and the cursor is reset
			// here instead.
			chip.gameObject.GetComponent<HighlightScript>().prisonerHighlight = true;
			chip.gameObject.GetComponent<HighlightScript>().OnMouseExit();
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
		}else{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
		}
	}
}
