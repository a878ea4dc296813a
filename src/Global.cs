/*
 * Static game-wide state. It holds flags for pause, tutorial, credits, debug tools and range
 * highlighting, the turn counter and level index, and cached references to scene objects and
 * helpers. Most references are found lazily by name, tag or type on first read and stored in
 * private static fields. Unity reports destroyed objects as null, so the == null checks make a
 * getter search again once its object is gone, such as after a scene load. Player and level data
 * go through SaveManager.inst.initialSave, so that instance must exist before those getters run.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Global
{
    public static FloorScript isHighlightMonsterRangeCurrentTile = null;
    public static bool skipTutorial = false;
    public static bool developerScriptShowDebugTools = false;
    public static bool showDeveloperScript = false;
    public static string gameVersion = "1.1.1";
    public static string gameDate = "2019.03.01";
    private static bool _gamePaused = false;
    public static bool reset = false;
    public static bool isHighlightMonsterRange = false;
    public static bool canUseEnemyRangeHihglight = true;

    public static bool gamePaused
    {
        get
        {
            return _gamePaused;
        }
        set
        {
            _gamePaused = value;
        }
    }

    //Credits
    public static bool showCredits = false;

    public static bool levelComplete = false;

    public static int turnCounter = 0;

    //LEVELS
    private static GameLevel[] _gameLevels;

    public static GameLevel[] gameLevels
    {
        // Null until GameDataContainer.LoadData or DeleteSave (or MapItems) sets it; TavernLoading and
        // Map.Back rely on that to tell a first load from a return to the tavern. Once set, reads and
        // writes go straight to the initial save data (the save reloaded at a scene load included), so
        // SaveManager.inst must exist first.
        get
        {
            return _gameLevels == null ? null : SaveManager.inst.initialSave.gameLevels;
        }
        set
        {
            _gameLevels = value;
            // Setting null only clears the local flag: the save data keeps its levels, but the
            // getter reports null again.
            if (value != null)
                SaveManager.inst.initialSave.gameLevels = value;
        }
    }

    //GAME CONTROLLER
    private static DungeonController _dungeonController;

    /// <summary>
    /// Searched by type when the cache is empty; the setter lets code register a controller or
    /// clear the cache.
    /// </summary>
    public static DungeonController dungeonController
    {
        get
        {
            if (_dungeonController == null)
            {
                _dungeonController = GameObject.FindObjectOfType<DungeonController>();
            }
            return _dungeonController;
        }
        set
        {
            _dungeonController = value;
        }
    }
    //DUNGEON EVENT
    public static BaseEvent dungeonEvent;

    //MOUSE TARGET
    public static BaseEntity currentMouseOveredTile;
	public static FloorScript currentMouseOveredFloorTile;

    //TABLE
    private static GameObject _table;

    /// <summary>
    /// Null while no "TableBackground" object exists, with a fresh search on every such read.
    /// </summary>
    public static GameObject table
    {
        get
        {
            if (_table == null)
            {
                _table = GameObject.Find("TableBackground");
            }
            return _table;
        }
    }
    private static GameObject _gameItems;

    //GAME ITEMS
    public static GameObject gameItems
    {
        get
        {
            if (_gameItems == null)
            {
                _gameItems = new GameObject();
                _gameItems.name = "Game items";
                GameObject.DontDestroyOnLoad(_gameItems);
                _gameItems.SetActive(false);
            }
            return _gameItems;
        }
    }

    //PLAYER
    private static Player _player;

    public static Player player
    {
        get
        {
            // A missing or nameless player is rebuilt from the save; if loading throws, a blank
            // Player is used, so loading errors never reach the caller.
            if (_player == null || _player.name == null)
            {
                _player = new Player();
                try
                {
                    _player = SaveManager.inst.initialSave.GetPlayerData.LoadCharacter(_player, false) as Player;
                }
                catch (Exception)
                {
                    _player = new Player();
                }
            }

            // Guarantees seven skill slots even when the loaded or new player has none.
            if (_player.skills == null)
            {
                _player.skills = new BaseSkill[7];
            }
            return _player;
        }
        set
        {
            _player = value;
        }
    }

    private static Trader _trader;

    /// <summary>
    /// Created empty on first read and kept until replaced through the setter.
    /// </summary>
    public static Trader trader
    {
        get
        {
            if (_trader == null)
            {
                _trader = new Trader();
            }
            return _trader;
        }
        set
        {
            _trader = value;
        }
    }

    //ACTIVE SCREEN
    public static ActiveScreenType _activeScreen = ActiveScreenType.None;

    /// <summary>
    /// The backing field is public too, so writes can bypass this property.
    /// </summary>
    public static ActiveScreenType activeScreen
    {
        get
        {
            return _activeScreen;
        }
        set
        {
            _activeScreen = value;
        }
    }

    //CAMERAS
    public static GameSpeedType gameSpeed = GameSpeedType.Normal;
    private static Camera _tooltipCamera;

    /// <summary>
    /// Null when no "Tooltips" object exists; the camera is read from that object once found.
    /// </summary>
    public static Camera tooltipCamera
    {
        get
        {
            if (_tooltipCamera == null)
            {
                if (GameObject.Find("Tooltips") != null)
                {
                    _tooltipCamera = GameObject.Find("Tooltips").GetComponent<Camera>();
                }
            }
            return _tooltipCamera;
        }
    }

    private static Camera _onTopCamera;

    /// <summary>
    /// Returns the camera on "UserInterfaceCamera", or null when that object is absent.
    /// </summary>
    public static Camera uiCamera
    {
        get
        {
            if (_onTopCamera == null)
            {
                if (GameObject.Find("UserInterfaceCamera") != null)
                {
                    _onTopCamera = GameObject.Find("UserInterfaceCamera").GetComponent<Camera>();
                }
            }
            return _onTopCamera;
        }
    }

    //ARROW

    private static Arrow _arrow;

    /// <summary>
    /// Reading this goes through the player getter, which may load the player from the save; only
    /// active children are searched.
    /// </summary>
    public static Arrow arrow
    {
        get
        {
            if (_arrow == null)
            {
                _arrow = player.gameObject.GetComponentInChildren<Arrow>();
            }

            return _arrow;
        }
        set
        {
            _arrow = value;
        }
    }
    //SCREEN
    public static Vector2 screenSize = new Vector2(800, 600);

    //GEOMETRY LEVEL
    private static Transform _geometryLevel;

    /// <summary>
    /// Throws when no "GeometryLevel" object exists, whereas levelGeometry looks up the same name
    /// and returns null.
    /// </summary>
    public static Transform geometryLevel
    {
        get
        {
            if (_geometryLevel == null)
            {
                _geometryLevel = GameObject.Find("GeometryLevel").transform;
            }

            return _geometryLevel;
        }
    }

    private static DeveloperScript _developerScript;

    /// <summary>
    /// A missing "DeveloperObject" makes this read throw.
    /// </summary>
    public static DeveloperScript developerScript
    {
        get
        {
            if (_developerScript == null)
            {
                _developerScript = GameObject.Find("DeveloperObject").GetComponent<DeveloperScript>();
            }
            return _developerScript;
        }
    }

    private static MessageBox _messageBox;

    /// <summary>
    /// Found by the "MessageBox" tag; with no tagged object the read throws.
    /// </summary>
    public static MessageBox messageBox
    {
        get
        {
            if (_messageBox == null)
            {
                _messageBox = GameObject.FindGameObjectWithTag("MessageBox").GetComponent<MessageBox>();
            }
            return _messageBox;
        }
    }
    private static MessageBoxWithInput _messageBoxWithInput;

    /// <summary>
    /// Same tag lookup as messageBox, using the "MessageBoxWithInput" tag.
    /// </summary>
    public static MessageBoxWithInput messageBoxWithInput
    {
        get
        {
            if (_messageBoxWithInput == null)
            {

                _messageBoxWithInput = GameObject.FindGameObjectWithTag("MessageBoxWithInput").GetComponent<MessageBoxWithInput>();
            }
            return _messageBoxWithInput;
        }
    }

    //GAMESPEED
    public static float revealAnimationSpeed = 0.1f;
    /// <summary>
    /// Starts at 1.
    /// </summary>
    private static int _levelIndex = 1;

    public static int GetCurrentLevelIndex
    {
        get
        {
            return _levelIndex;
        }
        set
        {
            _levelIndex = value;
        }
    }
    private static Image _potionsHighlighting;

    /// <summary>
    /// Null while no "PotionsHighlighting" object exists; the next read searches again.
    /// </summary>
    public static Image potionsHighlighting
    {
        get
        {
            if (_potionsHighlighting == null)
            {
                if (GameObject.Find("PotionsHighlighting") != null)
                {
                    _potionsHighlighting = GameObject.Find("PotionsHighlighting").GetComponent<Image>();
                }
                else
                {
                    _potionsHighlighting = null;
                }
            }
            return _potionsHighlighting;
        }
    }

    /// <summary>
    /// Non-extension form of ExtensionMethods.GetEnumString, with the same null result for
    /// undefined values.
    /// </summary>
    public static string GetEnumName(Enum value)
    {
        return Enum.GetName(value.GetType(), value);
    }

    private static DungeonBuilder _dungeonBuilder;

    public static DungeonBuilder dungeonBuilder
    {
        get
        {
            if (_dungeonBuilder == null)
            {
                _dungeonBuilder = GameObject.FindObjectOfType<DungeonBuilder>();
            }

            return _dungeonBuilder;
        }
    }

    //zone highlighting
    private static GameObject[] _slots;

    /// <summary>
    /// Searches all "Slot"-tagged objects again when nothing is cached or the first cached slot was
    /// destroyed, taking that as a sign of a new scene.
    /// </summary>
    public static GameObject[] slots
    {
        get
        {
            if (_slots == null || _slots[0] == null)
            {
                _slots = GameObject.FindGameObjectsWithTag("Slot");
            }
            return _slots;
        }
    }

    private static UiController _uiController;

    /// <summary>
    /// Exceptions from the search are swallowed, so the getter returns null instead.
    /// </summary>
    public static UiController uiController
    {
        get
        {
            if (_uiController == null)
            {
                try
                {
                    _uiController = GameObject.FindObjectOfType<UiController>();
                }
                catch (Exception) { }
            }
            return _uiController;
        }
    }

    public static EndTurnButton endTurn;

    private static GameObject _levelGeometry;

    public static GameObject levelGeometry
    {
        get
        {
            if (_levelGeometry == null)
            {
                _levelGeometry = GameObject.Find("GeometryLevel");
            }
            return _levelGeometry;
        }
    }

    //item generation
    private static ItemGenerator _itemGenerator;

    /// <summary>
    /// A plain object created on first read and shared afterwards.
    /// </summary>
    public static ItemGenerator itemGenerator
    {
        get
        {
            if (_itemGenerator == null)
            {
                _itemGenerator = new ItemGenerator();
            }
            return _itemGenerator;
        }
    }

    //SOUNDS
    private static UISoundController _uiSound;
    /// <summary>
    /// The sound getters read their component from the "SoundManager" object and cache it; a
    /// missing object makes the read throw.
    /// </summary>
    public static UISoundController uiSound
    {
        get
        {
            return _uiSound ?? (_uiSound = GameObject.Find("SoundManager").GetComponent<UISoundController>());
        }
    }

    private static MusicManager _musicManager;

    public static MusicManager musicManager
    {
        get
        {
            return _musicManager ?? (_musicManager = GameObject.Find("SoundManager").GetComponent<MusicManager>());
        }
    }

    private static InviromentalSoundController _inviromentalSound;

    public static InviromentalSoundController inviromentalSound
    {
        get
        {
            return _inviromentalSound ?? (_inviromentalSound = GameObject.Find("SoundManager").GetComponent<InviromentalSoundController>());
        }
    }
    private static CharacterSoundController _characterSoundController;

    public static CharacterSoundController characterSound
    {
        get
        {
            return _characterSoundController ?? (_characterSoundController = GameObject.Find("SoundManager").GetComponent<CharacterSoundController>());
        }
    }
}
