/*
 * Pause window. EnableWindow shows the canvas above other UI and pauses the game. It does this
 * only after Start has run, when player data exists, while the object is active and nothing else
 * has paused the game. Exit unpauses and resumes the world map. exitToMap asks for confirmation,
 * then reloads the save and moves to the Tavern scene through a transition prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour
{
    public GameObject monstropediaScreen;
    private GameObject optionsScreen;
    private GameObject map;
    private GameObject mapItems;
    private CanvasGroup pauseCanvas;
    private CanvasGroup group1;
    private GameObject actionBar;

    private bool levelLoaded = false;
    private Canvas _canvas;
    private BoxCollider[] _boxCollider;

    public Pause()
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


    private void Start()
    {
        levelLoaded = true;
    }

    // Enable Window
    public void EnableWindow()
    {
        // If Level not loaded
        if (!levelLoaded || SaveManager.inst.initialSave.GetPlayerData == null)
        {
            // With no loaded scene or no player data, the window closes instead of opening.
            Exit();
            return;
        }

        Global.uiSound.OpenUISound();
        // An already paused game, for example with Options open, leaves this window hidden.
        if (gameObject.activeInHierarchy && !Global.gamePaused)
        {

            // Enable box colliders    
            for (int i = 0; i < boxCollider.Length; i++)
            {
                boxCollider[i].enabled = true;
            }

            // Enable window
            canvas.enabled = true;
            
            // Sorting order 109 draws this canvas above canvases with a lower order.
            canvas.sortingOrder = 109;


            // Pause
            Global.gamePaused = true;
            Global.activeScreen = ActiveScreenType.Pause;

        }
    }

    public void ExitMessage()
    {
        // Localized confirmation box. Leave calls exitToMap and Stay has no callback.
        Global.messageBox.CallMessageBox(I2.Loc.ScriptLocalization.Get("Warning message dungeon exit"),2, I2.Loc.ScriptLocalization.Get("Leave"), I2.Loc.ScriptLocalization.Get("Stay"), exitToMap, null);      
    }
    // Exit to Menu
    public void Exit()
    {
        Global.uiSound.CloseUISound();
        Global.gamePaused = false;
        Global.activeScreen = ActiveScreenType.None;
        WorldMap.inst.ChangeState(true);

        // Disable Colliders
        for (int i = 0; i < boxCollider.Length; i++)
        {
            boxCollider[i].enabled = false;
        }

        // Disable window
        canvas.enabled = false;
    }

    public void monstropedia()
    {
        monstropediaScreen.SetActive(true);
        gameObject.SetActive(false);
    }

    public void options()
    {
        FindObjectOfType<Options>().EnableWindow();
    }

    public void exitToMap()
    {
        // The flag is set before the scene switch so that the Tavern side can read it.
        TavernMainMenu.currentLevelStatus = true;

        Exit();       
        // Saved data is reloaded before the player's stats are recomputed from it.
        SaveManager.inst.LoadData();
        Global.player.RecalculateStats();
        GameObject transition = (GameObject)(Instantiate(Resources.Load("Prefab/UI/TavernTransition")));
        transition.GetComponent<SceneTransitionManager>().LoadScene("Tavern");
    }

}
