/*
 * Runs the in-game action bar as a singleton that survives scene loads. It finds its child widgets
 * by GameObject name on first use and caches them. Awake wires button clicks and hover tooltips,
 * and each frame Update reads keyboard shortcuts to end the turn, open windows, or pick a skill or
 * potion slot. Other game code pushes player state in through the public update methods, which
 * copy values from Global.player into images, shader properties and LeanTween animations. The
 * selection is held as a single current button, and every change to it fires currentButtonChanged.
 * In the Tavern scene the bar becomes a drag-and-drop loadout editor that writes straight into
 * Global.player.skills and potions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Collections;

public class ActionBar : MonoBehaviour
{
	private Image _hpImage;
	BoxCollider[] _colliders;

	/// <summary>
	/// Collects every BoxCollider under the bar once. hideActionBar, OpenActionBar and
	/// CloseActionBar switch these together with the canvases, so a hidden bar also stops taking
	/// clicks.
	/// </summary>
	public BoxCollider[] colliders
	{
		get
		{
			if (_colliders == null)
			{
				_colliders = gameObject.GetComponentsInChildren<BoxCollider>();
			}
			return _colliders;
		}
	}
	
	/// <summary>
	/// Reads and writes the float "_Progress" on the HP image's material. UpdateActionBar and
	/// HealthUpdate feed it health GetPercent() / 100, so a GetPercent of 40 stores 0.4.
	/// </summary>
	public float hpValue
	{
		get
		{
			return hpImage.material.GetFloat("_Progress");
		}
		set
		{
			hpImage.material.SetFloat("_Progress", value);
		}
	}

	private Image _mpImage;
	private Image _avatarImage;

	/// <summary>
	/// Base duration in seconds of the action-circle tweens in UpdateActionCount; some of those
	/// steps use it doubled.
	/// </summary>
	private float circleAnimation = 0.2f;
	
	/// <summary>
	/// Returns the first child Image, in GetComponentsInChildren order, whose GameObject is named
	/// exactly "HPValue", and caches it. If no such child exists the cache stays null, so every
	/// later access repeats the search and returns null.
	/// </summary>
	private Image hpImage
	{
		get
		{
			if(_hpImage == null)
			{
				Image[] images = this.GetComponentsInChildren<Image>();
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name == "HPValue")
					{
						_hpImage = images[i];
						break;
					}
				}
			}
			return _hpImage;
		}
	}

	

	
	
	/// <summary>
	/// Same exact-name lookup for "MPValue". Awake attaches the mana tooltip to it, and ManaUpdate
	/// tweens its "_Progress".
	/// </summary>
	private Image mpImage
	{
		get
		{
			if(_mpImage == null)
			{
				Image[] images = this.GetComponentsInChildren<Image>();
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name == "MPValue")
					{
						_mpImage = images[i];
						break;
					}
				}
			}
			return _mpImage;
		}
	}
	
	
	
	/// <summary>
	/// Exact-name lookup for "AvatarImage". UpdateActionBar sets its sprite from the selected
	/// player name.
	/// </summary>
	private Image avatarImage
	{
		get
		{
			if(_avatarImage == null)
			{
				Image[] images = this.GetComponentsInChildren<Image>();
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name == "AvatarImage")
					{
						_avatarImage = images[i];
						break;
					}
				}
			}
			return _avatarImage;
		}
	}

	public float mpValue
	{
		get
		{
			return mpImage.material.GetFloat("_Progress");
		}
		set
		{
			mpImage.material.SetFloat("_Progress", value);
		}
	}

	private Image _expImage;
	/// <summary>
	/// Gates the Escape key in Update. While it is false, an Escape release only sets it back to
	/// true. While it is true, Escape opens the pause menu unless the inventory is the active
	/// screen.
	/// </summary>
	public bool openMenu = true;

	/// <summary>
	/// Experience bar image. ExperienceUpdate and OnLevelFinishedLoading drive its fillAmount.
	/// </summary>
	private Image expImage
	{
		get
		{
			if(_expImage == null)
			{
				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name == "ExpBar")
					{
						_expImage = images[i];
						break;
					}
				}
			}
			return _expImage;
		}
	}

	private Image _levelUp;
	/// <summary>
	/// Awake hides this badge, and ExperienceUpdate shows it while the character has unspent stat
	/// points.
	/// </summary>
	public Image levelUp
	{
		get
		{
			if(_levelUp == null)
			{
				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name == "LevelUp")
					{
						_levelUp = images[i];
						break;
					}
				}
			}
			return _levelUp;
		}
	}

	private Text _levelText;
	private Text levelText
	{
		get
		{
			if(_levelText == null)
			{
				Text[] texts = this.gameObject.GetComponentsInChildren<Text>();
				for (int i = 0; i < texts.Length; i++)
				{
					if(texts[i].transform.name == "LevelText")
					{
						_levelText = texts[i];
						break;
					}
				}
			}
			return _levelText;
		}
	}

	Button _sandClock;
	/// <summary>
	/// The click listener is added only when the lookup runs and finds the button. A click ends the
	/// turn only while Global.activeScreen is None.
	/// </summary>
	public Button sandClock
	{
		get
		{
			if(_sandClock == null)
			{
				Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
				for (int i = 0; i < buttons.Length; i++)
				{
					if(buttons[i].name == "SandClock")
					{
						_sandClock = buttons[i];
						_sandClock.onClick.AddListener(() => {
							if(Global.activeScreen == ActiveScreenType.None)
							{
								EndTurn();
								Global.uiSound.ButtonClick();
							}
						});
						break;
					}
				}
			}
			return _sandClock;
		}
	}

	private Image[] _lines;
	/// <summary>
	/// Holds all child Images whose names contain "Line". When the player is in combat, lineArray
	/// is switched on before the search, because GetComponentsInChildren without includeInactive
	/// skips inactive objects. UpdateActionCount replaces the array through the setter after it
	/// adds or removes clones.
	/// </summary>
	public Image[] lines
	{
		get
		{
			if(_lines == null)
			{
				if(Global.player.inCombat)
					lineArray.SetActive(true);

				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				List<Image> imageList = new List<Image>();
				for (int i = 0; i < images.Length; i++)
				if(images[i].transform.name.Contains("Line")) {
					imageList.Add(images[i]);
				}
				_lines = imageList.ToArray();
			}
			return _lines;
		}
		set
		{
			_lines = value;
		}
	}

	GameObject _lineArray;
	/// <summary>
	/// Returns the first Transform whose name contains "Array". The search also covers the bar's
	/// own Transform, since GetComponentsInChildren includes the root.
	/// </summary>
	GameObject lineArray
	{
		get
		{
			if(_lineArray == null)
			{
				Transform[] images = this.gameObject.GetComponentsInChildren<Transform>();
				for (int i = 0; i < images.Length; i++)
				if(images[i].name.Contains("Array")) {
					_lineArray = images[i].gameObject;
					break;
				}
			}
			return _lineArray;
		}
	}

	private Image _greenCircle;
	/// <summary>
	/// Uses a substring match like the other Contains-based lookups, so the first child in
	/// hierarchy order whose name includes "GreenCircle" wins. UpdateActionCount tweens its
	/// fillAmount.
	/// </summary>
	private Image greenCircle
	{
		get
		{
			if(_greenCircle == null)
			{
				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				for (int i = 0; i < images.Length; i++)
				if(images[i].transform.name.Contains("GreenCircle")) {
					_greenCircle = images[i];
					break;
				}
			}
			return _greenCircle;
		}
	}

	private Image _orangeCircle;
	/// <summary>
	/// Same substring lookup for "OrangeCircle". Its fill is tweened together with greenCircle.
	/// </summary>
	private Image orangeCircle
	{
		get
		{
			if(_orangeCircle == null)
			{
				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				for (int i = 0; i < images.Length; i++)
				if(images[i].transform.name.Contains("OrangeCircle")) {
					_orangeCircle = images[i];
					break;
				}
			}
			return _orangeCircle;
		}
	}

	private GraphicRaycaster _rayCaster;
	private GraphicRaycaster rayCaster
	{
		get
		{
			if(_rayCaster == null)
			{
				_rayCaster = gameObject.GetComponent<GraphicRaycaster>();
			}
			return _rayCaster;
		}
	}

	private static ActionBar _instance;

	/// <summary>
	/// Finds the scene's ActionBar lazily if Awake has not registered one yet, and keeps it across
	/// scene loads the same way Awake does.
	/// </summary>
	static public ActionBar inst
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<ActionBar>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	ActionBarButton[] _skillButtons;
	/// <summary>
	/// Wraps each child Image whose name contains "SkillButton" in a new ActionBarButton, in
	/// hierarchy order. That order is the slot index: slot i shows Global.player.skills[i] in
	/// UpdateActionBar and answers to number key i+1 in Update. An empty result is not cached, so
	/// the search repeats until at least one button is found.
	/// </summary>
	public ActionBarButton[] skillButtons
	{
		get
		{
			if(_skillButtons == null || _skillButtons.Length == 0)
			{
				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				List<ActionBarButton> actionBarButtons = new List<ActionBarButton>();
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name.Contains("SkillButton"))
					{
						actionBarButtons.Add(new ActionBarButton(images[i].gameObject));
					}
				}
				_skillButtons = actionBarButtons.ToArray();
			}
			return _skillButtons;
		}
	}
	
	ActionBarButton[] _potionButtons;
	/// <summary>
	/// Built the same way from "PotionButton" children. Index 0 pairs with
	/// Global.player.potions[0], which PotionUpdate fills with health potions, and index 1 with
	/// potions[1], filled with mana potions. The Q and W keys select them.
	/// </summary>
	public ActionBarButton[] potionButtons
	{
		get
		{
			if(_potionButtons == null || _potionButtons.Length == 0)
			{
				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				List<ActionBarButton> actionBarButtons = new List<ActionBarButton>();
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name.Contains("PotionButton"))
					{
						actionBarButtons.Add(new ActionBarButton(images[i].gameObject));
					}
				}
				_potionButtons = actionBarButtons.ToArray();
			}
			return _potionButtons;
		}
	}

	/// <summary>
	/// Builds a new array on every read, skill buttons first and then potion buttons. With N skill
	/// buttons, index N is potion slot 0. StartCooldown and UpdateCooldown take one copy up front
	/// instead of rebuilding it in their loops.
	/// </summary>
	ActionBarButton[] actionBarButtons
	{
		get
		{
			List<ActionBarButton> buttons = new List<ActionBarButton>(skillButtons);
			buttons.AddRange(potionButtons);
			
			return buttons.ToArray();
		}
	}
	
	public delegate void CurrentButtonChanged();
	public CurrentButtonChanged currentButtonChanged = null;
	

	ActionBarButton currentButtonSource = null;
	/// <summary>
	/// Every assignment, even of the same button, invokes currentButtonChanged. When Update
	/// restores the previous button after an empty slot's key, listeners therefore run twice for
	/// one key press.
	/// </summary>
	ActionBarButton _currentButton
	{
		get
		{
			return currentButtonSource;
		}
		set
		{
			currentButtonSource = value;
			if(currentButtonChanged != null)
			{
				currentButtonChanged();
			}
		}
	}
	

	/// <summary>
	/// Read-only public view of the selection. Only this class assigns it, through MouseDown and
	/// the keyboard path in Update.
	/// </summary>
	public ActionBarButton currentButton
	{
		get
		{
			return _currentButton;
		}
	}
	
	Canvas[] _canvas;
	/// <summary>
	/// Returns all Canvas components under the bar in hierarchy order. Awake, OpenActionBar and
	/// CloseActionBar address indices 1 to 4 directly, and drags convert the mouse position through
	/// canvases[0].worldCamera, so at least five canvases must exist.
	/// </summary>
	public Canvas[] canvases
	{
		get
		{
			if(_canvas == null)
			{
				_canvas = gameObject.GetComponentsInChildren<Canvas>();
			}
			return _canvas;
		}
	}

	Canvas _sideButtonCanvas;
	/// <summary>
	/// Returns the first Canvas under the bar's first child transform, the child itself included.
	/// It is shown and hidden separately from canvases 1 to 4.
	/// </summary>
	public Canvas sideButtonCanvas
	{
		get
		{
			if(_sideButtonCanvas == null)
			{
				_sideButtonCanvas = this.transform.GetChild(0).gameObject.GetComponentInChildren<Canvas>();
			}
			return _sideButtonCanvas;
		}
	}
	

	Image[] _buffSlotImages = null;
	/// <summary>
	/// Holds the Images whose names contain "BuffSlot", in hierarchy order. UpdateEffects pairs
	/// index i with buffSlotMasks[i], so the two lists must line up one to one.
	/// </summary>
	Image[] buffSlotImages
	{
		get
		{
			if(_buffSlotImages == null)
			{
				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				List<Image> imageList = new List<Image>(4);
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name.Contains("BuffSlot"))
					{
						imageList.Add(images[i]);
					}
				}
				_buffSlotImages = imageList.ToArray();
			}
			return _buffSlotImages;
		}
	}
	
	Image[] _buffSlotMasks = null;
	Image[] buffSlotMasks
	{
		get
		{
			if(_buffSlotMasks == null)
			{
				Image[] images = this.gameObject.GetComponentsInChildren<Image>();
				List<Image> imageList = new List<Image>(4);
				for (int i = 0; i < images.Length; i++)
				{
					if(images[i].transform.name.Contains("BuffMask"))
					{
						imageList.Add(images[i]);
					}
				}
				_buffSlotMasks = imageList.ToArray();
			}
			return _buffSlotMasks;
		}
	}

	Sprite _inactiveSlot = null;
	/// <summary>
	/// Loads the sprite by name through ResourceManager on first use and keeps it.
	/// </summary>
	Sprite inactiveSlot
	{
		get{ return _inactiveSlot == null ? 
				_inactiveSlot = ResourceManager.GetObject<Sprite>("Buff base transparent") : _inactiveSlot; }
	}
	
	Sprite _activeSlot = null;
	Sprite activeSlot
	{
		get{ return _activeSlot == null ? 
				_activeSlot = ResourceManager.GetObject<Sprite>("Buff base") : _activeSlot; }
	}

	Button _inventory;
	public Button inventory
	{
		get
		{
			if(_inventory == null)
			{
				Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
				for (int i = 0; i < buttons.Length; i++)
				{
					if(buttons[i].transform.name.Contains("CharacterInfo"))
					{
						_inventory = buttons[i];
						break;
					}
				}
			}
			return  _inventory;
		}
	}
	
	Button _achivements;
	public Button achivements
	{
		get
		{
			if(_achivements == null)
			{
				Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
				for (int i = 0; i < buttons.Length; i++)
				{
					if(buttons[i].transform.name.Contains("Achivements"))
					{
						_achivements = buttons[i];
						break;
					}
				}
			}
			return _achivements;
		}
	}
	
	Button _dungeonMap;
	public Button dungeonMap
	{
		get
		{
			if(_dungeonMap == null)
			{
				Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
				for (int i = 0; i < buttons.Length; i++)
				{
					if(buttons[i].transform.name.Contains("DungeonMap"))
					{
						_dungeonMap = buttons[i];
						break;
					}
				}
			}
			return  _dungeonMap;
		}
	}

	Button _pause;
	public Button pause
	{
		get
		{
			if(_pause == null)
			{
				Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
				for (int i = 0; i < buttons.Length; i++)
				{
					if(buttons[i].transform.name.Contains("Pause"))
					{
						_pause = buttons[i];
						break;
					}
				}
			}
			return  _pause;
		}
	}

	GameObject _additionalEffects = null;
	/// <summary>
	/// Exact-name lookup. UpdateEffects uses its first child Image and Text as the "+N" badge for
	/// buffs beyond the four slots.
	/// </summary>
	GameObject additionalEffects
	{
		get
		{
			if(_additionalEffects == null)
			{
				Transform[] transforms = this.gameObject.GetComponentsInChildren<Transform>();
				for (int i = 0; i < transforms.Length; i++)
				{
					if(transforms[i].name == "AdditionalEffects")
					{
						_additionalEffects = transforms[i].gameObject;
						break;
					}
				}
			}
			return _additionalEffects;
		}
	}

	/// <summary>
	/// Awake assigns this from the child named exactly "EndTurn", so it is null until Awake has
	/// run.
	/// </summary>
	[System.NonSerialized]
	public Button endTurnButton;

	Button inventoryBtn;
	Button dungeonMapBtn;
	Button playerBtn;
	Button pauseBtn;
	Button achivementsBtn;

	/// <summary>
	/// Filtered, sorted copy of the player's buffs as UpdateEffects last displayed them.
	/// </summary>
	public List<BuffEffect> buffList;
	bool _hideActionBar;

	/// <summary>
	/// Setting true stores false in _hideActionBar and disables every collider and canvas. Setting
	/// false stores true and enables them. OnLevelFinishedLoading sets it true in the Tavern and
	/// false elsewhere.
	/// </summary>
	public bool hideActionBar
	{
		get
		{
			return _hideActionBar;
		}
		set
		{
			_hideActionBar = !value;
			
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].enabled = _hideActionBar;
			}
			
			for (int i = 0; i < canvases.Length; i++)
			{
				canvases[i].enabled = _hideActionBar;
			}
		}
	}

	/// <summary>
	/// Holds a pending skill-slot shortcut: 1 to 7 for number keys 1 to 7, or 0 for none.
	/// potionButton does the same with 1 or 2 for Q and W. Update applies either one in the frame
	/// it is set and then resets both to 0.
	/// </summary>
	public int keyPressed = 0;
	int potionButton = 0;
	/// <summary>
	/// Other code sets these flags to block the I/C and M shortcuts in Update.
	/// </summary>
	public bool dontOpenInventory = false;
	public bool dontOpenDungeonMap = false;
	public delegate void OnEndTurn();
	public OnEndTurn onEndTurn;

	/// <summary>
	/// While either flag is true, Update returns at once, so no shortcut or pending selection is
	/// processed.
	/// </summary>
	public bool levelCompleteScreen = false;
	public bool sceneTransition = false;

	/// <summary>
	/// Tile that Update refreshed after the last selection change, copied from
	/// Global.isHighlightMonsterRangeCurrentTile.
	/// </summary>
	[HideInInspector]
	public FloorScript overedFloorTileWithMonster;

	/// <summary>
	/// Registers this instance as the persistent singleton and destroys the GameObject of any later
	/// copy. It then hides the level-up badge, caches the footer buttons by exact name, and
	/// attaches EventTrigger entries for hover tooltips. Each trigger's list is replaced with a new
	/// one, so entries already present on those objects are dropped.
	/// </summary>
	void Awake()
	{
		if(_instance == null) {
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else if(this != _instance) {
			Destroy(gameObject);
		}

		levelUp.gameObject.SetActive(false);

		Button[] _buttons = this.gameObject.GetComponentsInChildren<Button>();

		// Buttons are matched by exact GameObject name, and a button that fits no branch gets no
		// handlers. CharacterInfo and OpenInventory both open the inventory window.
		// OpenInventory's experience tooltip is added after this loop.
		for (int i = 0; i < _buttons.Length; i++)
		{
			if(_buttons[i].name == "EndTurn")
				endTurnButton = _buttons[i];
			else if(_buttons[i].name == "CharacterInfo")
			{
				inventoryBtn = _buttons[i];
				inventoryBtn.onClick.AddListener (() => {
					Inventory.inst.OpenWindow();
					Global.uiSound.ButtonClick();
				});
				
				EventTrigger trigger = inventoryBtn.gameObject.GetComponent<EventTrigger>() ?? inventoryBtn.gameObject.AddComponent<EventTrigger>();
				trigger.triggers = new List<EventTrigger.Entry>();
				
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerEnter;
				entry.callback.AddListener ((eventData) => {
					if(Global.activeScreen == ActiveScreenType.None)
						ToolTip.inst.ShowToolTip(string.Format(I2.Loc.ScriptLocalization.Get("Inventory")), inventoryBtn.gameObject, 3, false);
				});
				trigger.triggers.Add(entry);

				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerExit;
				entry.callback.AddListener ((eventData) => {
					ToolTip.inst.HideToolTip();
				});
				trigger.triggers.Add(entry);
			}
			else if(_buttons[i].name == "DungeonMap")
			{
				dungeonMapBtn = _buttons[i];
				dungeonMapBtn.onClick.AddListener (() => {
				DungeonMap.inst.EnableWindow();
				Global.uiSound.ButtonClick();
			}); 
				
				EventTrigger trigger = dungeonMapBtn.gameObject.GetComponent<EventTrigger>() ?? dungeonMapBtn.gameObject.AddComponent<EventTrigger>();
				trigger.triggers = new List<EventTrigger.Entry>();
				
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerEnter;
				entry.callback.AddListener ((eventData) => {
					if(Global.activeScreen == ActiveScreenType.None)
						ToolTip.inst.ShowToolTip(string.Format(I2.Loc.ScriptLocalization.Get("Dungeon Map")), dungeonMapBtn.gameObject, 1, false);
				});
				trigger.triggers.Add(entry);
				
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerExit;
				entry.callback.AddListener ((eventData) => {
					ToolTip.inst.HideToolTip();
				});
				trigger.triggers.Add(entry);
			}
			else if (_buttons[i].name == "OpenInventory") {
				playerBtn = _buttons[i];
				playerBtn.onClick.AddListener (() => {
					Inventory.inst.OpenWindow();
					Global.uiSound.ButtonClick();
				}); 
			}
			else if(_buttons[i].name == "Achivements")
			{
				achivementsBtn = _buttons[i];
				achivementsBtn.onClick.AddListener (() => {
					Global.uiSound.ButtonClick();
				}); 
				
				EventTrigger trigger = achivementsBtn.gameObject.GetComponent<EventTrigger>() ?? achivementsBtn.gameObject.AddComponent<EventTrigger>();
				trigger.triggers = new List<EventTrigger.Entry>();
				
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerEnter;
				entry.callback.AddListener ((eventData) => {
					if(Global.activeScreen == ActiveScreenType.None)
						ToolTip.inst.ShowToolTip(string.Format(I2.Loc.ScriptLocalization.Get("Achievements")), achivementsBtn.gameObject, 1, false);
				});
				trigger.triggers.Add(entry);
				
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerExit;
				entry.callback.AddListener ((eventData) => {
					ToolTip.inst.HideToolTip();
				});
				trigger.triggers.Add(entry);
			}
			
			else if (_buttons [i].name == "Pause") {
				pauseBtn = _buttons[i];
				
				EventTrigger trigger = pauseBtn.gameObject.GetComponent<EventTrigger>() ?? pauseBtn.gameObject.AddComponent<EventTrigger>();
				trigger.triggers = new List<EventTrigger.Entry>();
				
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerEnter;
				entry.callback.AddListener ((eventData) => {
					if(Global.activeScreen == ActiveScreenType.None)
						ToolTip.inst.ShowToolTip(string.Format(I2.Loc.ScriptLocalization.Get("Pause")), pauseBtn.gameObject, 1, false);
				});
				trigger.triggers.Add(entry);
				
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerExit;
				entry.callback.AddListener ((eventData) => {
					ToolTip.inst.HideToolTip();
				});
				trigger.triggers.Add(entry);
			}
		}

		// Each buff slot's hover entry reads the slot index through the per-iteration copy temp,
		// since a lambda capturing i would see the loop's final value. Two PointerExit entries
		// follow, one for each tooltip component.
		for (int i = 0; i < buffSlotImages.Length; i++)
		{
			EventTrigger trigger = buffSlotImages[i].gameObject.GetComponent<EventTrigger>() ?? buffSlotImages[i].gameObject.AddComponent<EventTrigger>();
			trigger.triggers = new List<EventTrigger.Entry>();
			
			EventTrigger.Entry entry = new EventTrigger.Entry();
			int temp = i;
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener ((eventData) => {
				if(buffSlotImages[temp] != null && Global.activeScreen == ActiveScreenType.None)
					Tooltip.inst.ShowTooltip(eventData as PointerEventData, "SkillToolTip", temp);
			});
			trigger.triggers.Add(entry);
			
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerExit;
			entry.callback.AddListener ((eventData) => {
				Tooltip.inst.HideTooltip();
			});
			trigger.triggers.Add(entry);
			
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerExit;
			entry.callback.AddListener ((eventData) => {
				ToolTip.inst.HideToolTip();
			});
			trigger.triggers.Add(entry);
		}

		// The localized "Player has mana or healt" format receives current, max and the localized
		// resource word, and the HP tooltip below reuses it with health values. Values are read
		// when the pointer enters, so the text matches the state at hover time.
		EventTrigger _trigger = mpImage.gameObject.GetComponent<EventTrigger>() ?? mpImage.gameObject.AddComponent<EventTrigger>();
		_trigger.triggers = new List<EventTrigger.Entry>();
		
		EventTrigger.Entry _entry = new EventTrigger.Entry();
		_entry = new EventTrigger.Entry();
		_entry.eventID = EventTriggerType.PointerEnter;
		_entry.callback.AddListener ((eventData) => {
			if(Global.activeScreen == ActiveScreenType.None)
				ToolTip.inst.ShowToolTip(string.Format(I2.Loc.ScriptLocalization.Get("Player has mana or healt"), Global.player.mana.current, Global.player.mana.max,(string.Format(I2.Loc.ScriptLocalization.Get("mana")))),
				                         mpImage.gameObject, 2, false);
		});
		_trigger.triggers.Add(_entry);
		
		_entry = new EventTrigger.Entry();
		_entry.eventID = EventTriggerType.PointerExit;
		_entry.callback.AddListener ((eventData) => {
			ToolTip.inst.HideToolTip();
		});
		_trigger.triggers.Add(_entry);
		
		
		_trigger = hpImage.gameObject.GetComponent<EventTrigger>() ?? hpImage.gameObject.AddComponent<EventTrigger>();
		_trigger.triggers = new List<EventTrigger.Entry>();
		
		_entry = new EventTrigger.Entry();
		_entry = new EventTrigger.Entry();
		_entry.eventID = EventTriggerType.PointerEnter;
		_entry.callback.AddListener ((eventData) => {
			if(Global.activeScreen == ActiveScreenType.None)
				ToolTip.inst.ShowToolTip(string.Format(I2.Loc.ScriptLocalization.Get("Player has mana or healt"), Global.player.health.current, Global.player.health.max,(string.Format(I2.Loc.ScriptLocalization.Get("health")))),
				                         hpImage.gameObject, 2, false);
		});
		_trigger.triggers.Add(_entry);
		
		_entry = new EventTrigger.Entry();
		_entry.eventID = EventTriggerType.PointerExit;
		_entry.callback.AddListener ((eventData) => {
			ToolTip.inst.HideToolTip();
		});
		_trigger.triggers.Add(_entry);
		
		// playerBtn comes from the "OpenInventory" button found in the loop and must exist here.
		// Below level 100 its tooltip shows experience against NextLevel(); from level 100 on it
		// shows the localized MAX text.
		EventTrigger trigger2 = playerBtn.gameObject.GetComponent<EventTrigger>() ?? playerBtn.gameObject.AddComponent<EventTrigger>();
		trigger2.triggers = new List<EventTrigger.Entry>();
		
		EventTrigger.Entry entry2 = new EventTrigger.Entry();
		entry2 = new EventTrigger.Entry();
		entry2.eventID = EventTriggerType.PointerEnter;
		entry2.callback.AddListener ((eventData) => {
			if(Global.activeScreen == ActiveScreenType.None)
			ToolTip.inst.ShowToolTip(Global.player.level < 100 ? string.Format(I2.Loc.ScriptLocalization.Get("ExperienceTooltip"), Global.player.experience.ToString()  + "/" + Global.player.NextLevel()) :
				string.Format(I2.Loc.ScriptLocalization.Get("ExperienceTooltip"), (string.Format(I2.Loc.ScriptLocalization.Get("MAX")))), playerBtn.gameObject, 2, false);
		});
		trigger2.triggers.Add(entry2);
		
		entry2 = new EventTrigger.Entry();
		entry2.eventID = EventTriggerType.PointerExit;
		entry2.callback.AddListener ((eventData) => {
			ToolTip.inst.HideToolTip();
		});
		trigger2.triggers.Add(entry2);

		UpdateActionCount();
		ResourceManager.ResourcesLoad();

		// Saves the resting local position of canvases[1] before CloseActionBar disables the bar.
		// OpenActionBar starts each opening 15 units below this point and tweens back up.
		canvasStartPostion = canvases[1].transform.localPosition;
		CloseActionBar();
	}

	void Update()
	{
		if(SceneManager.GetActiveScene().name == "Tavern" || levelCompleteScreen || sceneTransition)
			return;

		if(!DungeonEventScreen.inst.gameObject.activeSelf && !Monstropedia.inst.isActive)
		{
			// The click sound plays only on the player's combat turn, but EndTurn is called either
			// way and makes its own checks.
			if(Input.GetKeyDown(KeyCode.Space) && !Global.gamePaused)
			{
				if(Global.dungeonController.currentCharacter is Player && Global.player.inCombat && !Global.player.isDying)
				{
					Global.uiSound.ButtonClick();
				}
				EndTurn();
			}
			else if(Input.GetKeyUp(KeyCode.Escape) && !openMenu)
			{
				openMenu = !openMenu;
			}
			else if(!InputBlocker.inst.blockEnable && !Global.gamePaused)
			{
				AssignPressedKey();

				// Opening the inventory also re-arms openMenu, so the next Escape reaches the
				// pause-menu check.
				if((Input.GetKeyUp(KeyCode.I) || Input.GetKeyUp(KeyCode.C)) && !dontOpenInventory && !Inventory.inst.dragging)
				{
					Inventory.inst.OpenWindow();
					if(!openMenu)
						openMenu = !openMenu;
				}
				else if(Input.GetKeyUp(KeyCode.Escape) && openMenu && Global.activeScreen != ActiveScreenType.Inventory)
				{
					PauseMenu.inst.EnableWindow();
				}
				else if(Input.GetKeyUp(KeyCode.M) && !dontOpenDungeonMap)
				{
					DungeonMap.inst.EnableWindow();
					Global.uiSound.ButtonClick();
				}
			}
		}

		// The skill slot wins when both values are set, and keyPressed - 1 indexes skillButtons;
		// for example, key 3 sets keyPressed 3 and makes skillButtons[2] current. Any preview
		// drawn for the earlier skill on the tile under the mouse is destroyed first.
		if(keyPressed > 0 || potionButton > 0)
		{
			FloorScript currentFloor = Global.currentMouseOveredFloorTile;
			if(currentFloor != null && currentFloor.skillPreview != null){
				Destroy(currentFloor.skillPreview);
			}

			ActionBarButton previousCurrButton = _currentButton;
			if(keyPressed > 0)
				_currentButton = skillButtons[keyPressed - 1];
			else
				_currentButton = potionButtons[potionButton - 1];

			if(_currentButton != null)
			{
				if(keyPressed > 0)
				{
					// Pressing the key of an empty skill slot does not select it. The previous
					// button is restored and deselected, or, if there was none, Update returns
					// here.
					if(_currentButton.skill == null)
					{
						_currentButton = previousCurrButton;
						if(_currentButton != null) {
							_currentButton.isSelected = false;
						} else {
							return;
						}
	                }
	                else
					{
	                    _currentButton.isSelected = !_currentButton.isSelected;
					}
				}
				else
				{
					_currentButton.isSelected = !_currentButton.isSelected;
				}

				Global.uiSound.ButtonClick();

				// When a button has just been selected, the first other skill button whose
				// Targeted Quake, Fire Breath or Piercing Attack controller is still alive has
				// that controller reset and destroyed, and the loop stops after one. The test also
				// requires the current button to hold an unlocked skill.
				if(_currentButton.isSelected)
				{
					for (int i = 0; i < skillButtons.Length; i++)
					{
						if((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Targeted Quake"
							&& skillButtons[i].skill.targetedQuakeController != null)
							&& (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							ResetAndDestroyTargetedQuake(skillButtons[i]);
							break;
						}
						else if((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Fire Breath" 
						         && skillButtons[i].skill.fireBreathController != null)
						        && (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							ResetAndDestroyFirebreath(skillButtons[i]);
							break;
						}
						else if((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Piercing Attack" 
						         && skillButtons[i].skill.piercingAttackController != null)
						        && (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							ResetAndDestroyPiercingAttack(skillButtons[i]);
							break;
						}
					}

					// For each room, the first non-interactable entity whose floor tile is
					// highlighted re-runs OnMouseEnter, so the tile redraws for the new selection.
					// The break leaves only the inner loop, so each room refreshes at most one
					// tile.
					for (int a = 0; a < Global.dungeonController.rooms.Count; a++)
					{
						List<NoninteractableEntity> noninteractableEntities = Global.dungeonController.rooms[a].noninteractableEnties;
						for (int i = 0; i < noninteractableEntities.Count; i++)
						{
							FloorScript code = noninteractableEntities[i].gameObject.GetComponentInChildren<FloorScript>();
                            if (code != null && code.floorHighlighted)
                            {
                                code.OnMouseEnter();
								break;
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < skillButtons.Length; i++)
					{
						if((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Targeted Quake" 
							&& skillButtons[i].skill.targetedQuakeController != null)
							&& (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							if(skillButtons[i] != null && skillButtons[i].isSelected)
								skillButtons[i].isSelected = false;
							
							ResetAndDestroyTargetedQuake(skillButtons[i]);
							break;
						}
						else if((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Fire Breath" 
						         && skillButtons[i].skill.fireBreathController != null)
						        && (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							if(skillButtons[i] != null && skillButtons[i].isSelected)
								skillButtons[i].isSelected = false;
							
							ResetAndDestroyFirebreath(skillButtons[i]);
							break;
						}
						else if((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Piercing Attack"
							&& skillButtons[i].skill.piercingAttackController != null)
							&& (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							if(skillButtons[i] != null && skillButtons[i].isSelected)
								skillButtons[i].isSelected = false;
							
							ResetAndDestroyPiercingAttack(skillButtons[i]);
							break;
						}
					}

					// On deselection the highlighted tile is cycled through exit and enter with
					// its cursor flag raised, and the flag is lowered again afterwards.
					for (int a = 0; a < Global.dungeonController.rooms.Count; a++)
					{
						List<NoninteractableEntity> noninteractableEntities = Global.dungeonController.rooms[a].noninteractableEnties;
						for (int i = 0; i < noninteractableEntities.Count; i++)
						{
							FloorScript code = noninteractableEntities[i].gameObject.GetComponentInChildren<FloorScript>();
							if(code != null && code.floorHighlighted)
							{
								code.cursor = true;
								code.OnMouseExit();
								code.OnMouseEnter();
								code.cursor = false;
								break;
							}
						}
					}
				}

				// For a potion button the tooltip is reopened from reloadeventData, the pointer
				// event saved by the last MouseDown, MouseEnter or MouseExit, using the same pivot
				// as MouseDown.
				if (_currentButton.potion != null)
				{
					for (int i = 0; i < skillButtons.Length; i++)
					{
						if ((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Targeted Quake"
						    && skillButtons[i].skill.targetedQuakeController != null)
						    && (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							ResetAndDestroyTargetedQuake(skillButtons[i]);
							break;
						}
						else if ((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Fire Breath"
						         && skillButtons[i].skill.fireBreathController != null)
						        && (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							ResetAndDestroyFirebreath(skillButtons[i]);
							break;
						}
						else if ((skillButtons[i] != null && skillButtons[i].skill != null && skillButtons[i].skill.name == "Piercing Attack"
						         && skillButtons[i].skill.piercingAttackController != null)
						        && (skillButtons[i] != _currentButton && _currentButton.skill != null && _currentButton.buttonState != ButtonState.Locked))
						{
							ResetAndDestroyPiercingAttack(skillButtons[i]);
							break;
						}
					}

					Tooltip.inst.ReloadTooltip(_currentButton.potion, null, reloadeventData, new Vector2(0.5f, -0.25f));
					if(Inventory.inst.isActiveAndEnabled)
					{
						Inventory.inst.UpdateInventory(true,true,true);
					}
				}
				else if (_currentButton.potion == null && _currentButton.skill == null)
				{
					Tooltip.inst.HideTooltip();

					if(Inventory.inst.isActiveAndEnabled)
					{
						Inventory.inst.UpdateInventory(true,true,true);
					}
				}
			}

			// If a tile is showing a monster's attack range, its hover handlers are replayed with
			// the range flag cleared, so the tile reflects the new selection.
			if(Global.isHighlightMonsterRangeCurrentTile != null)
			{
				overedFloorTileWithMonster = Global.isHighlightMonsterRangeCurrentTile;
				overedFloorTileWithMonster.OnMouseExit();
				overedFloorTileWithMonster.wasActivatedHighlightForMonstersAttackRange = false;
				overedFloorTileWithMonster.OnMouseEnter();
				overedFloorTileWithMonster.OnMouseOver();

				//added in case if player want change current skill after mouse entered tile and activeted AttackRange of monster
				if(Global.player.inCombat)
				{
					PathHighlight ph = Global.player.gameObject.GetComponentInChildren<PathHighlight>();
					ph.ClearHighlight();
					ph.EnemyHighlight();
				}
			}

			// Both pending values are cleared, so each key press is applied only once.
			potionButton = 0;
			keyPressed = 0;
		}
	}

	/// <summary>
	/// Records only the first key, in this order, that went down this frame. Keys 1 to 7 map to
	/// keyPressed 1 to 7, and Q and W to potionButton 1 and 2. Pressing 2 and Q together records
	/// only keyPressed 2.
	/// </summary>
	void AssignPressedKey()
	{
		if(Input.GetKeyDown(KeyCode.Alpha1))
			keyPressed = 1;
		else if(Input.GetKeyDown(KeyCode.Alpha2))
			keyPressed = 2;
		else if(Input.GetKeyDown(KeyCode.Alpha3))
			keyPressed = 3;
		else if(Input.GetKeyDown(KeyCode.Alpha4))
			keyPressed = 4;
		else if(Input.GetKeyDown(KeyCode.Alpha5))
			keyPressed = 5;
		else if(Input.GetKeyDown(KeyCode.Alpha6))
			keyPressed = 6;
		else if(Input.GetKeyDown(KeyCode.Alpha7))
			keyPressed = 7;
		else if(Input.GetKeyDown(KeyCode.Q))
			potionButton = 1;
		else if(Input.GetKeyDown(KeyCode.W))
			potionButton = 2;
	}

	/// <summary>
	/// Marks the skill's live controller as clicked and runs its validation and colour-reset steps
	/// to clear tile tinting. It then destroys what skill.targetedQuakeController refers to. It
	/// returns early if that object has no TargetedQuakeController component.
	/// </summary>
	private	void ResetAndDestroyTargetedQuake(ActionBarButton skillButton)
	{
		TargetedQuakeController targetedQuakeController = skillButton.skill.targetedQuakeController.GetComponent<TargetedQuakeController>();

		if(targetedQuakeController == null)
		{
			return;
		}

		targetedQuakeController.isClicked = true;
		targetedQuakeController.ValidateTileColorAndCheckWithMonsterColor();
		targetedQuakeController.ResetColorAfterMouseExit();

		Destroy(targetedQuakeController.skill.targetedQuakeController);
	}

	/// <summary>
	/// Same reset-then-destroy sequence for a Fire Breath controller.
	/// </summary>
	private	void ResetAndDestroyFirebreath(ActionBarButton skillButton)
	{
		FireBreathController fireBreathController = skillButton.skill.fireBreathController.GetComponent<FireBreathController>();

		if(fireBreathController == null)
		{
			return;
		}

		fireBreathController.isClicked = true;
		fireBreathController.ValidateTileColorAndCheckWithMonsterColor();
		fireBreathController.ResetColorAfterMouseExit();

		Destroy(skillButton.skill.fireBreathController);
	}
	
	/// <summary>
	/// Same reset-then-destroy sequence for a Piercing Attack controller.
	/// </summary>
	private	void ResetAndDestroyPiercingAttack(ActionBarButton skillButton)
	{
		PiercingAttackController piercingAttackController = skillButton.skill.piercingAttackController.GetComponent<PiercingAttackController>();
		
		if(piercingAttackController == null)
		{
			return;
		}
		
		piercingAttackController.isClicked = true;
		piercingAttackController.ValidateTileColorAndCheckWithMonsterColor();
		piercingAttackController.ResetColorAfterMouseExit();
		
		Destroy(skillButton.skill.piercingAttackController);
	}
	

	/// <summary>
	/// Copies the player's loadout into the bar: slot states from level, skills by slot index,
	/// cooldown positions, cover sprites, potions, HP and MP fill, the level number and the avatar
	/// sprite. It returns without changes when there is no saved player data or the player type is
	/// Empty.
	/// </summary>
	public void UpdateActionBar(bool updateHealth = true, bool dontAnimateSkillButton = false)
	{
		if (SaveManager.inst.initialSave.GetPlayerData == null || Global.player.type == CharactersEnums.Empty)
		{
			return;
		}

		// The first two slots are set Empty regardless of level. Slot i from 2 on becomes Default
		// once level reaches i * 5: slot 2 at level 10, slot 3 at 15, slot 6 at 30. Until then it
		// is Locked.
		skillButtons[0].buttonState = ButtonState.Empty;
		skillButtons[1].buttonState = ButtonState.Empty;
		for (int i = 2; i < skillButtons.Length; i++)
		{
			skillButtons[i].buttonState = Global.player.level >= i * 5 ? ButtonState.Default : ButtonState.Locked;
		}

		// Slots the loop above left Empty, Default or Locked take the skill at the same index of
		// the player's skill array.
		for (int i = 0; i < skillButtons.Length; i++)
		{
			if(skillButtons[i].buttonState == ButtonState.Empty || skillButtons[i].buttonState == ButtonState.Default || skillButtons[i].buttonState == ButtonState.Locked)
			{
				// Global.player.skills needs at least as many entries as there are skill buttons,
				// since index i is read for every slot. A null skill leaves the slot empty and
				// skips UpdateCooldown.
				skillButtons[i].skill = Global.player.skills[i];
				if(Global.player.skills[i] != null)
				UpdateCooldown(Global.player.skills[i], dontAnimateSkillButton);
			}
		}

		UpdateSkillButtonImages();
		PotionUpdate();

		// With updateHealth false the HP and MP shader values are left as they are. When true they
		// jump straight to the new values, unlike the tweens in HealthUpdate and ManaUpdate.
		if(updateHealth)
		{
			hpValue = Global.player.health.GetPercent() / 100;
			mpValue = Global.player.mana.GetPercent() / 100;
		}

		// The potion buttons are set from potions[0] and [1] after PotionUpdate, which may already
		// have refilled those slots from the inventory.
		potionButtons[0].potion = Global.player.potions[0];
		potionButtons[1].potion = Global.player.potions[1];

		levelText.text = Global.player.level.ToString();
		// The avatar sprite is looked up as the selected player name followed by " ActionBar".
		avatarImage.sprite = ResourceManager.GetObject<Sprite>(SaveManager.inst.initialSave.selectedPlayer + " ActionBar");
	}

	/// <summary>
	/// Rebuilds the four-slot buff display from a copy of Global.player.buffs, so removals here
	/// leave the player's list untouched. Buffs with duration 0 are dropped unless they are Slow,
	/// Stun, Immobilize, Freezing or MovementIncrease, or have an apply effect name containing
	/// "Immobilize". After each removal i is set to -1, so the loop's increment restarts the scan
	/// at index 0.
	/// </summary>
	public void UpdateEffects()
	{
		buffList = new List<BuffEffect>(Global.player.buffs);
		for (int i = 0; i < buffList.Count; i++)
		{
			if(
				buffList[i].duration == 0 && buffList[i].type != BuffEffectType.Slow && buffList[i].type != BuffEffectType.Stun &&
				buffList[i].type != BuffEffectType.Immobilize && (buffList[i].applyEffectName == null || !buffList[i].applyEffectName.Contains("Immobilize")) && 
				buffList[i].type != BuffEffectType.Freezing && buffList[i].type != BuffEffectType.MovementIncrease)
			{
				buffList.RemoveAt(i);
				i = -1;
			}
		}
		if(buffList.Count > 0)
		{
			int skip = 0;
			// Sorting by ascending duration puts the buffs that end soonest into the first slots.
			// skip counts filled slots and advances once per shown buff, so slots fill from 0 in
			// sorted order.
			buffList.Sort((x, y) => x.duration.CompareTo(y.duration));
			for (int i = 0; i < buffSlotImages.Length; i++)
			{
				if(buffList.Count > i && buffList[i] != null)
				{
					// Food and potion buffs take their icon from the source item and always show
					// the duration text and the counter image.
					if (buffList[i].effectSource == BuffEffectSource.Food || buffList[i].effectSource == BuffEffectSource.Potion)
					{
						buffSlotImages[skip].sprite = ResourceManager.GetObject<Sprite>(buffList[i].item.iconName);
						// GetComponentsInChildren includes the slot Image itself, so _images[0] is
						// the slot icon and _images[1] is the next Image beneath it. Each slot
						// therefore needs at least one child Image and a Text.
						Image[] _images = buffSlotImages[skip].GetComponentsInChildren<Image>();
						_images[0].enabled = true;
						_images[1].enabled = true;
						buffSlotMasks[skip].enabled = true;
						buffSlotMasks[skip].sprite = activeSlot;
						buffSlotImages[skip].GetComponentInChildren<Text>().enabled = true;
						buffSlotImages[skip].GetComponentInChildren<Text>().text = buffList[i].duration.ToString();
						skip++;
					}
					else
					{
						buffSlotImages[skip].sprite = ResourceManager.GetObject<Sprite>(buffList[i].iconName);
						Image[] _images = buffSlotImages[skip].GetComponentsInChildren<Image>();
						_images[0].enabled = true;
						buffSlotMasks[skip].enabled = true;
						buffSlotMasks[skip].sprite = activeSlot;
						// Control and movement effects show duration + 1, so a Stun with duration
						// 0 reads 1 and one with duration 2 reads 3. These are also the only kinds
						// the filter above keeps at duration 0.
						if(buffList[i].type == BuffEffectType.Slow || buffList[i].type == BuffEffectType.Stun || 
						   buffList[i].type == BuffEffectType.Immobilize || (buffList[i].applyEffectName != null && buffList[i].applyEffectName.Contains("Immobilize"))
						   || buffList[i].type == BuffEffectType.Freezing || buffList[i].type == BuffEffectType.MovementIncrease)
							buffSlotImages[skip].GetComponentInChildren<Text>().text = (buffList[i].duration + 1).ToString();
						else
							buffSlotImages[skip].GetComponentInChildren<Text>().text = buffList[i].duration.ToString();

						// Buffs from a Roulette or Gem source, and the Heal Wounds skill, show
						// only their icon, without a counter.
						if(buffList[i].effectSource != BuffEffectSource.Roulette && 
						   buffList[i].effectSource != BuffEffectSource.Gem && 
						   buffList[i].skillName != "Heal Wounds")
						{
							buffSlotImages[skip].GetComponentInChildren<Text>().enabled = true;
							_images[1].enabled = true;
						}
						else
						{
							buffSlotImages[skip].GetComponentInChildren<Text>().enabled = false;
							_images[1].enabled = false;
						}
						skip++;
					}
					if(buffSlotImages[i].sprite == null)
					{
						buffSlotMasks[i].enabled = true;
						buffSlotMasks[i].sprite = activeSlot;
					}
				}
				else
				{
					// Slots beyond the shown buffs get the inactive base sprite, with their icon,
					// counter image and text hidden.
					buffSlotMasks[i].sprite = inactiveSlot;
					buffSlotMasks[i].enabled = true;
					Image[] _images = buffSlotImages[i].GetComponentsInChildren<Image>();
					_images[0].enabled = false;
					_images[1].enabled = false;
					buffSlotImages[i].GetComponentInChildren<Text>().enabled = false;
				}
			}
		}
		else
		{
			// With no buffs left, each slot whose image is not already the inactive sprite gets
			// the inactive mask sprite, and its icon and counter are hidden.
			for (int i = 0; i < buffSlotImages.Length; i++)
			{
				if(buffSlotImages[i].sprite != inactiveSlot)
				{
					buffSlotMasks[i].sprite = inactiveSlot;
					Image[] _images = buffSlotImages[i].GetComponentsInChildren<Image>();
					_images[0].enabled = false;
					_images[1].enabled = false;
					buffSlotImages[i].GetComponentInChildren<Text>().enabled = false;
				}
			}
		}

		// The badge appears when the player has more than four buffs, and its number is
		// buffList.Count - 4; six kept buffs show "+2".
		int miximumBuffEffect = Global.player.buffs.Count;

		if(miximumBuffEffect > 4)
		{
			additionalEffects.GetComponentInChildren<Image>().enabled = true;
			additionalEffects.GetComponentInChildren<Text>().enabled = true;
			additionalEffects.GetComponentInChildren<Text>().text = "+" + (buffList.Count - 4);
		}
		else
		{
			additionalEffects.GetComponentInChildren<Image>().enabled = false;
			additionalEffects.GetComponentInChildren<Text>().enabled = false;
		}
	}

	/// <summary>
	/// Keeps the two potion slots in step with the items of inventory[0]. An assigned potion that
	/// CheckItemInInventory still finds is re-pointed to the equal item instance in inventory[0],
	/// and one it no longer finds clears the slot. An empty slot is auto-filled: slot 0 with the
	/// first Health potion in inventory[0], slot 1 with the first Mana potion.
	/// </summary>
	public void PotionUpdate()
	{
		for (int i = 0; i < Global.player.potions.Length; i++)
		{
			if(Global.player.potions[i] != null)
			{
				if(Global.player.CheckItemInInventory(Global.player.potions[i]))
				{
					for (int j = 0; j < Global.player.inventory[0].items.Length; j++)
					{
						if(Global.player.potions[i].Equals(Global.player.inventory[0].items[j].item))
						{
							Global.player.potions[i] = (Potion)Global.player.inventory[0].items[j].item;
							potionButtons[i].potion = (Potion)Global.player.inventory[0].items[j].item;
							break;
						}
					}
				}
				else
				{
					Global.player.potions[i] = null;
					potionButtons[i].potion = null;
				}
			}
			else
			{
				if(Global.player.CheckItemInInventory(ItemType.potion))
				{
					for (int j = 0; j < Global.player.inventory[0].items.Length; j++)
					{
						if(Global.player.inventory[0].items[j].item is Potion && 
						   ((Potion)Global.player.inventory[0].items[j].item).consumableType == BuffEffectType.Health && i == 0)
						{
							Global.player.potions[i] = (Potion)Global.player.inventory[0].items[j].item;
							potionButtons[i].potion = (Potion)Global.player.inventory[0].items[j].item;
							break;
						}
						else if (Global.player.inventory[0].items[j].item is Potion && 
						         ((Potion)Global.player.inventory[0].items[j].item).consumableType == BuffEffectType.Mana && i == 1)
						{
							Global.player.potions[i] = (Potion)Global.player.inventory[0].items[j].item;
							potionButtons[i].potion = (Potion)Global.player.inventory[0].items[j].item;
							break;
						}
					}
				}
			}
		}

		// A last pass makes each button hold the player's slot potion when that slot has the
		// expected type, Health for slot 0 and Mana for slot 1.
		if(Global.player.potions[0] != null && Global.player.potions[0].consumableType == BuffEffectType.Health && potionButtons[0].potion != Global.player.potions[0])
		{
			potionButtons[0].potion = Global.player.potions[0];
		}

		if(Global.player.potions[1] != null && Global.player.potions[1].consumableType == BuffEffectType.Mana && potionButtons[1].potion != Global.player.potions[1])
		{
			potionButtons[1].potion = Global.player.potions[1];
		}
	}

	/// <summary>
	/// value is the new experience-bar share, and anything above 1 has passed a level. For example,
	/// value 1.3 starts a 0.5 s fill tween with 1.3; after 0.6 s ExpUpdateCoroutine resets the bar
	/// to 0 and tweens it to 0.3.
	/// </summary>
	public void ExperienceUpdate(float value, Character character)
	{
		if(value > 1)
		{
			UiController.UpdateFillAmount(expImage, value, 0.5f, LeanTweenType.easeOutCubic);
			levelText.text = character.level.ToString();
			StartCoroutine(ExpUpdateCoroutine(0.6f, value - 1, character, true));
		}
		else
		{
			StartCoroutine(ExpUpdateCoroutine(0, value, character, false));
		}

		if(character.levelIncreaseData.statPointsLeft > 0)
		{
			levelUp.gameObject.SetActive(true);
		}
		else
		{
			levelUp.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Any running tween on the bar is cancelled first, so the earlier fill cannot overwrite the
	/// reset to 0 or the new target.
	/// </summary>
	IEnumerator ExpUpdateCoroutine(float time, float value, Character character, bool resetFillAmount)
	{
		yield return new WaitForSeconds(time);
		LeanTween.cancel(expImage.gameObject);
		if(resetFillAmount)
		{
			expImage.fillAmount = 0;
		}
		UiController.UpdateFillAmount(expImage, value, 0.5f, LeanTweenType.easeOutCubic);
		levelText.text = character.level.ToString();
	}
	
	
	
	/// <summary>
	/// Tweens the HP "_Progress" from its current value to health percent / 100 over 0.1 s,
	/// cancelling any running HP tween first. Nothing starts when the stored value already matches
	/// exactly.
	/// </summary>
	public void HealthUpdate()
	{
		if (hpValue / 1 != Global.player.health.GetPercent() / 100)
		{
			LeanTween.cancel(hpImage.gameObject);
			LeanTween.value(hpImage.gameObject, val => hpValue = val, hpValue, Global.player.health.GetPercent() / 100, 0.1f)
			.setEase(LeanTweenType.easeOutCubic);
		}
	}

	/// <summary>
	/// Outside the Tavern, each slot whose skill makes ManaCheck return true is set to NoMana and
	/// gets three cover images, the first showing the button's own sprite. Other filled slots have
	/// the covers hidden but keep their state. In the Tavern all covers are hidden.
	/// </summary>
	public void SkillManaValidation()
	{
		if (SceneManager.GetActiveScene().name == "Tavern")
		{
			for (int i = 0; i < skillButtons.Length; i++)
			{
				if (skillButtons[i].skill != null)
				{
					skillButtons[i].buttonImageCover.enabled = false;
					skillButtons[i].buttonImageCoverBase.enabled = false;
					skillButtons[i].buttonImageCoverTop.enabled = false;
				}
			}
		}
		else
		{
			for (int i = 0; i < skillButtons.Length; i++)
			{
				if (skillButtons[i].skill != null)
				{
					if (skillButtons[i].skill.ManaCheck(Global.player))
					{
						skillButtons[i].buttonImageCover.sprite = skillButtons[i].buttonImage.sprite;
						skillButtons[i].buttonState = ButtonState.NoMana;
						skillButtons[i].buttonImageCover.enabled = true;
						skillButtons[i].buttonImageCoverBase.enabled = true;
						skillButtons[i].buttonImageCoverTop.enabled = true;
						continue;
					}
					else
					{
						skillButtons[i].buttonImageCover.enabled = false;
						skillButtons[i].buttonImageCoverBase.enabled = false;
						skillButtons[i].buttonImageCoverTop.enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Tweens the MP "_Progress" over 0.1 s and runs SkillManaValidation from the tween's
	/// completion callback, so the cover states follow the animated mana.
	/// </summary>
	public void ManaUpdate()
	{
		LeanTween.cancel(mpImage.gameObject);
		LeanTween.value(mpImage.gameObject, val => mpValue = val, mpValue, Global.player.mana.GetPercent() / 100, 0.1f)
			.setEase(LeanTweenType.easeOutCubic).onComplete = () => {
				SkillManaValidation();
			};
	}

	/// <summary>
	/// Finds the first bar button whose skill has the same name as skill; for a potion button, its
	/// potion must also be the skill's consumable item. A ConsumeSkill is stored on whichever
	/// player potion slot consumes the same item, and any other skill replaces the player's skill
	/// with the same actionName. The button is then deselected and slid to its selected position,
	/// and the method returns after that first match.
	/// </summary>
	public void StartCooldown(BaseSkill skill)
	{
		ActionBarButton[] tempButtons = actionBarButtons;

		for (int i = 0; i < tempButtons.Length; i++)
		{
			if(tempButtons[i].skill != null && tempButtons[i].skill.name == skill.name)
				if(tempButtons[i].potion == null || (tempButtons[i].potion != null && skill.consumableItem != null && skill.consumableItem == tempButtons[i].potion))
				{
				if(	skill is ConsumeSkill)
				{
					if(tempButtons[i].potion != null && Global.player.potions[0] != null && tempButtons[i].potion.Equals(Global.player.potions[0].consumeSkill.consumableItem))
					{
						Global.player.potions[0].consumeSkill = skill as ConsumeSkill;
					}
					else if(tempButtons[i].potion != null && Global.player.potions[1] != null && tempButtons[i].potion.Equals(Global.player.potions[1].consumeSkill.consumableItem))
					{
						Global.player.potions[1].consumeSkill = skill as ConsumeSkill;
					}
				}
				else 
				{
					for (int j = 0; j < Global.player.skills.Length; j++)
					{
						if(Global.player.skills[j] != null && skill.actionName.Equals(Global.player.skills[j].actionName))
						{
							Global.player.skills[j] = skill;
							break;
						}
					}
				}

				tempButtons[i].isSelected = false;
				LeanTween.cancel(tempButtons[i].buttonObj);
				LeanTween.moveLocalY(tempButtons[i].buttonObj, tempButtons[i].buttonSelectPosition, 0.1f);
				return;
				}
		}
	}

	/// <summary>
	/// Positions the button showing skill according to its cooldown. In the Tavern, Counterattack
	/// and Riposte are skipped, and a null skill does nothing.
	/// </summary>
	public void UpdateCooldown(BaseSkill skill, bool dontAnimateSkillButton = false)
	{
		if(SceneManager.GetActiveScene().name == "Tavern" && skill != null && (skill.name == "Riposte" || skill.name == "Counterattack"))
			return;

		if(skill == null)
			return;

		ActionBarButton[] temp = actionBarButtons;
		for (int i = 0; i < temp.Length; i++)
		{
			if(temp[i].skill != null && temp[i].skill.name == skill.name)
				if(temp[i].potion == null || (temp[i].potion != null && skill.consumableItem != null && skill.consumableItem == temp[i].potion && skill.currentCooldown != skill.initialCooldown))
				{
					LeanTween.cancel(temp[i].buttonObj);
					if(skill != null && (skill.name == "Counterattack" || skill.name == "Riposte"))
					{
						// For a Counterattack or Riposte whose last action parameter is 0, the
						// cooldown restarts with initialCooldown int.MaxValue - 1, and the button
						// is held at its selected position.
						if((int)skill.actionParams[skill.actionParams.Length - 1] == 0)
						{
							skill.initialCooldown = int.MaxValue - 1;
							skill.StartCooldown();
							LeanTween.moveLocalY(temp[i].buttonObj, temp[i].buttonSelectPosition, 0.1f);
							return;
						}
					}

					if(skill != null && (skill.name == "Riposte" || skill.name == "Counterattack"))
					{
						if(skill.currentCooldown > 0)
						{
							LeanTween.moveLocalY(temp[i].buttonObj, temp[i].buttonSelectPosition, 0.1f);
							return;
						}
					}

					// Each call lifts the button by one cooldown step. With buttonSelectPosition
					// -10 and initialCooldown 4, the step is -10 / 5 = -2, so from local y -10 the
					// target is -10 + 2 = -8. A positive result is negated, so the target never
					// goes above 0.
					if(skill.currentCooldown > 0)
					{
						float proc = temp[i].buttonSelectPosition / (skill.initialCooldown + 1);
						proc = temp[i].buttonObj.transform.localPosition.y + Mathf.Abs(proc);
						if (proc > 0) proc *= -1;
						LeanTween.moveLocalY(temp[i].buttonObj, skill.currentCooldown != 0 ? proc :
						                     ActionBarButton.buttonstartPos, 0.1f);
						return;
					}

					// Once the cooldown is 0, outside the Tavern the button gets a short punch
					// toward half the mouse-over height and then returns to its start position,
					// unless dontAnimateSkillButton is set. In the Tavern it just moves back to
					// the start position.
					if(SceneManager.GetActiveScene().name != "Tavern")
					{
						if(!dontAnimateSkillButton)
						{
							LTDescr descr = LeanTween.moveLocalY(temp[i].buttonObj, ActionBarButton.buttonMouseOverPosition / 2, 0.1f).setEase(LeanTweenType.punch);

							int index = i;
							descr.onComplete = () =>
							{
								LeanTween.moveLocalY(temp[index].buttonObj, ActionBarButton.buttonstartPos, 0.1f);
							};
						}
					}
					else
					{
						int index = i;
						LeanTween.moveLocalY(temp[index].buttonObj, ActionBarButton.buttonstartPos, 0.1f);
					}
				}
		}
	}

	/// <summary>
	/// Reacts only in a frame where the left or right mouse button went down, and not while paused.
	/// The pointer event is saved for later tooltip reloads. In the Tavern a click selects the
	/// clicked skill in the skill book; elsewhere it deselects any other current button and toggles
	/// the clicked one.
	/// </summary>
	public void MouseDown(GameObject button, PointerEventData eventdata)
	{
		if(Global.gamePaused)
			return;

		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
		{
			Global.uiSound.ButtonClick();
			reloadeventData = eventdata;
			
			if(SceneManager.GetActiveScene().name == "Tavern")
			{
				for (int i = 0; i < actionBarButtons.Length; i++)
				{
					if(actionBarButtons[i].buttonObj == button)
					{
						SkillBook.inst.SelectSkill(actionBarButtons[i].skill);
					}
				}
				return;
			}

			if(_currentButton != null && _currentButton != GetActionBarButton(button))
			{
				_currentButton.isSelected = false;
			}
			
			// GetActionBarButton returns null for a locked skill slot that holds a skill, so
			// clicking one clears the current button without selecting anything.
			_currentButton = GetActionBarButton(button);
			if(_currentButton != null)
			{
				_currentButton.isSelected = !_currentButton.isSelected;
				
				if(_currentButton.potion != null)
				{
					Tooltip.inst.ReloadTooltip(_currentButton.potion, null, eventdata, new Vector2(0.5f, -0.25f));
					if(Inventory.inst.isActiveAndEnabled)
					{
						Inventory.inst.UpdateInventory(true,true,true);
					}
				}
				else if(_currentButton.potion == null && _currentButton.skill == null)
				{
					Tooltip.inst.HideTooltip();
					
					if(Inventory.inst.isActiveAndEnabled)
					{
						Inventory.inst.UpdateInventory(true,true,true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Last pointer event seen by the mouse handlers. Update's keyboard path reuses it to place the
	/// potion tooltip.
	/// </summary>
	PointerEventData reloadeventData;
	/// <summary>
	/// On exit, a slot returns to Default only if it is an unlocked empty slot or holds a skill
	/// whose currentCooldown is 0. Slots still on cooldown keep their state.
	/// </summary>
	public void MouseExit(GameObject button, PointerEventData eventData)
	{
		reloadeventData = eventData;
		ActionBarButton code = GetActionBarButton(button);
		Tooltip.inst.HideTooltip();
		if(code != null && (code.buttonState != ButtonState.Locked && code.skill == null) || (code != null && code.skill != null && code.skill.currentCooldown == 0))
		{
			code.buttonState = ButtonState.Default;
		}
	}
	
	/// <summary>
	/// In the Tavern the tooltip is shown only for potion buttons. The hover state uses the same
	/// test as MouseExit, so only empty unlocked slots and ready skills become MouseOver.
	/// </summary>
	public void MouseEnter(GameObject button, PointerEventData eventData)
	{
		reloadeventData = eventData;
		ActionBarButton code = GetActionBarButton(button);
		if(SceneManager.GetActiveScene().name != "Tavern" || (code != null && code.potion != null))
			Tooltip.inst.ShowTooltip(eventData, code);


		if(code != null && (code.buttonState != ButtonState.Locked && code.skill == null) || (code != null && code.skill != null && code.skill.currentCooldown == 0))
		{
			code.buttonState = ButtonState.MouseOver;
		}
	}

	/// <summary>
	/// Works only in the Tavern. The dragged entry is removed from the player's loadout and kept in
	/// DragableObject.data as {item, slot index}. data is cleared first, so dragging an empty slot
	/// leaves it null and OnDragEnd returns early. The drag image is the button sprite at 0.4
	/// scale, parented to the skill book.
	/// </summary>
	public void OnDragStart(GameObject button)
	{
		if(SceneManager.GetActiveScene().name == "Tavern")
		{
			DragableObject.inst.data = null;
			ActionBarButton _button = GetActionBarButton(button);
			
			if(_button.skill != null)
			{
				DragableObject.inst.gameObject.SetActive(true);
				DragableObject.inst.transform.SetParent(SkillBook.inst.transform);
				DragableObject.inst.gameObject.transform.localScale = Vector3.one;
				DragableObject.inst.gameObject.transform.localScale *= 0.4f;
				DragableObject.inst.image.sprite = _button.buttonImage.sprite;
				
				// A button without a potion is treated as a skill slot and found by Equals in
				// Global.player.skills. Otherwise the potion comes from slot 0 if it matches, else
				// from slot 1.
				if(_button.potion == null)
				{
					for (int i = 0; i < Global.player.skills.Length; i++)
					{
						if(_button.skill.Equals(Global.player.skills[i]))
						{
							DragableObject.inst.data = new object[] {  Global.player.skills[i], i };
							Global.player.skills[i] = null;
							break;
						}
					}
				}
				else  if(Global.player.potions[0] == _button.potion)
				{
					DragableObject.inst.data = new object[] {  Global.player.potions[0], 0 };
					Global.player.potions[0] = null;
				}
				else
				{
					DragableObject.inst.data = new object[] {  Global.player.potions[1], 1 };
					Global.player.potions[1] = null;
				}
				// UpdateActionBar redraws the bar without the lifted entry before the drag image
				// is placed under the mouse.
				UpdateActionBar();
				DragableObject.inst.gameObject.transform.position = canvases[0].worldCamera.ScreenToWorldPoint
					(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.gameObject.transform.position.z + 0.01f));
			}
		}
	}

	/// <summary>
	/// Keeps the drag image under the mouse, converting screen to world coordinates through the
	/// camera of canvases[0].
	/// </summary>
	public void OnDrag()
	{
		DragableObject.inst.transform.position = canvases[0].worldCamera.ScreenToWorldPoint
			(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z + 0.01f));
	}

	/// <summary>
	/// Works only in the Tavern. The dragged entry lands on the nearest unlocked button within 1.3
	/// times the spacing of the first two buttons; buttons 40 units apart accept a drop up to 52
	/// units away. A skill that finds no slot is unequipped.
	/// </summary>
	public void OnDragEnd(GameObject button, PointerEventData eventData)
	{
		if(SceneManager.GetActiveScene().name != "Tavern")
			return;

		MouseExit(button, eventData);
		
		BaseSkill skill = null;
		Potion potion = null;

		if(DragableObject.inst.data == null)
			return;

		if(DragableObject.inst.data[0] is BaseSkill)
			skill = DragableObject.inst.data[0] as BaseSkill;
		else if(DragableObject.inst.data[0] is Potion)
			potion = DragableObject.inst.data[0] as Potion;

		int skillInt = (int)DragableObject.inst.data[1];
		
		DragableObject.inst.gameObject.SetActive(false);
		
		float distance = Vector3.Distance(actionBarButtons[0].buttonObj.transform.position, actionBarButtons[1].buttonObj.transform.position);
		distance *= 1.3f;
		// A sorted copy ranks every button by distance to the drag image, and only temp[0], the
		// nearest, can take the drop.
		ActionBarButton[] temp = actionBarButtons.Clone() as ActionBarButton[];
		System.Array.Sort(temp, (x, y) => Vector3.Distance(DragableObject.inst.transform.position, x.buttonObj.transform.position).CompareTo(
			Vector3.Distance(DragableObject.inst.transform.position, y.buttonObj.transform.position)));
		
		for (int i = 0; i < actionBarButtons.Length; i++)
		{
			if(temp[0] == actionBarButtons[i] && 
			   actionBarButtons[i].buttonState != ButtonState.Locked &&
			   Vector3.Distance(actionBarButtons[i].buttonObj.transform.position, DragableObject.inst.transform.position) <= distance)
			{
				if(potion == null)
				{
					// Dropping on a slot that holds a non-consume skill swaps the two: that skill
					// moves to the drag's source index and the dragged one takes slot i. An empty
					// slot, or one holding a ConsumeSkill, takes the skill only when i is below 7.
					if(actionBarButtons[i].skill != null && !(actionBarButtons[i].skill is ConsumeSkill))
					{
						Global.player.skills[skillInt] = Global.player.skills[i];
						Global.player.skills[i] = skill;
						skill = null;
					}
					else if(i < 7)
					{
						Global.player.skills[i] = skill;
						skill = null;
					}
				}
				else if(temp[skillInt].potion == null || temp[skillInt].potion == potion)
				{
					Global.player.potions[skillInt] = potion;
				}
				
				break;
			}
		}
		// A skill still held here found no slot. It plays the unequip sound, is marked unlocked,
		// and the button at the source index is cleared; the skill book list and the bar are then
		// refreshed.
		if(skill != null)
		{
			Global.uiSound.SkillUnEquipSound();
			skill.isLocked = false;
			actionBarButtons[skillInt].skill = null;
		}
		SkillBook.inst.UpdateListOfSkils();
		UpdateActionBar();
	}
	
	/// <summary>
	/// Subscribes to scene loads while enabled. OnDisable removes the handler again, so a disabled
	/// bar is not called.
	/// </summary>
	void OnEnable()
	{
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}
	
	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	/// <summary>
	/// After each scene load, points every canvas at the right camera: the first camera named
	/// "UserInterfaceCamera" in the Tavern, Global.uiCamera elsewhere. It sets hideActionBar to
	/// match, redraws the bar, and restores the level text and experience fill.
	/// </summary>
	public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		if(scene.name == "Tavern")
		{
			for (int j = 0; j < Camera.allCamerasCount; j++)
			{
				if(Camera.allCameras[j].name == "UserInterfaceCamera")
				{
					for (int i = 0; i < canvases.Length; i++)
					{
						canvases[i].worldCamera = Camera.allCameras[j];
					}
					
					break;
				}
			}
			hideActionBar = true;
		}
		else
		{
			for (int i = 0; i < canvases.Length; i++)
			{
				canvases[i].worldCamera = Global.uiCamera;
			}
			hideActionBar = false;
		}
		
		UpdateActionBar();

		if(scene.name != "Tavern")
		{
			for (int i = 0; i < skillButtons.Length; i++)
			{
				if (skillButtons[i].skill != null)
				{
					// Outside the Tavern, a Counterattack or Riposte with currentCooldown 0 gets
					// initialCooldown int.MaxValue - 1 and a started cooldown. One already cooling
					// down only has its UpdateCooldown called.
					if ((skillButtons[i].skill.name == "Counterattack" || skillButtons[i].skill.name == "Riposte") && skillButtons[i].skill.currentCooldown == 0)
					{
						skillButtons[i].skill.initialCooldown = int.MaxValue - 1;
						skillButtons[i].skill.StartCooldown();
						continue;
					}
				}

				if (skillButtons[i].skill != null)
				{
					if (skillButtons[i].skill.name == "Counterattack" || skillButtons[i].skill.name == "Riposte")
					{
						skillButtons[i].skill.UpdateCooldown();
					}
				}
			}
		}

		levelText.text = Global.player.level.ToString();
		expImage.fillAmount = Global.player.GetExperiencePercent() / 100;
	}
	
	/// <summary>
	/// Maps a button GameObject to its wrapper, searching skill buttons first and then potion
	/// buttons. A skill slot matches only when it is not Locked or has no skill, so a locked slot
	/// holding a skill yields null. Potion slots match without a state check.
	/// </summary>
	ActionBarButton GetActionBarButton(GameObject button)
	{
		for (int i = 0; i < skillButtons.Length; i++)
		{
			if(skillButtons[i].buttonState != ButtonState.Locked || skillButtons[i].skill == null)
			  if(skillButtons[i].buttonObj == button)
				return skillButtons[i];
		}
		
		for (int i = 0; i < potionButtons.Length; i++)
		{
			if(potionButtons[i].buttonObj == button)
				return potionButtons[i];
		}
		
		return null;
	}



	/// <summary>
	/// Acts only on the player's combat turn, with no action under way and the player not dying. It
	/// disables the end-turn button, stops the sand clock, marks the action finished with no
	/// distance left, and advances currentCharacterIndex. It then clears the path highlight and
	/// fires onEndTurn.
	/// </summary>
	public void EndTurn()
	{
		if(Global.dungeonController.currentCharacter is Player && Global.player.inCombat && Global.player.currentAction == null && !Global.player.isDying)
		{
			// A tile showing a monster's attack range is exited first, so its highlight does not
			// stay after the turn passes.
			if(Global.isHighlightMonsterRangeCurrentTile != null)
			{
				Global.isHighlightMonsterRangeCurrentTile.OnMouseExit();
			}
			
			endTurnButton.interactable = false;
			StopSandClockShake();
			
			Global.player.finishedAction = true;
			Global.player.OffensiveAction = true;
			Global.player.distanceLeft = 0;

			Global.dungeonController.currentCharacterIndex++;
			Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
			if(onEndTurn != null)
				onEndTurn();
		}
	}

	/// <summary>
	/// Re-enables the end-turn button and wobbles the sand clock through eight chained rotations of
	/// 0.25 / 8 = 0.03125 s each, 0.25 s in all. The sequence runs twice through: a random angle
	/// from 20 to 39 degrees, back to 0, one from -40 to -21, back to 0. If it is still the
	/// player's turn with distanceLeft 0, the whole sequence repeats after 2 s through Invoke.
	/// </summary>
	public void SandClockShake()
	{
		endTurnButton.interactable = true;
		float time = 0.25f / 8f;
		float delay = 2f;
		int[] angles = new int[]{20, 40, -40, -20};
		LeanTweenType type = LeanTweenType.punch;
		System.Random rnd = new System.Random();
		
		LeanTween.cancel(sandClock.gameObject);
		LeanTween.rotateZ(sandClock.gameObject, rnd.Next(angles[0], angles[1]), time).setEase(type).onComplete = () =>
		{
			LeanTween.rotateZ(sandClock.gameObject, 0, time).setEase(type).onComplete = () =>
			{
				LeanTween.rotateZ(sandClock.gameObject, rnd.Next(angles[2], angles[3]), time).setEase(type).onComplete = () =>
				{
					LeanTween.rotateZ(sandClock.gameObject, 0, time).setEase(type).onComplete = () =>
					{
						LeanTween.rotateZ(sandClock.gameObject, rnd.Next(angles[0], angles[1]), time).setEase(type).onComplete = () =>
						{
							LeanTween.rotateZ(sandClock.gameObject, 0, time).setEase(type).onComplete = () =>
							{
								LeanTween.rotateZ(sandClock.gameObject, rnd.Next(angles[2], angles[3]), time).setEase(type).onComplete = () =>
								{
									LeanTween.rotateZ(sandClock.gameObject, 0, time).setEase(type).onComplete = () =>
									{
										if(Global.dungeonController.currentCharacter == Global.player && Global.player.distanceLeft == 0)
										{
											Invoke("SandClockShake", delay);
										}
										else
										{
											LeanTween.rotateZ(sandClock.gameObject, 0, time).setEase(type);
										}
									};
								};
							};
						};
					};
				};
			};
		};
	}

	/// <summary>
	/// Cancels both the pending Invoke and any running rotation tween; otherwise a queued call or
	/// the completion chain could start the wobble again. The clock then settles at 0.
	/// </summary>
	public void StopSandClockShake()
	{
		CancelInvoke("SandClockShake");
		LeanTween.cancel(sandClock.gameObject);
		LeanTween.rotateZ(sandClock.gameObject, 0, 0.1f).setEase(LeanTweenType.punch);
	}

	/// <summary>
	/// Draws the movement dial: one line per step of maxDistance + 1, spread round the circle, plus
	/// two fill circles. With maxDistance 5 there are 6 lines at 0, 60, ... 300 degrees and a step
	/// share proc of 1/6; with distanceLeft 3, green fills to 4/6, about 0.67. Outside combat, or
	/// while dying, the circles drain and the dial is hidden.
	/// </summary>
	public void UpdateActionCount()
	{
		float proc;
		if(Global.player.inCombat && lines != null && !Global.player.isDying)
		{
			List<Image> buff = new List<Image>(lines);
			// Missing lines are cloned from the existing ones in order, buff[0], buff[1] and so
			// on, under the same parent. Surplus lines are destroyed from the end.
			if(Global.player.maxDistance + 1 > buff.Count)
			{
				int index = 0;
				while (buff.Count < Global.player.maxDistance + 1) {
					GameObject copy = Instantiate(buff[index].gameObject) as GameObject;
					copy.transform.SetParent(buff[index].transform.parent);
					copy.transform.localScale = new Vector3(1,1,1);
					buff.Add(copy.GetComponentInChildren<Image>(true));
					index++;
				}
			}
			
			while(Global.player.maxDistance + 1 < buff.Count) {
				Destroy(buff[buff.Count - 1].gameObject);
				buff.RemoveAt(buff.Count - 1);
			}

			lines = buff.ToArray();
			int dif = 360 / lines.Length;
			
			proc = 1f / lines.Length;
			for (int i = 0; i < lines.Length; i++) {
				lines[i].gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, dif * i));
			}

			if(Global.player.inCombat)
			{
				lineArray.SetActive(true);
				greenCircle.enabled = orangeCircle.enabled = true;
				// When the player can no longer act, green first shrinks to one step, then both
				// circles drain to 0 over twice circleAnimation. Otherwise orange moves to one
				// step, and green then grows to cover distanceLeft + 1 steps.
				if(!Global.player.CanAct)
				{
					LeanTween.value(greenCircle.gameObject, val => greenCircle.fillAmount = val, greenCircle.fillAmount, proc, greenCircle.fillAmount > proc ? circleAnimation : 0f).onComplete = () => {
						LeanTween.value(greenCircle.gameObject, val => greenCircle.fillAmount = val, greenCircle.fillAmount, 0, circleAnimation * 2f);
						LeanTween.value(orangeCircle.gameObject, val => orangeCircle.fillAmount = val, orangeCircle.fillAmount, 0, circleAnimation * 2f);
					};
				}
				else
				{
					LeanTween.cancel(orangeCircle.gameObject);
					LeanTween.cancel(greenCircle.gameObject);
					
					LeanTween.value(orangeCircle.gameObject, val => orangeCircle.fillAmount = val, orangeCircle.fillAmount, proc, orangeCircle.fillAmount != proc ? circleAnimation * 2f : 0f).onComplete = () => {
						LeanTween.value(greenCircle.gameObject, val => greenCircle.fillAmount = val, greenCircle.fillAmount, proc * (Global.player.distanceLeft + 1), circleAnimation);
					};
				}
			}
		}
		else
		{
			// Outside combat, any filled potion button that is not at its start height slides back
			// to it.
			if(potionButtons[0].potion != null)
			{
				if(potionButtons[0].buttonObj.transform.localPosition.y != ActionBarButton.buttonstartPos)
				{
					LeanTween.moveLocalY(potionButtons[0].buttonObj, ActionBarButton.buttonstartPos, 0.1f);
				}
			}
			
			if(potionButtons[1].potion != null)
			{
				if(potionButtons[1].buttonObj.transform.localPosition.y != ActionBarButton.buttonstartPos)
				{
					LeanTween.moveLocalY(potionButtons[1].buttonObj, ActionBarButton.buttonstartPos, 0.1f);
				}
			}

			LeanTween.cancel(orangeCircle.gameObject);
			LeanTween.cancel(greenCircle.gameObject);

			proc = 1f / lines.Length;
			// Green shrinks to one step in 0.25 s if it was above that, and instantly otherwise.
			// Both circles then drain to 0 in 0.25 s, and lineArray is switched off when the
			// orange tween finishes.
			LeanTween.value(greenCircle.gameObject, val => greenCircle.fillAmount = val, greenCircle.fillAmount, proc, greenCircle.fillAmount > proc ? 0.25f : 0f).onComplete = () => {
				LeanTween.value(greenCircle.gameObject, val => greenCircle.fillAmount = val, greenCircle.fillAmount, 0, 0.25f);
				LeanTween.value(orangeCircle.gameObject, val => orangeCircle.fillAmount = val, orangeCircle.fillAmount, 0, 0.25f).onComplete = () => {
					lineArray.SetActive(false);
				};
			};
		}
	}
	
	public void Options()
	{
		FindObjectOfType<Options>().EnableWindow();
	}

	/// <summary>
	/// Calls OnEnable on the first Achievements component found, rather than enabling that
	/// component.
	/// </summary>
	public void Achivements(){
		FindObjectOfType<Achievements>().OnEnable ();
	}

	public void Pause()
	{
		PauseMenu.inst.EnableWindow();
	}

	Vector3 canvasStartPostion;
	/// <summary>
	/// Redraws the bar, enables canvases 1 to 4 and every collider, and slides canvases[1] up from
	/// 15 units below its saved rest position over 0.5 s. The side buttons show only when
	/// openSideButtons is true.
	/// </summary>
	public void OpenActionBar(bool openSideButtons = true)
	{
		float offset = 15f;
		UpdateActionBar();
		Vector3 pos = canvasStartPostion;
		pos.y -= offset;
		canvases[1].transform.localPosition = pos;
		canvases[1].enabled = true;
		canvases[2].enabled = true;
		canvases[3].enabled = true;
		canvases[4].enabled = true;
		LeanTween.moveLocalY(canvases[1].gameObject, pos.y + offset, 0.5f).setEase(LeanTweenType.easeOutCubic);
		
		if (openSideButtons)
		{
			sideButtonCanvas.enabled = true;
		}
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = true;
		}

		UpdateSkillButtonImages();

		if(SceneManager.GetActiveScene().name != "Tavern")
		{
			for (int i = 0; i < skillButtons.Length; i++)
			{
				if (skillButtons[i].skill != null)
				{
					if ((skillButtons[i].skill.name == "Counterattack" || skillButtons[i].skill.name == "Riposte") && skillButtons[i].skill.currentCooldown == 0)
					{
						// When opening outside the Tavern, a ready Counterattack or Riposte is
						// parked with int.MaxValue - 2, and its button is moved straight to local
						// y -4. In the Tavern their currentCooldown is set to 0.
						skillButtons[i].skill.initialCooldown = int.MaxValue - 2;
						skillButtons[i].skill.StartCooldown();
						LeanTween.moveLocalY(skillButtons[i].buttonObj, -4, 0.1f);
						continue;
					}
				}

				if (skillButtons[i].skill != null)
				{
					if (skillButtons[i].skill.name == "Counterattack" || skillButtons[i].skill.name == "Riposte")
					{
						skillButtons[i].skill.UpdateCooldown();
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < skillButtons.Length; i++)
			{
				if (skillButtons[i].skill != null)
				{
					if (skillButtons[i].skill.name == "Counterattack" || skillButtons[i].skill.name == "Riposte")
					{
						skillButtons[i].skill.currentCooldown = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Gives gold skills the "Card hover gold" cover and all other slots, empty ones included,
	/// "Card hover". A sprite is loaded only when the current sprite's name differs, so the cover
	/// image must already have a sprite.
	/// </summary>
	public void UpdateSkillButtonImages()
	{
		for (int i = 0; i < skillButtons.Length; i++)
		{
			if (skillButtons[i].skill != null && skillButtons[i].skill.isGoldSkill && skillButtons[i].coverImage.sprite.name != "Card hover gold")
			{
				skillButtons[i].coverImage.sprite = ResourceManager.GetObject<Sprite>("Card hover gold");
			}
			else if (skillButtons[i].skill != null && !skillButtons[i].skill.isGoldSkill && skillButtons[i].coverImage.sprite.name != "Card hover")
			{
				skillButtons[i].coverImage.sprite = ResourceManager.GetObject<Sprite>("Card hover");
			}
			else if (skillButtons[i].skill == null && skillButtons[i].coverImage.sprite.name != "Card hover")
			{
				skillButtons[i].coverImage.sprite = ResourceManager.GetObject<Sprite>("Card hover");
			}
		}
	}

	/// <summary>
	/// Hides the side canvas, canvases 1 to 4 and all colliders. canvases[0] and any canvas past
	/// index 4 are left as they are.
	/// </summary>
	public void CloseActionBar()
	{
		sideButtonCanvas.enabled = false;
		canvases[1].enabled = false;
		canvases[2].enabled = false;
		canvases[3].enabled = false;
		canvases[4].enabled = false;
		
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = false;
		}
	}

	/// <summary>
	/// True when a current button exists and is selected, whether it holds a skill, a potion or
	/// nothing.
	/// </summary>
	public bool HasSkillSelected()
	{
		return currentButton != null && currentButton.isSelected;
	}
}
