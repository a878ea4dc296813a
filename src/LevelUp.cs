/*
 * Advances past the level-up screen by hiding and destroying it.
 */
using UnityEngine;

public class LevelUp : MonoBehaviour
{
	public void nextScreen()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}
