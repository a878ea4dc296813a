/*
 * Closes the level map by hiding and then destroying it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMap : MonoBehaviour
{
	public void exit()
	{
		gameObject.SetActive(false);
		
		Destroy(gameObject);
	}
}
