/*
 * Shows a delayed hover tooltip beside a target object, on a canvas that persists across scenes as
 * a single shared instance. Awake finds the tooltip's parts among its children by name and hides
 * them. ShowToolTip fills in the text, lays it out while everything is transparent, and schedules
 * SetSizeAndPosition after activationTime. That method fits the border and mask around the text
 * (plus an optional title and divider), places the tooltip next to the target and keeps it on
 * screen, then schedules ShowToolTipAfterTime to fade it in. HideToolTip, also run on every scene
 * load, clears the tooltip, restores its layout and cancels pending sizing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Needs to sit on an object that also carries Canvas, RectTransform and CanvasScaler, with the
/// named tooltip parts among its children.
/// </summary>
public class ToolTip : MonoBehaviour
{
    /// <summary>
    /// The one shared instance; set by the first Awake or by the first read of inst.
    /// </summary>
    private static ToolTip _instance;
    GameObject gameToolTipBorder;
    RectTransform gameToolTipBorderRect;
    Image gameToolTipBorderImage;
    GameObject gameToolTipText;
    RectTransform gameToolTipTextRect;
    Vector2 gameToolTipTextScale;
    Text gameToolTipTextText;
    GameObject gameToolTipTitelText;
    RectTransform gameToolTipTitelTextRect;
    Vector2 gameToolTipTitelTextScale;
    Text gameToolTipTitelTextText;
    GameObject textureMask;
    RectTransform textureMaskRect;
    GameObject toolTip;
    GameObject objectToShow;
    Canvas canvas;
    RectTransform canvasRect;
    Vector2 screenSize;
    Vector2 objPositionForToolTip;
    Vector2 startposition;
    Vector3 position;
    Vector2 objSizeForToolTip;
    float offset;

    float[] scale = {0.55f, -0.5f, 0.65f, 1f, 0.11f };
    /// <summary>
    /// Seconds between ShowToolTip and SetSizeAndPosition, so a short hover never shows anything.
    /// </summary>
    float activationTime = 0.5f;
    /// <summary>
    /// True from ShowToolTip until HideToolTip; ShowToolTipAfterTime checks it so a hide during the
    /// delay keeps the tooltip invisible.
    /// </summary>
    bool isOver = false;
    float textoffset = 5f;
    /// <summary>
    /// Horizontal padding added to the text width on top of the fixed 50 when sizing the border;
    /// yOffsetFromBorderToText does the same vertically and also spaces title, divider and text.
    /// </summary>
    float xOffsetFromBorderToText = 20;
    float yOffsetFromBorderToText = 15f;
    float delay = 0.5f;

    float worldSpace;
    GameObject tooltipPositionHolder;
    RectTransform tooltipPositionHolderRect;
    Vector3 objToolTipTopLeftPosition;
    Vector3 objToolTipTopRighttPosition;
    Vector3 objToolTipBotLeftPosition;
    Vector3 objToolTipBotRightPosition;

    bool isImage = false;
    Vector3 positionObject;
    bool containsTitel = true;
    GameObject dynamicDividerMask;
    RectTransform dynamicDividerMaskRect;
    /// <summary>
    /// Designer colours read in Awake; the texts stay Color.clear until ShowToolTipAfterTime
    /// restores these.
    /// </summary>
    Color titelColor;
    Color textColor;

    /// <summary>
    /// Lazy lookup for callers that run before Awake; a ToolTip must exist in the loaded scene, or
    /// reading _instance.gameObject fails on null.
    /// </summary>
    public static ToolTip inst
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<ToolTip>();
                // Tell unity not to destroy this object when loading a new scene!
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    /// <summary>
    /// The first instance keeps itself and survives scene loads; any later one destroys its
    /// GameObject, yet still runs the child lookup below in this call.
    /// </summary>
    public void Awake()
    {
        if(_instance == null)
        {
            //If I am the first instance, make me the Singleton
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            //If a Singleton already exists and you find
            //another reference in scene, destroy it!
            if (this != _instance)				//if any other _instance exists (not this)
                Destroy(this.gameObject);		//destroy it!
        }

        canvas = transform.gameObject.GetComponent<Canvas>();
        canvasRect = transform.gameObject.GetComponent<RectTransform>();
        // Without includeInactive this skips inactive children, so every named part must be active
        // when Awake runs; Awake deactivates several of them itself.
        Transform[] children = transform.gameObject.GetComponentsInChildren<Transform>();

        // Parts are matched by exact name; a missing name leaves its fields null and later calls
        // on them fail.
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name == "GameToolTipBorder")
            {
                gameToolTipBorder = children[i].gameObject;
                gameToolTipBorderRect = gameToolTipBorder.GetComponent<RectTransform>();
                gameToolTipBorderImage = children[i].gameObject.GetComponent<Image>();
                gameToolTipBorder.SetActive(false);
            }
            else if (children[i].name == "GameToolTipText")
            {
                gameToolTipText = children[i].gameObject;
                gameToolTipTextRect = gameToolTipText.GetComponent<RectTransform>();
                gameToolTipTextScale = gameToolTipTextRect.localScale;
                gameToolTipTextText = gameToolTipText.GetComponent<Text>();
                textColor = gameToolTipTextText.color;
                // Hidden by colour rather than deactivation so the ContentSizeFitter can still
                // measure the text.
                gameToolTipTextText.color = Color.clear;
            }
            else if (children[i].name == "TextureMask")
            {
                textureMask = children[i].gameObject;
                textureMask.SetActive(false);
            }
            else if (children[i].name == "Tooltip")
            {
                toolTip = children[i].gameObject;
                // textureMaskRect is the Tooltip object's RectTransform, not TextureMask's; its
                // size and anchored position drive all sizing and clamping, and startposition lets
                // HideToolTip reset it.
                textureMaskRect = toolTip.GetComponent<RectTransform>();
                startposition = textureMaskRect.anchoredPosition;
            }
            else if (children[i].name == "TooltipPositionHolder")
            {
                tooltipPositionHolder = children[i].gameObject;
            }
            else if (children[i].name == "GameToolTipTitelText")
            {
                gameToolTipTitelText = children[i].gameObject;
                gameToolTipTitelTextRect = gameToolTipTitelText.GetComponent<RectTransform>();
                gameToolTipTitelTextScale = gameToolTipTitelTextRect.localScale;
                gameToolTipTitelTextText = gameToolTipTitelText.GetComponent<Text>();
                titelColor = gameToolTipTitelTextText.color;
                gameToolTipTitelTextText.color = Color.clear;
            }
            else if (children[i].name == "DynamicDividerMask")
            {
                dynamicDividerMask = children[i].gameObject;
                dynamicDividerMaskRect = dynamicDividerMask.GetComponent<RectTransform>();
                dynamicDividerMask.SetActive(false);
            }
        }

    }

    // Older form kept by its callers: the tooltip always takes the default placement, so the flag
    // changes nothing.
    public void ShowToolTip(string text, GameObject gameObject, bool isTooltipTypeRight)
    {
        ShowToolTip(text, gameObject, 0);
    }

    /// <summary>
    /// Everything is switched on but transparent so the layout can settle before SetSizeAndPosition
    /// reads the sizes.
    /// </summary>
    public void ShowToolTip(string text, GameObject gameObject, int screen = 0, bool useTitel = false, string titelText = "")
    {
        objectToShow = gameObject;
        canvas.enabled = true;
        gameToolTipBorder.SetActive(true);
        gameToolTipBorderImage.color = Color.clear;
        textureMask.SetActive(true);
        containsTitel = useTitel;
        gameToolTipTextText.text = text;

        if(containsTitel)
        {
            gameToolTipTitelTextText.text = titelText;
            gameToolTipTitelTextText.color = Color.clear;
            dynamicDividerMask.SetActive(false);
        }

        // Forces the fitter to update the width now, so sizeDelta reflects this text before the
        // width check.
        gameToolTipTextRect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        // Caps the scaled width at 400: with a scale of 0.5 and a fitted width of 1000 (scaled
        // 500), fitting is switched off, the width becomes 400 / 0.5 = 800 local units, and the
        // layout passes rerun for the narrower box.
        if (gameToolTipTextRect.sizeDelta.x * gameToolTipTextScale.x >= 400)
        {
            gameToolTipTextRect.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            gameToolTipTextRect.sizeDelta = new Vector2(400 / gameToolTipTextScale.x, gameToolTipTextRect.sizeDelta.y * gameToolTipTextScale.y);
            gameToolTipTextText.text = text;
            gameToolTipTextRect.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            gameToolTipTextRect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        }

        gameToolTipTextText.color = Color.clear;

        isOver = true;

        // Called by name, so renaming SetSizeAndPosition breaks this and HideToolTip's
        // CancelInvoke.
        Invoke("SetSizeAndPosition", activationTime);
    }

    void SetSizeAndPosition()
    {
        float width = 0;
        float height = 0;


        if (!containsTitel)
        {
            // Example without a title: text 300 x 80 at scale 1 gives a border and mask of 370 x
            // 145, with the text centred.
            width = (gameToolTipTextRect.sizeDelta.x * gameToolTipTextScale.x) + 50 + xOffsetFromBorderToText;
            height = (gameToolTipTextRect.sizeDelta.y * gameToolTipTextScale.y) + 50 + yOffsetFromBorderToText;
            gameToolTipBorderRect.sizeDelta = new Vector2(width, height);
            textureMaskRect.sizeDelta = new Vector2(width, height);
            gameToolTipTextRect.anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            width = (gameToolTipTextRect.sizeDelta.x * gameToolTipTextScale.x) + 50 + xOffsetFromBorderToText;
            // With a 30-high title the height grows by the title plus two paddings: 80 + 50 + 15 +
            // 30 + 30 = 205.
            height = (gameToolTipTextRect.sizeDelta.y * gameToolTipTextScale.y) + 50 + yOffsetFromBorderToText + (gameToolTipTitelTextRect.sizeDelta.y * gameToolTipTitelTextScale.y) + (yOffsetFromBorderToText*2);
            gameToolTipBorderRect.sizeDelta = new Vector2(width,height);
            textureMaskRect.sizeDelta = new Vector2(width, height);
            // The divider is as wide as the border minus its padding (the text width) and 2 high.
            dynamicDividerMaskRect.sizeDelta = new Vector2(gameToolTipBorderRect.sizeDelta.x - 50 - xOffsetFromBorderToText, 2);
            // Stacks title, divider and text down from the top: for height 205, title 30 and text
            // 80 the centres are 55, 24 and -32.
            gameToolTipTitelTextRect.anchoredPosition = new Vector2(0, (height / 2) - 25 - (gameToolTipTitelTextRect.sizeDelta.y * gameToolTipTitelTextScale.y / 2) - (yOffsetFromBorderToText / 2));
            dynamicDividerMaskRect.anchoredPosition = new Vector2(0f, gameToolTipTitelTextRect.anchoredPosition.y - (gameToolTipTitelTextRect.sizeDelta.y * gameToolTipTitelTextScale.y / 2) - (dynamicDividerMaskRect.sizeDelta.y/2) - yOffsetFromBorderToText);
            gameToolTipTextRect.anchoredPosition = new Vector2(0, dynamicDividerMaskRect.anchoredPosition.y - (dynamicDividerMaskRect.sizeDelta.y / 2) - (gameToolTipTextRect.sizeDelta.y * gameToolTipTextScale.y / 2) - (yOffsetFromBorderToText));
        }

        float x = 0f;
        float y = 0f;
        // Clamping below works in the scaler's reference resolution, not in actual screen pixels.
        screenSize = transform.gameObject.GetComponent<CanvasScaler>().referenceResolution;
        

        // Targets with a RectTransform are placed from their corners and clamped; all others are
        // placed at their converted world position.
        if (objectToShow.gameObject.GetComponent<RectTransform>() != null)
        {
            // I am a video/Image
            isImage = true;
            // The holder is parented to the target just long enough to turn plus or minus half of
            // the target's sizeDelta into world corner positions, assuming its anchor sits at the
            // target's centre, and is then returned to its old parent.
            Transform holderParent = tooltipPositionHolder.transform.parent;
            tooltipPositionHolder.transform.parent = objectToShow.transform;
            tooltipPositionHolderRect = tooltipPositionHolder.GetComponent<RectTransform>();
            RectTransform objectrect = objectToShow.GetComponent<RectTransform>();

            tooltipPositionHolderRect.anchoredPosition = new Vector2((objectrect.sizeDelta.x / 2) * -1f, (objectrect.sizeDelta.y / 2) * -1f);
            objToolTipBotLeftPosition = tooltipPositionHolderRect.transform.position;

            tooltipPositionHolderRect.anchoredPosition = new Vector2(objectrect.sizeDelta.x / 2, (objectrect.sizeDelta.y / 2) * -1f);
            objToolTipBotRightPosition = tooltipPositionHolderRect.transform.position;

            tooltipPositionHolderRect.anchoredPosition = new Vector2((objectrect.sizeDelta.x / 2) * -1f, objectrect.sizeDelta.y / 2);
            objToolTipTopLeftPosition = tooltipPositionHolderRect.transform.position;

            tooltipPositionHolderRect.anchoredPosition = new Vector2(objectrect.sizeDelta.x / 2, objectrect.sizeDelta.y / 2);
            objToolTipTopRighttPosition = tooltipPositionHolderRect.transform.position;
            tooltipPositionHolder.transform.parent = holderParent;

            // If the target is mirrored, its right corners come out left of its left ones;
            // swapping keeps the left and right names true.
            if(objToolTipTopRighttPosition.x < objToolTipTopLeftPosition.x)
            {
                Vector3 temp = objToolTipTopRighttPosition;
                objToolTipTopRighttPosition = objToolTipTopLeftPosition;
                objToolTipTopLeftPosition = temp;

                temp = objToolTipBotLeftPosition;
                objToolTipBotLeftPosition = objToolTipBotRightPosition;
                objToolTipBotRightPosition = temp;
            }
            // Default placement is at the target's bottom-left corner; the checks below may move
            // it to another corner.
            toolTip.transform.position = objToolTipBotLeftPosition;
        }
        else
        {
            //I am UI Element
            isImage = false;
            // It's a GameObject with SpriteRender Component (Z Position Canvas - Z Position in World itself - World Position Camera) 
            float worldSpace = (toolTip.transform.position.z - canvas.worldCamera.transform.position.z);
            // Hack! Convert real world position to WorldPosition in Canvas
            Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, objectToShow.transform.position);
            positionObject = new Vector3(pos.x, pos.y, worldSpace);
            positionObject = canvas.worldCamera.ScreenToWorldPoint(positionObject);
        }

        // x is the tooltip's right edge and y its bottom edge less a 20 margin, read from the
        // current anchored position, which HideToolTip resets to startposition.
        x = textureMaskRect.anchoredPosition.x + textureMaskRect.sizeDelta.x / 2;
        y = textureMaskRect.anchoredPosition.y - (textureMaskRect.sizeDelta.y / 2) - 20;

        // On the right half: if the right edge passes half the screen width minus half the tooltip
        // width and offset, the tooltip flips to the target's bottom-right corner and x is clamped
        // to that limit.
        if(x >= 0)
        {
            //If ToolTip X + SizeDeltaX > Screen.X
            if (screenSize.x/2 - textureMaskRect.sizeDelta.x / 2 - offset <= x)
            {
                if(isImage)
                {
                    toolTip.transform.position = objToolTipBotRightPosition;
                }
                x = textureMaskRect.anchoredPosition.x - textureMaskRect.sizeDelta.x / 2 + (offset) + (offset);
                
                if (screenSize.x / 2 - textureMaskRect.sizeDelta.x / 2 - offset <= x)
                {
                    x = screenSize.x / 2 - textureMaskRect.sizeDelta.x / 2 - offset;
                }
            }
        }
        else
        {
            // On the left half x is only clamped, never flipped.
            if (-(screenSize.x / 2) + textureMaskRect.sizeDelta.x / 2 + offset >= x)
            {
                x = -(screenSize.x / 2) + textureMaskRect.sizeDelta.x / 2 + offset;
            }
        }

        // Above centre y is clamped to the top limit; below it, passing the bottom limit moves a
        // corner-placed tooltip to the top-left corner and recomputes y from the top edge.
        if (y >= 0)
        {
            if (screenSize.y / 2 - textureMaskRect.sizeDelta.y / 2 - offset <= y)
            {
                y = screenSize.y / 2 - textureMaskRect.sizeDelta.y / 2 - offset;
            }
        }
        else
        {
            if (-(screenSize.y / 2) + textureMaskRect.sizeDelta.y / 2 + offset >= y)
            {
                if(isImage)
                {
                    toolTip.transform.position = objToolTipTopLeftPosition;
                }
                y = textureMaskRect.anchoredPosition.y + (textureMaskRect.sizeDelta.y / 2) + 20 + (offset) + (offset);
                
                if (-(screenSize.y / 2) + textureMaskRect.sizeDelta.y / 2 + offset >= y)
                {
                    y = -(screenSize.y / 2) + textureMaskRect.sizeDelta.y / 2 + offset;
                }
            }
        }

        // Only corner-placed tooltips take the clamped x and y; the other branch uses just the
        // converted world point.
        if (isImage)
        {
            textureMaskRect.anchoredPosition = new Vector2(x,y);
        }
        else
        {
            toolTip.transform.position = positionObject;
        }

        // HideToolTip does not cancel this, so the isOver check in ShowToolTipAfterTime is what
        // keeps a hidden tooltip from reappearing.
        Invoke("ShowToolTipAfterTime", 0);
    }

    /// <summary>
    /// Fades the tooltip in by restoring the colours saved in Awake; the divider only appears with
    /// a title.
    /// </summary>
    public void ShowToolTipAfterTime()
    {
        if(isOver)
        {
            gameToolTipBorderImage.color = Color.white;
            gameToolTipTextText.color = textColor;
            if(containsTitel)
            {
                gameToolTipTitelTextText.color = titelColor;
                dynamicDividerMask.SetActive(true);
            }
        }
    }

    void OnEnable()
    {
        //Tell our 'OnLevelFinishedLoading' function to start listening for a scene change as soon as this script is enabled.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        //Tell our 'OnLevelFinishedLoading' function to stop listening for a scene change as soon as this script is disabled. Remember to always have an unsubscription for every delegate you subscribe to!
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// The object survives scene loads, so this stops a tooltip from the old scene staying on
    /// screen.
    /// </summary>
    public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        HideToolTip();
    }

    /// <summary>
    /// Without an argument, or for any object not named Chip, it always hides.
    /// </summary>
    public void HideToolTip(GameObject gameObject = null)
    {
        // Chip workaround for when chipped persons get shot, the Tooltip doesnt hide then, but switches Player. Ugly.
        if (gameObject != null && gameObject.name == "Chip")
        {
            // Keeps the tooltip shown when any player who is not Captured has the same name as the
            // Chip's parent; this needs SaveManager loaded and the Chip to have a parent.
            for (int i = 0; i < SaveManager.inst.currentSave.players.Count; i++)
            {
                if(!SaveManager.inst.currentSave.players[i].characterStatus.Contains(CharacterStatus.Captured)
                    && SaveManager.inst.currentSave.players[i].name == gameObject.transform.parent.name)
                {
                    return;
                }
            }
        }

        objectToShow = null;
        isOver = false;
        // Only these two fields are null-checked; the other parts used below must have been found
        // in Awake.
        if (gameToolTipBorderImage != null)
        {
            gameToolTipBorder.SetActive(false);
            textureMask.SetActive(false);
        }
        toolTip.transform.localScale = new Vector3(1,1,1);
        if (gameToolTipTextText != null)
        {
            gameToolTipTextText.color = Color.clear;
        }
        gameToolTipTitelTextText.color = Color.clear;
        dynamicDividerMask.SetActive(false);

        // Restores MinSize fitting so the next ShowToolTip measures the natural text width before
        // the 400 cap.
        gameToolTipTextRect.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.MinSize;
        // Resets the anchored position because SetSizeAndPosition computes from it; without this
        // each show would start from the last clamped spot.
        toolTip.GetComponent<RectTransform>().anchoredPosition = startposition;
        // Stops a sizing pass still waiting out activationTime, so a quickly hidden tooltip is
        // never laid out or placed.
        CancelInvoke("SetSizeAndPosition");
    }
}
