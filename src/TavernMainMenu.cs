/*
 * Runs the tavern title menu. Awake wires the three buttons, finds child elements by name and
 * assigns the default tile set textures to three shared materials. OnEnable re-enables the buttons
 * and plays the logo and line animations, but only once enableMainMenu has been set, either by the
 * loading screen or by ReloadTavern. Play leaves the menu: it moves the world map to the tavern,
 * starts the music and ambience, restores the monster book and trader from the save, locks the
 * buttons and fades the canvas out. When that fade ends, it turns on character selection and
 * deactivates the menu. The static currentLevelStatus makes the next enable skip directly to Play.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

public class TavernMainMenu : MonoBehaviour {

	private GameObject characterSelection;
	private GameObject logo;
	private IOptionsScreenView optionView;
	public GameObject achievements;
	private RectTransform castle;
	
	private bool eyesAnimationStarted;
	/// <summary>
	/// Until this is true, OnEnable stops after calling Play when needed, and Update ignores input.
	/// </summary>
	public bool enableMainMenu;
	
	private CanvasGroup canvasGroup;

	public TavernCharacters characters;

	public Button playButton;
	public Button optionBtn;
	public Button exitBtn;
	
	private Text version;
	public TavernMapItems mapItems;

	public Canvas canvas;

	new private Animation animation;
	private Animator animator;
	private Image topLine;
	private Image botLine;

	/// <summary>
	/// Exposes the shared save container instead of a copy held by the menu.
	/// </summary>
	public GameDataContainer dataContainer
	{
		get
		{
			return SaveManager.inst.initialSave;
		}
	}
	
	void Awake()
	{		
		CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
		// While a level return is pending, the canvas is hidden from the start so the title never
		// flashes before OnEnable calls Play.
		if (currentLevelStatus)
		{
			GetComponent<Canvas>().enabled = false;
		}
		characters.tavernMainMenu = this;

		// Play runs before Tutorial, so the tutorial starts after the menu has begun fading.
		playButton.onClick.AddListener(() => {
			Play();
			Global.uiSound.ButtonClick();
			Tutorial();});
		optionBtn.onClick.AddListener(() =>
		{
			optionsButton();
			Global.uiSound.ButtonClick();
		});

		exitBtn.onClick.AddListener(() =>
		{
			exitButton();
			Global.uiSound.ButtonClick();
		});
		canvas = GetComponent<Canvas>();

		//Load Tileset
		Texture[] textures = Resources.LoadAll<Texture>("Textures/Atlases/Default");
		Material[] materials = new Material[]
		{
			ResourceManager.GetObject<Material>("GeometryMaterial"),
			ResourceManager.GetObject<Material>("GeometryMaterial_Mobile"),
			ResourceManager.GetObject<Material>("TableTexture")
		};
		
		ResourceManager.tileSetTexture = null;

		TileSetType tileSetType = TileSetType.Default;
		// Each lookup below throws if a child with that exact name is missing.
		Dictionary<string, Transform> dic = gameObject.GetChildrenAsDictionary<Transform>();

		castle = dic["Castle"].GetComponent<RectTransform>();
		animation = GetComponent<Animation>();
		topLine = dic["TopLine"].GetComponent<Image>();
		botLine = dic["BottomLine"].GetComponent<Image>();
		logo = dic["Logo"].gameObject;
		version = dic["Version"].GetComponent<Text>();
		version.text = Global.gameVersion + " " + Global.gameDate;

		animator = gameObject.GetComponentInChildren<Animator>();

		// Every material is checked against every texture. Materials whose name contains
		// "Geometry" take DefaultTileSet as the main texture and DefaultTileSetNM as the bump map.
		// The table material takes DefaultTable and DefaultTableNM. Because tileSetType is
		// Default, the table scale resolves to Vector2.one.
		for (int x = 0; x < materials.Length; x++)
		{
			for (int y = 0; y < textures.Length; y++)
			{
				if (materials[x].name.Contains("Geometry"))
				{
					if (textures[y].name == tileSetType.ToString() + "TileSet")
					{
						materials[x].mainTexture = textures[y];
					} else if (textures[y].name == tileSetType.ToString() + "TileSetNM")
					{
						materials[x].SetTexture("_BumpMap", textures[y]);
					}
				}
				else
				{
					if (textures[y].name == tileSetType.ToString() + "Table")
					{
						materials[x].mainTexture = textures[y];
						if (tileSetType != TileSetType.Default)
						{
							materials[x].mainTextureScale = new Vector2(5, 5);
						}
						else
						{
							materials[x].mainTextureScale = Vector2.one;
						}
					} else if (textures[y].name == tileSetType.ToString() + "TableNM")
					{
						materials[x].SetTexture("_BumpMap", textures[y]);
					}
				}
			}
		}
	}

	private void Tutorial()
	{
		// Order matters here. A selected Rogue always gets the character tutorial at step 0. Other
		// characters get the world map tutorial at step 1 while the first level is incomplete.
		// Once that level is complete, they get the inventory tutorial at step 3. Nothing starts
		// once the tutorial flag is set.
		if (SaveManager.inst.initialSave.tutorial == false && SaveManager.inst.initialSave.selectedPlayer == CharactersEnums.Rogue)
		{
			TutorialUI.inst.StartTutorial(ScriptLocalization.Get("Tutorial Characters"), 0);
		} else if (SaveManager.inst.initialSave.tutorial == false && SaveManager.inst.initialSave.selectedPlayer != CharactersEnums.Rogue && Global.gameLevels[0].isCompleted == false)
		{
			TutorialUI.inst.count = 1;
			TutorialUI.inst.StartTutorial(ScriptLocalization.Get("Tutorial WorldMap"), 1);
		} else if (SaveManager.inst.initialSave.tutorial == false && Global.gameLevels[0].isCompleted == true)
		{
			TutorialUI.inst.count = 3;
			TutorialUI.inst.StartTutorial(ScriptLocalization.Get("Tutorial Inventory"), 3);
		}
	}

	public void OnEnable()
	{

		// Play's fade reads the canvas group, so it is taken before Play can run.
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		// A pending level return goes straight to Play and clears the flag, even before
		// enableMainMenu is checked.
		if (currentLevelStatus)
		{
			Play();
			currentLevelStatus = false;
		}
		
		if (!enableMainMenu)
			return;

		if (currentLevelStatus)
			Global.musicManager.PlayMenuMusic(true);
		
		playButton.interactable = true;
		optionBtn.interactable = true;
		exitBtn.interactable = true;
		
		FindObjectOfType<TavernCharacters>().tavernMainMenu = this;
		
		logo.SetActive(true);
		animator.Play("Logo");
		animation.Play("TitleScreen1");
		// The top line fills to 0.2 in 0.1 s. Then it fills to 1 over 0.3 s while the bottom line
		// fills from 0 to 1 over 0.5 s.
		LeanTween.value(topLine.gameObject, (float val) => {topLine.fillAmount = val;}, 0, 0.2f, 0.1f).onComplete = () =>
		{
			LeanTween.value(topLine.gameObject, (float val) => {topLine.fillAmount = val;}, 0.2f, 1f, 0.3f);
			LeanTween.value(botLine.gameObject, (float val) => {botLine.fillAmount = val;}, 0, 1, 0.5f);
		};
	}

	void FixedUpdate()
	{
		// The camera is found by object name each step until one is assigned.
		if (gameObject.GetComponent<Canvas>().worldCamera == null)
		{
			gameObject.GetComponent<Canvas>().worldCamera = GameObject.Find("UserInterfaceCamera").GetComponent<Camera>();
		}
		
		if (!enableMainMenu)
			return;
	}

	/// <summary>
	/// This static value is shared by all instances. While it is true, Awake hides the canvas, the
	/// next OnEnable runs Play, and ReloadTavern does nothing.
	/// </summary>
	public static bool currentLevelStatus;

	private void Update()
	{
		if (!enableMainMenu)
			return;

		// Escape only closes the achievements window when it is the active screen.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (Global.activeScreen == ActiveScreenType.Achievements)
			{
				achievements.GetComponent<Achievements>().Exit();
			} else if (Global.activeScreen == ActiveScreenType.Options)
			{
			}
		}		
	}

	/// <summary>
	/// Reload tavern
	/// </summary>
    public void ReloadTavern()
    {
        // OnEnable is called directly to restore the buttons and animations, and then Play fades
        // the menu out again.
        if (!currentLevelStatus)
        {
            enableMainMenu = true;
            OnEnable();
            Play();
        }
    }

	public void Play()
	{
			logo.SetActive(false);

			Transform t = GameObject.Find("TavernUI").transform.FindDeepChildByName("MoveToTavern");
			
			t.gameObject.SetActive(true);
			
			// The fire source is looked up by name only on the first call, and later calls reuse
			// it.
			if (Global.inviromentalSound.tavernFire == null)
			{
				GameObject fireSource = GameObject.Find("FireSource");
				Global.inviromentalSound.tavernFire = fireSource.GetComponent<AudioSource>();
				Global.inviromentalSound.tavernFire.volume = Global.inviromentalSound.volume;
			}
			
			WorldMap.inst.MoveToTavern(true);
			Global.musicManager.PlayWorldMapMusic(true, false);
			Global.inviromentalSound.PlayTavernAmbientSound();
			Global.inviromentalSound.tavernFire.Play();
			
			MonsterBook.SetMonstersFromSave();
			Global.trader = SaveManager.inst.initialSave.trader;
			
			// The buttons are locked so they cannot be clicked again during the 0.5 s fade.
			playButton.interactable = false;
			optionBtn.interactable = false;
			exitBtn.interactable = false;
			
			LTDescr lt = LeanTween.value(gameObject, updateOpacity , 1f, 0f ,0.5f).setEase(LeanTweenType.easeInQuad);

			lt.onComplete = () =>
			{
				characters.selectionEnabled = true;
				gameObject.SetActive(false);
			};
	}
	
	/// <summary>
	/// Waits startDelay seconds, then activates the menu, which runs OnEnable.
	/// </summary>
	public IEnumerator TitleScreenAnimations(float startDelay)
	{
		yield return new WaitForSeconds(startDelay);
		gameObject.SetActive(true);
	}


	public void achievementsButton()
	{
			// The window stays active once its first enable has hidden it (Exit only hides it), so it is shown by
			// calling OnEnable again, as the action bar shows it.
			achievements.GetComponent<Achievements>().OnEnable();
	}

	public void optionsButton()
	{
		// Disabling the Button components stops their clicks while the options window is open.
		playButton.enabled = false;
		exitBtn.enabled = false;
		optionBtn.enabled = false;


		// The options controller is reached through the view registered as "OptionsScreen" on the
		// persistent UserInterfaceCamera object.
		IOptionScreenController _optionController = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>().
		                                            views["OptionsScreen"].GetComponent<IOptionsScreenView>().
		                                            GetController();

		_optionController.OpenWindow();
	}

	public void exitButton()
	{
			Application.Quit();
	}

	public void FacebookLink()
	{
		Application.OpenURL("https://facebook.example/pages/game-page");
	}
	
	public void TwitterLink()
	{
		Application.OpenURL("https://twitter.example/game-page");
	}

	public void GoogleLink()
	{
		Application.OpenURL("https://plus.example/game-page/");
	}

	/// <summary>
	/// canvasGroup is set in OnEnable, which runs before any call to Play.
	/// </summary>
	private void updateOpacity(float val)
	{
		canvasGroup.alpha = val;
	}
}
