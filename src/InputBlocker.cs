/*
 * Keeps a single InputBlocker across scene loads; its Image is switched on and off through
 * blockEnable. Awake keeps the first instance, destroys later duplicates and starts unblocked,
 * while inst finds one in the scene if none has registered yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputBlocker : MonoBehaviour {
    private Texture2D _defaultCursor;
    private Image _image;

    private bool _blockEnable;

    private static InputBlocker _instance;

    public Texture2D defaultCursor {
        get {
            // The default cursor is loaded from Resources on first use and cached after that.
            return _defaultCursor ?? (_defaultCursor = Resources.Load<Texture2D>("Textures/UI/Cursors/DefaultСursor"));
        }
    }

    public Image image {
        get {
            if (_image == null) {
                _image = gameObject.GetComponent<Image>();
            }
            return _image;
        }
    }

    public bool blockEnable {
        get { return _blockEnable; }
        set {
            _blockEnable = value;
            image.enabled = value;
        }
    }

    public static InputBlocker inst {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<InputBlocker>();
                if(_instance != null)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
            Destroy(gameObject);
        image.enabled = false;
    }
}
