/*
 * Shows a scrolling credits panel on a UI canvas. Each time the object is enabled, the credits
 * restart from the bottom and tween upward, and the screen hides itself when the tween ends or
 * when the exit button is pressed. Disabling it always lets the world map camera move again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditScreenController : MonoBehaviour
{
    private static CreditScreenController _instance;
    public UnityEngine.UI.Button exitButton;
    private Canvas mainCanvas;
    private GameObject credits;

    public static CreditScreenController inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<CreditScreenController>();
            }
            return _instance;
        }
    }   

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        mainCanvas = gameObject.GetComponent<Canvas>();
        mainCanvas.enabled = true;
        mainCanvas.worldCamera = Global.uiCamera;
        // The second child is the scrolling credits; OnEnable relies on it being assigned here.
        credits = gameObject.transform.GetChild(1).gameObject;        
        credits.SetActive(false);
        exitButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            Global.uiSound.ButtonClick();
        });
        // Starting hidden means the scroll runs only when something later activates this object.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        credits.transform.localPosition = new Vector3(credits.transform.localPosition.x, -1450, credits.transform.localPosition.z);
        credits.SetActive(true);
        // Cancelling first restarts the scroll cleanly if the screen is reopened mid-tween; the
        // credits then move from y -1450 to 1500 over 60 seconds.
        LeanTween.cancel(credits);
        LeanTween.moveLocalY(credits, 1500, 60).onComplete = (() => gameObject.SetActive(false));
    }

    private void OnDisable()
    {
        WorldMapCameraController.inst.canMove = true;
    }
}
