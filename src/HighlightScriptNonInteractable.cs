/*
 * Passes hover events from a non-interactable object to the floor tile it stands on, updating the
 * combat direction controller's selected and hovered tiles.
 */
using UnityEngine;
using HighlightingSystem;
using UnityEngine.EventSystems;

public class HighlightScriptNonInteractable : MonoBehaviour {

    HighlightScriptFloor floor;
    FloorScript floorscript;
    EntityId entityId;

    void Start()
    {
        entityId = gameObject.GetComponent<EntityId>();

        foreach (NoninteractableEntity noninteractableEntity in entityId.room.noninteractableEnties.ToArray())
        {
            if (noninteractableEntity.type == NonInteractableEntityType.Floor)
            {
                // floorscript is overwritten for each floor checked, so after a failed search it
                // holds the last floor scanned. The handlers test floor instead, which is set only
                // on a match.
                floorscript = noninteractableEntity.gameObject.GetComponentInChildren<FloorScript>();
                if (floorscript.entityAbove == entityId.entity)
                {

                    floor = noninteractableEntity.gameObject.GetComponentInChildren<HighlightScriptFloor>();
                    break;
                }
            }

        }
    }

    public void OnMouseEnter()
    {

        if (floor != null)
        {
            // With the mouse button up, the tile becomes both selected and hovered; while the
            // button is held, only the hovered tile changes.
            if(!Global.dungeonController.combatDirectionController.isMouseButtonDown)
            {
                Global.dungeonController.combatDirectionController.selectedTile = floorscript;
                Global.dungeonController.combatDirectionController.overedTile = floorscript;
            }
            else
            {
                Global.dungeonController.combatDirectionController.overedTile = floorscript;
            }
            floor.OnMouseEnter();
            
        }
    }

    public void OnMouseExit()
    {
        if (floor != null)
        {
            floor.OnMouseExitFromObjectAbove();
        }
    }

    public void OnMouseOver()
    {
        if(floor != null)
        {
            floorscript.OnMouseOver();
        }
    }
}
