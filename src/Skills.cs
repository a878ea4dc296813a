/*
 * Skills screen. On Start it makes the Action Bar's CanvasGroup non-interactive if that bar
 * exists. Closing re-enables the bar, or, when there is no bar, instantiates the Map and MapItems
 * prefabs before hiding itself. Tab buttons highlight one of six tab images.
 */
using UnityEngine;
using UnityEngine.UI;

public class Skills : MonoBehaviour {

    private GameObject map;
    private GameObject mapItems;
    private GameObject upgradeScreen;
    private CanvasGroup skillsCanvas;
    
    public Image[] tabs;

    private CanvasGroup group1;
    private GameObject actionBar;
    // Use this for initialization
    void Start () {
        actionBar = GameObject.Find("Action Bar");
        if (actionBar)
        {
            group1 = actionBar.GetComponent<CanvasGroup>();
            group1.interactable = false;
        }
    }

    public void exit()
    {
        if (!actionBar)
        {
            // With no action bar, the map UI is rebuilt from prefabs instead of being re-enabled.
            map = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Map"));
            mapItems = (GameObject)Instantiate(Resources.Load("Prefabs/UI/MapItems"));
            map.SetActive(true);
            mapItems.SetActive(true);
        }

        if (actionBar)
        {
            group1.interactable = true;
        }

        gameObject.SetActive(false);
    }

    public void upgrade()
    {
        // Takes whichever CanvasGroup Unity finds first and blocks its input while the upgrade
        // screen is open.
        skillsCanvas = FindObjectOfType<CanvasGroup>();
        upgradeScreen = (GameObject)Instantiate(Resources.Load("Prefabs/UI/UpgradeSkill"));
        upgradeScreen.SetActive(true);
        skillsCanvas.interactable = false;
    }

    #region Tabs

    public void tab1()
    {
        colorChange(1);
    }

    public void tab2()
    {
        colorChange(2);
    }

    public void tab3()
    {
        colorChange(3);
    }

    public void tab4()
    {
        colorChange(4);
    }

    public void tab5()
    {
        colorChange(5);
    }

    public void tab6()
    {
        colorChange(6);
    }

    /// <summary>
    /// index runs 1..6 and tabs needs at least six entries. For example, index 3 turns tabs[2]
    /// white and the other five grey.
    /// </summary>
    void colorChange(int index)
    {
        for(int i = 1; i < 7; i++)
        {
            if (i == index)
            {
                tabs[i - 1].color = new Color32(255, 255, 255, 255);
            }
            else {
                tabs[i - 1].color = new Color32(150, 150, 150, 255);
            }
        }
    }

    #endregion
}
