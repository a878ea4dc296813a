/*
 * Sizes colliders to match UI rectangles. Collidermanager copies an assigned RectTransform's width
 * and height, with the height scaled by modifier, into a 3D BoxCollider at start. It falls back to
 * the screen size when no rect is set, and repeats the resize during physics steps. ClickBlocker
 * lazily caches its RectTransform and a BoxCollider2D.
 */
using UnityEngine;

using Random = UnityEngine.Random;

[RequireComponent(typeof(RectTransform))]
public class ClickBlocker : MonoBehaviour {
	RectTransform _rect;
	/// <summary>
	/// Cached on the first read, so GetComponent runs only once; RequireComponent keeps a
	/// RectTransform on the object.
	/// </summary>
	private new RectTransform rect {
		get {
			if (_rect == null)
				_rect = GetComponent<RectTransform>();
			return _rect;
		}
	}
	BoxCollider2D _col;
	BoxCollider2D col {
		get {
			if (_col == null) {
				try {
					_col = GetComponent<BoxCollider2D>();
				}
				catch (System.Exception) {
					gameObject.AddComponent<BoxCollider2D>();
					_col = gameObject.GetComponent<BoxCollider2D>();
				}
			}
			return _col;
		}
	}
}
public class Collidermanager : MonoBehaviour {
    public BoxCollider boxCollider;
    public RectTransform rect;
    public bool debugCollider;
    /// <summary>
    /// Depth stays 1; x and y are overwritten before every use.
    /// </summary>
    Vector3 vector = new Vector3(0, 0, 1);

    public float modifier = 1;

    void Start() {
        if (boxCollider == null) boxCollider = gameObject.GetComponent<BoxCollider>();

        if (rect != null) {
            vector.x = rect.sizeDelta.x;
            vector.y = rect.sizeDelta.y*modifier;
            boxCollider.size = vector;
            debugCollider = false;
        }
        else {
            boxCollider.size = new Vector3(Screen.width, Screen.height, 1);
        }

    }

    void FixedUpdate() {
        // A width under 10 (for example a sizeDelta of 0) triggers the resize again on every
        // physics step until the collider reaches the rect's width, and debugCollider forces one
        // extra pass.
        if (debugCollider || boxCollider.size.x < 10) {
            if (rect != null) {
                vector.x = rect.sizeDelta.x;
                vector.y = rect.sizeDelta.y*modifier;
                boxCollider.size = vector;
                debugCollider = false;
            }
            else {
                boxCollider.size = new Vector3(Screen.width, Screen.height, 1);
            }
        }
    }
}
