/*
 * Provides one persistent image that serves as the drag visual, reached through inst. Awake halves
 * its scale, remembers its starting parent and leaves it inactive. Assigning data stores the
 * dragged payload and enables the canvas, so the visual can render once the object is activated.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DragableObject : MonoBehaviour
{
    private static DragableObject _instance;
    public Image image;

    private object[] _data;
    public object[] data
    {
        get { return _data; }
        set
        {
            _data = value;
            // Any assignment, null included, turns the canvas on.
            canvas.enabled = true;
        }
    }
    
    private Canvas _canvas;
    private Canvas canvas
    {
        // The Canvas is fetched once and cached.
        get { return _canvas ?? (_canvas = GetComponent<Canvas>()); }
    }

    public Transform parent;

    public static DragableObject inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<DragableObject>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
    
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }

        image = gameObject.GetComponent<Image>();
        transform.localScale = new Vector3(0.5f, 0.5f, 1);
        parent = transform.parent;

        gameObject.SetActive(false);

        // The canvas is enabled even though the object was just deactivated, so it is ready as
        // soon as the object is shown.
        GetComponent<Canvas>().enabled = true;
    }
}
