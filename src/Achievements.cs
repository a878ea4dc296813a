/*
 * Shows or hides an achievements panel by toggling its Canvas and all child BoxColliders, keeping
 * the global pause flag and active screen in step.
 */
using UnityEngine;

[RequireComponent (typeof(Canvas))]
public class Achievements : MonoBehaviour {
	private bool levelLoaded;

	private Canvas _canvas;
	private Canvas canvas
	{
		get{
			if (_canvas == null) {
				_canvas = gameObject.GetComponent<Canvas>();
			}
			return _canvas;
		}
	}

	private BoxCollider[] _boxCollider;
	private BoxCollider[] boxCollider {
		get {
			if(_boxCollider == null){
				_boxCollider = gameObject.GetComponentsInChildren<BoxCollider>();
			}
			return _boxCollider;
		}
	}

	/// <summary>
	/// Unity calls the first OnEnable before Start, so levelLoaded is still false then and the
	/// panel starts hidden; only later enables show it.
	/// </summary>
	public void OnEnable() {
		if (!levelLoaded) {
			Exit ();
		} else {
			for (int i = 0; i < boxCollider.Length; i++ ){
				boxCollider[i].enabled = true;
			}
			canvas.enabled = true;
			Global.gamePaused = true;	
			Global.activeScreen = ActiveScreenType.Achievements;
		}
	}
	
	public void Exit() {
		Global.gamePaused = false;
		Global.activeScreen = ActiveScreenType.None;
		canvas.enabled = false;
		for (int i = 0; i < boxCollider.Length; i++ ){
			boxCollider[i].enabled = false;
		}
	}

	private void Start(){
		levelLoaded = true;
	}
}
