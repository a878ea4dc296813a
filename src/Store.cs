/*
 * Leaving the store instantiates the Map and MapItems prefabs from Resources, shows them, then
 * deactivates and destroys the store object.
 */
using UnityEngine;

public class Store : MonoBehaviour {

	GameObject map;
	GameObject mapItems;

	public void exit () {
		map = (GameObject)Object.Instantiate (Resources.Load ("Prefabs/UI/Map"));
		mapItems = (GameObject)Object.Instantiate (Resources.Load ("Prefabs/UI/MapItems"));
		map.SetActive (true);
		mapItems.SetActive (true);
		gameObject.SetActive (false);
		Object.Destroy (gameObject);
	}
}
