/*
 * Forwards mouse events from this object's collider to one floor tile under the cursor. Each
 * handler raycasts through every collider under the mouse and collects the distinct FloorScript
 * components found on or below the hit objects. It then passes the event to the first collected
 * tile whose entityAbove is not a Player, and stops there. Hover and exit also drive the matching
 * HighlightScriptFloor, while a click calls SimulatOnMouseDown on the tile instead. Both lists are
 * cleared at the start of every handler, so nothing carries over between events.
 */
using UnityEngine;
using System.Collections.Generic;


public class ClickParser : MonoBehaviour {
	
	
	RaycastHit[] hits;
	List<FloorScript> floorScript = new List<FloorScript>();
	/// <summary>
	/// Filled in step with floorScript, so index i in both lists comes from the same hit; an entry
	/// is null when that hit has no HighlightScriptFloor.
	/// </summary>
	List<HighlightScriptFloor> hightlightScript = new List<HighlightScriptFloor>();
	public void onMouseEnter()
	{
		CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
	}
	
	public void OnMouseOver() {
		floorScript.Clear();
		hightlightScript.Clear();
		
		hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		
		
		for (int i = 0; i < hits.Length; i++) {
			// A tile already collected from an earlier hit is skipped, so several colliders under
			// one tile produce a single entry.
			if (hits[i].collider.gameObject.GetComponentInChildren<FloorScript>() != null && !floorScript.Contains(hits[i].collider.gameObject.GetComponentInChildren<FloorScript>()))
			{
				floorScript.Add(hits[i].collider.gameObject.GetComponentInChildren<FloorScript>());
				hightlightScript.Add(hits[i].collider.gameObject.GetComponentInChildren<HighlightScriptFloor>());
			}
		}
		
		// First means first in RaycastAll's array order, which Unity does not sort by distance.
		for (int i = 0; i < floorScript.Count; i++) {
			if (floorScript[i] != null && !(floorScript[i].entityAbove is Player) ) {
				floorScript[i].OnMouseOver();
				// The count check guards the shared index before the highlight is touched.
				if(hightlightScript.Count > i && hightlightScript[i] != null)
				{
					hightlightScript[i].OnMouseEnter();
				}
				break;
			}
		}
		
		CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
	}
	
	/// <summary>
	/// Repeats the hover scan, so the tile that gets the exit is whichever one qualifies under the
	/// cursor now.
	/// </summary>
	public void OnMouseExit() {
		floorScript.Clear();
		hightlightScript.Clear();
		
		hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		
		for (int i = 0; i < hits.Length; i++) {
			if (hits[i].collider.gameObject.GetComponentInChildren<FloorScript>() != null && !floorScript.Contains(hits[i].collider.gameObject.GetComponentInChildren<FloorScript>()))
			{
				floorScript.Add(hits[i].collider.gameObject.GetComponentInChildren<FloorScript>());
				hightlightScript.Add(hits[i].collider.gameObject.GetComponentInChildren<HighlightScriptFloor>());
			}
		}
		
		for (int i = 0; i < floorScript.Count; i++) {
			if (floorScript[i] != null && !(floorScript[i].entityAbove is Player) ) {
				floorScript[i].OnMouseExit();
				if(hightlightScript.Count > i && hightlightScript[i] != null)
				{
					hightlightScript[i].OnMouseExit();
				}
				break;
			}
		}
	}
	
	public void OnMouseDown(){
		
		floorScript.Clear();
		hightlightScript.Clear();
		
		hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		
		for (int i = 0; i < hits.Length; i++) {
			// Only floor scripts are collected on a click, because no highlight call follows.
			if (hits[i].collider.gameObject.GetComponentInChildren<FloorScript>() != null && !floorScript.Contains(hits[i].collider.gameObject.GetComponentInChildren<FloorScript>()))
				floorScript.Add(hits[i].collider.gameObject.GetComponentInChildren<FloorScript>());
		}
		
		for (int i = 0; i < floorScript.Count; i++) {
			if (floorScript[i] != null && !(floorScript[i].entityAbove is Player)) {
				floorScript[i].SimulatOnMouseDown();
				break;
			}
		}
	}
}
