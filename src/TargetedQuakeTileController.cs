/*
 * Handles mouse events on one child tile of a target line. Hovering paints the whole line cyan,
 * leaving paints it magenta again, and a mouse release marks the tile for the parent's CheckState.
 * When a monster stands on the tile, hover is also passed to its floor and chip and recorded on
 * the parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetedQuakeTileController : MonoBehaviour
{
	public List<GameObject> lineObj;

	public GameObject selfObj;

	public TargetedQuakeController parent;

	public bool dontColor;

	public bool containsMonster;

	public FloorScript floorScript;

	public HighlightScriptChip highlightScriptChip;

	public bool isClicked;

	private Color color = new Color(1f, 0f, 1f, 1f);

	private Color overColor = new Color(0f, 1f, 1f, 1f);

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
			// The range flags are recomputed only when the hovered monster tile changes.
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
			parent.overedFloorTileWithMonster = null;
			parent.monsterIsOvered = false;
			// When line colouring is off, the parent repaints the flagged range tiles instead.
			if (dontColor)
			{
				parent.ResetColorAfterMouseExit();
			}
		}
	}

	public void OnMouseUp()
	{
		isClicked = true;
	}

	private void ChangeColor(GameObject obj, Color color)
	{
		if (obj.GetComponent<EntityId>().entity.isRevealed)
		{
			MeshRenderer meshRenderer = null;
			meshRenderer = obj.GetComponentInChildren<MeshRenderer>();
			obj.GetComponentInChildren<MeshRenderer>().enabled = true;
			meshRenderer.material.color = color;
		}
	}
}
