using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.UI;

public class TavernDungeonObjective : MonoBehaviour
{
    #region PUBLIC VARIABLES
    public GameObject mapItems;
    public Text title1;
    public Text title2;
    public GameObject objectiveImage;
    public GameObject gameLevelLoading;
    /// <summary>
    /// One-based index of the level whose objectives are shown.
    /// </summary>
    public int levelIndex = 0;
    #endregion

    #region PRIVATE VARIABLES
    private static TavernDungeonObjective _instance;
    private bool allowToCloseObjective = false;
    private bool playLevel = false;

    #endregion

    #region INSTANCE
    /// <summary>
    /// Gets the dungeon objective instance.
    /// </summary>
    public static TavernDungeonObjective inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TavernDungeonObjective>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }

    }
    #endregion

    #region AWAKE
    /// <summary>
    /// Awake this instance.
    /// </summary>
    public void Awake()
    {
        // For singleton
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            //destroy other
            if (this != _instance)
            {
                Destroy(this.gameObject);
            }
        }
        gameObject.SetActive(false);
    }
    #endregion

    #region ON ENABLED
    public void OnEnable()
    {
        Global.gamePaused = true;
        Global.activeScreen = ActiveScreenType.DungeonObjective;

        //remove every icon except the template image before building new ones
        if (objectiveImage.transform.parent.childCount > 1)
        {
            foreach (Transform _child in objectiveImage.transform.parent.gameObject.transform)
            {
                if (_child.gameObject != objectiveImage)
                {
                    Destroy(_child.gameObject);
                }
            }
        }

        objectiveImage.SetActive(true);

        if (Global.gameLevels[levelIndex - 1].dungeonEvent == null)
        {
            EventGenerator _eventGenerator = new EventGenerator();
            Global.gameLevels[levelIndex - 1].dungeonEvent = _eventGenerator.dungeonEvent;
        }

        List<BaseCondition> _tmp = Global.gameLevels[levelIndex - 1].dungeonEvent.GetConditions;

        for (int i = 0; i < _tmp.Count; i++)
        {
            GameObject _icon = Instantiate(objectiveImage);
            _icon.transform.SetParent(objectiveImage.transform.parent.gameObject.transform);
            _icon.transform.localPosition = new Vector3(0f, 0f, 0f);
            _icon.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            _icon.transform.localScale = new Vector3(1f, 1f, 1f);
            _icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/DungeonObjectives/Icon " + (int)_tmp[i].conditionType);
            _icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-(100 * (_tmp.Count - 1)) + (200 * i), 0f);
        }
        if (_tmp.Count == 1)
        {
            title1.text = "DUNGEON OBJECTIVE";
            title2.text = "The dungeon has following objective:";
        }
        else
        {
            title1.text = "DUNGEON OBJECTIVES";
            title2.text = "The dungeon has following objectives:";
        }
        objectiveImage.SetActive(false);
        allowToCloseObjective = false;
        playLevel = false;

        OpenObjective();
    }

    private void OpenObjective()
    {
        GameObject _menu = gameObject.transform.GetChild(1).gameObject;
        float _y = _menu.GetComponent<RectTransform>().anchoredPosition.y;

        LeanTween.value(_menu, updateValue1, 0f, 100f / 255f, 0.5f).setEase(LeanTweenType.easeOutSine);
        LTDescr descr = LeanTween.value(_menu, updateValue, _y, _y - 565, 0.5f).setEase(LeanTweenType.easeOutSine);
        descr.onComplete = () => {
            allowToCloseObjective = true;
        };
    }

    private void CloseObjective()
    {
        allowToCloseObjective = false;
        GameObject _menu = gameObject.transform.GetChild(1).gameObject;
        float _y = _menu.GetComponent<RectTransform>().anchoredPosition.y;

        LeanTween.value(_menu, updateValue1, 100f / 255f, 0, 0.5f).setEase(LeanTweenType.easeOutSine);
        LTDescr descr = LeanTween.value(_menu, updateValue, _y, _y + 565, 0.5f).setEase(LeanTweenType.easeOutSine);
        descr.onComplete = () => {
            Global.gamePaused = false;
            Global.activeScreen = ActiveScreenType.None;
            SaveManager.inst.SaveGame(0);
            if (playLevel)
            {
                mapItems.GetComponent<TavernMapItems>().LoadSelectedLevel(levelIndex);
            }
            gameObject.SetActive(false);
        };
    }

    void updateValue(float val)
    {
        Vector2 _position = gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition;
        gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(_position.x, val);
    }
    void updateValue1(float val)
    {
        gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().color = new Color(0, 0, 0, val);
    }
    #endregion

    #region EXIT
    /// <summary>
    /// To exit from editing box
    /// </summary>
    public void Exit()
    {
        if (allowToCloseObjective)
        {
            CloseObjective();
        }
    }
    #endregion

    #region PLAY
    /// <summary>
    /// To load selected level
    /// </summary>
    public void Play()
    {
        if (!allowToCloseObjective)
        {
            return;
        }
        playLevel = true;
        CloseObjective();
    }
    #endregion
}
