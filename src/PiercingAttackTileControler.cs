/*
 * Sits on each generated line tile and turns Unity mouse events into targeting state on its parent
 * PiercingAttackController. Hovering recolours the whole direction run; over a monster tile it
 * also records the hovered floor on the parent and passes the event on to the floor and chip. A
 * click marks both this tile and the parent as clicked for the parent's next CheckState.
 */
using System.Collections.Generic;
using UnityEngine;

public class PiercingAttackTileControler : MonoBehaviour
{
    public List<GameObject> lineObj;
    public GameObject selfObj;
    public PiercingAttackController parent;
    /// <summary>
    /// Magenta for resting line tiles, matching the parent, and cyan while the mouse is over the
    /// run.
    /// </summary>
    Color color = new Color(1f, 0f, 1f, 1f), overColor = new Color(0f, 1f, 1f, 1f);
    public bool dontColor;
    public bool containsMonster;
    public FloorScript floorScript;
    public HighlightScriptChip highlightScriptChip;
    public bool isClicked;

    public void OnMouseEnter()
    {
        if (!dontColor)
        {
            for (int i = 0; i < lineObj.Count; i++)
            {
                ChangeColor(lineObj[i], overColor);
            }
        }
        if (containsMonster) {
            // The colour-state flags are recomputed only when the hovered monster tile differs
            // from the one the parent already holds.
            bool tileChanged = parent.overedFloorTileWithMonster != floorScript;
            parent.overedFloorTileWithMonster = floorScript;
            parent.monsterIsOvered = true;
            if (tileChanged) {
                parent.ValidateTileColorAndCheckWithMonsterColor();
            }
            floorScript.OnMouseEnter();
            if (highlightScriptChip != null) {
                highlightScriptChip.OnMouseEnter();
            }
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
            if (highlightScriptChip != null)
            {
                highlightScriptChip.OnMouseExit();
            }
            // Clearing these makes the parent's CheckState reject clicks until another monster
            // tile is hovered.
            parent.overedFloorTileWithMonster = null;
            parent.monsterIsOvered = false;
            if (dontColor) {
                parent.ResetColorAfterMouseExit();
            }
        }
    }
    public void OnMouseUp()
    {
        // Sets the tile, the parent and the skill's action flag in one chained assignment. Needs
        // floorScript, which SetTilesInGame sets only when its probe found a floor.
        parent.isClicked = isClicked = parent.skill.createPiercingAttackAction = true;
        floorScript.SimulatOnMouseDown();
    }
    void ChangeColor(GameObject obj, Color color)
    {

        if (obj.GetComponent<EntityId>().entity.isRevealed)
        {
            // Changing Color
            MeshRenderer rend = null;
            rend = obj.GetComponentInChildren<MeshRenderer>();
            obj.GetComponentInChildren<MeshRenderer>().enabled = true;
            rend.material.color = color;
        }


    }

    /// <summary>
    /// Ends any chip hover this tile started, since the generated tiles are destroyed along with
    /// their parent.
    /// </summary>
    private void OnDestroy() {
        if (containsMonster && highlightScriptChip != null) {
            highlightScriptChip.OnMouseExit();

        }
    }

}
