using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script sets the canvas scaler reference resolution to 4:3 (800x600) when it scales with screen size
/// </summary>
public class ResolutionSetter : MonoBehaviour
{
	private CanvasScaler _scaler;
	public CanvasScaler scaler
	{
		get
		{
			if(_scaler == null)
			{
				_scaler = (CanvasScaler )gameObject.GetComponent<CanvasScaler>();
			}
			return _scaler;
		}
	}

	void Start () {
		// 0.5 weighs width and height equally against the 800x600 reference.
		if (scaler != null && scaler.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize) {
			scaler.referenceResolution = new Vector2(800, 600);
			scaler.matchWidthOrHeight = 0.5f;

			//Force refresh of the UI
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
	}
	void OnEnable () {
		if (scaler != null && scaler.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize) {
			// This check stops recursion: the SetActive toggle below calls OnEnable again, which
			// now finds 800x600 and returns.
			if(scaler.referenceResolution != new Vector2(800, 600))
			{
				scaler.referenceResolution = new Vector2(800, 600);
				scaler.matchWidthOrHeight = 0.5f;
				
				//Force refresh of the UI
				gameObject.SetActive(false);
				gameObject.SetActive(true);
			}
		}
	}
}
