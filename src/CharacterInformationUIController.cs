/*
 * Drives a character information window: a persistent singleton that finds its child UI objects by
 * exact name in Awake, wires pointer events to them and then hides itself. ShowInformationWindow
 * acts only in the scene named Tavern and only when canShowCharacterInformationUI is set. It
 * positions the panel, fills it through SetData and plays an opening animation. A two-state rename
 * flow toggles on isActiveEdit: the edit or checkmark button (or Return) enters editing, a second
 * press commits the typed name to Global.player and the save data, and a click outside or Escape
 * cancels. SetData caches the localized type name in characterNameTemp so the commit step can
 * rebuild the title.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CharacterInformationUIController : MonoBehaviour
{
    /// <summary>
    /// Backing store for the singleton, set by Awake or, if accessed before that, by a scene search
    /// in the getter.
    /// </summary>
    private static CharacterInformationUIController _instance;

    /// <summary>
    /// Returns the recorded instance, or searches the loaded scene for one and marks its object as
    /// persistent across scene loads.
    /// </summary>
    public static CharacterInformationUIController inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CharacterInformationUIController>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private GameObject background;
    private GameObject xpCircle;
    private GameObject characterInformationEditUIButton;
    private GameObject characterInformationCheckmarkUIButton;
    private GameObject detectOutOfButtonClick;
    private GameObject inputFieldObj;
    private GameObject characterName;
    private GameObject inputAndNameBase;
    private GameObject characterInformationUIButtonImage;

    private RectTransform backgroundRect;
    private RectTransform xpCircleRect;

    private Image characterInformationUIAvatar;
    private Image characterInformationUIXPCircle;

    private InputField inputField;

    private Text characterNameText;
    private Text aboutCharacter;
    private Text characterInformationUILevelText;

    /// <summary>
    /// Pixel gaps added to half the panel size when the panel is anchored in ShowInformationWindow.
    /// </summary>
    private int positionXOffset = 50;
    private int positionYOffset = 30;

    /// <summary>
    /// Half-extents recomputed each time the window opens; see ShowInformationWindow for a worked
    /// example.
    /// </summary>
    private float sizeX;
    private float sizeY;

    /// <summary>
    /// True while the name input is shown; ButtonPressEvent flips it, and PressOutOfButton and
    /// ShowInformationWindow clear it.
    /// </summary>
    [HideInInspector]
    public bool isActiveEdit;
    /// <summary>
    /// Gate for ShowInformationWindow; nothing in this class sets it, so it stays false until other
    /// code enables it.
    /// </summary>
    [HideInInspector]
    public bool canShowCharacterInformationUI;

    /// <summary>
    /// Localized character type name cached by SetData so the rename commit can rebuild the
    /// displayed title without the Player object.
    /// </summary>
    private string characterNameTemp = string.Empty;

    /// <summary>
    /// Local scale of the first child, captured in Awake and passed to the opening animation as its
    /// target size.
    /// </summary>
    private Vector3 defaultSize;

    /// <summary>
    /// The first instance is kept alive across scene loads, and any later object carrying this
    /// component is destroyed.
    /// </summary>
    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (this != _instance)
            {
                Destroy(this.gameObject);
            }
        }

        var go = transform.gameObject;
        // GetComponentsInChildren includes this object itself and, by default, only active
        // children; each branch below binds one named child, and if a name occurs twice the last
        // match overwrites the earlier one.
        var allChilds = go.GetComponentsInChildren<Transform>();

        for (var i = 0; i < allChilds.Length; i++)
        {
            if (allChilds[i].name == "Background")
            {
                background = allChilds[i].gameObject;
                backgroundRect = background.GetComponent<RectTransform>();
            }
            else
            if (allChilds[i].name == "CharacterInformationEditUIButton")
            {
                characterInformationEditUIButton = allChilds[i].gameObject;

                // The child must already carry an EventTrigger; three entries are appended to it:
                // PointerUp toggles edit mode and plays a click sound, while PointerEnter and
                // PointerExit scale the button image up and back.
                var trigger = characterInformationEditUIButton.GetComponent<EventTrigger>();
                var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };

                entry.callback.AddListener((eventData) => { ButtonPressEvent(); Global.uiSound.ButtonClick(); });

                trigger.triggers.Add(entry);

                trigger =  characterInformationEditUIButton.GetComponent<EventTrigger>();
                entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };

                entry.callback.AddListener((eventData) => { EditButtonOverAnimation(); });

                trigger.triggers.Add(entry);

                trigger = characterInformationEditUIButton.GetComponent<EventTrigger>();
                entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
                entry.callback.AddListener((eventData) => { EditButtonOverExitAnimation(); });

                trigger.triggers.Add(entry);
            }
            else
            if (allChilds[i].name == "CharacterInformationCheckmarkUIButton")
            {
                // The checkmark shares the edit button's handler, so pressing it toggles
                // isActiveEdit rather than only saving.
                characterInformationCheckmarkUIButton = allChilds[i].gameObject;

                var trigger = characterInformationCheckmarkUIButton.GetComponent<EventTrigger>();
                var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };

                entry.callback.AddListener((eventData) => { ButtonPressEvent(); Global.uiSound.ButtonClick(); });

                trigger.triggers.Add(entry);
            }
            else
            if (allChilds[i].name == "DetectOutOfButtonClick")
            {
                // Click catcher for presses outside the buttons; it is active only in edit mode
                // (SetReadyToSaveName), and releasing on it cancels the edit.
                detectOutOfButtonClick = allChilds[i].gameObject;

                var trigger = detectOutOfButtonClick.GetComponent<EventTrigger>();
                var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };

                entry.callback.AddListener((eventData) => { PressOutOfButton(); });

                trigger.triggers.Add(entry);
            }
            else
            if (allChilds[i].name == "CharacterName")
            {
                characterName = allChilds[i].gameObject;
                characterNameText = characterName.GetComponent<Text>();
            }
            else
            if (allChilds[i].name == "InputField")
            {
                inputFieldObj = allChilds[i].gameObject;
                inputField = inputFieldObj.GetComponent<InputField>();
            }
            else
            if (allChilds[i].name == "InputAndNameBase")
            {
                inputAndNameBase = allChilds[i].gameObject;
                // The Canvas is switched on here, while the object's visibility is later
                // controlled with SetActive.
                inputAndNameBase.GetComponent<Canvas>().enabled = true;
            }
            else
            if (allChilds[i].name == "AboutCharacter")
            {
                aboutCharacter = allChilds[i].gameObject.GetComponent<Text>();
            }
            else
            if (allChilds[i].name == "CharacterInformationUIEditButtonImage")
            {
                characterInformationUIButtonImage = allChilds[i].gameObject;
            }
            else
            if (allChilds[i].name == "CharacterInformationUIAvatar")
            {
                characterInformationUIAvatar = allChilds[i].gameObject.GetComponent<Image>();
            }
            else
            if (allChilds[i].name == "CharacterInformationUILevelText")
            {
                characterInformationUILevelText = allChilds[i].gameObject.GetComponent<Text>();
            }
            else
            if (allChilds[i].name == "CharacterInformationUIXPCircle")
            {
                xpCircle = allChilds[i].gameObject;
                xpCircleRect = xpCircle.GetComponent<RectTransform>();
                characterInformationUIXPCircle = xpCircle.GetComponent<Image>();
            }
        }

        // Child 0 is taken as the animated panel; its startup scale is the size
        // OpenWindowAnimation is given every time the window opens.
        defaultSize = gameObject.transform.GetChild(0).gameObject.transform.localScale;

        // The object is deactivated immediately after setup, so the window starts hidden; the root
        // Canvas is then enabled so the window renders once it is shown.
        HideInformationWindow();
        transform.gameObject.GetComponent<Canvas>().enabled = true;
    }

    /// <summary>
    /// Shortcuts apply only in edit mode: Return commits like a second button press and Escape
    /// cancels like an outside click; the returns ensure only one action runs per frame.
    /// </summary>
    public void Update()
    {
        if (isActiveEdit && Input.GetKeyDown(KeyCode.Return))
        {
            ButtonPressEvent();

            return;
        }

        if (isActiveEdit && Input.GetKeyDown(KeyCode.Escape))
        {
            PressOutOfButton();

            return;
        }
    }

    /// <summary>
    /// Display mode: shows the name text and hides both the input and the outside-click catcher.
    /// </summary>
    void SetReadyToEditName()
    {
        detectOutOfButtonClick.SetActive(false);
        inputAndNameBase.SetActive(false);
        characterName.SetActive(true);
    }

    /// <summary>
    /// Edit mode, the exact inverse of SetReadyToEditName.
    /// </summary>
    void SetReadyToSaveName()
    {
        detectOutOfButtonClick.SetActive(true);
        inputAndNameBase.SetActive(true);
        characterName.SetActive(false);
    }

    /// <summary>
    /// Cancelling first stops any running tween on the image so enter and exit tweens cannot
    /// overlap; the image then scales to 1.5 over 0.15 seconds.
    /// </summary>
    void EditButtonOverAnimation()
    {
        LeanTween.cancel(characterInformationUIButtonImage);
        LeanTween.scale(characterInformationUIButtonImage, new Vector2(1.5f, 1.5f), 0.15f);
    }

    void EditButtonOverExitAnimation()
    {
        LeanTween.cancel(characterInformationUIButtonImage);
        LeanTween.scale(characterInformationUIButtonImage, new Vector2(1f, 1f), 0.15f);
    }

    /// <summary>
    /// Deactivating the whole object also stops Update, so the Return and Escape shortcuts do
    /// nothing while the window is hidden.
    /// </summary>
    public void HideInformationWindow()
    {
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Outside the Tavern scene, or while the gate flag is false, the call does nothing and the
    /// window keeps its current state.
    /// </summary>
    public void ShowInformationWindow(Player selectedCharacter)
    {
        if (SceneManager.GetActiveScene().name == "Tavern")
        {
            if (canShowCharacterInformationUI)
            {
                // Example: a 400x300 background with a 60-high XP circle gives sizeX 200 and sizeY
                // 150+30=180, so the anchored position becomes (250, -210), which is half the
                // panel size plus the 50 and 30 gaps.
                sizeX = backgroundRect.sizeDelta.x / 2;
                sizeY = backgroundRect.sizeDelta.y / 2 + xpCircleRect.sizeDelta.y / 2;

                backgroundRect.anchoredPosition = new Vector2(sizeX + positionXOffset, -sizeY - positionYOffset);

                SetData(selectedCharacter);
                
                // The window always opens in display mode; an edit left open is discarded and its
                // typed text cleared.
                inputAndNameBase.SetActive(false);
                detectOutOfButtonClick.SetActive(false);

                if (isActiveEdit)
                {
                    inputField.text = string.Empty;

                    isActiveEdit = false;

                    SetReadyToEditName();
                }

                transform.gameObject.SetActive(true);
                // The opening animation runs on child 0 toward the scale captured in Awake.
                gameObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);
            }
        }
    }

    /// <summary>
    /// Localized strings are keyed by the character type's enum name, with the suffix "
    /// Description" for the about text and " ActionBar" for the avatar sprite key.
    /// </summary>
    void SetData(Player selectedCharacter)
    {
        characterNameTemp = I2.Loc.ScriptLocalization.Get(selectedCharacter.type.ToString());

        // The custom name comes from Global.player, not from selectedCharacter; for example, name
        // "Red" with type text "Archer" shows "Red, THE Archer" in English (United States) and
        // "Red, Archer" otherwise, and a null or empty name shows only "Archer".
        if (Global.player.selectedName != null && Global.player.selectedName != string.Empty)
        {
            if (I2.Loc.LocalizationManager.CurrentLanguage == "English (United States)")
                characterNameText.text = Global.player.selectedName + ", THE " + characterNameTemp;
            else 
                characterNameText.text = Global.player.selectedName + ", " + characterNameTemp;
        }
        else
            characterNameText.text = I2.Loc.ScriptLocalization.Get(selectedCharacter.type.ToString());

        // GetExperiencePercent is treated as a 0–100 value; for example, 45 gives a fillAmount of
        // 0.45.
        characterInformationUIXPCircle.fillAmount = selectedCharacter.GetExperiencePercent() / 100f;
        characterInformationUIAvatar.sprite = ResourceManager.GetObject<Sprite>(selectedCharacter.type.ToString() + " ActionBar");
        characterInformationUILevelText.text = selectedCharacter.level.ToString();

        aboutCharacter.text = I2.Loc.ScriptLocalization.Get(selectedCharacter.type.ToString() + " Description");
    }

    /// <summary>
    /// Toggles between entering edit mode and committing it; both the buttons and the Return key
    /// route here.
    /// </summary>
    void ButtonPressEvent()
    {
        if (isActiveEdit == false)
        {
            isActiveEdit = true;

            SetReadyToSaveName();

            // The field is prefilled with the current custom name so that editing starts from it.
            if (Global.player.selectedName != null)
                inputField.text = Global.player.selectedName;
            else
                inputField.text = string.Empty;

            // Select moves focus to the field so typing goes into it immediately.
            inputField.Select();
        }
        else
        {
            isActiveEdit = false;

            SetReadyToEditName();

            // An empty entry only leaves edit mode; the old name stays and nothing is saved.
            if (inputField.text != string.Empty)
            {
                if (I2.Loc.LocalizationManager.CurrentLanguage == "English (United States)")
                    characterNameText.text = inputField.text + ", THE " + characterNameTemp;
                else
                    characterNameText.text = inputField.text + ", " + characterNameTemp;
                
                Global.player.selectedName = inputField.text;
                inputField.text = string.Empty;

                // Finds the first save entry whose characterEnum matches Global.player.type,
                // overwrites it with a fresh SaveCharacter snapshot and calls SaveGame(0f); if no
                // entry matches, the new name exists in memory only.
                for (var i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
                {
                    if (SaveManager.inst.initialSave.players[i].characterEnum == Global.player.type)
                    {
                        SaveManager.inst.initialSave.players[i] = Global.player.SaveCharacter();

                        SaveManager.inst.SaveGame(0f);
                        break;
                    }
                }
            }
        }

        // Resets the button image to normal scale, because a pointer-enter scale-up may still be
        // applied when the button is pressed.
        LeanTween.cancel(characterInformationUIButtonImage);
        LeanTween.scale(characterInformationUIButtonImage, new Vector2(1f, 1f), 0.15f);
    }

    /// <summary>
    /// Cancels editing: the typed text is dropped and edit mode ends, while the shown name and the
    /// saved data stay unchanged.
    /// </summary>
    void PressOutOfButton()
    {
        inputField.text = string.Empty;

        isActiveEdit = false;

        SetReadyToEditName();
    }
}
