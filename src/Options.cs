/*
 * Options window on this Canvas. EnableWindow loads saved options, shows the canvas and its
 * colliders, places the speed toggle to match Global.gameSpeed and pauses the game. Exit undoes
 * this and saves the options. Clicking slides the toggle knob between -32 and 32 and switches the
 * game speed when the slide ends.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class Options : MonoBehaviour
{

    private bool levelLoaded = false;
    private GameObject pause;

    public Slider soundVolume;
    public Slider musicVolume;


    public Button button;

    private Canvas _canvas;
    private BoxCollider[] _boxCollider;
    private bool animationStarted = false;
    public RectTransform sliderHandle1;
    public RectTransform sliderHandle2;

    public Options()
    {

    }


    // GET - SET

    Canvas canvas
    {
        // Looked up on first use and cached afterwards.
        get
        {
            if (_canvas == null)
            {
                _canvas = gameObject.GetComponent<Canvas>();
            }

            return _canvas;
        }
    }

    BoxCollider[] boxCollider
    {
        // Collected once on first use, so colliders added under this object later are never
        // toggled.
        get
        {
            if (_boxCollider == null)
            {
                _boxCollider = gameObject.GetComponentsInChildren<BoxCollider>();
            }

            return _boxCollider;
        }
    }


    // Enable Window
    public void EnableWindow()
    {
        SaveManager.inst.LoadOptions();
        Global.uiSound.OpenUISound();
        // If Level not loaded
        if (!levelLoaded)
        {
            // Start has not run yet, so the window is closed instead of opened.
            Exit();
            return;
        }

        // Enable box colliders
        for (int i = 0; i < boxCollider.Length; i++)
        {
            boxCollider[i].enabled = true;
        }

        // Enable window
        canvas.enabled = true;

        // Handle sizes are reset to 37×37 each time the window opens.
        sliderHandle1.sizeDelta = new Vector2(37, 37);
        sliderHandle2.sizeDelta = new Vector2(37, 37);

        Vector2 pos = button.gameObject.GetComponent<RectTransform>().anchoredPosition;

        // buttonPosition -1 pairs with Normal speed at x=-32. Any other speed maps to 1 at x=32.
        if (Global.gameSpeed == GameSpeedType.Normal)
        {
            button.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-32, pos.y);
            buttonPosition = -1;
        }
        else
        {
            button.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(32, pos.y);
            buttonPosition = 1;
        }


        // Pause
        Global.gamePaused = true;
        Global.activeScreen = ActiveScreenType.Options;
    }


    // Exit to Menu
    public void Exit()
    {
        Global.uiSound.CloseUISound();
        Global.gamePaused = false;
        Global.activeScreen = ActiveScreenType.None;
        // Options are saved on every close, including the close that EnableWindow triggers before
        // Start has run.
        SaveManager.inst.SaveOptions();

        // Disable window
        canvas.enabled = false;

        // Disable Colliders
        for (int i = 0; i < boxCollider.Length; i++)
        {
            boxCollider[i].enabled = false;
        }
    }

    public void SoundVolumeChanged()
    {

    }

    public void MusicVolumeChanged()
    {
    }

    private void Start()
    {

        levelLoaded = true;
        SaveManager.inst.LoadOptions();
    }

    public void OnPointerEnter()
    {
        // Disabling the button while the pointer is over it stops its own click handling. Speed
        // changes then come only through OnPointerClick.
        button.interactable = false;
    }

    public void OnPointerExit()
    {
        button.interactable = true;
    }

    /// <summary>
    /// -1 means Normal speed and the knob at -32. 1 means Fast and the knob at 32.
    /// </summary>
    private int buttonPosition = -1;
    private MusicManager musicManager;

    public void OnPointerClick()
    {
        if (!animationStarted)
        {
            animationStarted = true;
            // Slides from 32*buttonPosition to -32*buttonPosition in 0.25 s. For example, -1 goes
            // from -32 to 32. Further clicks are ignored until the slide finishes.
            LTDescr move = LeanTween.value(gameObject, updateValue, 32 * buttonPosition, -32 * buttonPosition, 0.25f).setEase(LeanTweenType.linear);
            move.onComplete = () =>
            {
                animationStarted = false;
                // The side and the speed change only after the slide completes.
                buttonPosition *= -1;
                if (buttonPosition == -1)
                {
                    Global.gameSpeed = GameSpeedType.Normal;
                }
                else
                {
                    Global.gameSpeed = GameSpeedType.Fast;
                }
            };
        }
    }

    private void updateValue(float val)
    {
        Vector2 v = button.gameObject.GetComponent<RectTransform>().anchoredPosition;
        button.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(val, v.y);
    }
}
