/*
 * Builds one world-map location from a GameObject by scanning its direct children named "Roads",
 * "Dungeons" and "Clouds". Road images start empty (fillAmount 0), and dungeon buttons and their
 * text panels start hidden. The buttons are wired so that clicks load a level through
 * WorldMap.inst and hovers show tooltips, scale the button and hide the tooltip on exit. Cloud
 * rects and their starting anchored positions are recorded. The entry levels are copied from
 * Global.gameLevels starting at the given offset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public struct WorldMapLocation
{
    [SerializeField]
    public string locationName;
    [SerializeField]
    public UnityEngine.UI.Image[] roads;
    [SerializeField]
    public RoadConnectionStruct[] enterances;
    [SerializeField]
    public GameObject clouds;
    [SerializeField]
    public Vector2[] cloudsPosition;
    [SerializeField]
    public RectTransform[] cloudsRect;
    [SerializeField]
    public GameLevel[] gameLevel;
    [SerializeField]
    public Text[] playerText;

    /// <summary>
    /// level is an offset. Entrance j loads level + j + 1, shows tooltip index level + j, and holds
    /// Global.gameLevels[level + j]. With level 3, entrance 0 loads 4 and reads
    /// Global.gameLevels[3].
    /// </summary>
    public WorldMapLocation(GameObject obj, int level)
    {
        locationName = obj.transform.name;
        // Every field must be assigned in a struct constructor. Any field whose child is missing
        // stays null, and gameLevel is set at the end.
        roads = null;
        clouds = null;
        playerText = null;
        enterances = null;
        cloudsPosition = null;
        cloudsRect = null;

        for (int i = 0; i < obj.transform.childCount; i++)
        {
            if (obj.transform.GetChild(i).name == "Roads")
            {
                // By default GetComponentsInChildren skips inactive objects and includes the Roads
                // object itself if it has an Image.
                roads = obj.transform.GetChild(i).gameObject.GetComponentsInChildren<Image>();
                for (int j = 0; j < roads.Length; j++)
                {
                    roads[j].fillAmount = 0;
                }
            }
            else if (obj.transform.GetChild(i).name == "Dungeons")
            {
                playerText = obj.transform.GetChild(i).gameObject.GetComponentsInChildren<Text>();
                Button[] temp = obj.transform.GetChild(i).gameObject.GetComponentsInChildren<Button>();
                enterances = new RoadConnectionStruct[temp.Length];
                for (int j = 0; j < temp.Length; j++)
                {
                    enterances[j] = new RoadConnectionStruct(temp[j]);
                }

                for (int j = 0; j < playerText.Length; j++)
                {
                    // The trigger goes on the grandparent of each Text, and that grandparent is
                    // then hidden.
                    EventTrigger trigger = playerText[j].gameObject.transform.parent.parent.gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry = new EventTrigger.Entry();
                    entry.eventID = EventTriggerType.PointerEnter;
                    trigger.triggers.Add(entry);

                    entry = new EventTrigger.Entry();
                    entry.eventID = EventTriggerType.PointerExit;
                    entry.callback.AddListener((eventData) => { Tooltip.inst.HideTooltip(); });
                    trigger.triggers.Add(entry);


                    playerText[j].transform.parent.parent.gameObject.SetActive(false);
                }
                for (int j = 0; j < enterances.Length; j++)
                {
                    // These are per-iteration copies so each closure captures its own index and
                    // button instead of the shared loop variable.
                    int levelIndex = level + j + 1;
                    enterances[j].dungeon.interactable = false;
                    Button tempImage = enterances[j].dungeon;
                    enterances[j].dungeon.onClick.AddListener(() =>
                    {
                        if (WorldMap.inst.isInteractable)
                        {
                            WorldMap.inst.LoadLevel(levelIndex, tempImage);
                            Global.uiSound.ButtonClick();
                        }

                    });

                    // This requires the button's first child to have two children, each with an
                    // EventTrigger that already holds at least one entry. Otherwise it throws.
                    // Child 0 shows the tooltip with true and child 1 with false.
                    enterances[j].dungeon.transform.GetChild(0).GetChild(0).gameObject.GetComponent<EventTrigger>().triggers[0].callback.AddListener((eventData) =>
                    {
                        if (WorldMap.inst.isInteractable)
                        {
                            Tooltip.inst.ShowTooltip(eventData as PointerEventData, "world map tooltip", levelIndex - 1, true);
                        }
                    });
                    // A click on either icon also loads the level, guarded the same way, but
                    // without the click sound the button plays.
                    enterances[j].dungeon.transform.GetChild(0).GetChild(0).gameObject.AddEvent(EventTriggerType.PointerClick, (data) =>
                        { if (WorldMap.inst.isInteractable) { WorldMap.inst.LoadLevel(levelIndex, tempImage); } }
                    );

                    enterances[j].dungeon.transform.GetChild(0).GetChild(1).gameObject.GetComponent<EventTrigger>().triggers[0].callback.AddListener((eventData) =>
                    {
                        if (WorldMap.inst.isInteractable)
                        {
                            Tooltip.inst.ShowTooltip(eventData as PointerEventData, "world map tooltip", levelIndex - 1, false);
                        }

                    });
                    enterances[j].dungeon.transform.GetChild(0).GetChild(1).gameObject.AddEvent(EventTriggerType.PointerClick, (data) =>
                        { if (WorldMap.inst.isInteractable) { WorldMap.inst.LoadLevel(levelIndex, tempImage); } }
                    );

                    // The struct copy still refers to the same Button, so the hover tweens scale
                    // it to 1.2 and back to 1 over 0.4 s.
                    RoadConnectionStruct butt = enterances[j];
                    enterances[j].dungeon.transform.gameObject.AddEvent(EventTriggerType.PointerEnter, (data) => { LeanTween.scale(butt.dungeon.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.4f); });
                    enterances[j].dungeon.transform.gameObject.AddEvent(EventTriggerType.PointerExit, (data) => { LeanTween.scale(butt.dungeon.gameObject, new Vector3(1, 1, 1), 0.4f); });
                    enterances[j].dungeon.gameObject.SetActive(false);
                }
            }
            else if (obj.transform.GetChild(i).name == "Clouds")
            {
                clouds = obj.transform.GetChild(i).gameObject;

                Transform[] temp = clouds.GetComponentsInChildren<Transform>();
                // GetComponentsInChildren<Transform> lists the Clouds transform itself first, so
                // the loop starts at 1. The arrays are sized on the first pass, so 4 transforms
                // give 3 entries. With no child clouds the arrays stay null.
                for (int j = 1; j < temp.Length; j++)
                {
                    if (j == 1)
                    {
                        cloudsRect = new RectTransform[temp.Length - 1];
                        cloudsPosition = new Vector2[temp.Length - 1];
                    }
                    // A child without a RectTransform gives null here and throws on the next line.
                    cloudsRect[j - 1] = temp[j].GetComponent<RectTransform>();
                    cloudsPosition[j - 1] = cloudsRect[j - 1].anchoredPosition; 
                }
                clouds.SetActive(true);
            }
        }
        // A "Dungeons" child is required, because enterances is null without one.
        // Global.gameLevels must also reach index level + entrance count - 1.
        gameLevel = new GameLevel[enterances.Length];
        // When Global.gameLevels is null, every slot keeps its default GameLevel value.
        if (Global.gameLevels != null)
        {
            for (int i = 0; i < gameLevel.Length; i++)
            {
                gameLevel[i] = Global.gameLevels[level + i];
            }
        }
    }

    /// <summary>
    /// Indexes straight into gameLevel, with entry order matching the Dungeons buttons.
    /// </summary>
    public GameLevel this[int i]
    {
        get
        {
            return gameLevel[i];
        }
        set
        {
            gameLevel[i] = value;
        }
    }
}
/// <summary>
/// Структура для соеденения дорог.
/// </summary>
[System.Serializable]
public struct RoadConnectionStruct
{
    [SerializeField]
    public UnityEngine.UI.Button dungeon;
    [SerializeField]
    public UnityEngine.UI.Image beforeRevieal;
    [SerializeField]
    public UnityEngine.UI.Image afterRevieal;

    /// <summary>
    /// Only the button is set, and both reveal images start null.
    /// </summary>
    public RoadConnectionStruct(UnityEngine.UI.Button enterance)
    {
        dungeon = enterance;
        beforeRevieal = null;
        afterRevieal = null;

    }
}
