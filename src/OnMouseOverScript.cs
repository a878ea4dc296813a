/*
 * Shows an HP bar one unit above this object while the mouse is over it, and destroys the bar when
 * the mouse leaves.
 */
using UnityEngine;

public class OnMouseOverScript : MonoBehaviour {
	private GameObject canvas1;
	
	public void OnMouseEnter()
	{
		canvas1 = Instantiate (Resources.Load ("Prefabs/UI/CharacterHP") as GameObject);
		// Find returns the first active object with this name anywhere in the scene.
		var imageForegroundTex = GameObject.Find ("CharacterHPFull");
		
		
		RectTransform rt = imageForegroundTex.GetComponent<RectTransform>();
		// The bar's x scale follows the player's health, not this object's.
		rt.localScale = new Vector3(Global.player.health.GetPercent()/100, 1, 1);
		canvas1.transform.position = transform.position+new Vector3(0,1,0);
		
		
	}
	
	public void OnMouseExit()
	{
		Destroy(canvas1);
	}
}
