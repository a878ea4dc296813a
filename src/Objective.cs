/*
 * Loading screen that outlives the scene change. It starts loading DungeonScene asynchronously
 * and, once that finishes and the game is unpaused, marks the dungeon loaded, reveals its first
 * room and destroys itself. SetSlider draws a progress bar from a value in 0..1.
 */
using UnityEngine;
using UnityEngine.UI;


public class Objective : MonoBehaviour {

    public Button continueButton;
    public Text continueButtonText;
    bool next = false;

    public Image slider1;
    public Image slider2;
    public RectTransform slider3;

    private DungeonBuilder builder;
    private AsyncOperation operation;

    private float _progress = 0;

    /// <summary>
    /// Only accepts increases, so progress never moves backwards.
    /// </summary>
    public float progress
    {
        get { return _progress; }
        set
        {
            if (value > _progress)
            {
                _progress = value;
            }
        }
    }

    void Start()
    {
        DontDestroyOnLoad(transform.gameObject);
        operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("DungeonScene");
    }

    public void FixedUpdate()
    {
        // The next flag makes nextScreen run once even though FixedUpdate keeps firing until
        // Destroy takes effect.
        if (!next && operation.isDone && !Global.gamePaused)
        {
            next = true;
            nextScreen();
        }
    }

    private float value;

    private void updateValue(float val)
    {
        if (value < val)
        {
            value = val;
            SetSlider(val);
        }
    }

    public void nextScreen()
    {
        Global.dungeonController.dungeonIsLoaded = true;
        // Level index 0 or 1 keeps SceneProps active.
        if (Global.GetCurrentLevelIndex > 1)
        {
            GameObject.Find("SceneProps").SetActive(false);
        }

        Global.dungeonBuilder.RevealFirstRoom();
        Destroy(gameObject);
    }

    public void SetSlider(float value)
    {
        if (value >= 0.0f && value <= 1.0f)
        {
            if (value == 0)
            {
                slider1.gameObject.SetActive(false);
                slider2.gameObject.SetActive(false);
                slider3.gameObject.SetActive(false);
            }
            else
            {
                slider1.gameObject.SetActive(true);
                slider2.gameObject.SetActive(true);
                slider3.gameObject.SetActive(true);
                slider2.fillAmount = value;
                // The marker moves with the fill. A value of 1 puts it at 277.4, and 0.5 puts it
                // at 277.4 - 272 = 5.4.
                slider3.anchoredPosition = new Vector2(277.4f - ((1.0f - value) * 272.0f * 2), 0);
            }
        }
    }
}
