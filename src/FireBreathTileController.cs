/*
 * Hit box for one Fire Breath tile: hovering recolours its whole line and, on a monster tile,
 * shows that monster's range through the parent controller; a mouse release marks it for the
 * parent's CheckState.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireBreathTileController : MonoBehaviour {

    /// <summary>
    /// The parent's list for this side, shared by every box of the line.
    /// </summary>
    public List<GameObject> lineObj;
    public GameObject selfObj;
    public FireBreathController parent;
    public bool dontColor;
    public bool containsMonster;
    public FloorScript floorScript;
    public HighlightScriptChip highlightScriptChip;

    private Color color = new Color(1, 0, 1, 1);
    private Color overColor = new Color(0, 1, 1, 1);
    public bool isClicked = false;

    public void OnMouseEnter()
    {
        if (!dontColor)
        {
            for (int i = 0; i < lineObj.Count; i++)
            {
                ChangeColor(lineObj[i], overColor);
            }
        }

        if (containsMonster)
        {
            // States are recomputed only when the hovered monster tile changes.
            bool tileChanged = parent.overedFloorTileWithMonster != floorScript;
            parent.overedFloorTileWithMonster = floorScript;
            parent.monsterIsOvered = true;

            if (tileChanged)
            {
                parent.ValidateTileColorAndCheckWithMonsterColor();
            }
            
            floorScript.OnMouseEnter();

            highlightScriptChip.OnMouseEnter();
        }
    }
    
    public void OnMouseExit()
    {
        if (!dontColor)
        {
            for (int i = 0; i < lineObj.Count; i++)
            {
                ChangeColor(lineObj[i], color);
            }
        }

        if (containsMonster)
        {
            floorScript.OnMouseExit();
            highlightScriptChip.OnMouseExit();
            // Clearing the hovered tile makes the next monster hover recompute the states.
            parent.overedFloorTileWithMonster = null;
            parent.monsterIsOvered = false;

            // dontColor boxes don't repaint the line, so the range tiles get the tint back here.
            if (dontColor)
                parent.ResetColorAfterMouseExit();
        }
    }

    public void OnMouseUp()
    {
        // Read by the parent's CheckState on the next release Update sees.
        isClicked = true;
    }

    private void ChangeColor(GameObject obj, Color color)
    {
        if (obj.GetComponent<EntityId>().entity.isRevealed)
        {
            MeshRenderer mr = null;
            mr = obj.GetComponentInChildren<MeshRenderer>();
            obj.GetComponentInChildren<MeshRenderer>().enabled = true;
            mr.material.color = color;
        }
    }
}
