/*
 * Gives hover feedback for a door. It finds the floor tile at the door's location, forwards hover
 * to that tile and to the global highlight object, draws a movement path when the door is
 * interactable, and colours the door's own Highlighter outline. ShowHighlight chooses grey, yellow
 * or removal from the door's state and its masters, and removal can destroy the collider and this
 * component. On exit in level index 1, a prison door that is not opened flashes yellow while one
 * of its room's prisoners has a path to it and no TutorialLieutenant is present. Start must run
 * first, because it fetches every cached script.
 */
using UnityEngine;

public class HighlightScriptDoors: MonoBehaviour
{
	/// <summary>
	/// Outline on the door itself, created in Start.
	/// </summary>
	public HighlightingSystem.Highlighter highlight;
	private DungeonEnteranceDoor fakeDoorScript;
	private DoorScript doorScript;
	private PrisonDoorScript prisonDoorScript;
	private EntityId entityId;
	private GameObject _floor;
	private bool test;

	/// <summary>
	/// Lazily scans the room's noninteractable entities for the one at the door's location. A hit
	/// is cached; a miss is rescanned on every access and needs entityId to be set.
	/// </summary>
	private GameObject floor
	{
		get
		{
			if(_floor == null)
			{
				for(int i = 0; i < entityId.room.noninteractableEnties.Count; i++)
				{
					if(entityId.room.noninteractableEnties[i].location == entityId.entity.location)
					{
						_floor = entityId.room.noninteractableEnties[i].gameObject;
						break;
					}
				}
			}
			return _floor;
		}
	}

	private void Start()
	{
		doorScript = gameObject.GetComponentInChildren<DoorScript>();
		entityId = gameObject.GetComponent<EntityId>();
		highlight = gameObject.AddComponent<HighlightingSystem.Highlighter>();
		fakeDoorScript = gameObject.GetComponent<DungeonEnteranceDoor>();
		prisonDoorScript = gameObject.GetComponent<PrisonDoorScript>();
	}

	public void OnMouseEnter()
	{
		// Hover is ignored until the dungeon has finished loading.
		if (!Global.dungeonController.dungeonIsLoaded)
		{
            return;
		}

		if (floor != null)
		{
			MouseEnter();

			if (floor != null)
			{
				HighlightScriptFloor scriptFloor = floor.GetComponentInChildren<HighlightScriptFloor>();

				if (scriptFloor != null)
				{
					scriptFloor.OnMouseEnter();
				}
			}
			// Interactable doors show the movement path to the door.
			if (entityId.state == EntityState.IsInteractable)
			{
				MovementArrow.DrawLinesPath(gameObject.transform.position, true);
			}

			// An entrance door that is not interactable gets a grey outline.
			if (fakeDoorScript != null && entityId.state == EntityState.NotInteractable)
			{
				ShowHighlight();
			}
		}
	}

	public void OnMouseExit()
	{
		if (floor != null)
		{
			MouseExit();

			HighlightScriptFloor scriptFloor = floor.GetComponentInChildren<HighlightScriptFloor>();

			if (scriptFloor != null)
			{
				scriptFloor.OnMouseExitFromObjectAbove();
			}
		}
	}

	public void ShowHighlight()
	{
		// Example outcomes: NotInteractable with an entrance door gives grey, NotInteractable
		// without one removes the highlight, a revealed first master with any living master gives
		// grey, and anything else gives yellow.
		if (entityId != null && entityId.state == EntityState.NotInteractable)
		{
			if (fakeDoorScript != null)
			{
				highlight.ConstantOn(Color.grey);
			}
			else
			{
				RemoveHighlight();
			}
		}
		else
		{
			if (doorScript != null)
			{
				// Only the first master's isRevealed is checked; the loop returns grey at the
				// first master that is not dying.
				if (doorScript.master != null && doorScript.master.Count > 0 && doorScript.master[0].isRevealed == true)
				{
					foreach (var item in doorScript.master)
					{
						if (!item.isDying)
						{
							highlight.ConstantOn(Color.grey);
							return;
						}
					}
				}

				highlight.ConstantOn(Color.yellow);
			}
			else if (doorScript == null)
			{
					highlight.ConstantOn(Color.yellow);
			}
		}
	}

	public void HideHighlight()
	{
		highlight.ConstantOffImmediate();
	}

	private void RemoveHighlight()
	{
		highlight.ConstantOffImmediate();
		// Fake doors keep their collider and this component, so they still receive mouse events.
		if(entityId.entity is SimpleDoor && ((SimpleDoor)entityId.entity).entityType == InteractableEntityType.FakeDoor)
		{
			return;
		}
		// Without the collider, Unity sends no more OnMouse events to this object, so the door
		// stops reacting to hover.
		Destroy(gameObject.GetComponent<BoxCollider>());
		Destroy(gameObject.GetComponent<HighlightScriptDoors>());
	}


	public void OnMouseDown()
	{
		if (doorScript != null)
		{
			doorScript.OnMouseDown();
		}
	}

	public void MouseEnter()
	{
		// No hover while the tile is moved away from its initial position.
		if (floor.GetComponent<MoveVertex>() != null && !floor.GetComponent<MoveVertex>().onInitialPosition)
		{
			return;
		}
		// The tile the player stands on is never highlighted.
		if (floor.GetComponent<FloorScript>() != null && floor.GetComponent<FloorScript>().entity.location == Global.player.location)
		{
			return;
		}
		if (Global.GetCurrentLevelIndex == 1 && gameObject.GetComponent<PrisonDoorScript>() != null)
		{
			// In level index 1 a prison door stops flashing while hovered; MouseExit may restart
			// it.
			highlight.FlashingOff();
		}
		Global.uiController.highlightObject.SetHighlight(floor, gameObject, false);
	}

	public void MouseExit()
	{
		if (gameObject.GetComponent<DungeonEnteranceDoor>() != null)
		{
			Global.uiController.highlightObject.RemoveHighlight(floor, false, false);
		}		
		else
		{
			Global.uiController.highlightObject.RemoveHighlight(floor, false, true);
		}

		if(Global.GetCurrentLevelIndex == 1 && gameObject.GetComponent<PrisonDoorScript>() != null && !gameObject.GetComponent<PrisonDoorScript>().opened)
		{
			if (prisonDoorScript != null)
			{
				if (prisonDoorScript.opened && Global.dungeonEvent.status == EventStatus.Complete)
				{
					return;
				}
				// Set to true when any prisoner in the room has a path to the door.
				bool anyPrisoner = false;
				for (int i = 0; i < prisonDoorScript.room.characters.Count; i++)
				{
					if (prisonDoorScript.room.characters[i].behavior is PrisonerBehavior)
					{
						if (PathController.CheckPathToDestination(prisonDoorScript.room.characters[i].position, prisonDoorScript.interactableEntity.position, prisonDoorScript.room.characters[i]) != null)
						{
							anyPrisoner = true;
							break;
						}
					}
				}
				// A TutorialLieutenant in the room always cancels the flashing, whatever the
				// prisoners can reach.
				for (int i = 0; i < prisonDoorScript.room.characters.Count; i++)
                {
                    if(prisonDoorScript.room.characters[i].type == CharactersEnums.TutorialLieutenant)
                    {
                       anyPrisoner = false;
                       break;
                    }
                }
				if (!anyPrisoner)
				{
					return;
				}
			}

			// Flashes between yellow and clear with a 0.5 argument.
			highlight.FlashingOn(Color.yellow, Color.clear, 0.5f);
		}
	}
}
