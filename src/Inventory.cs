/*
 * Drives the character and inventory window. Awake binds every named child widget, then wires
 * tooltips, stat arrows and per-cell pointer events, and finally hides the window until OpenWindow
 * shows it. Opening takes a snapshot of the player's stats, so UpdateInventory can print each stat
 * with a coloured delta against that snapshot; highlight coroutines later move the snapshot
 * forward through reflection. Items move between the current bag's cells, eight equipment cells
 * and the player through dragging, right-click or double-click, shift-split and sorting. Each move
 * edits the bag and the cells, then UpdatePlayerItems copies the cells onto Global.player and
 * UpdateInventory redraws from it, with fields such as item, sourceIndex and currentCell carrying
 * one interaction across these handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Only one window is expected. inst falls back to FindObjectOfType, and Awake claims the singleton
/// only if none is set. Awake also enables the required Canvas and points it at Global.uiCamera,
/// the camera every drag later uses to convert mouse positions.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class Inventory : MonoBehaviour
{

	public Dictionary<string, Sprite> spriteDictionary = new Dictionary<string, Sprite>();

#region Private Serialized

	/// <summary>
	/// Both are set in Awake: dark green (0, 0.5, 0) for gains and red for losses. StatText and the
	/// damage label use them for delta text.
	/// </summary>
	private Color encreasedColor;
	private Color decreasedColor;
	public Color[] qualityColors;
	/// <summary>
	/// Update keeps this in step with either Shift key. StatValueChange uses it for five-point
	/// steps, and the second PointerDown handler on each cell uses it to split stacks.
	/// </summary>
	private bool shiftSelected = false;
	/// <summary>
	/// OpenWindow sets this, but CloseWindow clears it only on its Tavern path. That is why the
	/// save in CloseWindow runs once per opening there.
	/// </summary>
	private bool isOpen = false;

#endregion

#region Properties

	private TavernCharacters _tavernCharacters;

	public TavernCharacters tavernCharacters
	{
		get
		{
			// The first read searches the scene and caches the result. Later reads reuse it until
			// the object is destroyed or something replaces it through the setter.
			if (_tavernCharacters == null)
			{
				_tavernCharacters = FindObjectOfType<TavernCharacters>();
			}
			return _tavernCharacters;
		}
		set { _tavernCharacters = value; }
	}


	private static Inventory _instance;

	public static Inventory inst
	{
		get
		{
			// Awake registers the first instance it sees, so this scene search only runs if inst
			// is read before any Awake or after that instance was destroyed.
			if (_instance == null)
			{
				_instance = FindObjectOfType<Inventory>();
			}
			return _instance;
		}
	}

	private Canvas mainCanvas;

	private BoxCollider[] _colliders;

	public BoxCollider[] colliders
	{
		get
		{
			// Built on the first read and then cached. Each UICollider's OnEnable is invoked
			// first, and only then is every BoxCollider under the window collected, so colliders
			// added after this first read never join the array.
			if (_colliders == null)
			{
				var enableOnStart = gameObject.GetComponentsInChildren<UICollider>();

				foreach (UICollider uiCollider in enableOnStart)
				{
					uiCollider.OnEnable();
				}

				_colliders = gameObject.GetComponentsInChildren<BoxCollider>();
			}
			return _colliders;
		}
	}

	private BoxCollider _playerDoll;

	private BoxCollider playerDoll
	{
		get
		{
			if (_playerDoll == null)
			{
				// Scans the cached colliders for the one named PlayerImage. A miss leaves the
				// field null, so the scan runs again on the next read.
				for (int i = 0; i < colliders.Length; i++)
				{
					if (colliders[i].name == "PlayerImage")
					{
						_playerDoll = colliders[i];
						break;
					}
				}
			}
			return _playerDoll;
		}
	}

	#region Secondary Info

	/// <summary>
	/// Value labels and hover anchors for the five attributes, all filled by child name in Awake.
	/// The *Object fields are what the tooltips attach to; the Text fields are what StatText
	/// writes.
	/// </summary>
	private Text strenght, intelect, agility, endurance, luck;
	private GameObject strenghtObject, intelectObject, agilityObject, enduranceObject, luckObject;
	private GameObject armorObject, damageObject, criticalObject, dodgeObject, fireObject, airObject, waterObject, earthObject, voidObject;

	/// <summary>
	/// Baselines captured in OpenWindow. StatValueChange will not lower a stat below its
	/// startInitial* value, so points spent during this opening can be refunded but earlier ones
	/// cannot. The startCurrent* values are what deltas are measured against.
	/// TextHighlightCoroutine updates them by field name, so renaming them breaks the string
	/// lookups in UpdateInventory.
	/// </summary>
	private int startInitialStrenght, startInitialIntelect, startInitialAgility, startInitialEndurance, startInitialLuck;
	private int startCurrentStrenght, startCurrentIntelect, startCurrentAgility, startCurrentEndurance, startCurrentLuck;

	/// <summary>
	/// Float baselines for resistances, defence, damage range, crit and dodge, captured in
	/// OpenWindow and compared in UpdateInventory. Their names are also passed as strings to
	/// TextHighlightCoroutine, so they must keep exactly these spellings.
	/// </summary>
	private float startFireRessit, startAirRessit, startWaterRessist, startEarthRessist, startVoidRessist, startDefence, startMinDamage, startMaxDamage,
		startCritical, startDodge;

	/// <summary>
	/// Value labels for defence, damage, crit, dodge and the five resistances. UpdateInventory
	/// cancels their tweens and rewrites them whenever stats are redrawn.
	/// </summary>
	private Text armor, damage, critical, dodge, fireRessit, airRessit, waterRessist, earthRessist, voidRessist;

	private Text statCount, virtualItemCount, coins;

	/// <summary>
	/// Loaded from Resources on every read, with no caching. UpdateInventory shows this frame for
	/// items at zero durability and brokenFrame50 for items under half durability.
	/// </summary>
	public Sprite brokenFrame
	{
		get { return Resources.Load<Sprite>("Sprites/CharacterScreen/Broken frame"); }
	}

	public Sprite brokenFrame50
	{
		get { return Resources.Load<Sprite>("Sprites/CharacterScreen/Broken frame 50%"); }
	}
	#endregion

	/// <summary>
	/// Level, experience, health and mana widgets. UpdateInventory refreshes them on every call,
	/// whatever flags it is given.
	/// </summary>
	private Text level, experience, health, mana;
	private Image expBar, hpBarImage, mpbarImage;
	/// <summary>
	/// Weapon-type icons. UpdateInventory enables the one matching the player's weapon damage type,
	/// and the melee icon also shows when the type is None.
	/// </summary>
	private Image melee, ranged, magical;

	#region Buttons
	/// <summary>
	/// Ten stat arrows filled in Awake from rows named Buttons, two per row in the order the rows
	/// are visited. Even indices raise a stat and odd indices lower it. The named accessors below
	/// map fixed indices to stats, so the hierarchy must yield the rows in the order strength,
	/// intellect, agility, endurance, luck.
	/// </summary>
	private Button[] statButtons = new Button[10];

	private Button strenghtUpButton
	{
		get
		{
			return statButtons[0];
		}
	}

	private Button strenghtDownButton
	{
		get
		{
			return statButtons[1];
		}
	}

	private Button intelectUpButton
	{
		get
		{
			return statButtons[2];
		}
	}

	private Button intelectDownButton
	{
		get
		{
			return statButtons[3];
		}
	}

	private Button agilityUpButton
	{
		get
		{
			return statButtons[4];
		}
	}

	private Button agilityDownButton
	{
		get
		{
			return statButtons[5];
		}
	}

	private Button enduranceUpButton
	{
		get
		{
			return statButtons[6];
		}
	}

	private Button enduranceDownButton
	{
		get
		{
			return statButtons[7];
		}
	}

	private Button luckUpButton
	{
		get
		{
			return statButtons[8];
		}
	}

	private Button luckDownButton
	{
		get
		{
			return statButtons[9];
		}
	}

	private Button exitButton;
	private Button sortingButton;

	/// <summary>
	/// Direction for the next SortItems call. It flips after each sort, and the sorting button's
	/// sprites are swapped to match.
	/// </summary>
	private bool sortDown = true;
	#endregion


	#region Status Icons

	private Sprite _inactiveSlot;

	private Sprite inactiveSlot
	{
		get
		{
			// Loaded once through ResourceManager; the null-coalescing assignment caches the
			// result. activeSlot below works the same way for occupied buff slots.
			return _inactiveSlot ?? (_inactiveSlot = ResourceManager.GetObject<Sprite>("Empty elipse"));
		}
	}

	private Sprite _activeSlot;

	private Sprite activeSlot
	{
		get
		{
			return _activeSlot ?? (_activeSlot = ResourceManager.GetObject<Sprite>("Buff base"));
		}
	}

	#endregion

	/// <summary>
	/// statTab appears only when there are unspent stat points. virtualItemTab appears only while
	/// cloud inventory items are waiting, and virtualItemCount is the first Text under it.
	/// </summary>
	private GameObject statTab;
	private GameObject virtualItemTab;
	/// <summary>
	/// One lock overlay per equipment slot group, taken from children named Lock icon.
	/// UpdateInventory enables them while the player is in combat.
	/// </summary>
	private Image[] lockImage = new Image[8];

	public MyToggleButton itemTab;
	public MyToggleButton gemTab;

	/// <summary>
	/// inventoryCells maps one to one onto the current bag's items array. equippedItems holds eight
	/// cells: 0 helmet, 1 armor, 2 right hand, 3 left ring, 4 gem, 5 amulet, 6 left hand, 7 right
	/// ring, matching UpdateInventory and UpdatePlayerItems. A two-handed weapon sits in both 2 and
	/// 6 as the same reference.
	/// </summary>
	public InventoryCell[] inventoryCells;
	public InventoryCell[] equippedItems;

	private Bag currentbag
	{
		// Returns bag 1 when the gem tab is on and bag 0 otherwise. Every bag access below goes
		// through this, so switching tabs changes which bag the grid cells edit.
		get { return Global.player.inventory[(gemTab.isOn ? 1 : 0)]; }
	}
	/// <summary>
	/// One display slot per child of the Bookmark object. UpdateInventory fills their images and
	/// text from the player's buffs.
	/// </summary>
	private GameObject[] buffs;

	#region BaseItem
	/// <summary>
	/// The item carried by the current interaction. A drag start or a click sets it; OnDragEnd,
	/// checkMouseDoubleClick and ReturnItem read it; and it is cleared once the item has a home.
	/// UpdateInventory pulls cloud items into the bag only while it is null.
	/// </summary>
	private BaseItem _item;
	private BaseItem item
	{
		get { return _item; }
		set { _item = value; }
	}
	#endregion

	public PlayerView currentView
    {
        get
        {
            // An Empty player type gets a fresh PlayerView. Otherwise the match is by root object
            // name against the type's name, and a miss throws, so every playable type needs a
            // child of that name under PlayerImage.
            if (Global.player.type == CharactersEnums.Empty)
            {
                return new PlayerView();
            }
            foreach (var view in playerView)
            {
                if (Global.player.type.ToString().Equals(view.mainObject.transform.name))
                {
                    return view;
                }
            }
            throw new Exception("error in player view");
        }
    }
	private PlayerView[] playerView;
	/// <summary>
	/// Set just before the dispose dialog opens. If the player declines, ReturnItem puts returnItem
	/// back at returnIndex.
	/// </summary>
	private BaseItem returnItem;
	private int returnIndex;
	private int sourceIndex;
	/// <summary>
	/// Points in the save when the window opened. A Shift-decrease compares this with the current
	/// save value to learn how many points were spent since opening.
	/// </summary>
	private int availablePoints;
	private InventoryCell currentCell;
	private CharactersEnums characterType;
	/// <summary>
	/// Double-click state. OnClick raises mouseClicks and starts one Invoke per window of
	/// mouseTimerLimit seconds; checkMouseDoubleClick reads the count and resets both fields.
	/// </summary>
	private int mouseClicks = 0;
	private bool mouseClicksStarted = false;
	private float mouseTimerLimit = 0.25f;
	public bool dragging = false;
	private IEnumerator coroutione;
	/// <summary>
	/// When set, the next SetCursor call resets the cursor to the default and clears the flag.
	/// OnDragEnd sets it after merges and drops onto the character.
	/// </summary>
	private bool player;
	/// <summary>
	/// Scale of the first child, recorded in Awake and passed to OpenWindowAnimation on each
	/// opening.
	/// </summary>
	private Vector3 defaultSize;
	private bool exited;
	/// <summary>
	/// Set when a potion is dropped on an action-bar potion button. It becomes true when the
	/// replaced potion's cooldown was zero or less.
	/// </summary>
	public bool updatePotionState;
	/// <summary>
	/// Timing for stat deltas. TextHighlightCoroutine waits 1/4 s, starts a fade lasting 4 − 1.1/4
	/// = 3.725 s, then waits 4 s before restoring the plain value.
	/// </summary>
	private float highlightTimer = 4.0f;
	#endregion

	#region Monobehaviour Callbacks

	public void Awake()
	{
		// A second window does not take over inst, because this assignment only happens when no
		// instance is registered yet.
		if (_instance == null)
		{
			_instance = this;
		}
		mainCanvas = gameObject.GetComponent<Canvas>();
		// The canvas camera set here is used by OnDragStart, OnDrag and OnDragEnd to project mouse
		// positions, so it must be in place before any drag.
		mainCanvas.enabled = true;
		mainCanvas.worldCamera = Global.uiCamera;
		// The first read of colliders builds the cached array, so the UICollider setup runs before
		// any BoxCollider is enabled.
		for (var i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = true;
		}
		Color test = new Color(0.0f, 0.5f, 0.0f);
		encreasedColor = test;
		decreasedColor = Color.red;

		// GetComponentsInChildren is called without includeInactive, so only active descendants
		// are visited and a widget that starts inactive stays unbound. Each case below matches a
		// child by its exact name; renaming a child in the hierarchy leaves its field null.
		Transform[] rows = gameObject.GetComponentsInChildren<Transform>();
		int buttonStep = 0;
		for (var r = 0; r < rows.Length; r++)
		{
			EventTrigger.Entry tempEntry = new EventTrigger.Entry();

			switch (rows[r].name)
			{
				// Each *TextTooltip child gets a new trigger list, discarding any entries set in
				// the editor. An enter entry shows a localized description anchored to the object,
				// and an exit entry hides it. The lambdas read the field rather than a local, so
				// they use the object bound last under that name.
				case "FireTextTooltip":
					fireObject = rows[r].gameObject;
					var fireTrigger = fireObject.GetComponent<EventTrigger>() ?? fireObject.AddComponent<EventTrigger>();
					fireTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Fire Stat")), fireObject) ; });
					fireTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					fireTrigger.triggers.Add(tempEntry);
					break;

				// The plain *Text children are the value labels written by StatText and
				// UpdateInventory.
				case "FireText":
					fireRessit = rows[r].GetComponent<Text>();
					break;


				case "AirTextTooltip":
					airObject = rows[r].gameObject;
					var airTrigger = airObject.GetComponent<EventTrigger>() ?? airObject.AddComponent<EventTrigger>();
					airTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Air Stat")), airObject);});
					airTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					airTrigger.triggers.Add(tempEntry);
					break;

				case "AirText":
					airRessit = rows[r].GetComponent<Text>();
					break;

				case "WaterTextTooltip":
					waterObject = rows[r].gameObject;
					var waterTrigger = waterObject.GetComponent<EventTrigger>() ?? waterObject.AddComponent<EventTrigger>();
					waterTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Water Stat")), waterObject); });
					waterTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					waterTrigger.triggers.Add(tempEntry);
					break;

				case "WaterText":
					waterRessist = rows[r].GetComponent<Text>();
					break;
				
				case "EarthTextTooltip":
					earthObject = rows[r].gameObject;
					var earthTrigger = earthObject.GetComponent<EventTrigger>() ?? earthObject.AddComponent<EventTrigger>();
					earthTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Earth Stat")), earthObject); });
					earthTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					earthTrigger.triggers.Add(tempEntry);
					break;

				case "EarthText":
					earthRessist = rows[r].GetComponent<Text>();
					break;

				case "VoidTextTooltip":
					voidObject = rows[r].gameObject;
					var voidTrigger = voidObject.GetComponent<EventTrigger>() ?? voidObject.AddComponent<EventTrigger>();
					voidTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Void Stat")), voidObject); });
					voidTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					voidTrigger.triggers.Add(tempEntry);
					break;

				case "VoidText":
					voidRessist = rows[r].GetComponent<Text>();
					break;

				case "ArmorTextTooltip":
					armorObject = rows[r].gameObject;
					var armorTrigger = armorObject.GetComponent<EventTrigger>() ?? armorObject.AddComponent<EventTrigger>();
					armorTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Defense Stat")), armorObject); });
					armorTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID =EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					armorTrigger.triggers.Add(tempEntry);
					break;

				case "ArmorText":
					armor = rows[r].GetComponent<Text>();
					break;

				case "DamageTextTooltip":
					damageObject = rows[r].gameObject;
					var damageTrigger = damageObject.GetComponent<EventTrigger>() ?? damageObject.AddComponent<EventTrigger>();
					damageTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					// The damage tooltip is built on every hover from live values. Ranged and
					// magical lines always pass min and max to their format strings, while the
					// melee line collapses to one number when min equals max. Mathf.Abs is applied
					// to every figure, so only magnitudes are shown.
					tempEntry.callback.AddListener((eventData) => {
						string rangeDamage = string.Format(ScriptLocalization.Get("Ranged stat"), Mathf.Abs(Global.player.GetMinDamage(WeaponDamageType.Ranged, true, true, false)), Mathf.Abs(Global.player.GetMaxDamage(WeaponDamageType.Ranged, true, false)));
						string meleeDamage = string.Format(ScriptLocalization.Get("Melee stat"), Mathf.Abs(Global.player.GetMinDamage(WeaponDamageType.Melee, true, true, false)) == Mathf.Abs(Global.player.GetMaxDamage(WeaponDamageType.Melee, true, false)) ? Mathf.Abs(Global.player.GetMinDamage(WeaponDamageType.Melee, true, true, false)).ToString() : Mathf.Abs(Global.player.GetMinDamage(WeaponDamageType.Melee, true, true, false)) + " - " + Mathf.Abs(Global.player.GetMaxDamage(WeaponDamageType.Melee, true, false)));
						string magicalDamage = string.Format(ScriptLocalization.Get("Magical stat"), Mathf.Abs(Global.player.GetMinDamage(WeaponDamageType.Magical, true, true, false)), Mathf.Abs(Global.player.GetMaxDamage(WeaponDamageType.Magical, true, false)));
						ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Damage Stat")) + "\n" + rangeDamage + "\n" + meleeDamage + "\n" + magicalDamage, damageObject);
					});
					damageTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					damageTrigger.triggers.Add(tempEntry);
					break;

				case "DamageText":
					damage = rows[r].GetComponent<Text>();
					break;

				case "CriticalTextTooltip":
					criticalObject = rows[r].gameObject;
					var critialTrigger = criticalObject.GetComponent<EventTrigger>() ?? criticalObject.AddComponent<EventTrigger>();
					critialTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Crit Stat")), criticalObject); });
					critialTrigger.triggers.Add(tempEntry);
					
					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					critialTrigger.triggers.Add(tempEntry);
					break;

				case "CriticalText":
					critical = rows[r].GetComponent<Text>();
					break;

				case "DodgeTextTooltip":
					dodgeObject = rows[r].gameObject;
					var dodgeTrigger = dodgeObject.GetComponent<EventTrigger>() ?? dodgeObject.AddComponent<EventTrigger>();
					dodgeTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Dodge Stat")), dodgeObject); });
					dodgeTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					dodgeTrigger.triggers.Add(tempEntry);
					break;

				case "DodgeText":
					dodge = rows[r].GetComponent<Text>();
					break;

				case "StrenghtTextTooltip":
					strenghtObject = rows[r].gameObject;
					var strenghtTrigger = strenghtObject.GetComponent<EventTrigger>() ?? strenghtObject.AddComponent<EventTrigger>();
					strenghtTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Strength Stat")), strenghtObject); });
					strenghtTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					strenghtTrigger.triggers.Add(tempEntry);
					break;

				case "StrenghtText":
					strenght = rows[r].GetComponent<Text>();
					break;

				case "IntelectTextTooltip":
					intelectObject = rows[r].gameObject;
					var intelectTrigger = intelectObject.GetComponent<EventTrigger>() ?? intelectObject.AddComponent<EventTrigger>();
					intelectTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Intellect Stat")), intelectObject); });
					intelectTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					intelectTrigger.triggers.Add(tempEntry);
					break;

				case "IntelectText":
					intelect = rows[r].GetComponent<Text>();
					break;

				case "AgilityTextTooltip":
					agilityObject = rows[r].gameObject;
					var agilityTrigger = agilityObject.GetComponent<EventTrigger>() ?? agilityObject.AddComponent<EventTrigger>();
					agilityTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Agility Stat")), agilityObject); });
					agilityTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					agilityTrigger.triggers.Add(tempEntry);
					break;

				case "AgilityText":
					agility = rows[r].GetComponent<Text>();
					break;

				case "EnduranceTextTooltip":
					enduranceObject = rows[r].gameObject;
					var enduranceTrigger = enduranceObject.GetComponent<EventTrigger>() ?? enduranceObject.AddComponent<EventTrigger>();
					enduranceTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Endurance Stat")), enduranceObject); });
					enduranceTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					enduranceTrigger.triggers.Add(tempEntry);
					break;

				case "EnduranceText":
					endurance = rows[r].GetComponent<Text>();
					break;

				case "LuckTextTooltip":
					luckObject = rows[r].gameObject;
					var luckTrigger = luckObject.GetComponent<EventTrigger>() ?? luckObject.AddComponent<EventTrigger>();
					luckTrigger.triggers = new List<EventTrigger.Entry>();

					//enter
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerEnter;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Luck Stat")), luckObject); });
					luckTrigger.triggers.Add(tempEntry);

					//exit
					tempEntry = new EventTrigger.Entry();
					tempEntry.eventID = EventTriggerType.PointerExit;
					tempEntry.callback.AddListener((eventData) => { ToolTip.inst.HideToolTip(); });
					luckTrigger.triggers.Add(tempEntry);
					break;

				case "LuckText":
					luck = rows[r].GetComponent<Text>();
					break;

				case "Level Text":
					level = rows[r].GetComponent<Text>();
					break;

				case "Exp Text":
					experience = rows[r].GetComponent<Text>();
					break;

				case "HP Text":
					health = rows[r].GetComponent<Text>();
					break;

				case "MP Text":
					mana = rows[r].GetComponent<Text>();
					break;

				case "ExpBarImage":
					expBar = rows[r].GetComponent<Image>();
					break;

				case "CoinText":
					coins = rows[r].GetComponent<Text>();
					break;

				case "StatTab":
					statTab = rows[r].gameObject;
					break;

				case "VirtualItemTab":
					virtualItemTab = rows[r].gameObject;
					// The counter is the first Text found under the tab, so no other Text may come
					// before it in the hierarchy.
					virtualItemCount = virtualItemTab.GetComponentInChildren<Text>();
					break;

				case "statCount":
					statCount = rows[r].GetComponent<Text>();
					break;

				case "ExitButton":
					exitButton = rows[r].GetComponent<Button>();
					// Closing through this button also plays the click sound; Escape in Update
					// closes without it.
					exitButton.onClick.AddListener(() => { CloseWindow(); Global.uiSound.ButtonClick(); });
					break;

				case "Buttons":
					// Each row named Buttons adds its first button as a raise arrow and its second
					// as a lower arrow. The button's own name is captured and later matched by
					// substring in StatValueChange, so it must contain Strength, Intelect, Agility
					// or Endurance; any other name falls through to luck. At most five such rows
					// fit the ten-slot array.
					Button[] arrowButtons = rows[r].gameObject.GetComponentsInChildren<Button>();
					string tempName1 = arrowButtons[0].transform.name;
					statButtons[buttonStep] = arrowButtons[0];
					statButtons[buttonStep].onClick.AddListener(() => { StatValueChange(tempName1, 1); Global.uiSound.LevelPointAdd(); });
					buttonStep++;

					string tempName2 = arrowButtons[1].transform.name;
					statButtons[buttonStep] = arrowButtons[1];
					statButtons[buttonStep].onClick.AddListener(() => { StatValueChange(tempName2, -1); Global.uiSound.LevelPointRemove(); });
					buttonStep++;
					break;

				case "HPProgressBar":
					hpBarImage = rows[r].GetComponent<Image>();
					break;

				case "MPProgressBar":
					mpbarImage = rows[r].GetComponent<Image>();
					break;

				case "Melee":
					melee = rows[r].GetComponent<Image>();
					break;

				case "Ranged":
					ranged = rows[r].GetComponent<Image>();
					break;

				case "Magical":
					magical = rows[r].GetComponent<Image>();
					break;

				case "InventoryTabs":
					// Child 0 is the item tab and child 1 the gem tab, which is the order
					// currentbag relies on. Their drag hooks are set to empty actions, and
					// toggling either one redraws only the grid.
					itemTab = rows[r].transform.GetChild(0).GetComponent<MyToggleButton>();
					gemTab = rows[r].transform.GetChild(1).GetComponent<MyToggleButton>();
					itemTab.DragAction = gemTab.DragAction = (a) =>
					{
					};
					itemTab.EndDragAction = gemTab.EndDragAction = (a) =>
					{
					};
					gemTab.button.onValueChanged.AddListener((x) =>
					{
						UpdateInventory(false, false, true);
					});
					itemTab.button.onValueChanged.AddListener((x) =>
					{
						UpdateInventory(false, false, true);
					});
					break;

				case "Bookmark":
					// Each child of Bookmark becomes one buff slot. UpdateInventory expects each
					// slot to hold at least three Images and a Text.
					buffs = new GameObject[rows[r].childCount];
					for (int I = 0; I < buffs.Length; I++)
					{
						buffs[I] = rows[r].GetChild(I).gameObject;
					}
					break;

				case "Grid":
					// Cells are created in child order, and that order is the index used against
					// currentbag.items. UpdateInventory reads the bag at every cell index, so the
					// bag needs at least as many slots as the grid has children.
					inventoryCells = new InventoryCell[rows[r].childCount];

					for (int T = 0; T < rows[r].childCount; T++)
					{
						InventoryCell inventoryCell = new InventoryCell();
						inventoryCell.gameObject = rows[r].GetChild(T).gameObject;
						inventoryCells[T] = inventoryCell;
					}
					break;

				case "EquipableSlots":
					// Slot groups are visited in child order. Inside a group, a child named Lock
					// icon becomes that group's overlay and every other child becomes the next
					// equipment cell. The resulting order must match the index layout noted on
					// equippedItems.
					equippedItems = new InventoryCell[8];
					var ticker = 0;
					for (int E = 0; E < rows[r].childCount; E++)
					{
						for (int K = 0; K < rows[r].GetChild(E).transform.childCount; K++)
						{
							var cell = new InventoryCell();
							if (rows[r].GetChild(E).transform.GetChild(K).gameObject.name == "Lock icon")
							{
								lockImage[E] = rows[r].GetChild(E).transform.GetChild(K).transform.GetComponent<Image>();
							}
							else
							{
								cell.gameObject = rows[r].GetChild(E).transform.GetChild(K).gameObject;
								equippedItems[ticker] = cell;
								ticker++;
							}
						}
					}
					break;

				case "PlayerImage":
					// One PlayerView per child. In the Tavern, each view is pre-filled from the
					// saved character whose enum name equals the child's name, using a Player
					// rebuilt from that save rather than Global.player.
					playerView = new PlayerView[rows[r].childCount];
					for (int Q = 0; Q < playerView.Length; Q++)
					{
						playerView[Q] = new PlayerView(rows[r].GetChild(Q).gameObject);
						var currentScene = SceneManager.GetActiveScene();
						if (currentScene.name == "Tavern")
						{
							for (int W = 0; W < SaveManager.inst.initialSave.players.Count; W++)
							{
								if ((playerView[Q].mainObject.transform.name) == SaveManager.inst.initialSave.players[W].characterEnum.ToString())
								{
									playerView[Q].UpdateItems(new Player(SaveManager.inst.initialSave.players[W]));
									break;
								}
							}
						}
					}
					break;

				case "SortingButton":
					sortingButton = rows[r].GetComponent<Button>();
					sortingButton.onClick.AddListener(() => SortItems());
					break;

				default:
					break;
			}
		}

		// Grid and equipment cells get the same event wiring. Later code tells them apart with
		// equippedItems.ContainsOne or a name containing slot.
		var temp = new List<InventoryCell>(inventoryCells);
		temp.AddRange(equippedItems);
		for (var p = 0; p < temp.Count; p++)
		{
			// cell is declared inside the loop, so each lambda below captures its own cell rather
			// than the last one.
			var cell = temp[p];
			var dragTrigger = temp[p].gameObject.GetComponent<EventTrigger>() ?? temp[p].gameObject.AddComponent<EventTrigger>();
			// Assigning a new list drops any entries already on the trigger, so the entries added
			// below are the cell's only handlers.
			dragTrigger.triggers = new List<EventTrigger.Entry>();

			var newEntry = new EventTrigger.Entry();
			newEntry.eventID = EventTriggerType.Drag;
			// Drag and BeginDrag react only while the left button is held, so right-button drags
			// do nothing.
			newEntry.callback.AddListener((eventData) => { if (!Input.GetMouseButton(0)) return; OnDrag(); });
			dragTrigger.triggers.Add(newEntry);

            newEntry = new EventTrigger.Entry();
			newEntry.eventID = EventTriggerType.BeginDrag;
			newEntry.callback.AddListener((eventData) => { if (!Input.GetMouseButton(0)) return; OnDragStart(cell); SetCursor(cell, true); });
			dragTrigger.triggers.Add(newEntry);

            newEntry = new EventTrigger.Entry();
			newEntry.eventID = EventTriggerType.EndDrag;
			// EndDrag needs the left button released this frame. OnDragEnd returns at once when no
			// drag data was set, for example when the drag began on an empty or locked cell.
			newEntry.callback.AddListener((eventData) => { if (!Input.GetMouseButtonUp(0)) return; OnDragEnd(cell, eventData as PointerEventData); SetCursor(cell); });
			dragTrigger.triggers.Add(newEntry);

            newEntry = new EventTrigger.Entry();
			newEntry.eventID = EventTriggerType.PointerDown;
			// Right-click handler. For consumables, books and identified equipment it sets
			// mouseClicks to 1, so OnClick's increment reaches 2 and checkMouseDoubleClick treats
			// the right-click as a double-click once the 0.25 s wait ends. UnsealItem then
			// identifies, unseals or reads a scroll, and the tooltip is re-shown for the updated
			// cell.
			newEntry.callback.AddListener((eventData) => {
				if (Input.GetMouseButtonDown(1))
				{
					if (cell.item is ConsumableItem || cell.item is Book)
					{
						mouseClicks = 1;
						OnClick(cell);
						SetCursor(cell);
					}
					else if (cell.item is EquipableItem && ((EquipableItem) cell.item).isIdentified)
					{
						mouseClicks = 1;
						OnClick(cell);
					}
					UnsealItem(cell);
					UpdateInventory(false, false);
				}
				Tooltip.inst.HideTooltip();
				Tooltip.inst.ShowTooltip(eventData as PointerEventData, cell);
				SetCursor(cell, false, true);
			});
			dragTrigger.triggers.Add(newEntry);

            newEntry = new EventTrigger.Entry();
			newEntry.eventID = EventTriggerType.PointerUp;
			// After a left release, or whenever a non-default cursor is showing, the cursor is
			// recomputed for the cell.
			newEntry.callback.AddListener((eventData) => { if (Input.GetMouseButtonUp(0) || !DefaultCursorIsActive()) { SetCursor(cell); } });
			dragTrigger.triggers.Add(newEntry);

			newEntry = new EventTrigger.Entry();
			newEntry.eventID = EventTriggerType.PointerEnter;
			// While a drag is in progress (drag data set), the grab cursor is kept. Otherwise the
			// cell's contents decide the cursor.
			newEntry.callback.AddListener((eventData) => {
				if (DragableObject.inst.data == null)
				{
					SetCursor(cell);
				}
				Tooltip.inst.ShowTooltip(eventData as PointerEventData, cell);
			});
			dragTrigger.triggers.Add(newEntry);

            newEntry = new EventTrigger.Entry();
			newEntry.eventID = EventTriggerType.PointerExit;
			newEntry.callback.AddListener((eventData) => {
				Tooltip.inst.HideTooltip();
				if (DragableObject.inst.data == null)
				{
					UnSetCursor();
				}
			});
			dragTrigger.triggers.Add(newEntry);

			// A second PointerDown entry. EventTrigger runs every entry for an event, so this runs
			// alongside the right-click handler above. Left clicks feed the double-click counter,
			// and any click with Shift held splits the stack.
			newEntry = new EventTrigger.Entry();
			newEntry.eventID = EventTriggerType.PointerDown;
			newEntry.callback.AddListener((eventData) => {
				if (Input.GetMouseButtonDown(0))
					{
						OnClick(cell);
					}
				if (shiftSelected)
				{
					Split(cell);
				}
			});
			dragTrigger.triggers.Add(newEntry);
		}

		// Buff slots keep any existing trigger entries and gain new ones. id is copied per
		// iteration so each enter handler passes its own slot index to the skill tooltip. The two
		// exit entries hide both the ToolTip and the Tooltip singletons.
		for (var i = 0; i < buffs.Length; i++)
		{
			var t = buffs[i];
			var tempTrigger = buffs[i].gameObject.GetComponent<EventTrigger>() ?? buffs[i].gameObject.AddComponent<EventTrigger>();
			var tempEntry = new EventTrigger.Entry();
			var id = i;
			tempEntry = new EventTrigger.Entry();
			tempEntry.eventID = EventTriggerType.PointerEnter;
			tempEntry.callback.AddListener((eventData) => {
				Tooltip.inst.ShowTooltip(eventData as PointerEventData, "SkillToolTip",id);
			});
			tempTrigger.triggers.Add(tempEntry);

			tempEntry = new EventTrigger.Entry();
			tempEntry.eventID = EventTriggerType.PointerExit;
			tempEntry.callback.AddListener((eventData) => {
				ToolTip.inst.HideToolTip();
			});
			tempTrigger.triggers.Add(tempEntry);

			tempEntry = new EventTrigger.Entry();
			tempEntry.eventID = EventTriggerType.PointerExit;
			tempEntry.callback.AddListener((eventData) => {
				Tooltip.inst.HideTooltip();
			});
			tempTrigger.triggers.Add(tempEntry);
		}

		// The scale is read before the window is hidden, and OpenWindow animates back to it.
		// Ending Awake inactive means the window starts closed, and Update and the scene-load
		// handler run only while it is active.
		defaultSize = gameObject.transform.GetChild(0).gameObject.transform.localScale;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Refreshes every PlayerView from the save. The live Global.player is used for its own type,
	/// and a Player rebuilt from the save for each other type. selectedPlayer points at each saved
	/// character while its view is filled and is restored at the end.
	/// </summary>
	public void UpdateItems()
	{
		var headHunter = SaveManager.inst.initialSave.selectedPlayer;
		for (int i = 0; i < playerView.Length; i++)
		{
			for (int j = 0; j < SaveManager.inst.initialSave.players.Count; j++)
			{
				if ((playerView[i].mainObject.transform.name) == SaveManager.inst.initialSave.players[j].characterEnum.ToString())
				{
					SaveManager.inst.initialSave.selectedPlayer = SaveManager.inst.initialSave.players[j].characterEnum;
					if (SaveManager.inst.initialSave.players[j].characterEnum == Global.player.type)
					{
						playerView[i].UpdateItems(Global.player);
					}
					else
					{
						playerView[i].UpdateItems(new Player(SaveManager.inst.initialSave.players[j]));

					}
					break;
				}
			}
		}
		// Global.player is left null on return. A player must be assigned before anything that
		// reads it runs, including UpdateInventory and currentView.
		Global.player = null;
		SaveManager.inst.initialSave.selectedPlayer = headHunter;
	}
	/// <summary>
	/// Writes a stat label. startValue carries the live value and currentValue the snapshot field.
	/// Snapshot 12 with live 15 gives "15 + 3" in green; live 10 gives "10 - 2" in red. The
	/// snapshot is not written here: the highlight coroutine later stores the live value into the
	/// field named by propertyName and resets the label to the plain number.
	/// </summary>
	private void StatText(Text textComponent, ref int currentValue, int startValue, string propertyName)
	{
		string change = startValue.ToString();
        if (currentValue != startValue)
		{
			string tempText = startValue > currentValue ? " + " : " - ";
			tempText += Mathf.Abs(currentValue - startValue);
			change += tempText.SetColor(startValue > currentValue ? encreasedColor : decreasedColor, true);

			// Only active labels start a highlight. A hidden label keeps its delta, and its
			// snapshot stays unchanged until an update finds it active.
			if (textComponent.IsActive())
				StartCoroutine(TextHighlightCoroutine(textComponent, startValue.ToString(), propertyName, startValue));
		}
		
		textComponent.text = change;
	}

	/// <summary>
	/// Same pattern with two-decimal percentages: snapshot 5.50 with live 7.25 gives "7.25% +
	/// 1.75%". The delta appears only when the values differ and the CompareFloat check with
	/// tolerance 0.01 also passes; otherwise only the plain value is written.
	/// </summary>
	private void StatText(Text textComponent, ref float currentValue, float startValue, string propertyName)
	{
		string change = startValue.ToString("F2") + "%";
		if (currentValue != startValue && currentValue.CompareFloat(startValue, 0.01f))
		{
			string tempText = startValue > currentValue ? " + " : " - ";
			tempText += Mathf.Abs(currentValue - startValue).ToString("F2") + "%";
			change += tempText.SetColor(startValue > currentValue ? encreasedColor : decreasedColor, true);

			if (textComponent.IsActive())
				StartCoroutine(TextHighlightCoroutine(textComponent, startValue.ToString("F2") + "%", propertyName, startValue));
		}
		
		textComponent.text = change;
	}
	#endregion

	#region Window Methods
	/// <summary>
	/// Works as a toggle, so a call while open closes the window. Opening is refused while the
	/// player walks towards an exit, or while another screen owns Global.activeScreen. Otherwise
	/// the method claims the screen, re-enables colliders, takes a snapshot of every stat shown and
	/// draws.
	/// </summary>
	public void OpenWindow()
	{
		
		if (Global.player != null && Global.player.movingTowardsExit)
			return;
		if (gameObject.activeSelf)
		{
			CloseWindow();
			return;
		}
		if (Global.activeScreen != ActiveScreenType.None)
			return;
		SpeechBubble.inst.HideBubble();
		Global.activeScreen = ActiveScreenType.Inventory;
		Global.uiSound.OpenUISound();
		isOpen = true;
		gameObject.SetActive(true);
		gameObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);
		// Remembered so StatValueChange can tell how many points were spent during this opening.
		availablePoints = SaveManager.inst.initialSave.legacyStats.availablePoints;
		
		for (var i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = true;
		}
		
		if (currentbag == null || characterType != Global.player.type)
		{
			characterType = Global.player.type;
		}
		
		// Stats are recalculated before the snapshot, so the baselines reflect current gear and
		// the first draw shows no deltas.
		Global.player.RecalculateStats();
		startInitialStrenght = Global.player.strength.initial;
		startInitialIntelect = Global.player.intellect.initial;
		startInitialAgility = Global.player.agility.initial;
		startInitialEndurance = Global.player.endurance.initial;
		startInitialLuck = Global.player.luck.initial;

		startCurrentStrenght = Global.player.strength.current;
		startCurrentIntelect = Global.player.intellect.current;
		startCurrentAgility = Global.player.agility.current;
		startCurrentEndurance = Global.player.endurance.current;
		startCurrentLuck = Global.player.luck.current;
		startFireRessit = Global.player.GetFireResist();
		startEarthRessist = Global.player.GetEarthResist();
		startAirRessit = Global.player.GetAirResist();
		startVoidRessist = Global.player.GetVoidResist();
		startWaterRessist = Global.player.GetWaterResist();
		startDefence = Global.player.GetDefense();
		// The damage type comes from the left hand first, then the right, skipping disabled or
		// disarmed items; with neither it stays None. UpdateInventory makes the same choice, so
		// min and max damage are compared for the same type.
		var type = WeaponDamageType.None;
		if (Global.player.leftHand != null && Global.player.leftHand is Weapon && !Global.player.leftHand.isDisabled && !Global.player.leftHand.isDisarmed)
		{
			type = ((Weapon)Global.player.leftHand).damageType;
		}
		else if (Global.player.rightHand != null && Global.player.rightHand is Weapon && !Global.player.rightHand.isDisabled && !Global.player.rightHand.isDisarmed)
		{
			type = ((Weapon)Global.player.rightHand).damageType;
		}
		startMinDamage = Global.player.GetMinDamage(type);
		startMaxDamage = Global.player.GetMaxDamage(type);
		startCritical = Global.player.GetCrit();
		startDodge = Global.player.GetDodge();
		// currentView throws when no PlayerView matches the player's type, which aborts the
		// opening before anything is drawn.
		currentView.mainObject.SetActive(true);
		UpdateInventory();
		// Outside the Tavern, the action bar's pause and map buttons stay disabled until
		// CloseWindow turns them back on.
		if (SceneManager.GetActiveScene().name != "Tavern")
		{
			ToolTip.inst.HideToolTip();
			ActionBar.inst.pause.enabled = false;
			ActionBar.inst.dungeonMap.enabled = false;
		}
	}

	/// <summary>
	/// Hides both tooltip systems, hands the player to the information window, releases the active
	/// screen and resets the cursor. It is reached from the exit button, from Escape and from the
	/// toggle in OpenWindow.
	/// </summary>
	public void CloseWindow()
	{
		Tooltip.inst.HideTooltip();
		ToolTip.inst.HideToolTip();
		CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
		Global.activeScreen = ActiveScreenType.None;
		gameObject.SetActive(false);
		currentView.mainObject.SetActive(false);
		Global.uiSound.CloseUISound();
		UnSetCursor();
		// In the Tavern only, the first close after opening writes the player over its saved
		// entry, matched by character type. It gives that entry an empty seven-slot skill array if
		// it has none, saves the game and advances the tutorial. isOpen is cleared only on this
		// path.
		if (isOpen)
		{
			if (SceneManager.GetActiveScene().name == "Tavern")
			{
				isOpen = false;
				for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
				{
					if (SaveManager.inst.initialSave.players[i].characterEnum == Global.player.type)
					{
						SaveManager.inst.initialSave.players[i] = Global.player.SaveCharacter();
						if (SaveManager.inst.initialSave.players[i].skills == null)
						{
							SaveManager.inst.initialSave.players[i].skills = new BaseSkill[7];
						}
						SaveManager.inst.SaveGame();
						break;
					}
				}
				TutorialUI.inst.NextTutorial();
			}
		}
		if (SceneManager.GetActiveScene().name != "Tavern")
		{
			ActionBar.inst.pause.enabled = true;
			ActionBar.inst.dungeonMap.enabled = true;
			ActionBar.inst.openMenu = false;
		}
	}
	#endregion

	#region Character Screen Methods
	/// <summary>
	/// Applies one arrow click, moving points between the save's pool and a stat's initial value.
	/// Without Shift the step is ±1. With Shift, a raise takes min(5, points left) and a lower
	/// takes min(5, points spent this opening). Example: open with 8 points and spend 3, leaving 5;
	/// a Shift-lower then uses val = -3.
	/// </summary>
	private void StatValueChange(string statName, int value)
	{
		int val = value;
		if(shiftSelected)
		{
			if (value > 0)
			{
				if (SaveManager.inst.initialSave.legacyStats.availablePoints >= 5)
				{
					val = 5;
				}
				else
				{
					val = SaveManager.inst.initialSave.legacyStats.availablePoints;
				}
				
			}
			else
			{
				if (availablePoints - SaveManager.inst.initialSave.legacyStats.availablePoints >= 5)
				{
					val = -5;
				}
				else
				{
					val = -(availablePoints - SaveManager.inst.initialSave.legacyStats.availablePoints);
				}
			}
		}
			
		// The stat is chosen by substring of the button name, and a lower is clamped at the value
		// the stat had when the window opened. Example: baseline 10, current 12, val -5. val
		// becomes 12 − 10 = 2 and the stat is set back to 10, so two points return to the pool
		// below.
		if (statName.Contains("Strength"))
		{
			if (val < 0 && Global.player.strength.initial + val < startInitialStrenght)
			{
				val = Global.player.strength.initial - startInitialStrenght;
				Global.player.strength.initial = startInitialStrenght;

			}
			else
			{
				Global.player.strength.initial += val;
			}
			// The lower arrow stays usable only while the stat is above its baseline.
			strenghtDownButton.interactable = !(startInitialStrenght == Global.player.strength.initial);
        }
		else if (statName.Contains("Intelect"))
		{
			if (val < 0 && Global.player.intellect.initial + val < startInitialIntelect)
			{
				val = Global.player.intellect.initial - startInitialIntelect;
				Global.player.intellect.initial = startInitialIntelect;
			}
            else
            {
                Global.player.intellect.initial += val;
            }

            intelectDownButton.interactable = !(startInitialIntelect == Global.player.intellect.initial);
        }
		else if (statName.Contains("Agility"))
		{
			if (val < 0 && Global.player.agility.initial + val < startInitialAgility)
			{
				val = Global.player.agility.initial - startInitialAgility;
				Global.player.agility.initial = startInitialAgility;

			}
            else
            {
                Global.player.agility.initial += val;
            }

            agilityDownButton.interactable = !(startInitialAgility == Global.player.agility.initial);
        }
		else if (statName.Contains("Endurance"))
		{
			if (val < 0 && Global.player.endurance.initial + val < startInitialEndurance)
			{
				val = Global.player.endurance.initial - startInitialEndurance;
				Global.player.endurance.initial = startInitialEndurance;
			}
            else
            {
                Global.player.endurance.initial += val;
            }

            enduranceDownButton.interactable = !(startInitialEndurance == Global.player.endurance.initial);
        }
		else
		{
			if (val < 0 && Global.player.luck.initial + val < startInitialLuck)
			{
				val = Global.player.luck.initial - startInitialLuck;
				Global.player.luck.initial = startInitialLuck;

			}
            else
            {
                Global.player.luck.initial += val;
            }

            luckDownButton.interactable = !(startInitialLuck == Global.player.luck.initial);
        }
            
        // The loop runs |val| times and subtracts value (±1) each time, so the pool changes by
        // |val| points: taken for a raise, returned for a lower. After the clamp in the example
        // above, value −1 runs twice and adds 2.
        for (int i = 0; i < Mathf.Abs(val); i++)
		{
			SaveManager.inst.initialSave.legacyStats.availablePoints -= value;
		}
		// Only the even-indexed raise arrows are toggled here, and they stay enabled while points
		// remain.
		for (int i = 0; i < statButtons.Length; i+=2)
		{
			statButtons[i].interactable = (SaveManager.inst.initialSave.legacyStats.availablePoints > 0);
		}
		
		// Stats are redrawn, but the grid and the arrow visibility layout are left as they are.
		UpdateInventory(true, false, false);
	}

	/// <summary>
	/// Right-click action. Unidentified equipment is identified in place. A sealed item is replaced
	/// by what its UnsealItem returns, and that result is also written into the bag slot, because
	/// the cell now holds a different reference. A scroll of return runs its consume skill, but
	/// only in DungeonScene.
	/// </summary>
	private void UnsealItem(InventoryCell cell)
	{
		if (cell.item is EquipableItem && !((EquipableItem) cell.item).isIdentified)
		{
			((EquipableItem) cell.item).IdentifyItem(true, true);
			UpdateInventory(false, false, true);
		}
		else if (cell.item != null && cell.item is SealedItem)
		{
			cell.item = ((SealedItem) cell.item).UnsealItem();
			// The cell's grid index is its bag index. Equipment cells never match here, so for
			// them only the cell is updated.
			for (int i = 0; i < inventoryCells.Length; i++)
			{
				if (inventoryCells[i] == cell)
				{
					currentbag.items[i].item = inventoryCells[i].item;
					break;
				}
			}
		}
		else if (cell.item != null && cell.item is ScrollOfReturn)
		{
			if (SceneManager.GetActiveScene().name == "DungeonScene")
			{
				ScrollOfReturn scroll = cell.item as ScrollOfReturn;
				scroll.consumeSkill.CreateAction(Global.player);
			}
		}
	}

	/// <summary>
	/// Redraws the window from Global.player. updateStats rewrites every stat label and the buff
	/// bar. updateButtonState shows or hides the stat arrows. inventoryUpdate copies the bag and
	/// equipment into the cells, pulls waiting cloud items into empty slots and refreshes the
	/// character view.
	/// </summary>
	public void UpdateInventory(bool updateStats = true, bool updateButtonState = true, bool inventoryUpdate = true)
	{
		// Keeps the item tab toggle in step with the bag actually shown.
		itemTab.isOn = currentbag.Equals(Global.player.inventory[0]);
		virtualItemTab.SetActive(Global.player.cloudInventory != null && Global.player.cloudInventory.Count > 0);
		if (virtualItemTab.activeSelf)
		{
			virtualItemCount.text = Global.player.cloudInventory.Count.ToString();
		}

		if (updateStats)
		{
			// Stopping all coroutines abandons pending highlights before their reflection write,
			// so the snapshots keep their old values and this call shows the whole delta since the
			// last completed highlight. Each label's tween is cancelled so no fade keeps running
			// on rewritten text.
			StopAllCoroutines();
			LeanTween.cancel(strenght.gameObject);
			LeanTween.cancel(endurance.gameObject);
			LeanTween.cancel(agility.gameObject);
			LeanTween.cancel(intelect.gameObject);
			LeanTween.cancel(luck.gameObject);
			LeanTween.cancel(damage.gameObject);
			LeanTween.cancel(armor.gameObject);
			LeanTween.cancel(critical.gameObject);
			LeanTween.cancel(dodge.gameObject);
			LeanTween.cancel(fireRessit.gameObject);
			LeanTween.cancel(airRessit.gameObject);
			LeanTween.cancel(waterRessist.gameObject);
			LeanTween.cancel(earthRessist.gameObject);
			LeanTween.cancel(voidRessist.gameObject);
			
			Global.player.RecalculateStats();
			string change = string.Empty;

			StatText(strenght, ref startCurrentStrenght, Global.player.strength.current, "startCurrentStrenght");
			StatText(endurance, ref startCurrentEndurance, Global.player.endurance.current, "startCurrentEndurance");
			StatText(agility, ref startCurrentAgility, Global.player.agility.current, "startCurrentAgility");
			StatText(intelect, ref startCurrentIntelect, Global.player.intellect.current, "startCurrentIntelect");
			StatText(luck, ref startCurrentLuck, Global.player.luck.current, "startCurrentLuck");

			LeanTween.cancel(damage.gameObject);
			var type = WeaponDamageType.None;
			if (Global.player.leftHand != null && Global.player.leftHand is Weapon && !Global.player.leftHand.isDisabled && !Global.player.leftHand.isDisarmed)
			{
				type = ((Weapon)Global.player.leftHand).damageType;
			} else if (Global.player.rightHand != null && Global.player.rightHand is Weapon && !Global.player.rightHand.isDisabled && !Global.player.rightHand.isDisarmed)
			{
				type = ((Weapon)Global.player.rightHand).damageType;
			}

			// When both ends match the snapshot, the label is one number if min equals max, and
			// "min - max" otherwise. Otherwise each end that moved gets a bracketed coloured
			// delta: snapshot 4-8 with live 5-8 gives "5 (+1) - 8", with +1 in green.
			if (startMinDamage == Global.player.GetMinDamage(type) && startMaxDamage == Global.player.GetMaxDamage(type))
			{
				damage.text = Global.player.GetMinDamage(type) == Global.player.GetMaxDamage(type) ? Global.player.GetMinDamage(type).ToString() : Global.player.GetMinDamage(type) + " - " + Global.player.GetMaxDamage(type);
			}
			else
			{
				damage.text = Global.player.GetMinDamage(type).ToString();
				if (startMinDamage != Global.player.GetMinDamage(type))
				{
					damage.text += " (";
					if (startMinDamage < Global.player.GetMinDamage(type))
					{
						change += "+" + Mathf.Abs(Global.player.GetMinDamage(type) - startMinDamage);
						change = change.SetColor(encreasedColor, true);
					}
					else
					{
						change += "-" + Mathf.Abs(Global.player.GetMinDamage(type) - startMinDamage);
						change = change.SetColor(decreasedColor, true);
					}
					damage.text += change;
					damage.text += ")";
				}
				damage.text += " - ";

				change = string.Empty;

				damage.text += Global.player.GetMaxDamage(type);

				if (startMaxDamage != Global.player.GetMaxDamage(type))
				{
					damage.text += " (";
					if (startMaxDamage < Global.player.GetMaxDamage(type))
					{
						change += "+" + Mathf.Abs(Global.player.GetMaxDamage(type) - startMaxDamage);
						change = change.SetColor(encreasedColor, true);
					}
					else
					{
						change += "-" + Mathf.Abs(Global.player.GetMaxDamage(type) - startMaxDamage);
						change = change.SetColor(decreasedColor, true);
					}

					damage.text += change;
					damage.text += ")";
				}
				// This highlight writes both startMinDamage and startMaxDamage, then rebuilds the
				// plain range.
				if (damage.IsActive())
					StartCoroutine(TextHighlightCoroutine(damage, startMinDamage + "-" + startMaxDamage, new []{"startMinDamage", "startMaxDamage"}, new []{Global.player.GetMinDamage(type), Global.player.GetMaxDamage(type)}));
			}

			melee.enabled = (Global.player.weaponDamageType == WeaponDamageType.Melee || Global.player.weaponDamageType == WeaponDamageType.None);
			ranged.enabled = Global.player.weaponDamageType == WeaponDamageType.Ranged;
			magical.enabled = Global.player.weaponDamageType == WeaponDamageType.Magical;

			StatText(armor, ref startDefence, Global.player.GetDefense(), "startDefence");
			StatText(critical, ref startCritical, Global.player.GetCrit(), "startCritical");
			StatText(dodge, ref startDodge, Global.player.GetDodge(), "startDodge");
			StatText(fireRessit, ref startFireRessit, Global.player.GetFireResist(), "startFireRessit");
			StatText(airRessit, ref startAirRessit, Global.player.GetAirResist(), "startAirRessit");
			StatText(waterRessist, ref startWaterRessist, Global.player.GetWaterResist(), "startWaterRessist");
			StatText(earthRessist, ref startEarthRessist, Global.player.GetEarthResist(), "startEarthRessist");
			StatText(voidRessist, ref startVoidRessist, Global.player.GetVoidResist(), "startVoidRessist");

			coins.text = Global.player.goldValue.ToString("##,##0");
			statCount.text = SaveManager.inst.initialSave.legacyStats.availablePoints.ToString();

			// Works on a copy, so the filtering below leaves the player's own buff list untouched.
			var playerBuffs = new List<BuffEffect>(Global.player.buffs);

			for (int i = 0; i < playerBuffs.Count; i++)
			{
				// Drops buffs of zero duration unless they are slow, stun, immobilize (by type or
				// effect name), freezing or movement increase. Setting i to -1 restarts the scan
				// from index 0 after each removal.
				if (playerBuffs[i].duration == 0 && playerBuffs[i].type != BuffEffectType.Slow && playerBuffs[i].type != BuffEffectType.Stun &&
					playerBuffs[i].type != BuffEffectType.Immobilize && !playerBuffs[i].applyEffectName.Contains("Immobilize") && playerBuffs[i].type != BuffEffectType.Freezing && playerBuffs[i].type != BuffEffectType.MovementIncrease)
				{
					playerBuffs.RemoveAt(i);
					i = -1;
				}
			}

            if (playerBuffs.Count > 0)
            {
                int j = 0;
                // Remaining buffs are shown shortest duration first. Slots past the buff count are
                // reset to the empty sprite. Buffs from roulette, gems or the Heal Wounds skill
                // show their icon but hide the counter text and the third image.
                playerBuffs.Sort((x, y) => x.duration.CompareTo(y.duration));
                for (int i = 0; i < buffs.Length; i++)
                {
                    // j advances once in every branch, so it always equals i; each slot is read as
                    // buffs[j].
                    var text = buffs[j].gameObject.GetComponentInChildren<Text>();
                    var image = buffs[j].gameObject.GetComponentsInChildren<Image>();


                    if (i < playerBuffs.Count)
                    {
                        if (playerBuffs[i] != null && (playerBuffs[i].duration != 0 || playerBuffs[i].type == BuffEffectType.Slow || playerBuffs[i].type == BuffEffectType.Stun ||
                                                       playerBuffs[i].type == BuffEffectType.Immobilize || playerBuffs[i].applyEffectName.Contains("Immobilize") ||
                                                       playerBuffs[i].type == BuffEffectType.MovementIncrease))
                        {
                            if (playerBuffs[i].effectSource != BuffEffectSource.Roulette && playerBuffs[i].effectSource != BuffEffectSource.Gem && playerBuffs[i].skillName != "Heal Wounds")
                            {
                                image[1].enabled = true;
                                image[2].enabled = true;
                                text.enabled = true;
                                // Crowd-control and movement buffs show duration + 1, so a stun
                                // with duration 2 reads 3. Other buffs show their duration as it
                                // is.
                                if (playerBuffs[i].type == BuffEffectType.Slow || playerBuffs[i].type == BuffEffectType.Stun || playerBuffs[i].type == BuffEffectType.Immobilize || (playerBuffs[i].applyEffectName != null &&
                                    playerBuffs[i].applyEffectName.Contains("Immobilize")) || playerBuffs[i].type == BuffEffectType.Freezing || playerBuffs[i].type == BuffEffectType.MovementIncrease)
                                {
                                    text.text = (playerBuffs[i].duration + 1).ToString();
                                }
                                else text.text = (playerBuffs[i].duration).ToString();
                            }
                            else
                            {
                                image[1].enabled = false;
                                image[2].enabled = false;
                                text.enabled = false;
                            }

                            image[0].sprite = activeSlot;
                            image[0].enabled = true;
                            image[1].enabled = true;
                            // Food and potion buffs take the icon of the item that caused them;
                            // all others use the buff's own icon name.
                            if (playerBuffs[i].effectSource == BuffEffectSource.Food || playerBuffs[i].effectSource == BuffEffectSource.Potion)
                            {
                                image[1].sprite = ResourceManager.GetObject<Sprite>(playerBuffs[i].item.iconName);
                            }
                            else image[1].sprite = ResourceManager.GetObject<Sprite>(playerBuffs[i].iconName);

                            j++;
                            // continue skips the alpha-mask assignment at the bottom, so only
                            // slots shown as empty get their mask set in this loop.
                            continue;
                            
                        }
                        // Reached when a buff fails the display check above; its slot is shown as
                        // empty.
                        text.enabled = false;
                        image[0].sprite = inactiveSlot;
                        image[1].enabled = false;
                        image[2].enabled = false;
                        j++;

                    }
                    else
                    {
                        text.enabled = false;
                        image[0].sprite = inactiveSlot;
                        image[1].enabled = false;
                        image[2].enabled = false;
                        j++;
                    }
                    image[0].gameObject.GetComponent<UnityEngine.UI.Extensions.SoftMaskScript>().AlphaMask = activeSlot.texture;

                }
            }
            else
            {
                // With nothing to show, every slot is reset and masked with the inactive sprite.
                for (int i = 0; i < buffs.Length; i++)
                {
                    var text = buffs[i].gameObject.GetComponentInChildren<Text>();
                    text.enabled = false;

                    var image = buffs[i].gameObject.GetComponentsInChildren<Image>();
                    image[0].sprite = inactiveSlot;
                    image[0].gameObject.GetComponent<UnityEngine.UI.Extensions.SoftMaskScript>().AlphaMask = inactiveSlot.texture;

                    image[1].enabled = false;
                    image[2].enabled = false;
                }
            }


        }

        level.text = Global.player.level.ToString();
		// Level 100 is treated as the cap: experience shows the localized MAX text and the bar is
		// full. Image clamps fillAmount to 0..1, so 100 fills it.
		if(Global.player.level < 100)
		{
			experience.text = Global.player.experience + " / " + Global.player.NextLevel();
		}
		else
		{
			experience.text = ScriptLocalization.Get("MAX");
		}
		
		health.text = Global.player.health.current + " / " + Global.player.health.max;
		mana.text = Global.player.mana.current + " / " + Global.player.mana.max;

        if (Global.player.level < 100)
        {
			expBar.fillAmount = Global.player.GetExperiencePercent() / 100.0f;
        }
        else
        {
			expBar.fillAmount = 100f;
		}
		
		// GetPercent is divided by 100 because fillAmount runs from 0 to 1.
		hpBarImage.fillAmount = Global.player.health.GetPercent() / 100.0f;
		mpbarImage.fillAmount = Global.player.mana.GetPercent() / 100.0f;
		
		if (updateButtonState)
		{
			// With points to spend, all ten arrows are shown but only the raise arrows are usable.
			// Without points, the arrows are hidden and the five attribute labels move to x = 80
			// instead of 0.
			var showningStat = SaveManager.inst.initialSave.legacyStats.availablePoints > 0;
			statTab.SetActive(showningStat);
            for (int i = 0; i < statButtons.Length; i++)
            {
                if (showningStat)
                {
                    statButtons[i].gameObject.SetActive(true);
                    statButtons[i].interactable = (i % 2 == 0);
                }
                else statButtons[i].gameObject.SetActive(false);
            }
            float x = showningStat ? 0 : 80;
            Vector3 offset = new Vector3(x, strenght.rectTransform.anchoredPosition3D.y, 0);
			strenght.rectTransform.anchoredPosition3D = offset;
			intelect.rectTransform.anchoredPosition3D = offset;
			agility.rectTransform.anchoredPosition3D = offset;
			endurance.rectTransform.anchoredPosition3D = offset;
			luck.rectTransform.anchoredPosition3D = offset;
		}

		if (inventoryUpdate)
		{
			for (int i = 0; i < inventoryCells.Length; i++)
			{
				// Cells hold references to the bag's items. The bag is copied into the cells on
				// every redraw, so edits must go to the bag.
				inventoryCells[i].item = currentbag.items[i].item;
				var images = inventoryCells[i].gameObject.GetComponentsInChildren<Image>();
				// For each cell, the first Image whose sprite name contains frame sets the border.
				// Zero durability shows the broken frame; below half shows the 50% frame (4 of 10
				// gives 40, under 50); otherwise that image is hidden. The replacement sprites'
				// names also contain frame, so the same image is found again on later redraws.
				for (int j = 0; j < images.Length; j++)
				{
					if (images[j].sprite != null && images[j].sprite.name.Contains("frame") && inventoryCells[i].item != null && inventoryCells[i].item is EquipableItem && ((EquipableItem) inventoryCells[i].item).durability.current == 0)
					{
						images[j].sprite = brokenFrame;
						images[j].enabled = true;
						break;
					}
					if (images[j].sprite != null && images[j].sprite.name.Contains("frame") && inventoryCells[i].item != null && inventoryCells[i].item is EquipableItem && ((EquipableItem)inventoryCells[i].item).durability.current*100/ ((EquipableItem)inventoryCells[i].item).durability.initial < 50)
					{
						images[j].sprite = brokenFrame50;
						images[j].enabled = true;
						break;
					}
					if (images[j].sprite != null && images[j].sprite.name.Contains("frame"))
					{
						images[j].enabled = false;
						break;
					}
				}
				// levelToBig flags identified equipment whose item level is above the player's
				// level.
				inventoryCells[i].levelToBig = inventoryCells[i].item != null && inventoryCells[i].item is EquipableItem && ((EquipableItem)inventoryCells[i].item).isIdentified && inventoryCells[i].item.itemLevel > Global.player.level;
			}

			// Cloud items fill empty slots of the main bag in order, but only on the item tab and
			// only while no drag or click holds an item. One list entry is moved per empty slot
			// until the list runs out, and the tab's counter is updated with each move.
			if (item == null && Global.player.cloudInventory != null && Global.player.cloudInventory.Count > 0 && itemTab.isOn)
			{
				for (int i = 0; i < currentbag.items.Length; i++)
				{
					if (currentbag.items[i].item == null && Global.player.cloudInventory.Count > 0)
					{
						var tempOldItem = currentbag.items[i];
						var tempNewItem = Global.player.cloudInventory[0];
						inventoryCells[i].item = tempNewItem;
						tempOldItem.item = tempNewItem;
						Global.player.cloudInventory.Remove(Global.player.cloudInventory[0]);
						virtualItemTab.SetActive(Global.player.cloudInventory != null && Global.player.cloudInventory.Count > 0);
						if (virtualItemTab.activeSelf)
						{
							virtualItemCount.text = Global.player.cloudInventory.Count.ToString();
						}
						if (Global.player.cloudInventory.Count == 0)
						{
							break;
						}
					}
				}
			}

			// The lock overlays follow the combat flag; OnDragStart also refuses to lift equipment
			// during combat.
			for (int i = 0; i < equippedItems.Length; i++)
			{
				lockImage[i].enabled = Global.player.inCombat;
			}

			// Equipment cells are rebuilt from the player's slots on each redraw, so edits made
			// only to the cells must be pushed with UpdatePlayerItems first or they are lost here.
			equippedItems[0].item = Global.player.helmet;
			equippedItems[1].item = Global.player.armor;
			equippedItems[2].item = Global.player.rightHand;
			equippedItems[3].item = Global.player.ringL;
			equippedItems[4].item = Global.player.gem;
			equippedItems[5].item = Global.player.amulet;
			equippedItems[6].item = Global.player.leftHand;
			equippedItems[7].item = Global.player.ringR;

			// Equipment borders follow the same durability rule, but the search runs through the
			// cell's parents rather than its children. Every equipped item must be an
			// EquipableItem here, because the cast throws otherwise.
			for (int i = 0; i < equippedItems.Length; i++)
			{
				var images = equippedItems[i].gameObject.GetComponentsInParent<Image>();

				for (int j = 0; j < images.Length; j++)
				{
					if (images[j].sprite != null && images[j].sprite.name.Contains("frame") && equippedItems[i].item != null && ((EquipableItem) equippedItems[i].item).durability.current == 0)
					{
						images[j].sprite = brokenFrame;
						images[j].enabled = true;
						break;
					}
					if (images[j].sprite != null && images[j].sprite.name.Contains("frame") && equippedItems[i].item != null && ((EquipableItem)equippedItems[i].item).durability.current * 100 / ((EquipableItem)equippedItems[i].item).durability.initial < 50)
					{
						images[j].sprite = brokenFrame50;
						images[j].enabled = true;
						break;
					}
					if (images[j].sprite != null && images[j].sprite.name.Contains("frame"))
					{
						images[j].enabled = false;
						break;
					}
				}
			}

			currentView.UpdateItems(null);
		}
	}

	#endregion

	#region Inventory Methods

	#region Dragging
	/// <summary>
	/// Lifts an item out of its cell into the drag object. Equipment is locked in combat, and an
	/// empty or locked cell starts nothing, which makes OnDragEnd return early. On success,
	/// DragableObject.inst.data holds [icon clone, item, source index] for OnDragEnd.
	/// </summary>
	private void OnDragStart(InventoryCell cell)
	{
		dragging = true;
		bool locked = false;
		player = false;
		for (var i = 0; i < equippedItems.Length; i++)
		{
			if (equippedItems[i] == cell && Global.player.inCombat)
			{
				locked = true;
			}
		}
		if (cell.item != null && !locked)
		{
			DragableObject.inst.transform.SetParent(gameObject.transform);
			DragableObject.inst.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			// The cell's first child is cloned as the drag icon and shown at 1.5 times scale.
			GameObject newItem = Instantiate(cell.gameObject.transform.GetChild(0).gameObject, new Vector3(1, 1, 1), Quaternion.identity) as GameObject;
			newItem.transform.SetParent(DragableObject.inst.gameObject.transform);
			newItem.transform.localScale = gameObject.transform.localScale * 1.5f;
			DragableObject.inst.transform.position = mainCanvas.worldCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));
			newItem.transform.localPosition = Vector3.one;
			int index = 0;
			item = null;
			// Grid cells are recognised by a name containing slot, and their index is the bag
			// index. Otherwise the index is the equipment slot, and lifting a two-handed weapon
			// clears both hand slots.
			if (cell.gameObject.transform.name.Contains("slot"))
			{
				for (int i = 0; i < inventoryCells.Length; i++)
				{
					if (cell.Equals(inventoryCells[i]))
					{
						index = i;
						item = currentbag.items[i].item;
						currentbag.items[i].item = null;
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < equippedItems.Length; i++)
				{
					if (cell.Equals(equippedItems[i]))
					{
						item = equippedItems[i].item;
						if (item is Weapon && ((Weapon)item).handedness == 2)
						{
							equippedItems[2].item = null;
							equippedItems[6].item = null;
						}
						equippedItems[i].item = null;
						index = i;
						break;
					}
				}
			}
			// item is already set when this redraw runs, so the cloud fill in UpdateInventory does
			// not drop a waiting item into the slot just emptied.
			UpdatePlayerItems();
			UpdateInventory(true, false, true);
			DragableObject.inst.data = new object[3] { newItem, item, index };
			cell.item = null;
			DragableObject.inst.image.enabled = false;
			DragableObject.inst.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Keeps the drag object under the mouse by projecting the screen position through the canvas
	/// camera at the object's current depth.
	/// </summary>
	private void OnDrag()
	{
		if (DragableObject.inst.data != null)
		{
			DragableObject.inst.transform.position = mainCanvas.worldCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));
		}
	}

	/// <summary>
	/// Resolves a drop in three stages, each tried only if the earlier ones did not place the item:
	/// the nearest grid cell; then the nearest equipment slot (out of combat, EquipableItem only);
	/// then raycasts for the character image and the potion buttons. An unplaced item prompts
	/// disposal out of combat and returns to its source in combat. The drag object is always torn
	/// down afterwards.
	/// </summary>
	private void OnDragEnd(InventoryCell cell, PointerEventData eventData)
	{
		dragging = false;
		ConsumableItem consume;
		if (DragableObject.inst.data == null) return;
		currentCell = cell;
		item = DragableObject.inst.data[1] as BaseItem;
		// sourceIndex is a bag index for grid drags and an equipment index for equipment drags.
		// Branches that write currentbag.items[sourceIndex] send a grid-dragged item back to where
		// it came from.
		sourceIndex = (int) DragableObject.inst.data[2];

		var inventoryDistance = 0f;
		var shortestDistance = 0f;
		var currentIndex = 0;
		var currentlySelectedItem = 0;
		var moved = false;
		// A drop counts as landing on a cell only within the spacing of the first two cells. With
		// cells 60 units apart, a drop up to 60 units from the nearest cell centre is accepted.
		inventoryDistance = Vector2.Distance(inventoryCells[0].gameObject.transform.position, inventoryCells[1].gameObject.transform.position);

		DragableObject.inst.transform.SetParent(inventoryCells[0].gameObject.transform.parent);
		currentIndex = inventoryCells.NearestElement(DragableObject.inst.transform.position, out shortestDistance);

		if (shortestDistance <= inventoryDistance) //lower than distance between 2. and 1. index
		{
			// Equipment to grid, main bag only for the first two cases. A target holding an
			// identified, intact, level-allowed item of the same type swaps with the dragged item,
			// and a two-handed target fills both hands. An empty target simply receives the item.
			if (equippedItems.ContainsOne(cell)) //equipment -> inventory
			{
				if (currentbag.Equals(Global.player.inventory[0]) && currentbag.items[currentIndex].item != null && currentbag.items[currentIndex].item.GetType() == item.GetType() && ((EquipableItem)currentbag.items[currentIndex].item).isIdentified && ((EquipableItem)currentbag.items[currentIndex].item).durability.current > 0 && ((EquipableItem)currentbag.items[currentIndex].item).itemLevel <= Global.player.level)//if there is item in inventory and item is in inventory and itemType is same -> swap
				{
					if (currentbag.items[currentIndex].item is Weapon && ((Weapon)currentbag.items[currentIndex].item).handedness == 2)
					{
						equippedItems[2].item = currentbag.items[currentIndex].item;
						equippedItems[6].item = currentbag.items[currentIndex].item;
					}
					else
					{
						equippedItems[sourceIndex].item = currentbag.items[currentIndex].item;
					}
					Global.uiSound.ItemEquip();
					currentbag.items[currentIndex].item = item;
				}
				else if (currentbag.Equals(Global.player.inventory[0]) && currentbag.items[currentIndex].item == null)//if there is no item in inventory -> unequip
				{
					currentbag.items[currentIndex].item = item;
					Global.uiSound.ItemUnequip();
				}
				else if (currentbag.items[currentIndex].item is EquipableItem && ((EquipableItem)currentbag.items[currentIndex].item).isIdentified)//if there is item in inventory and item is in equipment and itemType is not same -> move item outside bag
				{
					bool placed = false;
					for (int i = 0; i < Global.player.inventory[0].items.Length; i++)
					{
						if (Global.player.inventory[0].items[i].item == null)
						{
							Global.player.inventory[0].items[i].item = item;
							placed = true;
							break;
						}
					}

					if (!placed)
					{
						if (item is Weapon && ((Weapon)item).handedness == 2)
						{
							equippedItems[2].item = item;
							equippedItems[6].item = item;
						}

						equippedItems[sourceIndex].item = item;
					}
				}
				else if (currentbag.items[currentIndex].item is EquipableItem && ((EquipableItem)currentbag.items[currentIndex].item).isIdentified && ((EquipableItem)currentbag.items[currentIndex].item).durability.current > 0 && ((EquipableItem)currentbag.items[currentIndex].item).isIdentified)
				{
					if (currentbag.items[currentIndex].item is Weapon && ((Weapon)currentbag.items[currentIndex].item).handedness == 2)
					{
						equippedItems[2].item = currentbag.items[currentIndex].item;
						equippedItems[6].item = currentbag.items[currentIndex].item;
					}
					else
					{
						equippedItems[sourceIndex].item = currentbag.items[currentIndex].item;
					}
				}
				else if (item is Weapon && ((Weapon)item).handedness == 2)
				{
					equippedItems[2].item = item;
					equippedItems[6].item = item;
				}
				else
				{
					equippedItems[sourceIndex].item = item;
				}
				UpdatePlayerItems();
			}
			else //inventory -> inventory
			{
				// Grid to grid. The item is first restored to its source, then Combineitems tries
				// to merge the source stack into the target. A drop on another slot that does not
				// merge swaps the two slots. A merge, or a drop on the same slot, leaves them as
				// they are and sets player so the next SetCursor resets the cursor.
				currentbag.items[sourceIndex].item = item;
				if (currentIndex != sourceIndex && !Combineitems(ref currentbag.items[sourceIndex].item, ref currentbag.items[currentIndex].item))
				{
					currentbag.items[sourceIndex].item = currentbag.items[currentIndex].item; //old item
					currentbag.items[currentIndex].item = item;
				}
				else
				{
					player = true;
				}
			}
			moved = true;
			item = null;
		}

		// Second stage, only out of combat and only for EquipableItem. The drop is measured
		// against the equipment slots, using the spacing of slots 0 and 1.
		if (!moved && !Global.player.inCombat && item is EquipableItem) //item -> equipment || equipment -> equipment && !(equipment.combat)
		{

				DragableObject.inst.transform.SetParent(equippedItems[0].gameObject.transform);
				inventoryDistance = Vector2.Distance(equippedItems[0].gameObject.transform.position, equippedItems[1].gameObject.transform.position);

				currentIndex = equippedItems.NearestElement(DragableObject.inst.transform.position, out shortestDistance);

				if (shortestDistance <= inventoryDistance) //lower than distance between 2. and 1. index
				{
					if (equippedItems.ContainsOne(cell)) //equipment -> equipment
					{
						// Equipment to equipment. Rings swap between ring slots, and weapons swap
						// into a hand slot that is empty or holds a weapon. Any other target
						// returns the item to its source slot, or to both hands for a two-handed
						// weapon.
						if ((item is Ring && equippedItems[currentIndex].gameObject.transform.parent.name.Contains("Ring")) || ((item is Weapon) && ((equippedItems[currentIndex].item == null || equippedItems[currentIndex].item is Weapon) && equippedItems[currentIndex].gameObject.transform.parent.name.Contains("Hand"))))
						{
							equippedItems[sourceIndex].item = equippedItems[currentIndex].item;
							equippedItems[currentIndex].item = item;

							if (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness == 2)
							{
								equippedItems[2].item = item;
								equippedItems[6].item = item;
							}
						}
						else if (item is Weapon && ((Weapon)item).handedness == 2)
						{
							equippedItems[2].item = item;
							equippedItems[6].item = item;
						}
						else
						{
							equippedItems[sourceIndex].item = item;
						}
						Global.uiSound.ItemEquip();
					}
					else if (item is ConsumableItem) //potion or food
					{
						// A consumable dropped on the equipment area is used when its potion
						// slot's cooldown is 0: potions[0] for health, potions[1] for anything
						// else. Under RestrictHeal, healing items are refused with two combat log
						// lines. Either way the item goes back to its bag slot.
						ConsumableItem consumable = item as ConsumableItem;

						if (Global.player.characterStatus.Contains(CharacterStatus.RestrictHeal) && consumable.consumableType == BuffEffectType.Health)
						{
							List<CombatLogText> combatLogMessages = new List<CombatLogText>();
							var tempString = ScriptLocalization.Get("Healing effects are restricted");
							var tempString2 = string.Format(ScriptLocalization.Get("Cannot use skill yet"), item.itemName.SetColor(CombatLog.inst.skillNameColor, false));
							combatLogMessages.Add(new CombatLogText(tempString2));
							combatLogMessages.Add(new CombatLogText(tempString));
							CombatLog.inst.AddFloatingText(combatLogMessages);
							CombatLog.inst.AddText(combatLogMessages);
							currentbag.items[sourceIndex].item = item;
							item = null;
						}
						else
						{
							var temp = ((ConsumableItem)item).consumableType == BuffEffectType.Health ? 0 : 1;
							if (Global.player.potions[temp].consumeSkill.currentCooldown == 0)
							{
								new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
							}
							currentbag.items[sourceIndex].item = item;
							item = null;
						}
					}
					else if (item.Inherits<EquipableItem>() && ((EquipableItem)item).durability.current > 0 && ((EquipableItem)item).isIdentified && ((EquipableItem)item).itemLevel <= Global.player.level) //change for everything else
					{
						if (!(item is Weapon))
						{
							if ((item is Helmet && equippedItems[currentIndex].gameObject.transform.parent.name == "Helmet") || (item is Armor && equippedItems[currentIndex].gameObject.transform.parent.name == "Armor")
							|| (item is Gem && equippedItems[currentIndex].gameObject.transform.parent.name == "Gem") || (item is Amulet && equippedItems[currentIndex].gameObject.transform.parent.name == "Amulet")
							|| (item is Ring && equippedItems[currentIndex].gameObject.transform.parent.name.Contains("Ring")) || (item is Shield && equippedItems[currentIndex].gameObject.transform.parent.name == "OffHand"))
							{
								currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
								if (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness == 2)
								{
									equippedItems[2].item = null;
								}
								equippedItems[currentIndex].item = item;
								Global.uiSound.ItemEquip();
							}
							else
							{
								currentbag.items[sourceIndex].item = item;
							}
						}
						else if (item is Weapon && equippedItems[currentIndex].gameObject.transform.parent.name == "MainHand")
						{
							Weapon weapon = item as Weapon;
                            // Weapon into MainHand. A one-handed weapon needs the left-hand slot
                            // to be empty, or UnequipItem to succeed in placing that slot's item
                            // into the main bag, preferring the source slot. It then replaces the
                            // main hand and the old item goes to the source slot; if that old item
                            // was two-handed, its left-hand copy is cleared.
                            if (weapon.handedness == 1)
                            {
                                if (equippedItems[6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex))
                                {
                                    if (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness == 2)
                                    {
                                        equippedItems[6].item = null;
                                    }
                                    currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
                                    equippedItems[currentIndex].item = item;
                                    Global.uiSound.ItemEquip();
                                }
                                else
                                {
                                    currentbag.items[sourceIndex].item = item;
                                }
                            }
                            else if (equippedItems[6].item != null && equippedItems[2].item != null && currentbag.EmptySlotCount() > 1)
                            {
                                if (!(equippedItems[currentIndex].item is Weapon) || (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness != 2))
                                {
                                    currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
                                }

                                if (equippedItems[6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex))
                                {
                                    equippedItems[6].item = item;
                                    equippedItems[currentIndex].item = item;
                                }
                                else
                                {
                                    equippedItems[sourceIndex].item = item;
                                }
                                Global.uiSound.ItemEquip();
                            }
                            else if (equippedItems[6].item != null && equippedItems[2].item != null && currentbag.EmptySlotCount() < 2)
                            {
                                ReturnItem();
                            }
                            else if ((equippedItems[6].item != null || equippedItems[2].item != null) && currentbag.EmptySlotCount() > 0)  //Shield or Two handed && enough free space
                            {
                                if (!(equippedItems[currentIndex].item is Weapon) || (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness != 2))
                                {
                                    currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
                                }

                                if (equippedItems[6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex))
                                {
                                    equippedItems[6].item = item;
                                    equippedItems[currentIndex].item = item;
                                }
                                else
                                {
                                    equippedItems[sourceIndex].item = item;
                                }
                                Global.uiSound.ItemEquip();
                            }
                            else if (equippedItems[6].item == null && equippedItems[2].item == null)
                            {
                                if (!(equippedItems[currentIndex].item is Weapon) || (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness != 2))
                                {
                                    currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
                                }

                                if (equippedItems[6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex))
                                {
                                    equippedItems[6].item = item;
                                    equippedItems[currentIndex].item = item;
                                }
                                else
                                {
                                    equippedItems[sourceIndex].item = item;
                                }
                                Global.uiSound.ItemEquip();
                            }
                            else
                            {
                                ReturnItem();
                            }
                        }
						else if (item is Weapon && equippedItems[currentIndex].gameObject.transform.parent.name == "OffHand")
						{
							// Weapon into OffHand follows the MainHand rules in mirror, with slot
							// 2 as the other hand.
							Weapon weapon = item as Weapon;
                            if (weapon.handedness == 1)
                            {
                                if (equippedItems[2].item == null || UnequipItem(Global.player.inventory[0], equippedItems[2].item, sourceIndex))
                                {
                                    if (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness == 2)
									{
										equippedItems[2].item = null;
									}

									currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
                                    equippedItems[currentIndex].item = item;
                                    Global.uiSound.ItemEquip();
                                }
                                else
                                {
                                    currentbag.items[sourceIndex].item = item;
                                }
                            }
                            else if (equippedItems[6].item != null && equippedItems[2].item != null && currentbag.EmptySlotCount() > 1)
							{
								if (!(equippedItems[currentIndex].item is Weapon) || (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness != 2))
								{
									currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
								}

								if (equippedItems[2].item == null || UnequipItem(Global.player.inventory[0], equippedItems[2].item, sourceIndex))
								{
									equippedItems[2].item = item;
									equippedItems[currentIndex].item = item;
								}
								else
								{
									equippedItems[sourceIndex].item = item;
								}
								Global.uiSound.ItemEquip();
							}
							else if (equippedItems[6].item != null && equippedItems[2].item != null && currentbag.EmptySlotCount() < 2)
							{
								ReturnItem();
							}
							else if ((equippedItems[6].item != null || equippedItems[2].item != null) && currentbag.EmptySlotCount() > 0)  //Shield or Two handed && enough free space
							{
								if (!(equippedItems[currentIndex].item is Weapon) || (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness != 2))
								{
									currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
								}

								if (equippedItems[2].item == null || UnequipItem(Global.player.inventory[0], equippedItems[2].item, sourceIndex))
								{
									equippedItems[2].item = item;
									equippedItems[currentIndex].item = item;
								}
								else
								{
									equippedItems[sourceIndex].item = item;
								}
								Global.uiSound.ItemEquip();
							}
							else if (equippedItems[6].item == null && equippedItems[2].item == null)
							{
								if (!(equippedItems[currentIndex].item is Weapon) || (equippedItems[currentIndex].item is Weapon && ((Weapon)equippedItems[currentIndex].item).handedness != 2))
								{
									currentbag.items[sourceIndex].item = equippedItems[currentIndex].item;
								}

								if (equippedItems[2].item == null || UnequipItem(Global.player.inventory[0], equippedItems[2].item, sourceIndex))
								{
									equippedItems[2].item = item;
									equippedItems[currentIndex].item = item;
								}
								else
								{
									equippedItems[sourceIndex].item = item;
								}
								Global.uiSound.ItemEquip();
							}
							else
							{
								ReturnItem();
							}
						}
						else
						{
							// Weapons dropped on neither hand slot return to their bag slot.
							// Reaching the end of this block counts as moved even when the item
							// only went back.
							currentbag.items[sourceIndex].item = item;
						}
					}
					else
					{
						currentbag.items[sourceIndex].item = item;
					}
					moved = true;
				}
		}
			
		// Third stage: every collider hit by a ray from the mouse through the canvas camera is
		// checked in turn, looking for the character image (PlayerImage) and the two potion
		// buttons.
		if (!moved) //check item on character
		{
			var rays = Physics.RaycastAll(mainCanvas.worldCamera.ScreenPointToRay(Input.mousePosition));
			for (var i = 0; i < rays.Length; i++)
			{
				if (rays[i].collider.name == "PlayerImage" && item != null)
				{
					// Only non-equipment, or equipment that is identified, intact and
					// level-allowed, is handled here. The item type picks the target slot as in
					// checkMouseDoubleClick: helmet 0, armor 1, weapon 2, ring 3, gem 4, amulet 5,
					// shield 6, anything else 0.
					if (!(item is EquipableItem) || (item is EquipableItem && ((EquipableItem)item).isIdentified && ((EquipableItem)item).durability.current > 0 && ((EquipableItem)item).itemLevel <= Global.player.level))
					{
						switch (item.itemType)
						{
							case ItemType.helmet:
								currentlySelectedItem = 0;
								break;

							case ItemType.shield:
								currentlySelectedItem = 6;
								break;

							case ItemType.armor:
								currentlySelectedItem = 1;
								break;

							case ItemType.ring:
								currentlySelectedItem = 3;
								break;

							case ItemType.gem:
								currentlySelectedItem = 4;
								break;

							case ItemType.amulet:
								currentlySelectedItem = 5;
								break;

							default:
								if (item is Weapon)
								{
									currentlySelectedItem = 2;
								}
								else
								{
									currentlySelectedItem = 0;
								}
								break;
						}

						
						// Consumables other than the scroll of return act only in DungeonScene.
						// Under RestrictHeal a healing item goes back with combat log lines.
						// Otherwise it is consumed when its potion slot is empty or ready, or when
						// it is food, and an emptied stack clears the slot. Outside the dungeon
						// moved stays false and break leaves the ray loop, handing the item to the
						// checks after it.
						if (item is ConsumableItem && !(item is ScrollOfReturn))
						{
							consume = item as ConsumableItem;

							if (Global.player.characterStatus.Contains(CharacterStatus.RestrictHeal) && consume.consumableType == BuffEffectType.Health && SceneManager.GetActiveScene().name == "DungeonScene")
							{
								List<CombatLogText> combatLogMessages = new List<CombatLogText>();
								var tempString = ScriptLocalization.Get("Healing effects are restricted");
								var tempString2 = string.Format(ScriptLocalization.Get("Cannot use skill yet"), item.itemName.SetColor(CombatLog.inst.skillNameColor, false));
								combatLogMessages.Add(new CombatLogText(tempString2));
								combatLogMessages.Add(new CombatLogText(tempString));
								CombatLog.inst.AddFloatingText(combatLogMessages);
								CombatLog.inst.AddText(combatLogMessages);
								currentbag.items[sourceIndex].item = item;
								item = null;
								moved = true;
							}
							else if (SceneManager.GetActiveScene().name == "DungeonScene")
							{
								var temp = ((ConsumableItem)item).consumableType == BuffEffectType.Health ? 0 : 1;
								if (Global.player.potions[temp] == null || (Global.player.potions[temp] != null && Global.player.potions[temp].consumeSkill.currentCooldown == 0))
								{
									new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
								}
								else if (item is Food)
								{
									new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
								}
								// An emptied stack frees its slot. Otherwise the item stays in its
								// slot and the action bar's potions are refreshed.
								if (((ConsumableItem)item).itemsInStack == 0)
								{
									currentbag.items[sourceIndex].item = null;
								}
								else
								{
									currentbag.items[sourceIndex].item = item;
									ActionBar.inst.PotionUpdate();
								}
								item = null;
								moved = true;
							}
							break;
						}
						else if (item != null && item is ScrollOfReturn)
						{
							// In DungeonScene the scroll triggers its consume skill. Elsewhere
							// ReturnItem puts it back in its slot.
							if (SceneManager.GetActiveScene().name == "DungeonScene")
							{
								ScrollOfReturn scroll = item as ScrollOfReturn;
								scroll.consumeSkill.CreateAction(Global.player);
								if (((ConsumableItem)item).itemsInStack == 0)
								{
									currentbag.items[sourceIndex].item = null;
								}
								else
								{
									currentbag.items[sourceIndex].item = item;
								}
								item = null;
								moved = true;
							}
							else
							{
								ReturnItem();
								item = null;
								moved = true;
							}
							break;
						}
						else if (item != null && item is Book && SceneManager.GetActiveScene().name != "DungeonScene")
						{
							if (SceneManager.GetActiveScene().name != "DungeonScene")
							{
								bool usable = true;
								
								for (int j = 0; j < Global.player.skills.Length; j++)
								{
									if (Global.player.skills[j] != null)
									{
										usable = false;
										break;
									}
								}
								
								if (!usable)
								{
									for (int j = 0; j < Global.player.skills.Length; j++)
									{
										for (int k = 0; k < SkillBook.inst.allSkills.Count; k++)
										{
											if (SkillBook.inst.allSkills[k] != null && Global.player.skills[j] != null &&
												Global.player.skills[j].name == SkillBook.inst.allSkills[k].name)
											{
												SkillBook.inst.allSkills[k].experience += ((Book) item).experience;
												break;
											}
										}
									}

									Global.uiSound.PlayEatSound();
									currentbag.items[sourceIndex].item = null;
									moved = true;
									UnityEngine.Debug.Log("book used in tavern");
								}
								else
								{
									currentbag.items[sourceIndex].item = item;
									item = null;
									moved = true;
								}
							}
						}
						else if (item != null && item is Book)
						{
							// In DungeonScene the book's experience goes to
							// experienceGainInDungeon instead, under the same rule about having
							// skills.
							if (SceneManager.GetActiveScene().name == "DungeonScene")
							{
								bool usable = true;
								
								for (int j = 0; j < Global.player.skills.Length; j++)
								{
									if (Global.player.skills[j] != null)
									{
										usable = false;
										break;
									}
								}
								
								if (!usable)
								{
									for (int j = 0; j < Global.player.skills.Length; j++)
									{
										for (int k = 0; k < SkillBook.inst.allSkills.Count; k++)
										{
											if (SkillBook.inst.allSkills[k] != null && Global.player.skills[j] != null &&
												Global.player.skills[j].name == SkillBook.inst.allSkills[k].name)
											{
												SkillBook.inst.allSkills[k].experienceGainInDungeon += ((Book) item).experience;
												break;
											}
										}
									}

									Global.uiSound.PlayEatSound();
									currentbag.items[sourceIndex].item = null;
									moved = true;
								}
								else
								{
									currentbag.items[sourceIndex].item = item;
									item = null;
									moved = true;
								}
							}
						}
						else if (item is Weapon && ((Weapon)item).handedness == 2 && !Global.player.inCombat)
						{
							var itemOn = equippedItems[2].item as Weapon;
							if (itemOn != null && itemOn.handedness == 2)
							{
								if (equippedItems[currentlySelectedItem].item != null)
								{
									currentbag.items[sourceIndex].item = equippedItems[currentlySelectedItem].item;
								}
								equippedItems[2].item = null;
								equippedItems[6].item = null;
								equippedItems[2].item = item;
								equippedItems[6].item = item;
							}
							else if (equippedItems[6].item != null && equippedItems[2].item != null && currentbag.EmptySlotCount() < 2)
							{
								ReturnItem();
							}else if (itemOn != null && itemOn.handedness == 1 && equippedItems[6].item != null)
							{
								if (equippedItems[currentlySelectedItem].item != null)
								{
									currentbag.items[sourceIndex].item = equippedItems[currentlySelectedItem].item;
								}
								UnequipItem(Global.player.inventory[0], equippedItems[6].item);
								equippedItems[currentlySelectedItem].item = item;
							}
							else if (itemOn != null && equippedItems[6].item == null)
							{
								if (equippedItems[currentlySelectedItem].item != null)
								{
									currentbag.items[sourceIndex].item = equippedItems[currentlySelectedItem].item;
								}
								equippedItems[currentlySelectedItem].item = item;
							}
							else if (itemOn == null && equippedItems[6].item != null)
							{
								currentbag.items[sourceIndex].item = equippedItems[6].item;
								equippedItems[currentlySelectedItem].item = item;
							}
							else
							{
								if (equippedItems[currentlySelectedItem].item != null)
								{
									currentbag.items[sourceIndex].item = equippedItems[currentlySelectedItem].item;
								}
								equippedItems[currentlySelectedItem].item = item;
							}
							Global.uiSound.ItemEquip();
						}
						else if (item is Weapon && equippedItems[2].item != null && equippedItems[6].item == null && !Global.player.inCombat && ((EquipableItem)item).isIdentified && ((EquipableItem)item).durability.current != 0 && ((EquipableItem)item).itemLevel <= Global.player.level)
						{
							if (equippedItems[6].item != null)
							{
								currentbag.items[sourceIndex].item = equippedItems[6].item;
							}
							equippedItems[6].item = item;
							Global.uiSound.ItemEquip();
						}
						else if (item is Ring && equippedItems[3].item != null && equippedItems[7].item == null && ((EquipableItem)item).isIdentified && !Global.player.inCombat && ((EquipableItem)item).durability.current != 0 && ((EquipableItem)item).itemLevel <= Global.player.level)
						{
							if (equippedItems[7].item != null)
							{
								currentbag.items[sourceIndex].item = equippedItems[7].item;
							}
							equippedItems[7].item = item;
							Global.uiSound.ItemEquip();
						}
						else if (item is Weapon && !Global.player.inCombat && ((EquipableItem)item).isIdentified && ((EquipableItem)item).durability.current != 0 && ((EquipableItem)item).itemLevel <= Global.player.level)
						{
							var itemOn = equippedItems[2].item as Weapon;
							if (itemOn != null && itemOn.handedness == 2)
							{
								if (equippedItems[currentlySelectedItem].item != null)
								{
									currentbag.items[sourceIndex].item = equippedItems[currentlySelectedItem].item;
								}
								equippedItems[2].item = null;
								equippedItems[6].item = null;
								equippedItems[currentlySelectedItem].item = item;
							}
							else{
								if (equippedItems[currentlySelectedItem].item != null)
								{
									currentbag.items[sourceIndex].item = equippedItems[currentlySelectedItem].item;
								}
								equippedItems[currentlySelectedItem].item = item;
							}
							Global.uiSound.ItemEquip();
						}
						else if (item is Shield && !Global.player.inCombat && ((EquipableItem)item).isIdentified && ((EquipableItem)item).durability.current != 0 && ((EquipableItem)item).itemLevel <= Global.player.level)
						{
							// A shield replaces the left hand; when that slot held a two-handed
							// weapon, the main-hand copy is cleared too.
							if (equippedItems[currentlySelectedItem].item is Weapon && ((Weapon)equippedItems[currentlySelectedItem].item).handedness == 2)
							{
								equippedItems[2].item = null;
							}
							if (equippedItems[currentlySelectedItem].item != null)
							{
								currentbag.items[sourceIndex].item = equippedItems[currentlySelectedItem].item;
							}
							equippedItems[currentlySelectedItem].item = item;
							Global.uiSound.ItemEquip();
						}
						else
						{
							// Non-equipment reaching this fallback goes back to its bag slot and
							// ends the scan. Usable equipment out of combat goes to its type's
							// slot, and the old item goes to the source slot.
							if (!(item is EquipableItem))
							{
								currentbag.items[sourceIndex].item = item;
								moved = true;
								item = null;
								break;
							}
							if (!Global.player.inCombat && ((EquipableItem)item).isIdentified && ((EquipableItem)item).durability.current != 0 && ((EquipableItem)item).itemLevel <= Global.player.level)
							{
								if (equippedItems[currentlySelectedItem].item != null)
								{
									currentbag.items[sourceIndex].item = equippedItems[currentlySelectedItem].item;
								}
								equippedItems[currentlySelectedItem].item = item;
								Global.uiSound.ItemEquip();
							}
						}


						// A usable equipment drop ends the scan as moved. Anything else marks
						// player for the cursor reset and moves on to the next hit.
						if (item is EquipableItem && !Global.player.inCombat && ((EquipableItem)item).isIdentified && ((EquipableItem)item).durability.current != 0 && ((EquipableItem)item).itemLevel <= Global.player.level)
						{
							moved = true;
							item = null;
							break;
						}
						player = true;

						continue;
					}
				}
				// Out of combat, an unusable item dropped on the character returns to its bag
				// slot.
				if (rays[i].collider.name == "PlayerImage" && !Global.player.inCombat)
				{
					if (!(item is EquipableItem) || (item is EquipableItem && (!((EquipableItem)item).isIdentified || ((EquipableItem)item).durability.current <= 0 || ((EquipableItem)item).itemLevel > Global.player.level)))
					{
						currentbag.items[sourceIndex].item = item;
						player = true;
						moved = true;
						continue;
					}
				}
				// A health potion on the first potion button, or a mana potion on the second,
				// becomes that button's potion and the player's potion slot. It takes over the
				// replaced potion's current cooldown and also stays in its bag slot.
				// updatePotionState records whether that cooldown had already run out.
				if (item is Potion && ((ConsumableItem)item).consumableType == BuffEffectType.Health && rays[i].collider.name == "PotionButton1")
				{
					var formerCooldown = ActionBar.inst.potionButtons[0].potion.consumeSkill.currentCooldown;
					updatePotionState = formerCooldown <= 0;
					var tempPot = item as Potion;
					ActionBar.inst.potionButtons[0].potion = tempPot;
					Global.player.potions[0] = tempPot;
					Global.player.potions[0].consumeSkill.currentCooldown = ActionBar.inst.potionButtons[0].potion.consumeSkill.currentCooldown = formerCooldown;

					moved = true;
					if (ActionBar.inst.potionButtons[0].potion.consumeSkill.currentCooldown <= 0)
					{
						ActionBar.inst.potionButtons[0].buttonState = ButtonState.MouseOver;
					}
					ActionBar.inst.MouseExit(rays[i].collider.gameObject, eventData);
					currentbag.items[sourceIndex].item = item;
					break;
				}
				else if (item is Potion && ((ConsumableItem)item).consumableType == BuffEffectType.Mana && rays[i].collider.name == "PotionButton2")
				{
					var formerCooldown = ActionBar.inst.potionButtons[1].potion.consumeSkill.currentCooldown;
					updatePotionState = formerCooldown <= 0;
					var tempPot = item as Potion;
					ActionBar.inst.potionButtons[1].potion = tempPot;
					Global.player.potions[1] = tempPot;
					Global.player.potions[1].consumeSkill.currentCooldown = ActionBar.inst.potionButtons[1].potion.consumeSkill.currentCooldown = formerCooldown;
					moved = true;
					if (ActionBar.inst.potionButtons[1].potion.consumeSkill.currentCooldown <= 0)
					{
						ActionBar.inst.potionButtons[1].buttonState = ButtonState.MouseOver;
					}
					ActionBar.inst.MouseExit(rays[i].collider.gameObject, eventData);

					currentbag.items[sourceIndex].item = item;
					break;
				}
				// Unusable equipment stops the scan at the first hit that did not place it.
				if (item is EquipableItem && (!((EquipableItem)item).isIdentified || ((EquipableItem)item).durability.current <= 0 || ((EquipableItem)item).itemLevel > Global.player.level))
				{
					break;
				}
			}
			// Still unplaced out of combat: the item is stored for ReturnItem and a Yes/No dialog
			// asks whether to dispose of it. Yes clears item and redraws, so the item is
			// discarded, because its slot was emptied when the drag began. No calls ReturnItem.
			if (!moved && !Global.player.inCombat && item is BaseItem)
            {
				player = true;
				SetCursor(cell);
				returnItem = item;
				returnIndex = sourceIndex;
				Global.messageBox.CallMessageBox(string.Format(ScriptLocalization.Get("Dispose item"),item.itemName), 2, string.Format(ScriptLocalization.Get("Yes")).ToUpper(), string.Format(ScriptLocalization.Get("No")).ToUpper(), () => { item = null; UpdateInventory(false, false, true); if(ActionBar.inst != null) ActionBar.inst.UpdateActionBar(); }, ReturnItem);
			}
		}

		// In combat, an item that found no place always goes back to its source.
		if (!moved && Global.player.inCombat)
		{
			ReturnItem();
		}

		// Teardown runs on every path. The drag object is hidden and its image re-enabled, and its
		// data is cleared so the hover handlers return to normal cursors. The cloned icon is
		// destroyed and the scale reset before pushing to the player and redrawing.
		DragableObject.inst.gameObject.SetActive(false);
		DragableObject.inst.image.enabled = true;
		DragableObject.inst.data = null;
		Destroy(DragableObject.inst.transform.GetChild(0).gameObject);
		DragableObject.inst.transform.localScale = Vector3.one;
		UpdatePlayerItems();
		UpdateInventory(true, false, true);
	}

	/// <summary>
	/// Counts clicks on a cell. In combat only consumables count, and clicks during a drag are
	/// ignored. The first click stores currentCell and schedules checkMouseDoubleClick after
	/// mouseTimerLimit (0.25 s); later clicks in that window only raise mouseClicks.
	/// </summary>
	private void OnClick(InventoryCell cell)
	{
		item = cell.item;
		if (cell != null)
		{
			if (!Global.player.inCombat || (Global.player.inCombat && cell.item is ConsumableItem))
			{
				if (!dragging && item == cell.item)
				{
					mouseClicks++;
					if (mouseClicksStarted)
						return;
					currentCell = cell;
					mouseClicksStarted = true;
					// Invoke finds the method by its name, so this string must stay in step with
					// the method's name.
					Invoke("checkMouseDoubleClick", mouseTimerLimit);
				}
			}
		}
	}

	/// <summary>
	/// Runs once per click window. Two clicks use or equip a grid item, or unequip an equipment
	/// item into the main bag; any other count does nothing. An empty cell resets the counters and
	/// returns early. Every other path ends by resetting the counters, pushing equipment to the
	/// player and redrawing.
	/// </summary>
	private void checkMouseDoubleClick()
	{
		int index = 0;
		bool found = false;
		sourceIndex = 0;
		item = currentCell.item;
		if (item == null)
		{
			mouseClicksStarted = false;
			mouseClicks = 0;
			return;
		}

		// found is true only for grid cells, and their index becomes sourceIndex, the bag slot the
		// item came from.
		for (int i = 0; i < inventoryCells.Length; i++)
		{
			if (inventoryCells[i] == currentCell)
			{
				sourceIndex = i;
				found = true;
				break;
			}
		}

		if (item != null && found)
		{
			switch (item.itemType)
			{
				case ItemType.helmet:
					index = 0;
					break;

				case ItemType.shield:
					index = 6;
					break;

				case ItemType.armor:
					index = 1;
					break;

				case ItemType.ring:
					index = 3;
					break;

				case ItemType.gem:
					index = 4;
					break;

				case ItemType.amulet:
					index = 5;
					break;

				default:
					if (item is Weapon)
					{
						index = 2;
					}
					else
					{
						index = 0;
					}
					break;
			}
		}

		// Only exactly two clicks act; three or more within the window do nothing.
		if (mouseClicks == 2)
		{
			if (found)
			{
				// Consumables follow the same rules as a drop on the character. They act only in
				// DungeonScene, RestrictHeal refuses healing items, potions need an empty or ready
				// slot, and food is always eaten.
				if (item is ConsumableItem && !(item is ScrollOfReturn))
				{
					if (SceneManager.GetActiveScene().name == "DungeonScene")
					{
						var consume = item as ConsumableItem;

						if (Global.player.characterStatus.Contains(CharacterStatus.RestrictHeal) && consume.consumableType == BuffEffectType.Health)
						{
							List<CombatLogText> combatLogMessages = new List<CombatLogText>();
							var tempString = ScriptLocalization.Get("Healing effects are restricted");
							var tempString2 = string.Format(ScriptLocalization.Get("Cannot use skill yet"), item.itemName.SetColor(CombatLog.inst.skillNameColor, false));
							combatLogMessages.Add(new CombatLogText(tempString2));
							combatLogMessages.Add(new CombatLogText(tempString));
							CombatLog.inst.AddFloatingText(combatLogMessages);
							CombatLog.inst.AddText(combatLogMessages);
							currentbag.items[sourceIndex].item = item;
						}
						else
						{
							var temp = ((ConsumableItem)item).consumableType == BuffEffectType.Health ? 0 : 1;
							if (Global.player.potions[temp] == null || (Global.player.potions[temp] != null && Global.player.potions[temp].consumeSkill.currentCooldown == 0))
							{
								new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
							}
							else if (item is Food)
							{
								new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
							}
							if (((ConsumableItem)item).itemsInStack == 0)
							{
								currentbag.items[sourceIndex].item = null;
							}
							else
							{
								currentbag.items[sourceIndex].item = item;
								ActionBar.inst.PotionUpdate();
							}
						}
					}
				}
				else if (item != null && item is ScrollOfReturn)
				{
					if (SceneManager.GetActiveScene().name == "DungeonScene")
					{
						ScrollOfReturn scroll = item as ScrollOfReturn;
						scroll.consumeSkill.CreateAction(Global.player);
						if (((ConsumableItem)item).itemsInStack == 0)
						{
							currentbag.items[sourceIndex].item = null;
						}
						else
						{
							currentbag.items[sourceIndex].item = item;
						}
					}
				}
				else if (item != null && item is Book && SceneManager.GetActiveScene().name != "DungeonScene")
				{
					if (SceneManager.GetActiveScene().name != "DungeonScene")
					{
						bool usable = true;

						for (int j = 0; j < Global.player.skills.Length; j++)
						{
							if (Global.player.skills[j] != null)
							{
								usable = false;
								break;
							}
						}

						if (!usable)
						{
							for (int j = 0; j < Global.player.skills.Length; j++)
							{
								for (int k = 0; k < SkillBook.inst.allSkills.Count; k++)
								{
									if (SkillBook.inst.allSkills[k] != null && Global.player.skills[j] != null &&
										Global.player.skills[j].name == SkillBook.inst.allSkills[k].name)
									{
										SkillBook.inst.allSkills[k].experience += ((Book)item).experience;
										break;
									}
								}
							}

							Global.uiSound.PlayEatSound();
							currentbag.items[sourceIndex].item = null;
						}
					}
				}
				else if (item != null && item is Book)
				{
					if (SceneManager.GetActiveScene().name == "DungeonScene")
					{
						bool usable = true;

						for (int j = 0; j < Global.player.skills.Length; j++)
						{
							if (Global.player.skills[j] != null)
							{
								usable = false;
								break;
							}
						}

						if (!usable)
						{
							for (int j = 0; j < Global.player.skills.Length; j++)
							{
								for (int k = 0; k < SkillBook.inst.allSkills.Count; k++)
								{
									if (SkillBook.inst.allSkills[k] != null && Global.player.skills[j] != null &&
										Global.player.skills[j].name == SkillBook.inst.allSkills[k].name)
									{
										SkillBook.inst.allSkills[k].experienceGainInDungeon += ((Book)item).experience;
										break;
									}
								}
							}

							Global.uiSound.PlayEatSound();
							currentbag.items[sourceIndex].item = null;
						}
					}
				}
				else if (item.Inherits<EquipableItem>() && ((EquipableItem)item).durability.current > 0 && ((EquipableItem)item).isIdentified && ((EquipableItem)item).itemLevel <= Global.player.level)
				{
					Global.uiSound.ItemEquip();
					if (!(item is Weapon))
					{
						if ((item is Helmet && equippedItems[index].gameObject.transform.parent.name == "Helmet") || (item is Armor && equippedItems[index].gameObject.transform.parent.name == "Armor")
						|| (item is Gem && equippedItems[index].gameObject.transform.parent.name == "Gem") || (item is Amulet && equippedItems[index].gameObject.transform.parent.name == "Amulet")
						|| (item is Ring && equippedItems[index].gameObject.transform.parent.name.Contains("Ring")) || (item is Shield && equippedItems[index].gameObject.transform.parent.name == "OffHand"))
						{
							if (equippedItems[index].item is Weapon && ((Weapon)equippedItems[index].item).handedness == 2)
							{
								equippedItems[2].item = null;
							}
							if (item.itemType == ItemType.ring)
							{
								if (equippedItems[3].item != null && equippedItems[7].item == null)
								{
									currentbag.items[sourceIndex].item = equippedItems[7].item;
									equippedItems[7].item = item;
								}
								else
								{
									currentbag.items[sourceIndex].item = equippedItems[index].item;
									equippedItems[index].item = item;
								}
							}
							else if (item.itemType != ItemType.ring)
							{
								currentbag.items[sourceIndex].item = equippedItems[index].item;
								equippedItems[index].item = item;
							}
						}
					}
					else if (item is Weapon && equippedItems[index].gameObject.transform.parent.name == "MainHand")
					{
						Weapon weapon = item as Weapon;

                        // A one-handed weapon goes to slot 6 when the main hand is taken and slot
                        // 6 is empty. Otherwise it replaces the main hand, and a two-handed weapon
                        // left in slot 6 is cleared.
                        if (weapon.handedness == 1)
                        {
                            if (equippedItems[index].item != null && equippedItems[6].item == null)
                            {
                                equippedItems[6].item = item;
                                currentbag.items[sourceIndex].item = null;
                            }
                            else
                            {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                                equippedItems[index].item = item;

                                if (equippedItems[6].item != null && equippedItems[6].item.itemType != ItemType.shield)
                                {
                                    weapon = equippedItems[6].item as Weapon;
                                    if (weapon.handedness == 2)
                                    {
                                        equippedItems[6].item = null;
                                    }
                                }
                            }
                        }
                        else if (equippedItems[6].item != null && equippedItems[2].item != null && currentbag.EmptySlotCount() > 1)
                        {
                            Global.uiSound.ItemEquip();

                            if (equippedItems[6].item != null && equippedItems[6].item.itemType != ItemType.shield)
                            {
                                weapon = equippedItems[6].item as Weapon;
                                if (equippedItems[6].item != null && weapon.handedness != 2)
                                {
                                    UnequipItem(Global.player.inventory[0], equippedItems[6].item);
                                    equippedItems[6].item = null;
                                }
                            }
                            else if (equippedItems[6].item != null)
                            {
                                UnequipItem(Global.player.inventory[0], equippedItems[6].item);
                                equippedItems[6].item = null;
                            }

                            if (equippedItems[2] != null)
                            {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }

                            equippedItems[6].item = item;
                            equippedItems[index].item = item;
                        }
                        else
                        {
                            if (equippedItems[6].item != null || equippedItems[2].item != null)  //Shield or Two handed && enough free space
                            {
                                if (currentbag.EmptySlotCount() > 0)
                                {
                                    if (!(equippedItems[index].item is Weapon) || (equippedItems[index].item is Weapon && ((Weapon)equippedItems[index].item).handedness != 2))
                                    {
                                        currentbag.items[sourceIndex].item = equippedItems[index].item;
                                    }

                                    if (equippedItems[6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex))
                                    {
                                        if (equippedItems[index].item != null && ((Weapon)equippedItems[index].item).handedness == 2)
                                        {
                                            currentbag.items[sourceIndex].item = null;
                                        }

                                        equippedItems[6].item = item;
                                        equippedItems[index].item = item;
                                    }
                                    else
                                    {
                                        equippedItems[sourceIndex].item = item;
                                    }
                                    Global.uiSound.ItemEquip();
                                }
                                else
                                {
                                    ReturnItem();
                                }
                            }
                            else
                            if (equippedItems[6].item == null && equippedItems[2].item == null)
                            {
                                if (!(equippedItems[index].item is Weapon) || (equippedItems[index].item is Weapon && ((Weapon)equippedItems[index].item).handedness != 2))
                                {
                                    currentbag.items[sourceIndex].item = equippedItems[index].item;
                                }

                                if (equippedItems[6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex))
                                {
                                    equippedItems[6].item = item;
                                    equippedItems[index].item = item;
                                }
                                else
                                {
                                    equippedItems[sourceIndex].item = item;
                                }
                            }
                            else
                            {
                                ReturnItem();
                            }
                        }
						
					}
				}
			}

			// A double-clicked equipment cell moves its item into the main bag when there is room,
			// clearing both hand slots for a two-handed weapon. A full bag leaves the item
			// equipped.
			if (!found)
			{
				for (int i = 0; i < equippedItems.Length; i++)
				{
					if (equippedItems[i] == currentCell)
					{
						if (UnequipItem(Global.player.inventory[0], equippedItems[i].item))
						{
							if (currentCell.item is Weapon)
							{
								Weapon weapon = item as Weapon;
								if (weapon.handedness == 2 && i == 6)
								{
									equippedItems[2].item = null;
									equippedItems[6].item = null;
								}
								else if (weapon.handedness == 2 && i == 2)
								{
									equippedItems[2].item = null;
									equippedItems[6].item = null;
								}
								else
								{
									equippedItems[i].item = null;
								}
							}
							else
							{
								equippedItems[i].item = null;

							}
						}
						break;
					}
				}
			}
			item = null;
		}
		mouseClicksStarted = false;
		mouseClicks = 0;
		UpdatePlayerItems();
		UpdateInventory(true, false, true);
	}

	/// <summary>
	/// Puts the carried item back where it came from. For equipment sources, item goes to
	/// sourceIndex, or returnItem goes to returnIndex when item was cleared; two-handed weapons
	/// fill both hands, and the player is updated. For grid sources the same pair goes into the
	/// bag. Both fields are cleared afterwards, so a second call restores nothing.
	/// </summary>
	private void ReturnItem()
	{
		UnSetCursor();
		// currentCell, set by OnDragEnd or OnClick to the cell the interaction began on, decides
		// whether the destination is equipment or the bag.
		if (equippedItems.ContainsOne(currentCell))
		{
			if (item is Weapon && ((Weapon)item).handedness == 2)
			{
				equippedItems[2].item = item;
				equippedItems[6].item = item;
			}
			else if (item != null)
			{
				equippedItems[sourceIndex].item = item;
			}
			else if (returnItem is Weapon && ((Weapon)returnItem).handedness == 2)
			{
				equippedItems[2].item = returnItem;
				equippedItems[6].item = returnItem;
			}
			else if (returnItem != null)
			{
				equippedItems[returnIndex].item = returnItem;
			}
			UpdatePlayerItems();
		}
		else if (item != null)
		{
			currentbag.items[sourceIndex].item = item;
		}
		else if (returnItem != null)
		{
			currentbag.items[returnIndex].item = returnItem;
		}
		item = returnItem = null;
		returnIndex = 0;
		UpdateInventory(true, false, true);
	}
	#endregion

	/// <summary>
	/// Copies the eight equipment cells onto Global.player, with the left hand from slot 6 and the
	/// right hand from slot 2; anything that is not an EquipableItem becomes null through as.
	/// Quality 5 counts as legendary and quality 4 as epic. In DungeonScene these set flags on the
	/// player; elsewhere they call the achievement controller.
	/// </summary>
	public void UpdatePlayerItems()
	{
		Global.player.helmet = equippedItems[0].item as EquipableItem;
		Global.player.armor = equippedItems[1].item as EquipableItem;
		Global.player.leftHand = equippedItems[6].item as EquipableItem;
		Global.player.rightHand = equippedItems[2].item as EquipableItem;
		Global.player.ringL = equippedItems[3].item as EquipableItem;
		Global.player.gem = equippedItems[4].item as EquipableItem;
		Global.player.amulet = equippedItems[5].item as EquipableItem;
		Global.player.ringR = equippedItems[7].item as EquipableItem;
		bool legendaryEquipment = false;
		bool epicEquipment = false;
		for (int i = 0; i < equippedItems.Length; i++)
		{			if (equippedItems[i].item != null && equippedItems[i].item.qualitylevel == 5)
			{
				legendaryEquipment = true;
			}
			if (equippedItems[i].item != null && equippedItems[i].item.qualitylevel == 4)
			{
				epicEquipment = true;
			}
		}
		if (legendaryEquipment)
		{
			if(SceneManager.GetActiveScene().name=="DungeonScene")
				Global.player.legendarySetEquiped = true;
			else AchievementsController.inst.LegendaryEquipment();
		}
		if (epicEquipment)
		{
			if (SceneManager.GetActiveScene().name == "DungeonScene")
				Global.player.epicSetEquiped = true;
			else AchievementsController.inst.EpicEquipment();
		}
	}

	/// <summary>
	/// Puts an item into a bag, using preferedIndex when it is in range and empty, and the first
	/// empty slot otherwise. With slot 3 empty and preferedIndex 3 the item lands in 3; with 3
	/// taken it lands in the lowest empty slot. A full bag returns false and is left unchanged.
	/// Only the bag is written, so callers clear the equipment cell themselves.
	/// </summary>
	public bool UnequipItem(Bag bag, BaseItem item, int preferedIndex = -1)
	{
		if (preferedIndex > -1 && preferedIndex < bag.items.Length && bag.items[preferedIndex].item == null)
		{
			bag.items[preferedIndex].item = item;
			Global.uiSound.ItemUnequip();
			return true;
		}
		if (bag.EmptySlotCount() >= 1)
		{
			for (int i = 0; i < bag.items.Length; i++)
			{
				if (bag.items[i].item == null)
				{
					bag.items[i].item = item;
					break;
				}
			}

			Global.uiSound.ItemUnequip();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Merges item1's stack into item2 when both are consumables of the same type that compare
	/// Equal. If either stack is full, the counts swap. Otherwise item2 takes what fits, and item1
	/// keeps the overflow or becomes null. With a maximum of 10: 4 onto 8 leaves 2 and 10, 3 onto 5
	/// leaves null and 8, 10 onto 3 gives 3 and 10. Any match returns true, even a swap.
	/// </summary>
	public bool Combineitems(ref BaseItem item1, ref BaseItem item2)
	{
		if (item1 != null && item2 != null && item1.Inherits<ConsumableItem>() && item2.Inherits<ConsumableItem>() && item1.GetType() == item2.GetType() && item1.Equals(item2))
		{
			ConsumableItem tempItem1 = item1 as ConsumableItem;
			ConsumableItem tempItem2 = item2 as ConsumableItem;

			if (tempItem1.itemsInStack == tempItem1.maxStack || tempItem2.itemsInStack == tempItem2.maxStack)
			{
				var tempNumber = tempItem1.itemsInStack;
				tempItem1.itemsInStack = tempItem2.itemsInStack;
				tempItem2.itemsInStack = tempNumber;
			}
			else
			{
				tempItem2.itemsInStack += tempItem1.itemsInStack;
				if (tempItem2.itemsInStack > tempItem2.maxStack)
				{
					var number = tempItem2.itemsInStack - tempItem2.maxStack;
					tempItem1.itemsInStack = number;
					tempItem2.itemsInStack = tempItem2.maxStack;
				}
				else
				{
					item1 = null;
				}
			}
			return true;
		}
		return false;
	}

	#endregion

	#region Monobehavior Callbacks

	private void OnEnable()
	{
		// The scene-load handler is attached only while the window is active and detached in
		// OnDisable.
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	/// <summary>
	/// A scene load hides the window and writes the equipment cells onto Global.player.
	/// </summary>
	public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		gameObject.SetActive(false);
		UpdatePlayerItems();
	}

	#region Input
	/// <summary>
	/// Runs only while the window is active. Shift is tracked through key-down and key-up events,
	/// so a Shift already held when the window opens is not seen until it is pressed again. Escape
	/// closes the window unless a drag is in progress.
	/// </summary>
	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
		{
			shiftSelected = true;
		}

		if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
		{
			shiftSelected = false;
		}
		if (Input.GetKeyUp(KeyCode.Escape) && !dragging)
		{
			CloseWindow();
		}
	}

	/// <summary>
	/// Splits a stackable consumable holding more than one into the first empty slot of the current
	/// bag. The clone gets half, rounded down, and the original keeps the rest, so 5 becomes 3 and
	/// 2. A single item or a full bag is left alone.
	/// </summary>
	public void Split(InventoryCell cell)
	{
		if (cell.item is ConsumableItem && cell.item.stackable)
		{
			var temp = cell.item as ConsumableItem;
			if (temp.itemsInStack > 1 && currentbag.EmptySlotCount() >= 1)
			{
				for (int i = 0; i < currentbag.items.Length; i++)
				{
					if (currentbag.items[i].item == null)
					{
						int k = temp.itemsInStack / 2;
						currentbag.items[i].item = temp.Clone();
                        ((ConsumableItem)currentbag.items[i].item).itemsInStack = k;
						temp.itemsInStack -= k;
						if(temp.itemsInStack <= 0)
						{
							temp = null;
						}
						cell.item = temp;


						break;
					}
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// After 0.25 s starts fading the delta colours, then after 4 s more stores value into the
	/// private field named propertyName and resets the label to text. The name must match a field
	/// exactly: GetField returns null for an unknown name and SetValue then throws.
	/// StopAllCoroutines in UpdateInventory can cancel this before the write.
	/// </summary>
	private IEnumerator TextHighlightCoroutine(Text textComponent, string text, string propertyName, float value)
	{
		yield return new WaitForSeconds(1f/highlightTimer);
		ChangeAddedStatColor(textComponent, highlightTimer - (1.1f/highlightTimer));
		yield return new WaitForSeconds(highlightTimer);
		GetType().GetField(propertyName, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, value);
		textComponent.text = text;
		coroutione = null;
	}
	
	/// <summary>
	/// Same sequence for the integer attribute snapshots.
	/// </summary>
	private IEnumerator TextHighlightCoroutine(Text textComponent, string text, string propertyName, int value)
	{
		yield return new WaitForSeconds(1f/highlightTimer);
		ChangeAddedStatColor(textComponent, highlightTimer - (1.1f/highlightTimer));
		yield return new WaitForSeconds(highlightTimer);
		GetType().GetField(propertyName, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, value);
		textComponent.text = text;
		coroutione = null;
	}
	
	/// <summary>
	/// Damage variant. Each named field is written in order, and the label is rebuilt from value[0]
	/// and value[1], as one number when they are equal and as "min - max" otherwise.
	/// </summary>
	private IEnumerator TextHighlightCoroutine(Text textComponent, string text, string[] propertyName, int[] value)
	{
		yield return new WaitForSeconds(1f/highlightTimer);
		ChangeAddedStatColor(textComponent, highlightTimer - (1.1f/highlightTimer));
		yield return new WaitForSeconds(highlightTimer);
		for (int i = 0; i < propertyName.Length; i++)
		{
			GetType().GetField(propertyName[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, value[i]);
		}
		textComponent.text = value[0] == value[1] ? value[0].ToString() : value[0] + " - " + value[1];
		coroutione = null;
	}

	/// <summary>
	/// Tweens alpha from 255 to 100 over time, or from 100 to 255 when fadeOut is false. The tween
	/// is tied to the label's object, so UpdateInventory can cancel it. With no '#' in the text,
	/// the whole label's colour alpha changes. Otherwise each '#' and the eight characters after it
	/// are read as a colour, given the new alpha and written back in place.
	/// </summary>
	public void ChangeAddedStatColor(Text textComponent, float time, bool fadeOut = true)
	{
		float from = fadeOut ? 255 : 100;
		float to = fadeOut ? 100 : 255;
		Color32 color = new Color32();
		Action<float> updateAlpha = (val) =>
		{
			var previousIndex = 0;
			// count is the number of '#' characters, since Split yields one more part than there
			// are separators.
			var count = textComponent.text.Split('#').Length - 1;
			if (count == 0)
			{
				color = textComponent.color;
				color.a = (byte)val;
				textComponent.color = color;
				return;
			}

			for (int i = 0; i < count; i++)
			{
				previousIndex = textComponent.text.IndexOf("#", previousIndex) + 1;
				// IndexOf returns -1 when no further '#' exists, which gives 0 and is skipped; a
				// '#' at the very first position gives 1 and is skipped as well.
				if (previousIndex > 1)
				{
					color = textComponent.text.Substring(previousIndex, 8).HexToColor();
					color.a = (byte)val;
					textComponent.text = textComponent.text.Remove(previousIndex - 1, 9).Insert(previousIndex - 1, color.ColorToHex());
				}
			}
			return;
		};

		LeanTween.value(textComponent.gameObject, updateAlpha, from, to, time);
	}

	#region Change Cursor
	/// <summary>
	/// Cursor priority. A click on an item shows the grab hand. Next, the exited flag and then the
	/// player flag each reset to the default cursor and clear themselves. A drag over an item shows
	/// the grab hand, unidentified equipment the identify cursor, and any other item the open hand.
	/// An empty cell leaves the cursor unchanged.
	/// </summary>
	private void SetCursor(InventoryCell cell, bool drag = false, bool click = false)
	{
		if (click && cell.item != null)
		{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.grabHand;
			return;
		}
		if (exited)
		{
			UnSetCursor();
			exited = false;
			return;
		}
		if (player)
		{
			UnSetCursor();
			player = false;
			return;
		}

		if (drag && cell.item != null)
		{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.grabHand;
			return;
		}
		if (cell.item != null && cell.item is EquipableItem && !((EquipableItem)cell.item).isIdentified)
		{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.identifyCursor;
		}
		else if (cell.item != null)
		{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.enableHand;
		}
	}

	private void UnSetCursor()
	{
		CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
	}

	private bool DefaultCursorIsActive()
	{
		return CursorHandler.Instance.currentCursorTexture == CursorHandler.Instance.defaultCursor;
	}
	#endregion

	#endregion

	/// <summary>
	/// Assigns each item a sortingWeight, orders by weight and then item level (descending or
	/// ascending according to sortDown), and packs items to the front with new empty BagItems after
	/// them. Whole BagItem entries are moved, not just their items. An item that matches no rule
	/// keeps whatever sortingWeight it already had.
	/// </summary>
	private void SortItems()
	{
		var sortedItems = new List<BagItem>();
		for (int i = 0; i < currentbag.items.Length; i++)
		{
			if (currentbag.items[i].item != null)
			{
				// Main-bag weights, highest first: scroll of return 111; health potions 110–106
				// and mana potions 105–101 by the size word in the name; other potions 100; health
				// food 99–90 and mana food 89–80 by itemValue; sealed items 79–75 by quality;
				// equipment of quality 5 down to 1 in bands of fourteen (74–61 down to 18–5) by
				// type; books 4–1 by experience.
				if (currentbag.Equals(Global.player.inventory[0]))
				{
					if (currentbag.items[i].item is ScrollOfReturn)
					{
						currentbag.items[i].item.sortingWeight = 111;
					}
					else if (currentbag.items[i].item is Potion)
					{
						// effects[0] decides health or mana, so every potion and food item needs
						// at least one effect here.
						if (((Potion)currentbag.items[i].item).effects[0].type == BuffEffectType.Health)
						{
							if (((Potion)currentbag.items[i].item).itemName.Contains("Perfect"))
							{
								currentbag.items[i].item.sortingWeight = 110;
							}
							else if (((Potion)currentbag.items[i].item).itemName.Contains("Huge"))
							{
								currentbag.items[i].item.sortingWeight = 109;
							}
							else if (((Potion)currentbag.items[i].item).itemName.Contains("Large"))
							{
								currentbag.items[i].item.sortingWeight = 108;
							}
							else if (((Potion)currentbag.items[i].item).itemName.Contains("Medium"))
							{
								currentbag.items[i].item.sortingWeight = 107;
							}
							else currentbag.items[i].item.sortingWeight = 106;
						}
						else if (((Potion)currentbag.items[i].item).effects[0].type == BuffEffectType.Mana)
						{
							if (((Potion)currentbag.items[i].item).itemName.Contains("Perfect"))
							{
								currentbag.items[i].item.sortingWeight = 105;
							}
							else if (((Potion)currentbag.items[i].item).itemName.Contains("Huge"))
							{
								currentbag.items[i].item.sortingWeight = 104;
							}
							else if (((Potion)currentbag.items[i].item).itemName.Contains("Large"))
							{
								currentbag.items[i].item.sortingWeight = 103;
							}
							else if (((Potion)currentbag.items[i].item).itemName.Contains("Medium"))
							{
								currentbag.items[i].item.sortingWeight = 102;
							}
							else currentbag.items[i].item.sortingWeight = 101;
						}
						else currentbag.items[i].item.sortingWeight = 100;
					}
					else if (currentbag.items[i].item is Food)
					{
						if (((Food)currentbag.items[i].item).effects[0].type == BuffEffectType.Health)
						{
							// itemValue 900 maps to 99, each 100 less to one less down to 100
							// giving 91, and any other value to 90; mana food follows the same
							// steps from 89 to 80.
							if (((Food)currentbag.items[i].item).itemValue == 900)
							{
								currentbag.items[i].item.sortingWeight = 99;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 800)
							{
								currentbag.items[i].item.sortingWeight = 98;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 700)
							{
								currentbag.items[i].item.sortingWeight = 97;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 600)
							{
								currentbag.items[i].item.sortingWeight = 96;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 500)
							{
								currentbag.items[i].item.sortingWeight = 95;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 400)
							{
								currentbag.items[i].item.sortingWeight = 94;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 300)
							{
								currentbag.items[i].item.sortingWeight = 93;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 200)
							{
								currentbag.items[i].item.sortingWeight = 92;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 100)
							{
								currentbag.items[i].item.sortingWeight = 91;
							}
							else currentbag.items[i].item.sortingWeight = 90;
						}
						else if (((Food)currentbag.items[i].item).effects[0].type == BuffEffectType.Mana)
						{
							if (((Food)currentbag.items[i].item).itemValue == 900)
							{
								currentbag.items[i].item.sortingWeight = 89;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 800)
							{
								currentbag.items[i].item.sortingWeight = 88;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 700)
							{
								currentbag.items[i].item.sortingWeight = 87;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 600)
							{
								currentbag.items[i].item.sortingWeight = 86;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 500)
							{
								currentbag.items[i].item.sortingWeight = 85;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 400)
							{
								currentbag.items[i].item.sortingWeight = 84;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 300)
							{
								currentbag.items[i].item.sortingWeight = 83;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 200)
							{
								currentbag.items[i].item.sortingWeight = 82;
							}
							else if (((Food)currentbag.items[i].item).itemValue == 100)
							{
								currentbag.items[i].item.sortingWeight = 81;
							}
							else currentbag.items[i].item.sortingWeight = 80;
						}
					}
					else if (currentbag.items[i].item is SealedItem)
					{
						// Sealed items are ranked by quality from 5 (79) down to 1 (75); a quality
						// outside that range gets no new weight.
						if (((SealedItem)currentbag.items[i].item).quality == 5)
						{
							currentbag.items[i].item.sortingWeight = 79;
						}
						else if (((SealedItem)currentbag.items[i].item).quality == 4)
						{
							currentbag.items[i].item.sortingWeight = 78;
						}
						else if (((SealedItem)currentbag.items[i].item).quality == 3)
						{
							currentbag.items[i].item.sortingWeight = 77;
						}
						else if (((SealedItem)currentbag.items[i].item).quality == 2)
						{
							currentbag.items[i].item.sortingWeight = 76;
						}
						else if (((SealedItem)currentbag.items[i].item).quality == 1)
						{
							currentbag.items[i].item.sortingWeight = 75;
						}
					}
					else if (currentbag.items[i].item.qualitylevel == 5)
					{
						// Within each quality band the order is bow, shuriken, staff, sword2,
						// sword, axe, hammer, dagger, shield, helmet, armor, amulet, ring, gem;
						// other item types keep their old weight.
						if (currentbag.items[i].item.itemType == ItemType.bow)
						{
							currentbag.items[i].item.sortingWeight = 74;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shuriken)
						{
							currentbag.items[i].item.sortingWeight = 73;
						}
						else if (currentbag.items[i].item.itemType == ItemType.staff)
						{
							currentbag.items[i].item.sortingWeight = 72;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword2)
						{
							currentbag.items[i].item.sortingWeight = 71;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword)
						{
							currentbag.items[i].item.sortingWeight = 70;
						}
						else if (currentbag.items[i].item.itemType == ItemType.axe)
						{
							currentbag.items[i].item.sortingWeight = 69;
						}
						else if (currentbag.items[i].item.itemType == ItemType.hammer)
						{
							currentbag.items[i].item.sortingWeight = 68;
						}
						else if (currentbag.items[i].item.itemType == ItemType.dagger)
						{
							currentbag.items[i].item.sortingWeight = 67;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shield)
						{
							currentbag.items[i].item.sortingWeight = 66;
						}
						else if (currentbag.items[i].item.itemType == ItemType.helmet)
						{
							currentbag.items[i].item.sortingWeight = 65;
						}
						else if (currentbag.items[i].item.itemType == ItemType.armor)
						{
							currentbag.items[i].item.sortingWeight = 64;
						}
						else if (currentbag.items[i].item.itemType == ItemType.amulet)
						{
							currentbag.items[i].item.sortingWeight = 63;
						}
						else if (currentbag.items[i].item.itemType == ItemType.ring)
						{
							currentbag.items[i].item.sortingWeight = 62;
						}
						else if (currentbag.items[i].item.itemType == ItemType.gem)
						{
							currentbag.items[i].item.sortingWeight = 61;
						}
					}
					else if (currentbag.items[i].item.qualitylevel == 4)
					{
						if (currentbag.items[i].item.itemType == ItemType.bow)
						{
							currentbag.items[i].item.sortingWeight = 60;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shuriken)
						{
							currentbag.items[i].item.sortingWeight = 59;
						}
						else if (currentbag.items[i].item.itemType == ItemType.staff)
						{
							currentbag.items[i].item.sortingWeight = 58;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword2)
						{
							currentbag.items[i].item.sortingWeight = 57;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword)
						{
							currentbag.items[i].item.sortingWeight = 56;
						}
						else if (currentbag.items[i].item.itemType == ItemType.axe)
						{
							currentbag.items[i].item.sortingWeight = 55;
						}
						else if (currentbag.items[i].item.itemType == ItemType.hammer)
						{
							currentbag.items[i].item.sortingWeight = 54;
						}
						else if (currentbag.items[i].item.itemType == ItemType.dagger)
						{
							currentbag.items[i].item.sortingWeight = 53;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shield)
						{
							currentbag.items[i].item.sortingWeight = 52;
						}
						else if (currentbag.items[i].item.itemType == ItemType.helmet)
						{
							currentbag.items[i].item.sortingWeight = 51;
						}
						else if (currentbag.items[i].item.itemType == ItemType.armor)
						{
							currentbag.items[i].item.sortingWeight = 50;
						}
						else if (currentbag.items[i].item.itemType == ItemType.amulet)
						{
							currentbag.items[i].item.sortingWeight = 49;
						}
						else if (currentbag.items[i].item.itemType == ItemType.ring)
						{
							currentbag.items[i].item.sortingWeight = 48;
						}
						else if (currentbag.items[i].item.itemType == ItemType.gem)
						{
							currentbag.items[i].item.sortingWeight = 47;
						}
					}
					else if (currentbag.items[i].item.qualitylevel == 3)
					{
						if (currentbag.items[i].item.itemType == ItemType.bow)
						{
							currentbag.items[i].item.sortingWeight = 46;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shuriken)
						{
							currentbag.items[i].item.sortingWeight = 45;
						}
						else if (currentbag.items[i].item.itemType == ItemType.staff)
						{
							currentbag.items[i].item.sortingWeight = 44;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword2)
						{
							currentbag.items[i].item.sortingWeight = 43;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword)
						{
							currentbag.items[i].item.sortingWeight = 42;
						}
						else if (currentbag.items[i].item.itemType == ItemType.axe)
						{
							currentbag.items[i].item.sortingWeight = 41;
						}
						else if (currentbag.items[i].item.itemType == ItemType.hammer)
						{
							currentbag.items[i].item.sortingWeight = 40;
						}
						else if (currentbag.items[i].item.itemType == ItemType.dagger)
						{
							currentbag.items[i].item.sortingWeight = 39;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shield)
						{
							currentbag.items[i].item.sortingWeight = 38;
						}
						else if (currentbag.items[i].item.itemType == ItemType.helmet)
						{
							currentbag.items[i].item.sortingWeight = 37;
						}
						else if (currentbag.items[i].item.itemType == ItemType.armor)
						{
							currentbag.items[i].item.sortingWeight = 36;
						}
						else if (currentbag.items[i].item.itemType == ItemType.amulet)
						{
							currentbag.items[i].item.sortingWeight = 35;
						}
						else if (currentbag.items[i].item.itemType == ItemType.ring)
						{
							currentbag.items[i].item.sortingWeight = 34;
						}
						else if (currentbag.items[i].item.itemType == ItemType.gem)
						{
							currentbag.items[i].item.sortingWeight = 33;
						}
					}
					else if (currentbag.items[i].item.qualitylevel == 2)
					{
						if (currentbag.items[i].item.itemType == ItemType.bow)
						{
							currentbag.items[i].item.sortingWeight = 32;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shuriken)
						{
							currentbag.items[i].item.sortingWeight = 31;
						}
						else if (currentbag.items[i].item.itemType == ItemType.staff)
						{
							currentbag.items[i].item.sortingWeight = 30;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword2)
						{
							currentbag.items[i].item.sortingWeight = 29;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword)
						{
							currentbag.items[i].item.sortingWeight = 28;
						}
						else if (currentbag.items[i].item.itemType == ItemType.axe)
						{
							currentbag.items[i].item.sortingWeight = 27;
						}
						else if (currentbag.items[i].item.itemType == ItemType.hammer)
						{
							currentbag.items[i].item.sortingWeight = 26;
						}
						else if (currentbag.items[i].item.itemType == ItemType.dagger)
						{
							currentbag.items[i].item.sortingWeight = 25;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shield)
						{
							currentbag.items[i].item.sortingWeight = 24;
						}
						else if (currentbag.items[i].item.itemType == ItemType.helmet)
						{
							currentbag.items[i].item.sortingWeight = 23;
						}
						else if (currentbag.items[i].item.itemType == ItemType.armor)
						{
							currentbag.items[i].item.sortingWeight = 22;
						}
						else if (currentbag.items[i].item.itemType == ItemType.amulet)
						{
							currentbag.items[i].item.sortingWeight = 21;
						}
						else if (currentbag.items[i].item.itemType == ItemType.ring)
						{
							currentbag.items[i].item.sortingWeight = 20;
						}
						else if (currentbag.items[i].item.itemType == ItemType.gem)
						{
							currentbag.items[i].item.sortingWeight = 19;
						}
					}
					else if (currentbag.items[i].item.qualitylevel == 1)
					{
						if (currentbag.items[i].item.itemType == ItemType.bow)
						{
							currentbag.items[i].item.sortingWeight = 18;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shuriken)
						{
							currentbag.items[i].item.sortingWeight = 17;
						}
						else if (currentbag.items[i].item.itemType == ItemType.staff)
						{
							currentbag.items[i].item.sortingWeight = 16;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword2)
						{
							currentbag.items[i].item.sortingWeight = 15;
						}
						else if (currentbag.items[i].item.itemType == ItemType.sword)
						{
							currentbag.items[i].item.sortingWeight = 14;
						}
						else if (currentbag.items[i].item.itemType == ItemType.axe)
						{
							currentbag.items[i].item.sortingWeight = 13;
						}
						else if (currentbag.items[i].item.itemType == ItemType.hammer)
						{
							currentbag.items[i].item.sortingWeight = 12;
						}
						else if (currentbag.items[i].item.itemType == ItemType.dagger)
						{
							currentbag.items[i].item.sortingWeight = 11;
						}
						else if (currentbag.items[i].item.itemType == ItemType.shield)
						{
							currentbag.items[i].item.sortingWeight = 10;
						}
						else if (currentbag.items[i].item.itemType == ItemType.helmet)
						{
							currentbag.items[i].item.sortingWeight = 9;
						}
						else if (currentbag.items[i].item.itemType == ItemType.armor)
						{
							currentbag.items[i].item.sortingWeight = 8;
						}
						else if (currentbag.items[i].item.itemType == ItemType.amulet)
						{
							currentbag.items[i].item.sortingWeight = 7;
						}
						else if (currentbag.items[i].item.itemType == ItemType.ring)
						{
							currentbag.items[i].item.sortingWeight = 6;
						}
						else if (currentbag.items[i].item.itemType == ItemType.gem)
						{
							currentbag.items[i].item.sortingWeight = 5;
						}
					}
					else if (currentbag.items[i].item is Book)
					{
						if (((Book)currentbag.items[i].item).experience == 20)
						{
							currentbag.items[i].item.sortingWeight = 4;
						}
						else if (((Book)currentbag.items[i].item).experience == 15)
						{
							currentbag.items[i].item.sortingWeight = 3;
						}
						else if (((Book)currentbag.items[i].item).experience == 10)
						{
							currentbag.items[i].item.sortingWeight = 2;
						}
						else
						{
							currentbag.items[i].item.sortingWeight = 1;
						}
					}
				}
				else
				{
					// Gem-bag weights: legacy gems 100, then consumable gems by element in the
					// order air, fire, nature, physical, void, water, with grade 2 above other
					// grades (99/98 down to 89/88).
					if (currentbag.items[i].item is LegacyGem)
					{
						currentbag.items[i].item.sortingWeight = 100;
					}
					else if (currentbag.items[i].item is ConsumableGem)
					{
						if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Air)
						{
							if (((ConsumableGem)currentbag.items[i].item).grade == 2)
							{
								currentbag.items[i].item.sortingWeight = 99;
							}
							else
							{
								currentbag.items[i].item.sortingWeight = 98;
							}
						}
						else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Fire)
						{
							if (((ConsumableGem)currentbag.items[i].item).grade == 2)
							{
								currentbag.items[i].item.sortingWeight = 97;
							}
							else
							{
								currentbag.items[i].item.sortingWeight = 96;
							}
						}
						else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Nature)
						{
							if (((ConsumableGem)currentbag.items[i].item).grade == 2)
							{
								currentbag.items[i].item.sortingWeight = 95;
							}
							else
							{
								currentbag.items[i].item.sortingWeight = 94;
							}
						}
						else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Physical)
						{
							if (((ConsumableGem)currentbag.items[i].item).grade == 2)
							{
								currentbag.items[i].item.sortingWeight = 93;
							}
							else
							{
								currentbag.items[i].item.sortingWeight = 92;
							}
						}
						else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Void)
						{
							if (((ConsumableGem)currentbag.items[i].item).grade == 2)
							{
								currentbag.items[i].item.sortingWeight = 91;
							}
							else
							{
								currentbag.items[i].item.sortingWeight = 90;
							}
						}
						else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Water)
						{
							if (((ConsumableGem)currentbag.items[i].item).grade == 2)
							{
								currentbag.items[i].item.sortingWeight = 89;
							}
							else
							{
								currentbag.items[i].item.sortingWeight = 88;
							}
						}
					}
				}

				sortedItems.Add(currentbag.items[i]);
			}
		}


		if (sortDown)
		{
			// Descending puts higher weights, and among equal weights higher levels, first. The
			// button then takes the Up sprites and sortDown flips, so the next press sorts
			// ascending.
			var temp = sortedItems.OrderByDescending(i => i.item.sortingWeight).ThenByDescending(i => i.item.itemLevel).ToList();
			for (int i = 0; i < currentbag.items.Length; i++)
			{
				if (i < temp.Count)
				{
					currentbag.items[i] = temp[i];
				}
				else
				{
					currentbag.items[i] = new BagItem();
				}
			}

			sortDown = !sortDown;
			sortingButton.spriteState = new SpriteState
			{
				disabledSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up disabled"),
				highlightedSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up hover"),
				pressedSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up pressed"),
			};
			sortingButton.image.sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up normal");

		}
		else
		{
			// Ascending puts the lowest weight and level first, after which the button takes the
			// Down sprites.
			var temp = sortedItems.OrderBy(i => i.item.sortingWeight).ThenBy(i => i.item.itemLevel).ToList();

			for (int i = 0; i < currentbag.items.Length; i++)
			{
				if (i < temp.Count)
				{
					currentbag.items[i] = temp[i];
				}
				else
				{
					currentbag.items[i] = new BagItem();
				}
			}

			sortDown = !sortDown;
			sortingButton.spriteState = new SpriteState
			{
				disabledSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down disabled"),
				highlightedSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down hover"),
				pressedSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down pressed"),
			};
			sortingButton.image.sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down normal");
		}
		// Only the grid is redrawn; stats and the arrow layout stay as they are.
		UpdateInventory(false, false);
	}
}
