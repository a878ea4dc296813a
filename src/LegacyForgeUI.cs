/*
 * Drives a forge window with seven character toggle buttons, a forge button and an animated
 * gem-and-coin merge. Awake finds every widget by child name, hides the effects and builds a
 * LegacyForgeUIController over this view; Start then deactivates the object so it begins hidden.
 * State arrives through SetButtons and SetData. A toggle click goes to GetData, which asks the
 * controller to switch character and marks a button as selected. The forge button plays the merge
 * animation with input blocked and calls controller.ForgeStat only once the animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LegacyForgeUI : MonoBehaviour, ILegacyForgeUI
{
    #region
    Text moneyText;
    Text gemCountText;
    Text upgradeCostText;
    Text upgradeCountText;
    Image counterBackground;
    ILegacyForgeUIController controller;
    GameObject background;
    GameObject possibleForgeCountImage;
    GameObject blockScreen;

    MyToggleButton[] buttons;
    Text[] legacyStatCount;
    Image[] locked;
    Image[] selected;
    SqueezeButton forgeButton;
    RectTransform gemImage;
    RectTransform goldImage;
    RectTransform middlePoint;

    GameObject electricBackground;
    GameObject electricBall;
    GameObject[] thunders;

    /// <summary>
    /// Background scale captured in Awake and passed to OpenWindowAnimation each time the window
    /// opens.
    /// </summary>
    Vector3 defaultSize;
    #endregion

    #region
    public void Awake()
    {
        // Every widget below is looked up by child name, so each of these names has to exist among
        // the children.
        var children = gameObject.GetChildrenAsDictionary<Transform>();

        // Seven fixed slots, one per button named below; this index order is the one SetButtons
        // and SetData use.
        buttons = new MyToggleButton[7];
        locked = new Image[7];
        selected = new Image[7];
        legacyStatCount = new Text[7];

        gemImage = children["LegacyGemImage"].GetComponent<RectTransform>();
        goldImage = children["CointImage"].GetComponent<RectTransform>();
        middlePoint = children["MiddlePoint"].GetComponent<RectTransform>();
        background = children["Background"].gameObject;
        moneyText = children["MoneyText"].GetComponent<Text>();
        gemCountText = children["itemCounter"].GetComponent<Text>();
        upgradeCountText = children["UpgradeCount"].GetComponent<Text>();
        counterBackground = children["counterBackground"].GetComponent<Image>();
        upgradeCostText = children["CostText"].GetComponent<Text>();
        children["Exit"].GetComponent<Button>().onClick.AddListener(() =>
        {
            CloseWindow();
            Global.uiSound.ButtonClick();
        });
        forgeButton = children["ForgeButton"].GetComponent<SqueezeButton>();
        forgeButton.onClick.AddListener(() =>
        {
            ForgeGem();
            Global.uiSound.ButtonClick();
        });

        possibleForgeCountImage = children["PossibleForgeCountImage"].gameObject;
        blockScreen = children["BlockPanel"].gameObject;

        buttons[0] = children["Archer"].GetComponent<MyToggleButton>();
        legacyStatCount[0] = buttons[0].GetComponentInChildren<Text>();
        // Images are taken by position in GetComponentsInChildren, which also returns a component
        // on the button itself. Index 1 is used as the lock overlay and index 2 as the selection
        // marker, so child order in the hierarchy matters.
        locked[0] = buttons[0].GetComponentsInChildren<Image>()[1];
        selected[0] = buttons[0].GetComponentsInChildren<Image>()[2];

        buttons[1] = children["Mage"].GetComponent<MyToggleButton>();
        legacyStatCount[1] = buttons[1].GetComponentInChildren<Text>();
        locked[1] = buttons[1].GetComponentsInChildren<Image>()[1];
        selected[1] = buttons[1].GetComponentsInChildren<Image>()[2];

        buttons[2] = children["Paladin"].GetComponent<MyToggleButton>();
        legacyStatCount[2] = buttons[2].GetComponentInChildren<Text>();
        locked[2] = buttons[2].GetComponentsInChildren<Image>()[1];
        selected[2] = buttons[2].GetComponentsInChildren<Image>()[2];

        buttons[3] = children["Rogue"].GetComponent<MyToggleButton>();
        legacyStatCount[3] = buttons[3].GetComponentInChildren<Text>();
        locked[3] = buttons[3].GetComponentsInChildren<Image>()[1];
        selected[3] = buttons[3].GetComponentsInChildren<Image>()[2];

        buttons[4] = children["Summoner"].GetComponent<MyToggleButton>();
        legacyStatCount[4] = buttons[4].GetComponentInChildren<Text>();
        locked[4] = buttons[4].GetComponentsInChildren<Image>()[1];
        selected[4] = buttons[4].GetComponentsInChildren<Image>()[2];

        buttons[5] = children["Warlock"].GetComponent<MyToggleButton>();
        legacyStatCount[5] = buttons[5].GetComponentInChildren<Text>();
        locked[5] = buttons[5].GetComponentsInChildren<Image>()[1];
        selected[5] = buttons[5].GetComponentsInChildren<Image>()[2];

        buttons[6] = children["Warrior"].GetComponent<MyToggleButton>();
        legacyStatCount[6] = buttons[6].GetComponentInChildren<Text>();
        locked[6] = buttons[6].GetComponentsInChildren<Image>()[1];
        selected[6] = buttons[6].GetComponentsInChildren<Image>()[2];

        // All selection markers start hidden; GetData turns one on.
        for (int i = 0; i < selected.Length; i++)
        {
            selected[i].enabled = false;
        }

        electricBackground = children["CFX_ElectricGround"].gameObject;
        electricBall = children["CFX_ElectricityBall"].gameObject;
        thunders = new GameObject[2];
        thunders[0] = children["CFX_ElectricityBolt (0)"].gameObject;
        thunders[1] = children["CFX_ElectricityBolt (1)"].gameObject;
        electricBackground.SetActive(false);
        electricBall.SetActive(false);
        thunders[0].SetActive(false);
        thunders[1].SetActive(false);
        blockScreen.SetActive(false);

        // Created after every field is assigned, so the view is fully wired when handed to the
        // controller.
        controller = new LegacyForgeUIController(this);
        defaultSize = background.transform.localScale;

        // The canvas is enabled while Start hides the whole object, so the window renders as soon
        // as SetData activates it.
        gameObject.GetComponent<Canvas>().enabled = true;
    }

    public void Start()
    {
        gameObject.SetActive(false);
    }

    public void Update()
    {
        // Escape closes the window unless the block panel, shown during a forge animation, is up.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!blockScreen.activeInHierarchy)
            {
                CloseWindow();
            }
        }
    }

    /// <summary>
    /// Argument positions: 0 selected button name, 1 money text, 2 gem count (cast to int below), 3
    /// cost text, 4 forge count as int, 5 stat count for the selected button, 6 bool array of
    /// unlocked buttons. The open sound, animation and active screen are set only when the object
    /// was inactive, so repeated calls just refresh. Forge is enabled only when the count is above
    /// zero.
    /// </summary>
    public void SetData(params object[] args)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            Global.uiSound.OpenUISound();
            background.OpenWindowAnimation(defaultSize);
            Global.activeScreen = ActiveScreenType.LegacyForge;
        }
        // Hides the electric ball, which the forge animation leaves active.
        electricBall.SetActive(false);

        var selectedName = args[0].ToString();
        moneyText.text = args[1].ToString();
        gemCountText.text = args[2].ToString();
        upgradeCostText.text = args[3].ToString();
        var count = (int)args[4];
        var buttonUnblockInfo = (bool[])args[6];
        upgradeCountText.text = count.ToString();
        forgeButton.interactable = count > 0;
        possibleForgeCountImage.SetActive(forgeButton.interactable);

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].isOn = buttons[i].name == selectedName;
            if (selectedName == buttons[i].name)
            {
                legacyStatCount[i].text = args[5].ToString();
            }
        }

        // Each entry sets one button's interactability and lock overlay. It also clears that
        // button's selection marker, so every refresh removes the current highlight.
        for (int i = 0; i < buttonUnblockInfo.Length; i++)
        {
            buttons[i].button.interactable = buttonUnblockInfo[i];
            locked[i].enabled = !buttonUnblockInfo[i];
            selected[i].enabled = false;
        }

        // The counter background widens with the digit count, at 5.5 per digit plus 9.5. For 42
        // gems: 2 digits, 11 + 9.5 = 20.5. Counts of 100 and above use three digits.
        int gemCount = (int)args[2];
        float x = 5.5f * (gemCount >= 100 ? 3 : (gemCount >= 10 ? 2 : 1));
        var size = counterBackground.rectTransform.sizeDelta;
        size.x = x + 9.5f;
        counterBackground.rectTransform.sizeDelta = size;
    }

    public ILegacyForgeUIController GetController()
    {
        return controller;
    }

    /// <summary>
    /// Deactivates the window, shows the character information window for Global.player, plays the
    /// close sound, clears the active screen, then advances the tutorial.
    /// </summary>
    public void CloseWindow()
    {
        gameObject.SetActive(false);
        CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
        Global.uiSound.CloseUISound();
        Global.activeScreen = ActiveScreenType.None;
        TutorialUI.inst.NextTutorial();
    }

    public void SetButtons(string[] names, string[] count)
    {
        for (int i = 0; i < names.Length; i++)
        {
            buttons[i].name = names[i];
            var buttonName = buttons[i].name;
            int I = i;
            buttons[i].OnClick = (value) =>
            {
                GetData(buttonName, I);
            };
            legacyStatCount[i].text = count[i];
        }
    }

    /// <summary>
    /// Blocks input, then tweens gem and coin 25 percent larger into middlePoint over one second.
    /// On arrival it fires both bolts and puts the ball at the middle. The ball then flies toward
    /// the counter of the first toggled button, or the world origin if none is on, while gem and
    /// coin return to their starts over 1.5 seconds. controller.ForgeStat runs only when the coin's
    /// return scale tween ends, together with lifting the block.
    /// </summary>
    void ForgeGem()
    {
        Global.uiSound.PlayForgeLegacySound();
        blockScreen.SetActive(true);
        forgeButton.interactable = false;
        electricBackground.SetActive(true);

        Vector3 gemStartPosition = gemImage.anchoredPosition3D;
        Vector3 goldStartPosition = goldImage.anchoredPosition3D;
        float animationTime = 1.0f;
        float scaleModifier = 1.25f;

        Vector3 gemStartScale = gemImage.transform.localScale;
        Vector3 coinStartScale = goldImage.transform.localScale;
        // The *= also updates the locals, so the later /= returns exactly to the starting scales:
        // 1 becomes 1.25 and then 1 again.
        LeanTween.scale(gemImage.gameObject, gemStartScale *= scaleModifier, animationTime);
        LeanTween.scale(goldImage.gameObject, coinStartScale *= scaleModifier, animationTime);
        LeanTween.move(gemImage, middlePoint.anchoredPosition3D, animationTime).setEase(LeanTweenType.easeInOutCubic);
        LeanTween.move(goldImage, middlePoint.anchoredPosition3D, animationTime).setEase(LeanTweenType.easeInOutCubic).onComplete = () =>
          {

              thunders[0].SetActive(true);
              thunders[1].SetActive(true);
              electricBall.transform.position = middlePoint.transform.position;
              electricBall.SetActive(true);

              Vector3 ballEndPosition = Vector3.zero;
              for (int i = 0; i < buttons.Length; i++)
              {
                  if (buttons[i].isOn)
                  {
                      ballEndPosition = legacyStatCount[i].transform.position;
                      break;
                  }
              }

              LeanTween.move(goldImage, goldStartPosition, animationTime * 1.5f).setEase(LeanTweenType.easeInOutCubic);
              LeanTween.move(gemImage, gemStartPosition, animationTime * 1.5f).setEase(LeanTweenType.easeInOutCubic);
              LeanTween.scale(gemImage.gameObject, gemStartScale /= scaleModifier, animationTime * 1.5f);
              LeanTween.scale(goldImage.gameObject, coinStartScale /= scaleModifier, animationTime * 1.5f).onComplete = () =>
                {
                    forgeButton.interactable = true;
                    blockScreen.SetActive(false);
                    controller.ForgeStat();
                };
              LeanTween.move(electricBall, ballEndPosition, animationTime).setEase(LeanTweenType.easeInCubic);
          };
    }

    /// <summary>
    /// Clears all markers, asks the controller to switch to name, and marks the clicked button if
    /// CheckCharacter accepts it. Otherwise it marks the first button the controller reports as
    /// current, so the active character stays highlighted whenever a button matches it.
    /// </summary>
    public void GetData(string name, int index)
    {
        for (int i = 0; i < selected.Length; i++)
        {
            selected[i].enabled = false;
        }

        controller.SwitchCharacter(name);

        if (controller.CheckCharacter(name))
        {
            selected[index].enabled = true;
        }

        if (!selected[index].enabled)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (controller.CheckCurrentCharacter(buttons[i].name))
                {
                    selected[i].enabled = true;
                    break;
                }
            }
        }
    }

    #endregion

    #region
    /// <summary>
    /// Nothing happens here on scene change.
    /// </summary>
    public void OnSceneChange() { }
    #endregion
}
