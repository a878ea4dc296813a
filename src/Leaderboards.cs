/*
 * Leaderboard window that highlights one of three tabs and, on exit, spawns new Map and MapItems
 * objects from Resources before destroying itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Leaderboards : MonoBehaviour {

	GameObject map;
	GameObject mapItems;

	public Image[] tabs;

	public void exit(){
		map = (GameObject)UnityEngine.Object.Instantiate(Resources.Load ("Prefabs/UI/Map"));
		mapItems = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/MapItems"));
		map.SetActive(true);
		mapItems.SetActive(true);
		gameObject.SetActive(false);
		Destroy (gameObject);
	}

	public void tab1(){
		colorChange (1);
	}
	public void tab2(){
		colorChange (2);
	}
	public void tab3(){
		colorChange (3);
	}

	/// <summary>
	/// index is one-based: tabs[index-1] turns white and the other two grey, so tabs needs at least
	/// three entries.
	/// </summary>
	private void colorChange(int index){
		for (int i = 1; i < 4; i++) {
			if(i == index)
			{
				tabs[i-1].color = new Color32(255,255,255,255);
			}
			else
			{
				tabs[i-1].color = new Color32(150,150,150,255);
			}
		}
	}
}
