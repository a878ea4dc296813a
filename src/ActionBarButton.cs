/*
 * Manages one action-bar slot GameObject. It sends the slot's pointer and drag events to
 * ActionBar.inst and keeps what the slot holds, a skill or a potion, in step with its sprites and
 * its vertical tween position. Assigning skill or potion swaps the icon and resets the state.
 * Assigning buttonState moves the slot with LeanTween between the rest and hover positions and
 * sets the empty or lock sprites. Assigning isSelected either creates the skill's action at once
 * or toggles the cover sprite and deselects the other slots. Child Image references are found by
 * child name on first use and cached, and most members read Global.player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ActionBarButton {
    /// <summary>
    /// Backing flag for isSelected; only the selection branch of that setter sets it true.
    /// </summary>
    bool _isSelected;
    public GameObject buttonObj;
    ButtonState _buttonState;
    public readonly float buttonSelectPosition = -4.0f;
    /// <summary>
    /// Duration passed to every moveLocalY tween on this slot.
    /// </summary>
    public static readonly float buttonMoveSpeed = .2f;
    /// <summary>
    /// Local Y the slot is raised to while in the MouseOver state.
    /// </summary>
    public static readonly float buttonMouseOverPosition = .6f;
    /// <summary>
    /// Local Y of a slot at rest. It is static and not readonly, so one assignment changes the
    /// target for every slot.
    /// </summary>
    public static float buttonstartPos = -.5f;
    /// <summary>
    /// These Image fields are filled lazily by the lookup properties below and reused afterwards.
    /// </summary>
    Image _buttonImage;
    Image _buttonImageCover;
    Image _buttonImageCoverBase;
    Image _buttonImageCoverTop;
    Image _coverImage;
    /// <summary>
    /// The assigned skill; the skill getter may return the player's own instance with the same name
    /// instead.
    /// </summary>
    BaseSkill _skill;
    Potion _potion;

    public ActionBarButton (GameObject buttonObj) {
        this.buttonObj = buttonObj;
        _skill = null;
        _buttonImage = null;
        _coverImage = null;
        // This goes through the potion setter, so construction already sets the empty potion icon,
        // clears _skill, marks the state Empty and tweens to the rest position; the next lines
        // then override the state to Locked.
        potion = null;
        _isSelected = false;
        _buttonState = ButtonState.Locked;

        var trigger = buttonObj.gameObject.GetComponent<EventTrigger>();
        if (trigger == null) {
            trigger = buttonObj.gameObject.AddComponent<EventTrigger>();
        }
        // A fresh list discards any entries already on an existing EventTrigger, so each of the
        // six handlers below is registered once for this construction.
        trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();

        EventTrigger.Entry entry = new EventTrigger.Entry() {
            eventID = EventTriggerType.PointerDown
        };
        // Each handler captures buttonObj so ActionBar knows which slot fired; the "as" cast gives
        // null if the event data is not pointer data.
        entry.callback.AddListener((eventData) => { ActionBar.inst.MouseDown(buttonObj, eventData as PointerEventData); });
        trigger.triggers.Add(entry);

        entry = new EventTrigger.Entry() {
            eventID = EventTriggerType.PointerEnter
        };
        entry.callback.AddListener((eventData) => { ActionBar.inst.MouseEnter(buttonObj, eventData as PointerEventData); });
        trigger.triggers.Add(entry);

        entry = new EventTrigger.Entry() {
            eventID = EventTriggerType.PointerExit
        };
        entry.callback.AddListener((eventData) => { ActionBar.inst.MouseExit(buttonObj, eventData as PointerEventData); });
        trigger.triggers.Add(entry);

        entry = new EventTrigger.Entry() {
            eventID = EventTriggerType.BeginDrag
        };
        entry.callback.AddListener((eventData) => { ActionBar.inst.OnDragStart(buttonObj); });
        trigger.triggers.Add(entry);

        entry = new EventTrigger.Entry() {
            eventID = EventTriggerType.Drag
        };
        entry.callback.AddListener((eventData) => { ActionBar.inst.OnDrag(); });
        trigger.triggers.Add(entry);

        entry = new EventTrigger.Entry() {
            eventID = EventTriggerType.EndDrag
        };
        entry.callback.AddListener((eventData) => { ActionBar.inst.OnDragEnd(buttonObj, eventData as PointerEventData); });
        trigger.triggers.Add(entry);
    }

    public bool isSelected {
        get {
            return _isSelected;
        } set {
            // Asking to select a skill that passes CheckSkillValidation, on the player's turn with
            // no pending action, creates the action immediately and leaves _isSelected unchanged.
            if (value && skill != null && skill.CheckSkillValidation(Global.player, null) && Global.dungeonController.currentCharacter is Player && Global.player.currentAction == null) {
                skill.CreateAction(Global.player, null);
            } else {
                // Deselect path. It runs when the slot is selected, or when its cover is not the
                // hover sprite matching the skill's gold or normal kind. So a slot still showing
                // "Card selected hover" is reset even if value is true.
                if (isSelected || (coverImage.sprite.name != "Card hover" && skill != null && !skill.isGoldSkill) || (skill != null && skill.isGoldSkill && coverImage.sprite.name != "Card hover gold")) {
                    _isSelected = false;
                    if (skill != null && skill.isGoldSkill && coverImage.sprite.name != "Card hover gold") {
                        coverImage.sprite = ResourceManager.GetObject<Sprite>("Card hover gold");
                    } else if (skill != null && !skill.isGoldSkill && coverImage.sprite.name != "Card hover") {
                        coverImage.sprite = ResourceManager.GetObject<Sprite>("Card hover");
                    }
                    // In combat, the enemy highlight is rebuilt unless the monster-range highlight
                    // is active.
                    if (Global.player.inCombat && !Global.isHighlightMonsterRange) {
                        Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearEnemyHighlight(false);
                        Global.player.gameObject.GetComponentInChildren<PathHighlight>().EnemyHighlight();
                    }
                } else if (value && skill != null && potion == null && skill.CheckSkillRequerments(Global.player, null, true) && Global.dungeonController.currentCharacter is Player && Global.player.currentAction == null) {
                    LeanTween.cancel(buttonObj);
                    LeanTween.moveLocalY(buttonObj, buttonstartPos, buttonMoveSpeed);
                    // Matching uses Equals, which compares skills, so any slot holding the same
                    // skill instance gets the selected cover. Other selected slots are cleared
                    // through their own setter, which takes the deselect path.
                    for (int i = 0; i < ActionBar.inst.skillButtons.Length; ++i) {
                        if (ActionBar.inst.skillButtons[i].Equals(this)) {
                            coverImage.sprite = ResourceManager.GetObject<Sprite>("Card selected hover");
                        } else if (ActionBar.inst.skillButtons[i].isSelected) {
                            ActionBar.inst.skillButtons[i].isSelected = false;
                        }
                    }
                    _isSelected = true;
                    if (Global.player.inCombat && !Global.isHighlightMonsterRange) {
                        Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearEnemyHighlight(false);
                        Global.player.gameObject.GetComponentInChildren<PathHighlight>().EnemyHighlight();
                    }
                }
            }
            // textPrinted is cleared on every assignment, whichever branch ran.
            if (skill != null) {
                skill.textPrinted = false;
            }
        }
    }

    public ButtonState buttonState {
        get {
            return _buttonState;
        } set {
            switch (value) {
                case ButtonState.Default:
                    // Default is accepted only from MouseOver, and only when the slot has no skill
                    // or its cooldown is 0. Otherwise nothing changes, so a slot on cooldown stays
                    // raised in MouseOver.
                    if (_buttonState == ButtonState.MouseOver) {
                        if (skill == null || (skill != null && skill.currentCooldown == 0)) {
                            LeanTween.cancel(buttonObj);
                            LeanTween.moveLocalY(buttonObj, buttonstartPos, buttonMoveSpeed);
                            _buttonState = value;
                        }
                    }
                    break;

                // Empty is always accepted and shows the "EmptySkill" sprite.
                case ButtonState.Empty:
                    _buttonState = value;
                    buttonImage.sprite = ResourceManager.GetObject<Sprite>("EmptySkill");
                    LeanTween.cancel(buttonObj);
                    LeanTween.moveLocalY(buttonObj, buttonstartPos, buttonMoveSpeed);
                    break;

                case ButtonState.MouseOver:
                    // Inside this case value is always MouseOver, so the test always passes and
                    // hover is entered from any state, Locked and Empty included.
                    if (value == ButtonState.MouseOver || _buttonState == ButtonState.Default) {
                        LeanTween.cancel(buttonObj);
                        LeanTween.moveLocalY(buttonObj, buttonMouseOverPosition, buttonMoveSpeed);
                        _buttonState = value;
                    }
                    break;

                // Drag requests leave both state and position unchanged.
                case ButtonState.Drag:
                    break;

                case ButtonState.Locked:
                    _buttonState = value;
                    // The loop starts at 1, so slot 0 never gets a lock sprite. Slot i shows "Lock
                    // " + i*5; for example slot 3 shows "Lock 15". Unlike the other cases, the
                    // running tween is not cancelled first.
                    for (int i = 1; i < ActionBar.inst.skillButtons.Length; ++i) {
                        if (ActionBar.inst.skillButtons[i] == this) {
                            buttonImage.sprite = ResourceManager.GetObject<Sprite>("Lock " + (i * 5));
                            break;
                        }
                    }
                    LeanTween.moveLocalY(buttonObj, buttonstartPos, buttonMoveSpeed);
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// If no child is named "SkillImage" this returns null, and the search runs again on every
    /// access; the three cover lookups below work the same way.
    /// </summary>
    public Image buttonImage {
        get {
            if (_buttonImage == null) {
                Image[] im = buttonObj.GetComponentsInChildren<Image>();
                for (int i = 0; i < im.Length; ++i) {
                    if (im[i].transform.name == "SkillImage") {
                        _buttonImage = im[i];
                        return _buttonImage;
                    }
                }
            }
            return _buttonImage;
        }
    }

    public Image buttonImageCover {
        get {
            if (_buttonImageCover == null) {
                Image[] im = buttonObj.GetComponentsInChildren<Image>();
                for (int i = 0; i < im.Length; ++i) {
                    if (im[i].transform.name == "SkillImageCover") {
                        _buttonImageCover = im[i];
                        return _buttonImageCover;
                    }
                }
            }
            return _buttonImageCover;
        }
    }

    public Image buttonImageCoverBase {
        get {
            if (_buttonImageCoverBase == null) {
                Image[] im = buttonObj.GetComponentsInChildren<Image>();
                for (int i = 0; i < im.Length; ++i) {
                    if (im[i].transform.name == "SkillImageCoverBase") {
                        _buttonImageCoverBase = im[i];
                        return _buttonImageCoverBase;
                    }
                }
            }
            return _buttonImageCoverBase;
        }
    }

    public Image buttonImageCoverTop {
        get {
            if (_buttonImageCoverTop == null) {
                Image[] im = buttonObj.GetComponentsInChildren<Image>();
                for (int i = 0; i < im.Length; ++i) {
                    if (im[i].transform.name == "SkillImageCoverTop") {
                        _buttonImageCoverTop = im[i];
                        return _buttonImageCoverTop;
                    }
                }
            }
            return _buttonImageCoverTop;
        }
    }

    /// <summary>
    /// The Image on buttonObj itself, whose sprite the selection logic uses as the hover or
    /// selected cover.
    /// </summary>
    public Image coverImage {
        get {
            if (_coverImage == null) {
                _coverImage = buttonObj.GetComponent<Image>();
            }
            return _coverImage;
        }
    }

    public BaseSkill skill {
        get {
            // Prefers the player's skill whose name equals the stored one, so the slot reads the
            // player's current instance. It falls back to _skill when the player is FriendlyNCP,
            // has no skills array, or no name matches.
            if (Global.player.type != CharactersEnums.FriendlyNCP && Global.player.skills != null) {
                for (int i = 0; i < Global.player.skills.Length; ++i) {
                    if (_skill != null && Global.player.skills[i] != null && Global.player.skills[i].name == _skill.name) {
                        return Global.player.skills[i];
                    }
                }
            }
            return _skill;
        }
        set {
            _skill = value;
            if (_skill == null) {
                // Clearing the skill leaves a Locked slot untouched. Otherwise "Card hover" is set
                // and then replaced at once by "EmptySkill" through the Empty state.
                if (buttonState != ButtonState.Locked) {
                    buttonImage.sprite = ResourceManager.GetObject<Sprite>("Card hover");
                    buttonState = ButtonState.Empty;
                }
            } else {
                // If the icon lookup throws, the generic "Card hover" sprite is used instead.
                try {
                    buttonImage.sprite = ResourceManager.GetObject<Sprite>(_skill.iconName);
                } catch (System.Exception) {
                    buttonImage.sprite = ResourceManager.GetObject<Sprite>("Card hover");
                }
                // This writes the backing field, so no tween runs and even a Locked slot becomes
                // Default.
                _buttonState = ButtonState.Default;
            }
        }
    }

    public Potion potion {
        get {
            return _potion;
        } set {
            _potion = value;

            // A null potion shows the empty potion icon and clears _skill directly. Because the
            // setter is bypassed, the lock check does not apply and the state becomes Empty.
            if (_potion == null) {
                buttonImage.sprite = ResourceManager.GetObject<Sprite>("EmptyPotionIcon ActionBar");
                _buttonState = ButtonState.Empty;
                _skill = null;
                LeanTween.cancel(buttonObj);
                LeanTween.moveLocalY(buttonObj, buttonstartPos, buttonMoveSpeed);
            } else {
                try {
                    buttonImage.sprite = ResourceManager.GetObject<Sprite>(_potion.iconName);
                } catch (System.Exception) {
                    buttonImage.sprite = ResourceManager.GetObject<Sprite>("Card hover");
                }
                // The slot's skill becomes the potion's consume skill, or a new ConsumeSkill built
                // from the potion if it has none.
                _skill = value.consumeSkill == null ? new ConsumeSkill(_potion) : value.consumeSkill;
                value.consumeSkill.consumableItem = value;
                // State is reset only when Inventory.inst.updatePotionState is set, and through
                // the setter, which changes it only from MouseOver.
                if (Inventory.inst.updatePotionState) {
                    buttonState = ButtonState.Default;
                }
            }
        }
    }

    /// <summary>
    /// Two slots are equal only when both hold a skill and their skill getters return the same
    /// reference. A slot without a skill is never equal, even to itself, and obj must be an
    /// ActionBarButton.
    /// </summary>
    public override bool Equals(object obj) {
        if (_skill == null || ((ActionBarButton)obj).skill == null)
            return false;
        return skill == ((ActionBarButton)obj).skill;
    }
    public override int GetHashCode() {
        return base.GetHashCode();
    }
}
