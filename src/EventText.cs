/*
 * Singleton UI panel for the current objective. Conditions set its icon, progress bar and
 * tooltipDescription. Pointer events on its "Base" panel and "tooltip" child show the event's
 * title and that description in the shared tooltip. Child components are found by name or type on
 * first use and then cached. The first instance survives scene loads, and later instances destroy
 * their GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;

public class EventText : MonoBehaviour {

    Text _objectiveDescription;
    static EventText _instance;
    Image _objectiveImage;
    Canvas _canvas;
    Image _progressBar;
    public string tooltipDescription;

    Text objectiveDescription {
        get {
            if (_objectiveDescription == null) {
                _objectiveDescription = GetComponentInChildren<Text>();
            }
            return _objectiveDescription;
        }
    }

    /// <summary>
    /// Setting the message also attaches the UI camera to the canvas if none is set yet.
    /// </summary>
    public string message {
        get {
            return objectiveDescription.text;
        }
        set {
            objectiveDescription.text = value;
            if (canvas.worldCamera == null) {
                canvas.worldCamera = Global.uiCamera;
            }
        }
    }

    public static EventText instance {
        get {
            if (_instance == null) {
                // Falls back to a scene search when accessed before any Awake has run.
                _instance = FindObjectOfType<EventText>();
            }
            return _instance;
        }
    }

    public Image objectiveImage {
        get {
            if (_objectiveImage == null) {
                // Includes inactive children, so the image is found while the panel is hidden.
                var images = GetComponentsInChildren<Image>(true);
                for (int i = 0; i < images.Length; i++) {
                    if ("objectiveImage" == images[i].name) {
                        _objectiveImage = images[i];
                        break;
                    }
                }
            }
            return _objectiveImage;
        }
    }

    public Canvas canvas {
        get {
            if (_canvas == null) {
                _canvas = gameObject.GetComponent<Canvas>();
            }
            return _canvas;
        }
    }

    public Image progressBar {
        get {
            // Looked up once by the child name "progress_bar" and then cached.
            return _progressBar ?? (_progressBar = transform.FindDeepChildByName("progress_bar").gameObject.GetComponent<Image>());
        }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
            // Passing the component keeps its whole GameObject alive across scene loads.
            DontDestroyOnLoad(this);
        }
        else if (this != _instance) {
            // Destroy takes effect at the end of the frame, so the rest of Awake still runs on the
            // duplicate.
            Destroy(gameObject);
        }

        canvas.enabled = true;
        canvas.worldCamera = Global.uiCamera;

        // The panel starts hidden, and the conditions' SetUp methods switch it on.
        gameObject.SetActive(false);

        GameObject panel = transform.FindDeepChildByName("Base").gameObject;
        panel.AddEvent(EventTriggerType.PointerEnter, delegate (BaseEventData eventdata) {
            OnPointerEnter(eventdata as PointerEventData);
            // Entering the base panel shows the tooltip and also resets the cursor.
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
        });

        GameObject tooltip = transform.FindDeepChildByName("tooltip").gameObject;
        tooltip.AddEvent(EventTriggerType.PointerEnter, delegate (BaseEventData eventData) {
            OnPointerEnter(eventData as PointerEventData);
        });
        tooltip.AddEvent(EventTriggerType.PointerExit, delegate (BaseEventData data) {
            OnPointerExit();
        });
    }

    void OnPointerEnter(PointerEventData data) {
        // The title comes from the event's first condition, while the description is whatever a
        // condition last wrote.
        Tooltip.inst.ShowTooltip(data, "GeneralTooltip", ScriptLocalization.Get(Global.dungeonEvent.currentCondition.condition.conditionTitle), tooltipDescription);
        CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
    }

    void OnPointerExit() {
        Tooltip.inst.HideTooltip();
    }
}
