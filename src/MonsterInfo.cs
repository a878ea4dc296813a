/*
 * Drives the Monstropedia's right-panel UI. The constructor finds its Text, Image and bar elements
 * by object name and wires two monster-type buttons to a caller-supplied callback. ShowMonsterInfo
 * then writes one variant of a MonsterData into those elements. UnlockMonsterInfo and
 * UnlockIllustration switch between the stats panel and the illustration panel.
 * UpdateMonsterTypeButtonState and UpdateMonsterTypeButtons control the visibility and mask look
 * of the two type buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MonsterInfo
{   
    #region Monster Components
    private Text monsterName;
    private Text health;
    private Text damage;
    private Text defense;
    private Text crit;
    private Text dodge;
    private Text moves;
    private Text fireResist;
    private Text airResist;
    private Text waterResist;
    private Text earthResist;
    private Text voidResist;
    private Text buffText;
    private Image monsterImage;
    #endregion 

    #region KillCountBar Components
    /// <summary>
    /// There are three stacked kill-count bars with fill caps of 0.2, 0.5 and 1. At 2% fill per
    /// kill, bronze fills at 10 kills, silver at 25 and gold at 50, which match the tier thresholds
    /// in GetBuffLevel.
    /// </summary>
    private Image barGold;
    private Image barSilver;
    private Image barBronze;
    private float barGoldMaxValue = 1;
    private float barSilverMaxValue = 0.5f;
    private float barBronzeMaxValue = 0.2f;
    #endregion

    #region MonsterTypeButtons
    /// <summary>
    /// Each button array slot matches the child with the same index under the back or front part
    /// object.
    /// </summary>
    public Button[] monsterTypeBackButton = new Button[2];
    public Mask[] monsterTypeButtonMask = new Mask[2];
    public Mask[] monsterTypeFrontButtonMask = new Mask[2];
    public Image[] monsterTypeFrontButtonImage = new Image[2];
    public Mask[] monsterTypeFrontButtonIconMask = new Mask[2];
    #endregion

    private GameObject gameInfo;
    private GameObject illustration;

    public MonstropediaBuffsDescription monstropediaBuffsDescription = new MonstropediaBuffsDescription();

    /// <summary>
    /// Walks every transform under rightPanel and keeps the one whose name matches each element. If
    /// a name repeats, the last match wins; if a name is missing, its field stays null. The default
    /// GetComponentsInChildren overload skips inactive objects, so these elements must be active at
    /// construction.
    /// </summary>
    public MonsterInfo(GameObject rightPanel, GameObject monsterTypeBackPart, GameObject monsterTypeFrontPart, UnityAction<int> clickEvent)
    {
        //Ищем необходимые компоненты.
        Transform[] childList = rightPanel.GetComponentsInChildren<Transform>();
        for (int i = 0; i < childList.Length; i++)
        {
            if (childList[i].name == "MonsterName")
            {
                monsterName = childList[i].GetComponent<Text>();
            }
            else if (childList[i].name == "MonsterImage")
            {
                monsterImage = childList[i].GetComponent<Image>();
            }
            else if (childList[i].name == "Health")
            {
                // Stat rows take their Text from the third child, and resist rows take it from the
                // second, so the child order in the hierarchy must stay fixed.
                health = childList[i].GetChild(2).GetComponent<Text>();
            }
            else if (childList[i].name == "Damage")
            {
                damage = childList[i].GetChild(2).GetComponent<Text>();
            }           
            else if (childList[i].name == "Defense")
            {
                defense = childList[i].GetChild(2).GetComponent<Text>();
            }
            else if (childList[i].name == "Crit")
            {
                crit = childList[i].GetChild(2).GetComponent<Text>();
            }
            else if (childList[i].name == "Dodge")
            {
                dodge = childList[i].GetChild(2).GetComponent<Text>();
            }
            else if (childList[i].name == "Moves")
            {
                moves = childList[i].GetChild(2).GetComponent<Text>();
            }
            else if (childList[i].name == "FireResist")
            {
                fireResist = childList[i].GetChild(1).GetComponent<Text>();
            }
            else if (childList[i].name == "AirResist")
            {
                airResist = childList[i].GetChild(1).GetComponent<Text>();
            }
            else if (childList[i].name == "WaterResist")
            {
                waterResist = childList[i].GetChild(1).GetComponent<Text>();
            }
            else if (childList[i].name == "EarthResist")
            {
                earthResist = childList[i].GetChild(1).GetComponent<Text>();
            }
            else if (childList[i].name == "VoidResist")
            {
                voidResist = childList[i].GetChild(1).GetComponent<Text>();
            }
            else if (childList[i].name == "GameInfo")
            {
                gameInfo = childList[i].gameObject;
            }
            else if (childList[i].name == "Illustration")
            {
                illustration = childList[i].gameObject;
            }
            else if (childList[i].name == "BarGold")
            {
                barGold = childList[i].gameObject.GetComponent<Image>();
            }
            else if (childList[i].name == "BarSilver")
            {
                barSilver = childList[i].gameObject.GetComponent<Image>();
            }
            else if (childList[i].name == "BarBronze")
            {
                barBronze = childList[i].gameObject.GetComponent<Image>();
            }
            else if (childList[i].name == "BuffText")
            {
                buffText = childList[i].gameObject.GetComponent<Text>();
            }

        }
        // Both the front and back parts must have at least two children, one per monster type.
        for (int i = 0; i < 2; i++)
        {
            monsterTypeFrontButtonMask[i] = monsterTypeFrontPart.transform.GetChild(i).GetComponent<Mask>();
            monsterTypeFrontButtonImage[i] = monsterTypeFrontButtonMask[i].gameObject.GetComponent<Image>();
            monsterTypeFrontButtonIconMask[i] = monsterTypeFrontButtonMask[i].transform.GetChild(0).GetComponent<Mask>();

            monsterTypeBackButton[i] = monsterTypeBackPart.transform.GetChild(i).GetComponent<Button>();
            monsterTypeButtonMask[i] = monsterTypeBackButton[i].gameObject.GetComponent<Mask>();
            // This per-iteration copy gives each listener its own index. Capturing i directly
            // would make both listeners see its final value of 2.
            int x = i;
            monsterTypeBackButton[i].onClick.AddListener(() =>
            {
                clickEvent(x);
                // The click sound plays after the callback runs.
                Global.uiSound.ButtonClick();
            });
        }       
    }

    /// <summary>
    /// Fills the panel for one variant: 0 for default, 1 for Lieutenant, following MonsterData's
    /// indexing. Defense, moves and the resists are shared between variants, so they show the same
    /// values either way.
    /// </summary>
    public void ShowMonsterInfo(MonsterData monsterData, int monsterType, Sprite monsterImage)
    {
        // The stored monster name is used as a localization key.
        monsterName.text = I2.Loc.ScriptLocalization.Get(monsterData.monsterName);
        this.monsterImage.sprite = monsterImage;
        health.text = monsterData.health[monsterType].GetStringValueInRange();
        damage.text = monsterData.damage[monsterType].GetStringValueInRange();
        defense.text = monsterData.defense.parameterValue.ToString();
        // The crit and dodge rates are percentages rounded to two decimals by
        // parameterValueResult.
        crit.text = monsterData.crit[monsterType].parameterValueResult.ToString() + "%";
        dodge.text = monsterData.dodge[monsterType].parameterValueResult.ToString() + "%";
        moves.text = monsterData.moves.parameterValue.ToString();
        fireResist.text = monsterData.fireResist.parameterValue.ToString()+"%";
        airResist.text = monsterData.airResist.parameterValue.ToString() + "%";
        waterResist.text = monsterData.waterResist.parameterValue.ToString() + "%";
        earthResist.text = monsterData.earthResist.parameterValue.ToString() + "%";
        voidResist.text = monsterData.voidResist.parameterValue.ToString() + "%";
        UpdateKillCountBar(monsterData.killCount[monsterType]);
        buffText.text = monsterData.GetBuffDescription(monstropediaBuffsDescription,monsterType);
    }

    public void UnlockMonsterInfo()
    {
        gameInfo.SetActive(true);
        illustration.SetActive(false);
    }

    public void UnlockIllustration()
    {
        illustration.SetActive(true);
        gameInfo.SetActive(false);     
        // Showing the illustration hides both monster-type buttons.
        this.UpdateMonsterTypeButtons(new bool[]{false,false});
    }

    /// <summary>
    /// Sets each bar's fill to the smaller of killCount * 2 / 100 and its own cap. For example, 15
    /// kills gives 0.3, so bronze is capped at 0.2 while silver and gold both show 0.3.
    /// </summary>
    public void UpdateKillCountBar(int killCount)
    {
        if (killCount == 0)
        {
            barGold.fillAmount = 0;
            barSilver.fillAmount = 0;
            barBronze.fillAmount = 0;
        }
        else if (killCount == 50)
        {
            barGold.fillAmount = barGoldMaxValue;
            barSilver.fillAmount = barSilverMaxValue;
            barBronze.fillAmount = barBronzeMaxValue;
        }
        else
        {
            // The multiply happens in integer math, and the division by 100f produces the float
            // fraction.
            float barValue = killCount*2/100f;
            if (barBronzeMaxValue >= barValue)
            {
                barBronze.fillAmount = barValue;
            }
            else
            {
                barBronze.fillAmount = barBronzeMaxValue;
            }
            if (barSilverMaxValue >= barValue)
            {
                barSilver.fillAmount = barValue;
            }
            else
            {
                barSilver.fillAmount = barSilverMaxValue;
            }
            if (barGoldMaxValue >= barValue)
            {
                barGold.fillAmount = barValue;
            }
            else
            {
                barGold.fillAmount = barGoldMaxValue;
            }
        }
    }

    #region MonsterTypeButtons

    /// <summary>
    /// Applies visibility and mask states to button id. When a different button was last selected,
    /// as given by lastMonsterTypeTileset, that button is first restored to shown with its back
    /// mask on and front masks off. The recursive call passes -1, so the recursion stops after one
    /// level. stateOfMask also controls whether the front image receives raycasts.
    /// </summary>
    public void UpdateMonsterTypeButtonState(int id, int lastMonsterTypeTileset, bool stateOfButton, bool stateOfButtonMask, bool stateOfMask)
    {
        if (lastMonsterTypeTileset != id && lastMonsterTypeTileset != -1)
           UpdateMonsterTypeButtonState(lastMonsterTypeTileset, -1, true, true, false);
            
        monsterTypeBackButton[id].gameObject.SetActive(stateOfButton);
        monsterTypeButtonMask[id].showMaskGraphic = stateOfButtonMask;
        monsterTypeFrontButtonImage[id].gameObject.SetActive(stateOfButton);
        monsterTypeFrontButtonMask[id].showMaskGraphic = stateOfMask;
        monsterTypeFrontButtonImage[id].raycastTarget = stateOfMask;
        monsterTypeFrontButtonIconMask[id].showMaskGraphic = stateOfMask;
    }

    /// <summary>
    /// tilesetState needs at least two entries. Each button is shown or hidden by its entry and
    /// reset to the unselected mask look.
    /// </summary>
    public void UpdateMonsterTypeButtons(bool[] tilesetState)
    {
        for (int i = 0; i < 2; i++)
        {
            this.UpdateMonsterTypeButtonState(i, -1, tilesetState[i], true, false);
        }
    }

    #endregion
}
