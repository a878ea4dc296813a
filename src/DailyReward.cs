/*
 * Closes the daily reward window by deactivating and then destroying its object.
 */
using UnityEngine;

public class DailyReward : MonoBehaviour {
	public void exit(){
		gameObject.SetActive(false);
		Destroy (gameObject);
	}
}
