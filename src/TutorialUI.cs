/*
 * Runs a step-by-step tutorial overlay in which count picks the current step. Each step sets the
 * active screen type and a localized title, makes a scene object flash through Highlighter, and
 * shows a tooltip panel above that object. Awake finds the tooltip's parts by child name and hides
 * the canvas. StartTutorial shows the step matching count when the caller allows it, and
 * NextTutorial advances count and finishes the tutorial after the last step. Both hand the text to
 * SetMessageBox, which sizes the panel around the text and places the panel and its arrow near the
 * target held in the tutorial array.
 */
using System;
using HighlightingSystem;
using UnityEngine;
using UnityEngine.UI;

public class TutorialUI : MonoBehaviour
{
	/// <summary>
	/// Screen the current step belongs to. It is reset to None whenever the message is hidden.
	/// </summary>
	public ActiveScreenType screenType;

	/// <summary>
	/// Set to Players or None by each step, and back to Players when the tutorial ends or is
	/// already complete.
	/// </summary>
	public ActiveScreenType switchCharacter;

	/// <summary>
	/// Scratch value that SetMessageBox reuses as a screen point, then as a world point, then as an
	/// anchored position.
	/// </summary>
	private Vector3 positionObject;

	/// <summary>
	/// Index of the current step. Values 0 to 8 are shown steps, anything above ends the tutorial,
	/// and StartTutorial resets a negative value to 0.
	/// </summary>
	public int count;

	private bool skip;

	private Canvas canvas;

	/// <summary>
	/// Target object for each step, filled by GetObjects. Slots 0 and 1 hold the same object.
	/// </summary>
	private GameObject[] tutorial = new GameObject[9];

	/// <summary>
	/// World x of the tooltip before clamping, kept so the arrow can still point at the target.
	/// </summary>
	private float tempFloat;

	/// <summary>
	/// Parts of the tooltip found by name in Awake. SetMessageBox sizes and positions them.
	/// </summary>
	private GameObject gameToolTipBorder;

	private RectTransform gameToolTipBorderRect;

	private Image gameToolTipBorderImage;

	private GameObject gameToolTipText;

	private RectTransform gameToolTipTextRect;

	private Text gameToolTipTextText;

	private GameObject gameToolTipTitelText;

	private RectTransform gameToolTipTitelTextRect;

	private Text gameToolTipTitelTextText;

	private GameObject textureMask;

	private RectTransform textureMaskRect;

	private RectTransform infoRec;

	/// <summary>
	/// Extra height added to the border, also used in the arrow offset.
	/// </summary>
	private float textOffsetY = 40f;

	/// <summary>
	/// Extra width added to the border.
	/// </summary>
	private float textOffsetX = 15f;

	private GameObject toolTip;

	/// <summary>
	/// The tooltip's starting local scale, passed to the opening animation every time the tooltip
	/// is shown.
	/// </summary>
	private Vector3 defaultSize;

	private static TutorialUI _instance;

	public TavernCharacters tavernCharacters;

	private GameObject tooltipPositionHolder;

	private GameObject dynamicDividerMask;

	private RectTransform dynamicDividerMaskRect;

	private RectTransform arrowRec;

	/// <summary>
	/// Finds the scene's TutorialUI on first access and marks it to survive scene loads. Later
	/// calls return the cached instance.
	/// </summary>
	public static TutorialUI inst
	{
		get
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType<TutorialUI>();
				UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	/// <summary>
	/// Caches the tooltip parts by exact child name, then hides the canvas and tooltip until a step
	/// is shown. If a name occurs more than once, the last match found wins.
	/// </summary>
	private void Awake()
	{
		GetObjects();
		Transform[] componentsInChildren = base.gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (componentsInChildren[i].name == "GameToolTipBorder")
			{
				gameToolTipBorder = componentsInChildren[i].gameObject;
				gameToolTipBorderRect = gameToolTipBorder.GetComponent<RectTransform>();
				gameToolTipBorderImage = componentsInChildren[i].gameObject.GetComponent<Image>();
			}
			else if (componentsInChildren[i].name == "GameToolTipText")
			{
				gameToolTipText = componentsInChildren[i].gameObject;
				gameToolTipTextRect = gameToolTipText.GetComponent<RectTransform>();
				gameToolTipTextText = gameToolTipText.GetComponent<Text>();
			}
			else if (componentsInChildren[i].name == "TextureMask")
			{
				textureMask = componentsInChildren[i].gameObject;
			}
			else if (componentsInChildren[i].name == "Tooltip")
			{
				toolTip = componentsInChildren[i].gameObject;
				// textureMaskRect is taken from the Tooltip object itself, not from TextureMask.
				textureMaskRect = toolTip.GetComponent<RectTransform>();
			}
			else if (componentsInChildren[i].name == "TooltipPositionHolder")
			{
				tooltipPositionHolder = componentsInChildren[i].gameObject;
			}
			else if (componentsInChildren[i].name == "GameToolTipTitelText")
			{
				gameToolTipTitelText = componentsInChildren[i].gameObject;
				gameToolTipTitelTextRect = gameToolTipTitelText.GetComponent<RectTransform>();
				gameToolTipTitelTextText = gameToolTipTitelText.GetComponent<Text>();
			}
			else if (componentsInChildren[i].name == "DynamicDividerMask")
			{
				dynamicDividerMask = componentsInChildren[i].gameObject;
				dynamicDividerMaskRect = dynamicDividerMask.GetComponent<RectTransform>();
			}
			else if (componentsInChildren[i].name == "Arrow")
			{
				arrowRec = componentsInChildren[i].gameObject.GetComponent<RectTransform>();
			}
			else if (componentsInChildren[i].name == "Info")
			{
				infoRec = componentsInChildren[i].gameObject.GetComponent<RectTransform>();
			}
		}
		skip = Global.skipTutorial;
		if (skip)
		{
			// Skipping counts as completion in the loaded save, so NextTutorial goes straight to
			// its completed branch.
			SaveManager.inst.initialSave.tutorial = skip;
		}
		// Recorded while the tooltip still has its scene scale, before it is hidden.
		defaultSize = toolTip.gameObject.transform.localScale;
		canvas = GetComponent<Canvas>();
		canvas.enabled = false;
		toolTip.SetActive(value: false);
	}

	/// <summary>
	/// Shows the step whose index equals count, but only when count is between 0 and ob. For
	/// example, with count 3, calls with ob 0 to 2 do nothing, while ob 3 or more shows the
	/// inventory step with the caller's message. A count above 8 hides the panel instead.
	/// </summary>
	public void StartTutorial(string message, int ob = 0)
	{
		// A negative count is reset to 0, but no step is shown on this call.
		if (count > ob || count < 0)
		{
			if (count < 0)
			{
				count = 0;
			}
			return;
		}
		switch (count)
		{
		case 0:
		{
			// Step 0 stops the world map table from flashing, and the character chips are made to
			// flash further down.
			GameObject gameObject = GameObject.Find("WorldMapTable");
			if (gameObject.GetComponent<Highlighter>() != null)
			{
				gameObject.GetComponent<Highlighter>().FlashingOff();
			}
			screenType = (switchCharacter = ActiveScreenType.Players);
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Characters").ToUpper();
			break;
		}
		case 1:
			switchCharacter = ActiveScreenType.Players;
			screenType = ActiveScreenType.Map;
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("World map").ToUpper();
			break;
		case 2:
			switchCharacter = ActiveScreenType.None;
			screenType = ActiveScreenType.Dungeon;
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Enter dungeon").ToUpper();
			break;
		case 3:
			// Step 3 keeps character switching open only while the current player is captured.
			if (Global.player.characterStatus.Contains(CharacterStatus.Captured))
			{
				switchCharacter = ActiveScreenType.Players;
			}
			else
			{
				switchCharacter = ActiveScreenType.None;
			}
			CharacterInformationUIController.inst.HideInformationWindow();
			screenType = ActiveScreenType.Inventory;
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Inventory").ToUpper();
			break;
		case 4:
			switchCharacter = ActiveScreenType.None;
			screenType = ActiveScreenType.SkillsBook;
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("SkillBook").ToUpper();
			break;
		case 5:
			switchCharacter = ActiveScreenType.None;
			screenType = ActiveScreenType.RepairScreen;
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Item Repair").ToUpper();
			break;
		case 6:
			switchCharacter = ActiveScreenType.None;
			screenType = ActiveScreenType.SharedStash;
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Shared stash").ToUpper();
			break;
		case 7:
			switchCharacter = ActiveScreenType.None;
			screenType = ActiveScreenType.Trade;
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Bartender").ToUpper();
			break;
		case 8:
			switchCharacter = ActiveScreenType.None;
			screenType = ActiveScreenType.LegacyForge;
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Legacy forge").ToUpper();
			break;
		default:
			switchCharacter = ActiveScreenType.Players;
			HideMessage();
			return;
		}
		// Each step shown here turns off world map camera movement.
		WorldMapCameraController.inst.canMove = false;
		// A slot is null if its object was not found earlier, so all the lookups are repeated.
		if (tutorial[count] == null)
		{
			GetObjects();
		}
		// The target flashes itself unless this is the trade step. Otherwise the Players step
		// flashes every character chip whose character is not captured, and any other step falls
		// back to a Highlighter on a parent.
		if (tutorial[count].GetComponent<Highlighter>() != null && screenType != ActiveScreenType.Trade)
		{
			tutorial[count].GetComponent<Highlighter>().FlashingOn(Color.yellow, Color.clear, 0.5f);
		}
		else if (screenType == ActiveScreenType.Players)
		{
			tavernCharacters = UnityEngine.Object.FindObjectOfType<TavernCharacters>();
			GameObject[] chip = tavernCharacters.chip;
			for (int i = 0; i < chip.Length; i++)
			{
				if (chip[i].GetComponentInChildren<Highlighter>() != null && !SaveManager.inst.initialSave.GetPlayerDataByType(tavernCharacters.GetPLayerType(i)).characterStatus.Contains(CharacterStatus.Captured))
				{
					chip[i].GetComponentInChildren<Highlighter>().FlashingOn(Color.yellow, Color.clear, 0.5f);
				}
			}
		}
		else if (tutorial[count].GetComponentInParent<Highlighter>() != null)
		{
			tutorial[count].GetComponentInParent<Highlighter>().FlashingOn(Color.yellow, Color.clear, 0.5f);
		}
		// The panel is made visible and given its text before SetMessageBox measures it, because
		// the layout sizes come from that text.
		toolTip.SetActive(value: true);
		gameToolTipTextText.text = message;
		canvas.enabled = true;
		SetMessageBox(message);
	}

	/// <summary>
	/// Hides the canvas and tooltip and clears screenType. count is left unchanged.
	/// </summary>
	public void HideMessage()
	{
		canvas.enabled = false;
		toolTip.SetActive(value: false);
		screenType = ActiveScreenType.None;
	}

	/// <summary>
	/// Lays the panel out around the text, then places it above the current step's target on screen
	/// and keeps it within the canvas. The text takes its preferred width up to 400, and wider text
	/// is fixed at 400 wide and wraps.
	/// </summary>
	public void SetMessageBox(string message)
	{
		gameToolTipTextRect.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		gameToolTipTextRect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
		gameToolTipTextRect.GetComponent<ContentSizeFitter>().SetLayoutVertical();
		// For a text with a preferred width of 520, the fitter is released, the width is set to
		// 400, and vertical fitting recomputes the wrapped height.
		if (gameToolTipTextRect.sizeDelta.x > 400f)
		{
			gameToolTipTextRect.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			gameToolTipTextRect.sizeDelta = new Vector2(400f, gameToolTipTextRect.sizeDelta.y);
			gameToolTipTextText.text = message;
			gameToolTipTextRect.GetComponent<ContentSizeFitter>().SetLayoutVertical();
			gameToolTipTextRect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
		}
		gameToolTipTitelText.GetComponent<ContentSizeFitter>().SetLayoutVertical();
		gameToolTipTitelText.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
		float num = 0f;
		float num2 = 0f;
		// The border is the text size plus 50 padding plus the offsets. For example, text 300 by
		// 60 with a 30-high title gives 365 by 180.
		num = gameToolTipTextRect.sizeDelta.x + 50f + textOffsetX;
		num2 = gameToolTipTextRect.sizeDelta.y + 50f + gameToolTipTitelTextRect.sizeDelta.y + textOffsetY;
		gameToolTipBorderRect.sizeDelta = new Vector2(num, num2);
		dynamicDividerMaskRect.sizeDelta = new Vector2(gameToolTipBorderRect.sizeDelta.x - 50f, 2f);
		// Contents stack from the top: the title sits 40 below the border's top edge, the 2-high
		// divider sits right under the title, and the body text sits 15 below the divider. With
		// height 180 and a 30-high title, the title centre is at 90 - 40 - 15 = 35.
		gameToolTipTitelTextRect.anchoredPosition = new Vector2(0f, num2 / 2f - 40f - gameToolTipTitelTextRect.sizeDelta.y / 2f);
		dynamicDividerMaskRect.anchoredPosition = new Vector2(0f, gameToolTipTitelTextRect.anchoredPosition.y - gameToolTipTitelTextRect.sizeDelta.y / 2f - dynamicDividerMaskRect.sizeDelta.y / 2f);
		gameToolTipTextRect.anchoredPosition = new Vector2(0f, dynamicDividerMaskRect.anchoredPosition.y - dynamicDividerMaskRect.sizeDelta.y / 2f - gameToolTipTextRect.sizeDelta.y / 2f - 15f);
		textureMaskRect.sizeDelta = new Vector2(num, num2);
		textureMaskRect.anchoredPosition = new Vector2(0f, 0f);
		// Depth from the UI camera to the tooltip, so that ScreenToWorldPoint returns a point on
		// the tooltip's plane.
		float z = toolTip.transform.position.z - canvas.worldCamera.transform.position.z;
		// The target's screen point is raised 25 pixels here, then by its on-screen height and the
		// arrow height, so the panel sits above the object. A target without a Renderer adds no
		// height.
		Vector2 vector = RectTransformUtility.WorldToScreenPoint(Camera.main, tutorial[count].transform.position);
		positionObject = new Vector3(vector.x, vector.y + 25f, z);
		Rect rect = GUIRectWithObject(tutorial[count]);
		positionObject = new Vector3(positionObject.x, positionObject.y + rect.size.y + arrowRec.sizeDelta.y, positionObject.z);
		positionObject = canvas.worldCamera.ScreenToWorldPoint(positionObject);
		// The unclamped world x is kept so the arrow still points at the target after the panel is
		// shifted.
		tempFloat = positionObject.x;
		toolTip.transform.position = positionObject;
		// textureMaskRect is the tooltip's own rectangle, so this reads back the anchored position
		// that the world placement produced. Clamping it moves the whole tooltip.
		positionObject = textureMaskRect.anchoredPosition;
		textureMaskRect.anchoredPosition = CheckObjectPositioning(positionObject);
		// The arrow takes the target's x, then only its anchored y is replaced to hang it under
		// the panel. For a panel 180 high and an arrow 20 high, y = -90 - 10 - 20 + 26.5 = -93.5.
		arrowRec.position = new Vector3(tempFloat, 0f, z);
		arrowRec.anchoredPosition = new Vector2(arrowRec.anchoredPosition.x, (0f - textureMaskRect.sizeDelta.y) / 2f - arrowRec.sizeDelta.y / 2f - textOffsetY / 2f + 25f + 1.5f);
		// Opens the tooltip with its animation, passing the scale stored in Awake.
		toolTip.OpenWindowAnimation(defaultSize);
	}

	/// <summary>
	/// Looks up each step's target by scene object name. A name that is not found, or an inactive
	/// object, leaves that slot null.
	/// </summary>
	private void GetObjects()
	{
		tutorial[0] = GameObject.Find("CharactersTutorial");
		tutorial[1] = GameObject.Find("CharactersTutorial");
		tutorial[2] = GameObject.Find("TutorialDungeon");
		tutorial[3] = GameObject.Find("InventoryBag");
		tutorial[4] = GameObject.Find("SkillsBook");
		tutorial[5] = GameObject.Find("Anvil");
		tutorial[6] = GameObject.Find("LootItemBottom");
		tutorial[7] = GameObject.Find("TraderTutorial");
		tutorial[8] = GameObject.Find("Gemstone");
	}

	/// <summary>
	/// Advances to the next step and shows it with its localized body text. Once a call arrives
	/// with count at 8 or more, the save is flagged as done and written. From then on every call
	/// only reopens the character information window and hides the panel.
	/// </summary>
	public void NextTutorial()
	{
		if (!SaveManager.inst.initialSave.tutorial && count >= 8)
		{
			SaveManager.inst.initialSave.tutorial = true;
			SaveManager.inst.SaveGame(0f);
		}
		if (SaveManager.inst.initialSave.tutorial)
		{
			if (CharacterInformationUIController.inst.canShowCharacterInformationUI && Global.player.type != 0)
			{
				CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
			}
			switchCharacter = ActiveScreenType.Players;
			HideMessage();
			return;
		}
		// count is incremented before the switch, so leaving step 0 shows step 1.
		string text = null;
		count++;
		switch (count)
		{
		// Step 1 turns off the chip flashing from step 0 and starts the world map table flashing,
		// the reverse of StartTutorial's step 0.
		case 1:
		{
			switchCharacter = ActiveScreenType.Players;
			tavernCharacters = UnityEngine.Object.FindObjectOfType<TavernCharacters>();
			GameObject[] chip = tavernCharacters.chip;
			for (int i = 0; i < chip.Length; i++)
			{
				if (chip[i].GetComponentInChildren<Highlighter>() != null && !SaveManager.inst.initialSave.GetPlayerDataByType(tavernCharacters.GetPLayerType(i)).characterStatus.Contains(CharacterStatus.Captured))
				{
					chip[i].GetComponentInChildren<Highlighter>().FlashingOff();
				}
			}
			GameObject gameObject = GameObject.Find("WorldMapTable");
			if (gameObject.GetComponent<Highlighter>() != null)
			{
				gameObject.GetComponent<Highlighter>().FlashingOn(Color.yellow, Color.clear, 0.5f);
			}
			text = I2.Loc.ScriptLocalization.Get("Tutorial WorldMap");
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("World map").ToUpper();
			screenType = ActiveScreenType.Map;
			break;
		}
		// Step 2 shows nothing here. The dungeon step is only shown through StartTutorial.
		case 2:
			HideMessage();
			return;
		case 3:
			switchCharacter = ActiveScreenType.None;
			text = I2.Loc.ScriptLocalization.Get("Tutorial Inventory");
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Inventory").ToUpper();
			screenType = ActiveScreenType.Inventory;
			CharacterInformationUIController.inst.HideInformationWindow();
			break;
		case 4:
			switchCharacter = ActiveScreenType.None;
			text = I2.Loc.ScriptLocalization.Get("Tutorial SkillBook");
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("SkillBook").ToUpper();
			screenType = ActiveScreenType.SkillsBook;
			CharacterInformationUIController.inst.HideInformationWindow();
			break;
		case 5:
			switchCharacter = ActiveScreenType.None;
			text = I2.Loc.ScriptLocalization.Get("Tutorial Anvil");
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Item Repair").ToUpper();
			screenType = ActiveScreenType.RepairScreen;
			CharacterInformationUIController.inst.HideInformationWindow();
			break;
		case 6:
			switchCharacter = ActiveScreenType.None;
			text = I2.Loc.ScriptLocalization.Get("Tutorial SharedStash");
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Shared stash").ToUpper();
			screenType = ActiveScreenType.SharedStash;
			CharacterInformationUIController.inst.HideInformationWindow();
			break;
		case 7:
		{
			switchCharacter = ActiveScreenType.None;
			text = I2.Loc.ScriptLocalization.Get("Tutorial Trader");
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Bartender").ToUpper();
			screenType = ActiveScreenType.Trade;
			CharacterInformationUIController.inst.HideInformationWindow();
			// The trader step also flashes every Highlighter found under the trader model.
			Transform[] componentsInChildren = GameObject.Find("TraderModel").GetComponentsInChildren<Transform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].GetComponent<Highlighter>() != null)
				{
					componentsInChildren[i].GetComponent<Highlighter>().FlashingOn(Color.yellow, Color.clear, 0.5f);
				}
			}
			break;
		}
		case 8:
			switchCharacter = ActiveScreenType.None;
			text = I2.Loc.ScriptLocalization.Get("Tutorial LegacyForge");
			gameToolTipTitelTextText.text = I2.Loc.ScriptLocalization.Get("Legacy forge");
			screenType = ActiveScreenType.LegacyForge;
			CharacterInformationUIController.inst.HideInformationWindow();
			break;
		// Any count past 8 ends the tutorial the same way as the completed branch above.
		default:
			switchCharacter = ActiveScreenType.Players;
			if (CharacterInformationUIController.inst.canShowCharacterInformationUI && Global.player.type != 0)
			{
				CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
			}
			HideMessage();
			return;
		}
		toolTip.gameObject.SetActive(value: true);
		gameToolTipTextText.text = text;
		canvas.enabled = true;
		gameToolTipTextText.enabled = true;
		// Missing targets are looked up again before flashing. The target flashes itself if it has
		// a Highlighter; otherwise a parent's Highlighter is used.
		if (tutorial[count] == null)
		{
			GetObjects();
		}
		if (tutorial[count] != null && tutorial[count].GetComponent<Highlighter>() != null)
		{
			tutorial[count].GetComponent<Highlighter>().FlashingOn(Color.yellow, Color.clear, 0.5f);
		}
		else if (count < 9 && tutorial[count].GetComponentInParent<Highlighter>() != null)
		{
			tutorial[count].GetComponentInParent<Highlighter>().FlashingOn(Color.yellow, Color.clear, 0.5f);
		}
		// Layout and placement run last, after the text and title are set.
		SetMessageBox(text);
	}

	/// <summary>
	/// Clamps an anchored position so the panel stays inside a canvas of the CanvasScaler's
	/// reference resolution, centred on 0. On the positive sides it also leaves room for half of
	/// the Info element. For example, with width 1920, a 400-wide panel and a 100-wide Info
	/// element, x above 960 - 200 - 50 = 710 becomes 710, and x below -960 + 200 = -760 becomes
	/// -760.
	/// </summary>
	private Vector3 CheckObjectPositioning(Vector3 toolTipPosition)
	{
		Vector2 referenceResolution = GetComponent<CanvasScaler>().referenceResolution;
		if (toolTipPosition.x >= 0f)
		{
			if (referenceResolution.x / 2f - textureMaskRect.sizeDelta.x / 2f - infoRec.sizeDelta.x / 2f <= toolTipPosition.x)
			{
				toolTipPosition.x = referenceResolution.x / 2f - textureMaskRect.sizeDelta.x / 2f - infoRec.sizeDelta.x / 2f;
			}
		}
		else if (0f - referenceResolution.x / 2f + textureMaskRect.sizeDelta.x / 2f >= toolTipPosition.x)
		{
			toolTipPosition.x = 0f - referenceResolution.x / 2f + textureMaskRect.sizeDelta.x / 2f;
		}
		if (toolTipPosition.y >= 0f)
		{
			if (referenceResolution.y / 2f - textureMaskRect.sizeDelta.y / 2f - infoRec.sizeDelta.y / 2f <= toolTipPosition.y)
			{
				toolTipPosition.y = referenceResolution.y / 2f - textureMaskRect.sizeDelta.y / 2f - infoRec.sizeDelta.y / 2f;
			}
		}
		else if (0f - referenceResolution.y / 2f + textureMaskRect.sizeDelta.y / 2f >= toolTipPosition.y)
		{
			// At the bottom, the position is first moved up by half the panel height from its
			// current local y. It is pinned to the lower limit only if it still fails the check
			// below.
			toolTipPosition.y = textureMaskRect.localPosition.y + textureMaskRect.sizeDelta.y / 2f;
			if (0f - referenceResolution.y / 2f + textureMaskRect.sizeDelta.y / 2f / 2f >= toolTipPosition.y)
			{
				toolTipPosition.y = 0f - referenceResolution.y / 2f + textureMaskRect.sizeDelta.y / 2f;
			}
		}
		return toolTipPosition;
	}

	/// <summary>
	/// Projects the eight corners of the renderer's world bounds into GUI space, with the origin at
	/// top-left, and returns the rectangle that encloses them. An object without a Renderer gives
	/// an empty rectangle at 0,0.
	/// </summary>
	public Rect GUIRectWithObject(GameObject go)
	{
		if (go.GetComponent<Renderer>() == null)
		{
			return new Rect(0f, 0f, 0f, 0f);
		}
		Vector3 center = go.GetComponent<Renderer>().bounds.center;
		Vector3 extents = go.GetComponent<Renderer>().bounds.extents;
		Vector2[] array = new Vector2[8]
		{
			WorldToGUIPoint(new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z)),
			WorldToGUIPoint(new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z)),
			WorldToGUIPoint(new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z)),
			WorldToGUIPoint(new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z)),
			WorldToGUIPoint(new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z)),
			WorldToGUIPoint(new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z)),
			WorldToGUIPoint(new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z)),
			WorldToGUIPoint(new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z))
		};
		// Min and max both start from the first corner, so the result covers exactly the projected
		// corners.
		Vector2 a = array[0];
		Vector2 a2 = array[0];
		Vector2[] array2 = array;
		foreach (Vector2 b in array2)
		{
			a = Vector2.Min(a, b);
			a2 = Vector2.Max(a2, b);
		}
		return new Rect(a.x, a.y, a2.x - a.x, a2.y - a.y);
	}

	/// <summary>
	/// Converts through the main camera to screen pixels, then flips y because screen y counts up
	/// from the bottom while GUI y counts down from the top. For example, y 100 on a 1080-high
	/// screen becomes 980.
	/// </summary>
	public Vector2 WorldToGUIPoint(Vector3 world)
	{
		Vector2 result = Camera.main.WorldToScreenPoint(world);
		result.y = (float)Screen.height - result.y;
		return result;
	}
}
