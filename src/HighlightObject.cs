/*
 * Tracks one hovered floor object and the object above it, and shows their floor, interactable and
 * door highlights. SetHighlight switches to a new pair after hiding the previous one.
 * RemoveHighlight only clears the enable flags; 0.01 seconds later the pair is hidden if both
 * flags are still false, so a SetHighlight in between keeps it visible. Showing and hiding both do
 * nothing while the player's current action is a TeleportEnemyAction.
 */
using System.Collections;
using UnityEngine;

public class HighlightObject : MonoBehaviour
{
    private GameObject currentObject;
    private GameObject objectAbove;

    private bool currentObjectEnable;
    private bool objectAboveEnable;

    public void SetHighlight(GameObject currentObject, GameObject objectAbove, bool reset = false)
    {
        // Set even on the early return, so re-hovering the current object cancels a pending
        // delayed hide.
        currentObjectEnable = true;

        if (this.currentObject == currentObject && !reset)
        {
            return;
        }

        HideLastHighlight();

        this.currentObject = currentObject;
        this.objectAbove = objectAbove;

        ShowCurrentHighlight();
    }

    public void RemoveHighlight(GameObject currentObject, bool currentObjectEnable, bool objectAboveEnable)
    {
        if (this.currentObject != currentObject)
        {
            return;
        }

        // The arguments can only lower the stored flags to false, never raise them.
        if (!currentObjectEnable)
        {
            this.currentObjectEnable = false;
        }

        if (!objectAboveEnable)
        {
            this.objectAboveEnable = false;
        }

        StartCoroutine(HideHighlightCoroutine());
    }

    private IEnumerator HideHighlightCoroutine()
    {
        yield return new WaitForSeconds(0.01f);

        if (!currentObjectEnable && !objectAboveEnable)
        {
            HideLastHighlight();
        }

        yield return null;
    }

    public void HideLastHighlight()
    {
        if (currentObject == null)
        {
            return;
        }

        if (Global.player.currentAction != null && Global.player.currentAction is TeleportEnemyAction)
        {
            return;
        }

        HighlightScriptFloor floor = currentObject.GetComponent<HighlightScriptFloor>();
        if (floor != null)
        {
            floor.HideHighlight();
        }
        // currentObject is cleared even when nothing is above it, so a later SetHighlight on the
        // same object shows it again.
        currentObject = null;

        if (objectAbove == null)
        {            
            return;
        }

        HighlightScriptInteractable interactable = objectAbove.GetComponentInChildren<HighlightScriptInteractable>();
        if (interactable != null)
        {
            interactable.HideHighlight();
        }

        HighlightScriptDoors door = objectAbove.GetComponentInChildren<HighlightScriptDoors>();
        if (door != null)
        {
            door.HideHighlight();
        }

        objectAbove = null;
    }

    private void ShowCurrentHighlight()
    {
        if (Global.player.currentAction != null && Global.player.currentAction is TeleportEnemyAction)
        {
            return;
        }

        currentObjectEnable = true;
        HighlightScriptFloor floor = currentObject.GetComponent<HighlightScriptFloor>();
        if (floor != null)
        {
            floor.ShowHighlight();
        }

        // With nothing above, this flag is false, so only the floor flag can keep the pair
        // visible.
        if (objectAbove == null)
        {
            objectAboveEnable = false;
            return;            
        }
        objectAboveEnable = true;

        HighlightScriptInteractable interactable = objectAbove.GetComponentInChildren<HighlightScriptInteractable>();
        if (interactable != null)
        {
            interactable.ShowHighlight();
        }

        HighlightScriptDoors door = objectAbove.GetComponentInChildren<HighlightScriptDoors>();
        if (door != null)
        {
            door.ShowHighlight();
        }
    }
}
