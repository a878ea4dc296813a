/*
 * Keeps a scrollable, timestamped combat log and a three-line floating summary of recent events.
 * Entries are built from CombatLogText pieces, each wrapped in a rich-text color tag. Each entry
 * is prefixed with a colored timestamp, stored in textArray and prepended to one Text component,
 * which shows a window of maxRow entries tracked by the top and bot offsets. SetCamera resets that
 * window and hooks pointer events for hover, drag scrolling and blocking camera zoom, while Update
 * scrolls with the mouse wheel. New entries make the book button blink until the log is revealed,
 * and AddFloatingText shifts older summary lines down and fades them with LeanTween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 1. WHAT? - Add a text component called 'FloatingText' to make the text display in the corner of the screen. (This is for getting the player a quick overview over what's happening)
/// </summary>
public class CombatLog : MonoBehaviour {
    #region Variables

    [Space(20)]
    [Header("Color sequence:")]
    [Header("void, physical, nature, air, fire, water ")]
    public Color32[] elementColor;
    public Color32 voidColor { get { return elementColor[0]; } }
    public Color32 physicalColor { get { return elementColor[1]; } }
    public Color32 natureColor { get { return elementColor[2]; } }
    public Color32 airColor { get { return elementColor[3]; } }
    public Color32 fireColor { get { return elementColor[4]; } }
    public Color32 waterColor { get { return elementColor[5]; } }
    public Color32 timeStampColor;
    public Color32 levelupColor;
    public Color32 attackerColor;
    public Color32 damageColor;
    public Color32 victimColor;
    public Color32 casterColor;
    public Color32 targetColor;
    public Color32 healColor;
    public Color32 skillNameColor;
    Text _text;
    /// <summary>
    /// Picks the first Text under this object, self included, whose name does not contain
    /// "FloatingText".
    /// </summary>
    Text textComponent {
        get {
            if (_text == null) {
                List<Text> textList = new List<Text>(gameObject.GetComponentsInChildren<Text>());
                for (int i = 0; i < textList.Count; i++) {
                    if (textList[i].name.Contains("FloatingText")) continue;
                    else {
                        _text = textList[i];
                        break;
                    }
                }
            }
            return _text;
        }
    }
    List<Text> _floatingText;
    /// <summary>
    /// Collects every child Text named with "FloatingText" in hierarchy order; AddFloatingText
    /// treats index 0 as the newest line and needs at least three.
    /// </summary>
    List<Text> floatingText {
        get {
            if (_floatingText == null) {
                _floatingText = new List<Text>();
                List<Text> textList = new List<Text>(gameObject.GetComponentsInChildren<Text>());
                for (int i = 0; i < textList.Count; i++) {
                    if (textList[i].name.Contains("FloatingText")) _floatingText.Add(textList[i]);
                }
            }
            return _floatingText;
        }
    }
    CameraMovement cameraMovement;
    bool mouseOn;

    bool dragging = true;
    float startY;

    int maxRow = 5;

    /// <summary>
    /// Both count back from the end of textArray: the shown entries are indices Count-top to
    /// Count-bot-1. With top equal to maxRow and bot 0, the newest maxRow entries are visible.
    /// </summary>
    int top = 0;
    int bot = 0;

    /// <summary>
    /// Holds every entry in full, newest last; the displayed text is only a window over it.
    /// </summary>
    List<string> textArray = new List<string>();

    /// <summary>
    /// Used only by the list overload of AddText to drop a repeated entry.
    /// </summary>
    DateTime previousTime;
    string previousText;

    GameObject _scrollRect;
    /// <summary>
    /// The loop has no break, so the last Transform named "CombatLogMain" wins.
    /// </summary>
    GameObject scrollRect {
        get {
            if (_scrollRect == null) {
                Transform[] temp = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < temp.Length; i++) {
                    if (temp[i].name == "CombatLogMain") {
                        _scrollRect = temp[i].gameObject;
                    }
                }
            }
            return _scrollRect;
        }
    }
    Animation _animation;
    public Animation combatLogAnimation {
        get {
            if (_animation == null) _animation = GetComponentInChildren<Animation>();
            return _animation;
        }
    }
    /// <summary>
    /// Falls back to a scene search when Awake has not yet stored an instance.
    /// </summary>
    public static CombatLog inst {
        get {
            if (_instance == null) _instance = FindObjectOfType<CombatLog>();
            return _instance;
        }
    }
    
    static CombatLog _instance;
    #endregion Variables
    /// <summary>
    /// Hours are not padded, but minutes and seconds are: 9:05:07 gives "\n [9:05:07]". The leading
    /// newline separates entries, and the timestamp color tag marks where each entry starts.
    /// </summary>
    public string currentTime {
        get {
            // Get the current time 
            string time = DateTime.Now.Hour.ToString() + ":";
            time += DateTime.Now.Minute > 9 ? DateTime.Now.Minute.ToString() + ":" : "0" + DateTime.Now.Minute + ":";
            time += DateTime.Now.Second > 9 ? DateTime.Now.Second.ToString() : "0" + DateTime.Now.Second.ToString();

            time = "\n [" + time + "]";

            return new CombatLogText(time, timeStampColor).ToString(); ;
        }
    }

    /// <summary>
    /// Keeps one instance, destroys duplicates and caches the book button's color before
    /// deactivating the object.
    /// </summary>
    private void Awake() {
        if (_instance == null) _instance = this;
        else if (this != _instance) Destroy(gameObject);
        
        bookButton = GetComponentInChildren<Button>();
        bookColor = bookButton.image.color;
        gameObject.SetActive(false);
    }

    void Start() {
        textComponent.text = "\n";
        for (int i = 0; i < floatingText.Count; i++) {
            floatingText[i].text = "\n";
        }
    }

    /// <summary>
    /// Resets the scroll window to the newest entries and empties textArray, but leaves the
    /// displayed text as it is.
    /// </summary>
    public void SetCamera() {
        top = maxRow;
        bot = 0;
        cameraMovement = FindObjectOfType<CameraMovement>();
        textArray.Clear();
        
        if (cameraMovement != null) {
            // Make sure the combat log has an event trigger component for mouse enter / exit
            if (scrollRect.GetComponent<EventTrigger>() == null) {
                scrollRect.AddComponent<EventTrigger>();
            }
            EventTrigger trigger = scrollRect.GetComponent<EventTrigger>();
            

            // Enter
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            // While the pointer is over the log, camera zoom is off and mouseOn lets Update handle
            // the mouse wheel.
            entry.callback.AddListener((data) => {
                cameraMovement.canZoom = false;
                mouseOn = true;
            });
            trigger.triggers.Add(entry);

            // Exit
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            entry.callback.AddListener((data) => {
                cameraMovement.canZoom = true;
                mouseOn = false;
            });
            trigger.triggers.Add(entry);

            // Begin Drag
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.BeginDrag;
            entry.callback.AddListener((eventData) => {
                OnBeginDrag(eventData as PointerEventData);
            });
            trigger.triggers.Add(entry);

            // End Drag
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.EndDrag;
            entry.callback.AddListener((eventData) => {
                OnEndDrag(eventData as PointerEventData);
            });
            trigger.triggers.Add(entry);

            // Drag
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            entry.callback.AddListener((eventData) => {
                Drag(eventData as PointerEventData);
            });
            trigger.triggers.Add(entry);
        }
    }

    bool isRevealed;
    /// <summary>
    /// Toggles the panel: a true isRevealed plays the reveal clip and flips to false, and otherwise
    /// the reverse clip plays and the panel counts as revealed.
    /// </summary>
    public void CombatLogAnimation() {
        if (isRevealed) {
            combatLogAnimation.Play("CombatLogRevealAnimation");
            Global.uiSound.ButtonClick();
            isRevealed = false;
        }
        else {
            isRevealed = true;

            combatLogAnimation.Play("CombatLogRevealAnimationRevers");
            Global.uiSound.ButtonClick();

            StopCoroutine(Blink()); // Stop the blink in case it was blinking when it was opened
            // Lerp clamps its factor to 1, so this sets the button back to bookColor.
            bookButton.image.color = Color.Lerp(Color.yellow, bookColor, 5);
        }
    }

    /*
     * This is used for scrolling with the mouse pad
     */
    public void OnBeginDrag(PointerEventData data) {
        //Grab the start position of the drag
        startY = data.pressPosition.y;
        dragging = true;
    }

    public void Drag(PointerEventData data) {
        // Scrolls one entry per drag event in the direction of the pointer's vertical movement
        // since the last event.
        if (dragging && !Global.gamePaused) {
            if (textArray.Count > maxRow) {
                float direction = data.position.y - startY;
                startY = data.position.y;
                // Moving down scrolls toward newer entries. With Count 8, top 6 and bot 1, index 2
                // is cut from the bottom and index 7 is put on top, leaving top 5 and bot 0.
                if (direction < 0 && top != maxRow) {
                    textComponent.text = textComponent.text.Remove(textComponent.text.LastIndexOf(textArray[textArray.Count - top]), textArray[textArray.Count - top].Length);
                    textComponent.text = textComponent.text.Insert(0, textArray[textArray.Count - bot]);

                    bot--;
                    top--;
                }
                else if (direction > 0 && bot >= 0 && top != textArray.Count) {
                    top++;
                    bot++;
                    textComponent.text = textComponent.text.Remove(textComponent.text.LastIndexOf(textArray[textArray.Count - bot]), textArray[textArray.Count - bot].Length);
                    textComponent.text = textComponent.text.Insert(textComponent.text.Length, textArray[textArray.Count - top]);
                }
            }
        }
    }

    /// <summary>
    /// Resets the drag state when the drag ends
    /// </summary>
    public void OnEndDrag(PointerEventData data) {
        startY = 0;
        dragging = false;
    }
    Color32 defaultFadeColor = Color.white;
    /// <summary>
    /// Joins the pieces with one space unless the text already ends in a space; an empty last piece
    /// is skipped.
    /// </summary>
    public void AddText(List<CombatLogText> text) {
        if (text == null || text.Count == 0) return;
        CheckLogLenght();

        string longString = currentTime;
        for (int i = 0; i < text.Count; i++) {
            if (i + 1 >= text.Count) { // if on the last element
                if (text[i].text != string.Empty) {
					if( longString[longString.Length -1] == ' ') {
						longString += text[i];
					} else {
						longString += " " + text[i];
					}
                }
            }
            else {
				if( longString[longString.Length -1] == ' ') {
					longString += text[i];
				} else {
					longString += " " + text[i];
				}
            }
        }

		// The string includes the timestamp to the second, so only repeats within the same clock
		// second are ignored.
		if(previousText == longString) {
			if((DateTime.Now - previousTime).TotalSeconds < 3) {
				return;
			}
		}
		previousTime = DateTime.Now;
		previousText = longString;

        textArray.Add(longString);

        // At the newest window the entry goes on top. Once more than maxRow entries exist,
        // everything from the last timestamp tag onward (the oldest shown entry) is cut.
        if (bot == 0 && top == maxRow) {
            textComponent.text = textComponent.text.Insert(0, textArray[textArray.Count -1]);
            if (textArray.Count > maxRow) {
                string tempString = "<color=#" + timeStampColor.r.ToString("X2") + timeStampColor.g.ToString("X2") + timeStampColor.b.ToString("X2") + ">";
                textComponent.text = textComponent.text.Remove(textComponent.text.LastIndexOf(tempString));
            }
        }
        else {
            // When scrolled back, the text stays unchanged, and the offsets grow by one so the
            // same entries stay in view after the list grows.
            top++;
            bot++;
        }
        // Blinking only starts while the log is hidden and the object is active, since
        // StartCoroutine needs an active object.
        if (!isRevealed)
            if (gameObject.activeSelf) StartCoroutine(Blink());
    }

    /// <summary>
    /// Same windowing as the list overload, but without the duplicate check, and it always puts one
    /// space after the timestamp.
    /// </summary>
    public void AddText(CombatLogText text) {

        CheckLogLenght();

        textArray.Add(currentTime + " " + text);

        if (bot == 0 && top == maxRow) {
            textComponent.text = textComponent.text.Insert(0, textArray[textArray.Count - 1]);

            if (textArray.Count > maxRow) {
                string tempString = "<color=#" + timeStampColor.r.ToString("X2") + timeStampColor.g.ToString("X2") + timeStampColor.b.ToString("X2") + ">";
                textComponent.text = textComponent.text.Remove(textComponent.text.LastIndexOf(tempString));
            }
        }
        else {
            top++;
            bot++;
        }
        if (!isRevealed)
            if (gameObject.activeSelf) StartCoroutine(Blink());
    }
    /// <summary>
    /// Wheel scrolling needs the pointer over the log and more than maxRow entries. A positive axis
    /// moves toward newer entries and a negative one toward older entries, with the same index
    /// steps as Drag.
    /// </summary>
    void Update() {
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && !Global.gamePaused && mouseOn && textArray.Count > maxRow) {
            if (Input.GetAxis("Mouse ScrollWheel") > 0 && top != maxRow) {
                textComponent.text = textComponent.text.Remove(textComponent.text.LastIndexOf(textArray[textArray.Count - top]), textArray[textArray.Count - top].Length);
                textComponent.text = textComponent.text.Insert(0, textArray[textArray.Count - bot]);

                bot--;
                top--;
            }
            else if (Input.GetAxis("Mouse ScrollWheel") < 0 && top != textArray.Count) {
                top++;
                bot++;
                textComponent.text = textComponent.text.Remove(textComponent.text.LastIndexOf(textArray[textArray.Count - bot]), textArray[textArray.Count - bot].Length);
                textComponent.text = textComponent.text.Insert(textComponent.text.Length, textArray[textArray.Count - top]);
            }
        }
    }

    /// <summary>
    /// Builds a plain summary line, pushes the older two lines down one slot and restarts their
    /// fades.
    /// </summary>
    public void AddFloatingText(List<CombatLogText> text) {
        CheckLogLenght();

        string tempString = string.Empty;

        for (int i = 0; i < text.Count; i++) {
			
            if (i + 1 >= text.Count) { // if on the last element
                // The last piece is added without a space unless it ends in "." or "!", in which
                // case it gets a leading space.
                if (!text[i].text.EndsWith(".") && !text[i].text.EndsWith("!")) {
                    tempString += text[i].text;
                }
                else {
                    if (text[i].text != string.Empty) {
                        tempString += " " + text[i].text;
                    }
                }
            }
            else {
                tempString += " " + text[i].text;
            }
        }

        // Running fades are cancelled first, so the colors copied below keep the alpha they had
        // reached.
        LeanTween.cancel(floatingText[0].gameObject);
        LeanTween.cancel(floatingText[1].gameObject);
        LeanTween.cancel(floatingText[2].gameObject);

        floatingText[2].text = floatingText[1].text;
        floatingText[2].color = new Color(floatingText[1].color.r, floatingText[1].color.g, floatingText[1].color.b, floatingText[1].color.a);

        floatingText[1].text = floatingText[0].text;
        floatingText[1].color = new Color(floatingText[0].color.r, floatingText[0].color.g, floatingText[0].color.b, floatingText[0].color.a);

        // The newest line starts fully opaque white.
        floatingText[0].text = tempString.RemoveColor();
        floatingText[0].color = defaultFadeColor;

        StartCoroutine(FadeAway());
    }
    float fadeTime = 3;
    /// <summary>
    /// Each fade lasts alpha times fadeTime: a fresh line takes 3 s, and a shifted line at alpha
    /// 0.5 takes 1.5 s.
    /// </summary>
    IEnumerator FadeAway() {
        
        LeanTween.textAlpha(floatingText[2].rectTransform, 0f, floatingText[2].color.a * fadeTime);
        LeanTween.textAlpha(floatingText[1].rectTransform, 0f, floatingText[1].color.a * fadeTime);
        LeanTween.textAlpha(floatingText[0].rectTransform, 0f, floatingText[0].color.a * fadeTime);
        
        
        yield return null;
       
    }
    Button bookButton;
    Color bookColor;

    #region Blink
    /// <summary>
    /// Runs one frame at a time: it sets the color, waits a frame, then starts itself again until
    /// the log is revealed or no button is cached.
    /// </summary>
    IEnumerator Blink() {
        if (!isRevealed && bookButton != null) {
            // PingPong over one unit makes the factor swing 0 to 1 and back every 2 seconds,
            // between bookColor and yellow.
            bookButton.image.color = Color.Lerp(bookColor, Color.yellow, Mathf.PingPong(Time.time, 1));
            yield return null;
            StartCoroutine(Blink());
        } else {
            StopCoroutine(Blink());
        }
    }
    #endregion Blink

    /// <summary>
    /// Past 15000 characters, the three bottom entries are cut by removing from the last timestamp
    /// tag three times; textArray keeps them.
    /// </summary>
    private void CheckLogLenght() {
        if (textComponent.text.Length > 15000) {
            string tempString = "<color=#" + timeStampColor.r.ToString("X2") + timeStampColor.g.ToString("X2") + timeStampColor.b.ToString("X2") + ">";
            for(int i = 0; i < 3; i++) {
                textComponent.text = textComponent.text.Remove(textComponent.text.LastIndexOf(tempString));
            }
        }
    }


    // Get color between elements
    public Color32 GetElementColor(ElementType elementType) {
        // Any element without a case gets white.
        switch (elementType) {
            case ElementType.Physical:
                return physicalColor;
            case ElementType.Air:
                return airColor;
            case ElementType.Nature:
                return natureColor;
            case ElementType.Fire:
                return fireColor;
            case ElementType.Void:
                return voidColor;
            case ElementType.Water:
                return waterColor;
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Empties the displayed text only; textArray and the scroll offsets are kept.
    /// </summary>
    public void ClearLog() {
        textComponent.text = string.Empty;
        StopCoroutine(Blink());
        bookButton.image.color = bookColor;
    }
}
/// <summary>
/// One colored piece of a log line, whose ToString returns the rich-text form, so string
/// concatenation inserts the color tags.
/// </summary>
public struct CombatLogText {
    public string text;
    public Color32 textColor;
    public string coloredText;

    public CombatLogText(string text) {
        textColor = Color.white;
        this.text = text;
        coloredText = text;
        // The first assignment is replaced at once by the tagged form, for example
        // "<color=#FFFFFF>hit</color>" for white text.
        coloredText = ColorToHex(textColor, this.text);
    }

    public CombatLogText(string text, Color32 textColor) {
        this.textColor = textColor;
        this.text = text;
        coloredText = text;
        coloredText = ColorToHex(this.textColor, this.text);
    }

    private string ColorToHex(Color32 color, string text) {
        return "<color=#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + ">" + text + "</color>";
    }

    /// <summary>
    /// Needed after changing text or textColor directly, because coloredText is only built in the
    /// constructors and here.
    /// </summary>
    public void RecalculateText() {
        coloredText = ColorToHex(textColor, text);
    }

    public override string ToString() {
        return coloredText;
    }
}
