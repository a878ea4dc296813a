/*
 * Runs a monster encyclopedia window that keeps two parallel sets of state, one for the tavern and
 * one for a running dungeon, and picks between them by the active scene's name. Awake finds the
 * named child objects and Start loads the saved data from disk. Start then builds the tileset,
 * list, skill and info helpers and wires them to this class's callbacks, after which
 * OpenMonstropedia draws the selected tileset page. Monsters are grouped into tilesets by level
 * divided by ten and shown nine per page, and the selection is kept as a page plus a slot on that
 * page. NewDungeonStarted copies the tavern state into the dungeon fields, combat and kill events
 * then update only the dungeon copy, and DungeonComplete copies it back and saves it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Kept as a single instance that survives scene loads, so the tavern and dungeon fields outlive
/// the scene changes that switch between them.
/// </summary>
public class Monstropedia : MonoBehaviour
{
    /// <summary>
    /// Filled either by Awake of the first instance or on first use by the inst getter.
    /// </summary>
    private static Monstropedia _instance;
    /// <summary>
    /// Tavern-side data, loaded from and saved to Monstropedia.json; monsterDataList is indexed
    /// first by tileset, then by monster type name.
    /// </summary>
    public MonstropediaData monstropediaData;
    /// <summary>
    /// Dungeon working copy; it stays null until NewDungeonStarted fills it, and all dungeon
    /// combat, kill and buff lookups use it.
    /// </summary>
    private MonstropediaData monstropediaDataDungeon;

    /// <summary>
    /// -1 means no earlier tileset; OpenTilesetMonsterList stores the previous tileset here so the
    /// button helper can reset that button.
    /// </summary>
    int lastSelectedTilesetIDInTavern = -1;
    int lastSelectedTilesetIDInDungeon = -1;

    /// <summary>
    /// -1 means no type button chosen; every reader maps -1 to type 0 when indexing skill lists.
    /// </summary>
    int lastSelectedMonsterTypeInTavern = -1;
    int lastSelectedMonsterTypeInDungeon = -1;

    GameObject tilesetsBackPart;
    GameObject tilesetsFrontPart;

    GameObject panel;
    GameObject leftPanel;
    GameObject rightPanel;
    GameObject skillPosition;

    GameObject monsterTypeBackPart;
    GameObject monsterTypeFrontPart;

    TilesetButtons tilesetButtons;
    MonsterList monsterList;
    MonsterSkillList monsterSkillList;
    MonsterInfo monsterInfo;

    /// <summary>
    /// Each tavern/dungeon pair from here on backs one of the scene-switched properties below and
    /// holds the same piece of UI state for one context.
    /// </summary>
    int tilesetIDInTavern;
    int tilesetIDInDungeon;

    /// <summary>
    /// Slot on the current page, 0 to 8, not an index into the whole tileset; the absolute entry
    /// index is slot + currentPage * 9.
    /// </summary>
    int lastSelectedMonsterIDInTavern;
    int lastSelectedMonsterIDInDungeon;

    int monsterCountInTilesetInTavern;
    int monsterCountInTilesetInDungeon;

    /// <summary>
    /// Zero-based page within the selected tileset.
    /// </summary>
    int currentPageInTavern;
    int currentPageInDungeon;

    /// <summary>
    /// Offset of the first visible skill in the selected monster's skill list; the skill list and
    /// the tooltip add it to the slot index.
    /// </summary>
    int currentSkillIDInTavern;
    int currentSkillIDInDungeon;

    /// <summary>
    /// Number of nine-monster pages in the selected tileset, set by CountMonstersInTileset.
    /// </summary>
    int pageCountInTavern;
    int pageCountInDungeon;

    /// <summary>
    /// Set only by OpenMonstropedia and CloseMonstropedia; Update checks it so Escape closes the
    /// window only while it is shown.
    /// </summary>
    public bool isActive = false;

    /// <summary>
    /// Enabled and disabled together with the panel when the window opens and closes.
    /// </summary>
    Canvas monstropediaCanvas;
    /// <summary>
    /// Panel scale captured in Start and handed to the open animation each time the window opens.
    /// </summary>
    Vector3 defaultSize;

    /// <summary>
    /// Returns the cached instance, or else searches the scene for one and marks its object to
    /// survive scene loads.
    /// </summary>
    public static Monstropedia inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<Monstropedia>();
                DontDestroyOnLoad(_instance.gameObject);

            }
            return _instance;
        }
    }
    /// <summary>
    /// Every property from here down to pageCount follows one rule. When the active scene is named
    /// DungeonScene it reads and writes the dungeon field; in any other scene it uses the tavern
    /// field. The scene is looked up on each access, so a value set in one scene is not seen in the
    /// other unless DataCopyToDungeonData or DataCopyFromDungeonData copied it.
    /// </summary>
    int tilesetID
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                return tilesetIDInTavern;
            }
            else
            {
                return tilesetIDInDungeon;
            }
        }
        set
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                tilesetIDInTavern = value;
            }
            else
            {
                tilesetIDInDungeon = value;
            }
        }
    }
    /// <summary>
    /// Previous tileset, for the scene's context.
    /// </summary>
    int lastSelectedTilesetID
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                return lastSelectedTilesetIDInTavern;
            }
            else
            {
                return lastSelectedTilesetIDInDungeon;
            }
        }
        set
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                lastSelectedTilesetIDInTavern = value;
            }
            else
            {
                lastSelectedTilesetIDInDungeon = value;
            }
        }
    }
    /// <summary>
    /// Selected slot on the current page, for the scene's context.
    /// </summary>
    int lastSelectedMonsterID
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                return lastSelectedMonsterIDInTavern;
            }
            else
            {
                return lastSelectedMonsterIDInDungeon;
            }
        }
        set
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                lastSelectedMonsterIDInTavern = value;
            }
            else
            {
                lastSelectedMonsterIDInDungeon = value;
            }
        }
    }
    /// <summary>
    /// Selected type button (-1, 0 or 1), for the scene's context.
    /// </summary>
    int lastSelectedMonsterType
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                return lastSelectedMonsterTypeInTavern;
            }
            else
            {
                return lastSelectedMonsterTypeInDungeon;
            }
        }
        set
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                lastSelectedMonsterTypeInTavern = value;
            }
            else
            {
                lastSelectedMonsterTypeInDungeon = value;
            }
        }
    }
    /// <summary>
    /// Entry count of the selected tileset, for the scene's context.
    /// </summary>
    int monsterCountInTileset
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                return monsterCountInTilesetInTavern;
            }
            else
            {
                return monsterCountInTilesetInDungeon;
            }
        }
        set
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                monsterCountInTilesetInTavern = value;
            }
            else
            {
                monsterCountInTilesetInDungeon = value;
            }
        }

    }
    /// <summary>
    /// Current page, for the scene's context.
    /// </summary>
    int currentPage
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                return currentPageInTavern;
            }
            else
            {
                return currentPageInDungeon;
            }
        }
        set
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                currentPageInTavern = value;
            }
            else
            {
                currentPageInDungeon = value;
            }
        }
    }
    /// <summary>
    /// Skill list offset, for the scene's context.
    /// </summary>
    int currentSkillID
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                return currentSkillIDInTavern;
            }
            else
            {
                return currentSkillIDInDungeon;
            }
        }
        set
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                currentSkillIDInTavern = value;
            }
            else
            {
                currentSkillIDInDungeon = value;
            }
        }
    }
    /// <summary>
    /// Page count, for the scene's context.
    /// </summary>
    int pageCount
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                return pageCountInTavern;
            }
            else
            {
                return pageCountInDungeon;
            }
        }
        set
        {
            if (SceneManager.GetActiveScene().name != "DungeonScene")
            {
                pageCountInTavern = value;
            }
            else
            {
                pageCountInDungeon = value;
            }
        }
    }
    /// <summary>
    /// The first instance registers itself and survives scene loads; a later duplicate destroys its
    /// own object.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }

        // Matches child objects by exact name. A child renamed in the scene leaves its field null,
        // and Start and the later calls rely on these fields.
        var transforms = transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i].name == "TilesetsFrontPart")
            {
                tilesetsFrontPart = transforms[i].gameObject;
            }
            else if (transforms[i].name == "TilesetsBackPart")
            {
                tilesetsBackPart = transforms[i].gameObject;
            }
            else if (transforms[i].name == "LeftPanel")
            {
                leftPanel = transforms[i].gameObject;
            }
            else if (transforms[i].name == "RightPanel")
            {
                rightPanel = transforms[i].gameObject;
            }
            else if (transforms[i].name == "MonsterTypeBackPart")
            {
                monsterTypeBackPart = transforms[i].gameObject;
            }
            else if (transforms[i].name == "MonsterTypeFrontPart")
            {
                monsterTypeFrontPart = transforms[i].gameObject;
            }
            else if (transforms[i].name == "SkillPosition")
            {
                skillPosition = transforms[i].gameObject;
            }
            else if (transforms[i].name == "Close")
            {
                // The Close button both closes the window and plays the close sound; Escape in
                // Update does the same.
                Button CloseButton = transforms[i].gameObject.GetComponent<Button>();
                CloseButton.onClick.AddListener(delegate
                {
                    CloseMonstropedia();
                    Global.uiSound.CloseUISound();
                });
            }
            else if (transforms[i].name == "OpenMonstropediaDevToolButton")
            {
                // Debug button that fills the tavern data with every monster. It is hidden when
                // showDebugTools is false, but its listener is still attached.
                Button OpenMonstropediaDevToolButton = transforms[i].gameObject.GetComponent<Button>();
                OpenMonstropediaDevToolButton.onClick.AddListener(delegate
                {
                    DevToolOpenAllMonster();
                });
                if (!DeveloperScript.instance.showDebugTools)
                {
                    OpenMonstropediaDevToolButton.gameObject.SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// Runs after Awake, so the child objects found there exist before the helpers are built. The
    /// data must be loaded first because TilesetButtons receives monstropediaData.tilesetsLockState
    /// as its argument.
    /// </summary>
    void Start()
    {
        monstropediaCanvas = transform.GetComponent<Canvas>();
        LoadMonstropedia();
        tilesetButtons = new TilesetButtons(tilesetsFrontPart, tilesetsBackPart, monstropediaData.tilesetsLockState, OpenTilesetMonsterList);
        monsterList = new MonsterList(leftPanel, OpenMonsterInfo, NextMonsterPage, BackMonsterPage);
        monsterSkillList = new MonsterSkillList(skillPosition, ShowSkillTooltip, NextMonsterSkill, BackMonsterSkill);
        monsterInfo = new MonsterInfo(rightPanel, monsterTypeBackPart, monsterTypeFrontPart, OpenMonsterInfoByType);
        // The first child is the window panel. Its scale is recorded before it is hidden so
        // OpenMonstropedia can animate back to it.
        panel = transform.GetChild(0).gameObject;
        defaultSize = panel.gameObject.transform.localScale;
        panel.SetActive(false);
    }

    /// <summary>
    /// Flags the tavern data as opened and unlocks every tileset. It then loads each monster JSON
    /// under Resources/Characters/Monsters and records it once at its stored rank and, unless it is
    /// a boss, once more as a lieutenant.
    /// </summary>
    void DevToolOpenAllMonster()
    {
        // With this flag cleared, SetToReadyMonstropedia no longer calls
        // UnlockTilesetByGameProgress on this data.
        monstropediaData.monstropediaNotOpened = false;
        monstropediaData.tilesetsLockState = Enumerable.Repeat(true, WorldDesignManager.TILESET_COUNT).ToArray();
        TextAsset[] monsterJsonFile = Resources.LoadAll<TextAsset>("Characters/Monsters/");
        for (int i = 0; i < monsterJsonFile.Length; i++)
        {
            Character monster = SaveManager.inst.Deserialize<CharacterContainer>(monsterJsonFile[i]).LoadCharacter(new Monster(), false);
            DevToolOpenMonster(monster);
            // The same Character object is changed to Lieutenant rank and passed a second time, so
            // the lieutenant branch of DevToolOpenMonster fills the second skill list.
            if (monster.rank != CharacterRank.Boss)
            {
                monster.rank = CharacterRank.Lieutenant;
                DevToolOpenMonster(monster);
            }
        }
        // Returns to the first page; the slot in lastSelectedMonsterID is left as it was.
        currentPage = 0;
    }
    /// <summary>
    /// Adds a tavern-data entry for the monster if it is missing, then adds skills to the skill
    /// list for the monster's rank.
    /// </summary>
    void DevToolOpenMonster(Character monsterData)
    {

        if (!ValidateMonsterEnum(monsterData)) return;

        // The tileset bucket is monsterLevel / 10 with integer division: level 23 goes to tileset
        // 2, and levels 0 to 9 go to tileset 0.
        int monsterLevel = 0; // for monstropedia saving
        monsterLevel = GetMonsterLevel(monsterData);
        //monster not added yet
        if (!monstropediaData.monsterDataList[monsterLevel / 10].ContainsKey(monsterData.type.ToString()))
        {
            int selectedMonsterID = 0;
            string selectedMonstersKey = string.Empty;
            bool isOpenTileset = false;
            // When the tileset now shown receives the new entry, the key of the selected monster
            // is remembered so the selection can follow it after the re-sort.
            if (tilesetID == monsterLevel / 10 && monstropediaData.monsterDataList[monsterLevel / 10].Count > 0)
            {
                isOpenTileset = true;
                selectedMonsterID = lastSelectedMonsterID + currentPage * 9;
                selectedMonstersKey = monstropediaData.monsterDataList[monsterLevel / 10].ElementAt(selectedMonsterID).Key;
            }
            CharacterContainer monsterSavedData = SaveManager.inst.Deserialize<CharacterContainer>(Resources.Load<TextAsset>("Characters/Monsters/" + monsterData.type));
            // The entry is built from the monster's JSON file, loaded by its type name, together
            // with the computed level.
            monstropediaData.monsterDataList[monsterLevel / 10].Add(monsterData.type.ToString(), new MonsterData().CraeteMonsterData(monsterSavedData, monsterLevel));
            // Rebuilds the dictionary ordered by monsterLevel, then non-bosses before bosses, then
            // name. All paging in this class reads entries through ElementAt in this enumeration
            // order.
            monstropediaData.monsterDataList[monsterLevel / 10] = monstropediaData.monsterDataList[monsterLevel / 10].OrderBy(x => x.Value.monsterLevel).ThenBy(y => y.Value.isBoss).ThenBy(y => y.Value.monsterName).ToDictionary(v => v.Key, v => v.Value);
            if (isOpenTileset)
            {
                // If the insertion moved the remembered key, a linear scan finds its new absolute
                // index.
                if (monstropediaData.monsterDataList[monsterLevel / 10].ElementAt(selectedMonsterID).Key != selectedMonstersKey)
                {
                    for (int i = 0; i < monstropediaData.monsterDataList[monsterLevel / 10].Count; i++)
                    {
                        if (monstropediaData.monsterDataList[monsterLevel / 10].ElementAt(i).Key == selectedMonstersKey)
                        {
                            selectedMonsterID = i;
                        }
                    }
                }

                // Example: the selection was page 0, slot 8 (absolute 8). A new monster sorted
                // before it moves it to 9, so the page becomes 9 / 9 = 1 and the slot becomes 9 -
                // 1 * 9 = 0.
                int nextPageFromLastSelectedMonsterID = selectedMonsterID / 9;
                if (nextPageFromLastSelectedMonsterID != currentPage)
                {
                    currentPage = nextPageFromLastSelectedMonsterID;
                }
                lastSelectedMonsterID = selectedMonsterID - currentPage * 9;
            }
            // Marks the default form as seen whatever rank this call carries.
            monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].isOpenedDefault = true;
        }
        // For any rank but Lieutenant, this branch adds the JSON-listed skills and any hand-built
        // extras to the list that ValidateMonsterType returns for that rank.
        if (monstropediaData.monsterDataList[monsterLevel / 10].ContainsKey(monsterData.type.ToString()) && monsterData.rank != CharacterRank.Lieutenant)
        {
            monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].isOpenedDefault = true;
            int monsterTypeID = monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].ValidateMonsterType(monsterData.rank);

            // Each listed skill is read from Resources/Skills by its name; when the skills array
            // is null, only the type-specific extras are added.
            BaseSkill monsterSkillData = null;
            if (monsterData.skills != null)
            {
                for (int i = 0; i < monsterData.skills.Length; i++)
                {
                    monsterSkillData = SaveManager.inst.Deserialize<BaseSkill>(Resources.Load<TextAsset>("Skills/" + monsterData.skills[i].name));
                    monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
                }
            }

            // These types get extra entries for abilities not in their skills array. Each extra is
            // either built by hand with one zero-duration effect or cloned from the SkillBook
            // defaults.
            if (monsterData.type == CharactersEnums.SwampSkeleton)
            {
                monsterSkillData = new BaseSkill();
                monsterSkillData.enemyEffects = new List<BuffEffect>();
                monsterSkillData.enemyEffects.Add(new BuffEffect("Respawn", 0, BuffEffectType.Teleport, ElementType.Nature, BuffEffectSource.Skill, string.Empty));
                monsterSkillData.enemyEffects[monsterSkillData.enemyEffects.Count - 1].intitialDuration = 0;
                monsterSkillData.name = "Respawn";
                monsterSkillData.iconName = "Respawn";
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
            }
            else if (monsterData.type == CharactersEnums.Werewolf)
            {
                monsterSkillData = new BaseSkill();
                monsterSkillData.enemyEffects = new List<BuffEffect>();
                monsterSkillData.enemyEffects.Add(new BuffEffect("Werewolf Summon", 0, BuffEffectType.Summon, ElementType.Nature, BuffEffectSource.Skill, string.Empty));
                monsterSkillData.enemyEffects[monsterSkillData.enemyEffects.Count - 1].intitialDuration = 0;
                monsterSkillData.name = "Werewolf Summon";
                monsterSkillData.iconName = "Werewolf Summon";
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
            }
            else if (monsterData.type == CharactersEnums.CrazedMiner)
            {
                monsterSkillData = new BaseSkill();
                monsterSkillData.enemyEffects = new List<BuffEffect>();
                monsterSkillData.enemyEffects.Add(new BuffEffect("Crazed Miner Monster Spawn", 0, BuffEffectType.Summon, ElementType.Nature, BuffEffectSource.Skill, string.Empty));
                monsterSkillData.enemyEffects[monsterSkillData.enemyEffects.Count - 1].intitialDuration = 0;
                monsterSkillData.name = "Crazed Miner Monster Spawn";
                monsterSkillData.iconName = "Crazed Miner Monster Spawn";
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));

                monsterSkillData = new BaseSkill();
                monsterSkillData.enemyEffects = new List<BuffEffect>();
                monsterSkillData.enemyEffects.Add(new BuffEffect("Miners Dynamite", 0, BuffEffectType.None, ElementType.Fire, BuffEffectSource.Skill, string.Empty));
                monsterSkillData.enemyEffects[monsterSkillData.enemyEffects.Count - 1].intitialDuration = 0;
                monsterSkillData.name = "Miners Dynamite";
                // Here the icon name differs from the skill name, unlike the other hand-built
                // entries.
                monsterSkillData.iconName = "DynamiteThrow";
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
            }
            else if (monsterData.type == CharactersEnums.WizardOfGems)
            {
                monsterSkillData = new BaseSkill();
                monsterSkillData.enemyEffects = new List<BuffEffect>();
                monsterSkillData.enemyEffects.Add(new BuffEffect("Gem Spawn", 0, BuffEffectType.None, ElementType.Nature, BuffEffectSource.Skill, string.Empty));
                monsterSkillData.enemyEffects[monsterSkillData.enemyEffects.Count - 1].intitialDuration = 0;
                monsterSkillData.name = "Gem Spawn";
                monsterSkillData.iconName = "Gem Spawn";
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
            }
            else if (monsterData.type == CharactersEnums.MagicalHorror)
            {
                monsterSkillData = null;
                monsterSkillData = SkillBook.inst.defaultSkills["Arcane Blast"].Clone();
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
                monsterSkillData = null;
                monsterSkillData = SkillBook.inst.defaultSkills["Teleport"].Clone();
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
            }
            else if (monsterData.type == CharactersEnums.AngrySnail)
            {
                monsterSkillData = null;
                monsterSkillData = SkillBook.inst.defaultSkills["Poison Trail"].Clone();
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
            }
        }
        else if (monstropediaData.monsterDataList[monsterLevel / 10].ContainsKey(monsterData.type.ToString()) && monsterData.rank == CharacterRank.Lieutenant && !monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].isOpenedLieutenant)
        {
            monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].isOpenedLieutenant = true;
            int monsterTypeID = monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].ValidateMonsterType(monsterData.rank);

            BaseSkill monsterSkillData = null;
            if (monsterData.skills != null)
            {
                for (int i = 0; i < monsterData.skills.Length; i++)
                {
                    monsterSkillData = SaveManager.inst.Deserialize<BaseSkill>(Resources.Load<TextAsset>("Skills/" + monsterData.skills[i].name));
                    monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
                }
            }

            if (monsterData.type == CharactersEnums.SwampSkeleton)
            {
                monsterSkillData = new BaseSkill();
                monsterSkillData.enemyEffects = new List<BuffEffect>();
                monsterSkillData.enemyEffects.Add(new BuffEffect("Respawn", 0, BuffEffectType.Teleport, ElementType.Nature, BuffEffectSource.Skill, string.Empty));
                monsterSkillData.enemyEffects[monsterSkillData.enemyEffects.Count - 1].intitialDuration = 0;
                monsterSkillData.name = "Respawn";
                monsterSkillData.iconName = "Respawn";
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
            }
            else if (monsterData.type == CharactersEnums.AngrySnail)
            {
                monsterSkillData = null;
                monsterSkillData = SkillBook.inst.defaultSkills["Poison Trail"].Clone();
                monstropediaData.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].skillData[monsterTypeID].Add(new MonsterSkillData().CraeteMonsterData(monsterSkillData));
            }
        }
    }
    /// <summary>
    /// Escape closes the window only while isActive is set.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && isActive)
        {
            Global.uiSound.CloseUISound();
            CloseMonstropedia();
        }
    }
    /// <summary>
    /// Reads Save/Monstropedia.json under persistentDataPath; a null result starts a fresh
    /// MonstropediaData.
    /// </summary>
    void LoadMonstropedia()
    {
        string monstropediaDataFolderPath = Application.persistentDataPath + "/Save/";
        monstropediaData = SaveManager.inst.Deserialize<MonstropediaData>(monstropediaDataFolderPath, "Monstropedia.json", true);
        if (monstropediaData == null)
        {
            monstropediaData = new MonstropediaData();
        }
    }
    /// <summary>
    /// Writes only monstropediaData to the same path; within this class it is called only from
    /// DataCopyFromDungeonData.
    /// </summary>
    void SaveMonstropedia()
    {
        string monstropediaDataFolderPath = Application.persistentDataPath + "/Save/";
        SaveManager.inst.Serialize(monstropediaData, monstropediaDataFolderPath, "Monstropedia.json", true, true);
    }

    /// <summary>
    /// Shows the panel and canvas, marks the active screen, plays the open animation toward the
    /// stored scale, then redraws the stored tileset for the scene's context.
    /// </summary>
    public void OpenMonstropedia()
    {
        isActive = true;
        panel.SetActive(true);
        monstropediaCanvas.enabled = true;
        Global.activeScreen = ActiveScreenType.Monstropedia;
        Global.uiSound.OpenUISound();
        gameObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);
        // -1 means reuse the tileset already stored for the current scene.
        SetToReadyMonstropedia(-1);
    }

    /// <summary>
    /// Clears PauseMenu's monstropediaOpen flag as well as this window's; in the Tavern scene it
    /// then reopens the player's information window.
    /// </summary>
    void CloseMonstropedia()
    {
        PauseMenu.inst.monstropediaOpen = false;
        isActive = false;
        panel.SetActive(false);
        monstropediaCanvas.enabled = false;
        Global.activeScreen = ActiveScreenType.None;
        if (SceneManager.GetActiveScene().name == "Tavern")
        {
            CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
        }
    }

    /// <summary>
    /// Callback from TilesetButtons; a tileset opens only when its tilesetsLockState entry is true,
    /// the state the debug tool sets to unlock everything.
    /// </summary>
    public void OpenTilesetMonsterList(int id)
    {
        if (GetSelectedMonstropediaData().tilesetsLockState[id] == true)
        {
            // Order matters here. The old tileset is stored before tilesetID changes so its button
            // can be reset, currentPage is zeroed before CountMonstersInTileset passes it to
            // UpdatePages, and the slot is zeroed before OpenMonsterPage opens that slot's info.
            lastSelectedTilesetID = tilesetID; //eskiyi ata
            tilesetButtons.UpdateTilesetButtonState(id, lastSelectedTilesetID, true, false, true);//yeni/eski
            lastSelectedMonsterType = -1;
            currentSkillID = 0;
            tilesetID = id;
            currentPage = 0;
            CountMonstersInTileset(id);
            monsterList.ChangedTilesetBackground(id);
            lastSelectedMonsterID = 0;
            OpenMonsterPage(0);
        }
    }

    /// <summary>
    /// The page count is the ceiling of count / 9: 18 monsters give 2 pages, 20 give 2 + 1 = 3, and
    /// 0 give 0. The count comes from the scene-selected list, which is null outside the Tavern and
    /// DungeonScene scenes.
    /// </summary>
    void CountMonstersInTileset(int id)
    {
        monsterCountInTileset = GetSelectedMonsterDataList(id).Count;
        pageCount = (monsterCountInTileset % 9 == 0) ? monsterCountInTileset / 9 : (monsterCountInTileset / 9) + 1;
        monsterList.UpdatePages(pageCount, currentPage);
    }

    /// <summary>
    /// Fills the nine slots of a page: a full page shows 9 entries and the last partial page shows
    /// count % 9. With 20 monsters on page 2, 9 + 18 = 27 &gt; 20, so count is 2: slots 0 and 1
    /// show entries 18 and 19 and slots 2 to 8 are cleared. With 18 monsters on page 1, 18 is not
    /// greater than 18, so all 9 slots show.
    /// </summary>
    void OpenMonsterPage(int page)
    {
        int count = 9;
        if ((9 + page * 9) > (monsterCountInTileset))
        {
            count = (monsterCountInTileset) % 9;
        }

        for (int i = 0; i < 9; i++)
        {
            if (i < count)
            {
                monsterList.SetMonsterImages(i, GetSelectedMonsterDataList(tilesetID).ElementAt(i + page * 9).Key, GetSelectedMonsterDataList(tilesetID).ElementAt(i + page * 9).Value);
            }
            else
            {
                monsterList.ClearMonsterImage(i);
            }
        }
        // An empty tileset shows the illustration instead of info. Otherwise the slot in
        // lastSelectedMonsterID is reopened, so callers set it before calling.
        if (monsterCountInTileset == 0)
        {
            monsterInfo.UnlockIllustration();
        }
        else
        {
            monsterInfo.UnlockMonsterInfo();
            OpenMonsterInfo(lastSelectedMonsterID);
        }

    }
    /// <summary>
    /// Callback from a type button (0 default, 1 lieutenant). The button state is updated with the
    /// old type before it is overwritten, and the skill list restarts at its first entry.
    /// </summary>
    public void OpenMonsterInfoByType(int id)
    {
        monsterInfo.UpdateMonsterTypeButtonState(id, lastSelectedMonsterType, true, false, true);
        lastSelectedMonsterType = id;
        currentSkillID = 0;
        monsterSkillList.UpdateSkillList(currentSkillID, GetSelectedMonsterDataList(tilesetID).ElementAt(lastSelectedMonsterID + currentPage * 9).Value, lastSelectedMonsterType == -1 ? 0 : lastSelectedMonsterType);
        monsterInfo.ShowMonsterInfo(GetSelectedMonsterDataList(tilesetID).ElementAt(lastSelectedMonsterID + currentPage * 9).Value, lastSelectedMonsterType == -1 ? 0 : lastSelectedMonsterType, monsterList.monsterImage[lastSelectedMonsterID].sprite);
    }

    /// <summary>
    /// Picks tavern or dungeon data by the scene name; any other scene gets null.
    /// </summary>
    Dictionary<string, MonsterData> GetSelectedMonsterDataList(int id)
    {
        if (SceneManager.GetActiveScene().name == "Tavern")
        {
            return monstropediaData.monsterDataList[id];
        }
        else if (SceneManager.GetActiveScene().name == "DungeonScene")
        {
            return monstropediaDataDungeon.monsterDataList[id];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same scene choice as above, but returns the whole data object.
    /// </summary>
    MonstropediaData GetSelectedMonstropediaData()
    {
        if (SceneManager.GetActiveScene().name == "Tavern")
        {
            return monstropediaData;
        }
        else if (SceneManager.GetActiveScene().name == "DungeonScene")
        {
            return monstropediaDataDungeon;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Moves forward one page and resets slot, type and skill offset, so the first monster on the
    /// new page is opened.
    /// </summary>
    public void NextMonsterPage()
    {
        currentPage++;
        currentSkillID = 0;
        lastSelectedMonsterType = -1;
        lastSelectedMonsterID = 0;
        monsterList.UpdatePages(pageCount, currentPage);
        OpenMonsterPage(currentPage);
    }

    /// <summary>
    /// Mirror of NextMonsterPage, moving back one page.
    /// </summary>
    public void BackMonsterPage()
    {
        currentPage--;
        currentSkillID = 0;
        lastSelectedMonsterType = -1;
        lastSelectedMonsterID = 0;
        monsterList.UpdatePages(pageCount, currentPage);
        OpenMonsterPage(currentPage);
    }

    /// <summary>
    /// Shifts the skill window by one and redraws it for the selected monster and type.
    /// </summary>
    public void NextMonsterSkill()
    {
        currentSkillID++;
        monsterSkillList.UpdateSkillList(currentSkillID, GetSelectedMonsterDataList(tilesetID).ElementAt(lastSelectedMonsterID + currentPage * 9).Value, lastSelectedMonsterType == -1 ? 0 : lastSelectedMonsterType);
    }

    public void BackMonsterSkill()
    {
        currentSkillID--;
        monsterSkillList.UpdateSkillList(currentSkillID, GetSelectedMonsterDataList(tilesetID).ElementAt(lastSelectedMonsterID + currentPage * 9).Value, lastSelectedMonsterType == -1 ? 0 : lastSelectedMonsterType);
    }

    /// <summary>
    /// The parameter tilesetID hides the property, and -1 substitutes the scene's stored tileset.
    /// The local monstropediaData hides the field and holds the scene-selected data, so in a
    /// dungeon the lock states come from the dungeon copy.
    /// </summary>
    public void SetToReadyMonstropedia(int tilesetID = -1)
    {
        if (tilesetID == -1)
        {
            tilesetID = this.tilesetID;
        }


        MonstropediaData monstropediaData = GetSelectedMonstropediaData();

        // Lock states are derived from game progress only while the data is still flagged as never
        // opened.
        if (monstropediaData.monstropediaNotOpened)
        {
            monstropediaData.UnlockTilesetByGameProgress();
        }
        tilesetButtons.UpdateAllButtonState(monstropediaData.tilesetsLockState, tilesetID, lastSelectedTilesetID);
        CountMonstersInTileset(tilesetID);
        OpenMonsterPage(currentPage);
    }

    /// <summary>
    /// Called at dungeon start. The dungeon UI state starts as the tavern state, and the dungeon
    /// data is set from monstropediaData.Clone(), so dungeon updates go to monstropediaDataDungeon.
    /// </summary>
    void DataCopyToDungeonData()
    {
        tilesetIDInDungeon = tilesetIDInTavern;
        lastSelectedTilesetIDInDungeon = lastSelectedTilesetIDInTavern;
        monsterCountInTilesetInDungeon = monsterCountInTilesetInTavern;
        currentPageInDungeon = currentPageInTavern;
        pageCountInDungeon = pageCountInTavern;
        currentSkillIDInDungeon = currentSkillIDInTavern;
        lastSelectedMonsterIDInDungeon = lastSelectedMonsterIDInTavern;
        lastSelectedMonsterTypeInDungeon = lastSelectedMonsterTypeInTavern;
        monstropediaDataDungeon = null; // dizi degiskenlerinden kurtulmak icin
        monstropediaDataDungeon = monstropediaData.Clone();
    }

    /// <summary>
    /// The reverse at dungeon end: the tavern state takes the dungeon values, the tavern data is
    /// set from a clone of the dungeon data, and the result is saved to disk.
    /// </summary>
    void DataCopyFromDungeonData()
    {
        tilesetIDInTavern = tilesetIDInDungeon;
        lastSelectedTilesetIDInTavern = lastSelectedTilesetIDInDungeon;
        monsterCountInTilesetInTavern = monsterCountInTilesetInDungeon;
        currentPageInTavern = currentPageInDungeon;
        pageCountInTavern = pageCountInDungeon;
        currentSkillIDInTavern = currentSkillIDInDungeon;
        lastSelectedMonsterIDInTavern = lastSelectedMonsterIDInDungeon;
        lastSelectedMonsterTypeInTavern = lastSelectedMonsterTypeInDungeon;
        monstropediaData = null; // dizi degiskenlerinden kurtulmak icin
        monstropediaData = monstropediaDataDungeon.Clone();
        SaveMonstropedia();
    }

    /// <summary>
    /// Returns false for null and for the listed tutorial, minion and non-combat types, so every
    /// recording and buff method here skips them.
    /// </summary>
    public bool ValidateMonsterEnum(Character monster)
    {
        if (monster == null)
        {
            return false;
        }
        else
        {
            if (monster.type == CharactersEnums.TutorialLieutenant ||
            monster.type == CharactersEnums.TutorialRat ||
             monster.type == CharactersEnums.TutorialLarva ||
             monster.type == CharactersEnums.Skeleton ||
             monster.type == CharactersEnums.WerewolfMinion ||
             monster.type == CharactersEnums.Trader ||
             monster.type == CharactersEnums.PeasantWoman ||
             monster.type == CharactersEnums.RichElfMan ||
             monster.type == CharactersEnums.ScrubbyOldDwarf
            )
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Uses the first level range's minimum when it is non-zero, otherwise level - 1. Example:
    /// minValue 0 and level 12 give 11, which is tileset 1; minValue 20 gives tileset 2 whatever
    /// the level.
    /// </summary>
    public int GetMonsterLevel(Character monster)
    {
        if (monster.levelRange[0].minValue != 0)
        {
            return monster.levelRange[0].minValue;
        }
        else
        {
            return monster.level - 1;
        }
    }

    /// <summary>
    /// id is the visible skill slot, and adding currentSkillID gives the list index: with offset 2,
    /// slot 1 shows skill 3 of the selected type's list.
    /// </summary>
    public void ShowSkillTooltip(int id, PointerEventData eventData)
    {
        Tooltip.inst.ShowTooltip(eventData, GetSelectedMonsterDataList(tilesetID).ElementAt(lastSelectedMonsterID + currentPage * 9).Value.skillData[lastSelectedMonsterType == -1 ? 0 : lastSelectedMonsterType][id + currentSkillID], lastSelectedMonsterType == -1 ? 0 : lastSelectedMonsterType);
    }

    /// <summary>
    /// Callback from a monster slot, acting only when the list helper reports a monster in that
    /// slot. Picking a different slot resets type and skill offset; picking the same slot keeps
    /// them.
    /// </summary>
    public void OpenMonsterInfo(int id)
    {
        if (monsterList.ContainsMonster(id))
        {
            if (id != lastSelectedMonsterID)
            {
                lastSelectedMonsterType = -1;
                currentSkillID = 0;
            }
            lastSelectedMonsterID = id;
            bool[] selectedMonsterInfoTypeButtons = new bool[] {
            GetSelectedMonsterDataList(tilesetID).ElementAt(id+currentPage*9).Value.isOpenedDefault,
            GetSelectedMonsterDataList(tilesetID).ElementAt(id+currentPage*9).Value.isOpenedLieutenant
            };

            // The type buttons are shown only when isOpenedLieutenant is true; in the other two
            // cases an all-false array is passed.
            if ((!selectedMonsterInfoTypeButtons[0] && !selectedMonsterInfoTypeButtons[1]) || (selectedMonsterInfoTypeButtons[0] && !selectedMonsterInfoTypeButtons[1]))
            {
                monsterInfo.UpdateMonsterTypeButtons(new bool[2]);//section not active
            }
            else
            {
                monsterInfo.UpdateMonsterTypeButtons(selectedMonsterInfoTypeButtons);//section  active
                // Keeps the current type if its form is open; when nothing was chosen it picks
                // default (0) first, then lieutenant (1).
                if (selectedMonsterInfoTypeButtons[0] && (lastSelectedMonsterType == 0 || lastSelectedMonsterType == -1))
                {
                    monsterInfo.UpdateMonsterTypeButtonState(0, lastSelectedMonsterType, true, false, true);
                    lastSelectedMonsterType = 0;
                }
                else if (selectedMonsterInfoTypeButtons[1] && (lastSelectedMonsterType == 1 || lastSelectedMonsterType == -1))
                {
                    monsterInfo.UpdateMonsterTypeButtonState(1, lastSelectedMonsterType, true, false, true);
                    lastSelectedMonsterType = 1;
                }
            }
            // Called each time the entry is displayed, before the skill list and info are drawn.
            GetSelectedMonsterDataList(tilesetID).ElementAt(id + currentPage * 9).Value.LookMonsterInfo();
            monsterSkillList.UpdateSkillList(currentSkillID, GetSelectedMonsterDataList(tilesetID).ElementAt(id + currentPage * 9).Value, lastSelectedMonsterType == -1 ? 0 : lastSelectedMonsterType);
            monsterInfo.ShowMonsterInfo(GetSelectedMonsterDataList(tilesetID).ElementAt(id + currentPage * 9).Value, lastSelectedMonsterType == -1 ? 0 : lastSelectedMonsterType, monsterList.monsterImage[id].sprite);
            monsterList.MonsterFramerSelect(id);
        }
    }

    //------------------------------FOR DUNGEON SAVE--------------------------

    public void NewDungeonStarted()
    {
        // The copy must come first, because UnlockTileset works on monstropediaDataDungeon, which
        // the copy sets.
        DataCopyToDungeonData();
        monstropediaDataDungeon.UnlockTileset(Global.GetCurrentLevelIndex, tilesetButtons);
    }
    /// <summary>
    /// Ends the dungeon context: copies the dungeon state back and saves it.
    /// </summary>
    public void DungeonComplete()
    {
        DataCopyFromDungeonData();
    }

    /// <summary>
    /// Adds an entry for an unseen monster to the dungeon data, using the same re-sort and
    /// selection tracking as DevToolOpenMonster. It then passes the damage data on to
    /// AccumulateMonsterDataCombat. Unlike the debug path, it does not mark any form as opened, and
    /// it needs NewDungeonStarted to have set monstropediaDataDungeon.
    /// </summary>
    public void AccumulateDungeonMonsterDataCombat(DamageData damageData, Character monster, bool skillDontHaveDamageStat = false)
    {
        Character monsterData = monster;
        if (!ValidateMonsterEnum(monsterData)) return;

        int monsterLevel = 0; // for monstropedia saving
        monsterLevel = GetMonsterLevel(monsterData);
        //monster not added yet
        if (!monstropediaDataDungeon.monsterDataList[monsterLevel / 10].ContainsKey(monsterData.type.ToString()))
        {
            int selectedMonsterID = 0;
            string selectedMonstersKey = string.Empty;
            bool isOpenTileset = false;
            // Selection tracking applies only when the shown tileset receives the entry and
            // already has entries.
            if (tilesetID == monsterLevel / 10 && monstropediaDataDungeon.monsterDataList[monsterLevel / 10].Count > 0)
            {
                isOpenTileset = true;
                selectedMonsterID = lastSelectedMonsterID + currentPage * 9;
                selectedMonstersKey = monstropediaDataDungeon.monsterDataList[monsterLevel / 10].ElementAt(selectedMonsterID).Key;
            }
            CharacterContainer monsterSavedData = SaveManager.inst.Deserialize<CharacterContainer>(Resources.Load<TextAsset>("Characters/Monsters/" + monsterData.type));
            monstropediaDataDungeon.monsterDataList[monsterLevel / 10].Add(monsterData.type.ToString(), new MonsterData().CraeteMonsterData(monsterSavedData, monsterLevel));
            monstropediaDataDungeon.monsterDataList[monsterLevel / 10] = monstropediaDataDungeon.monsterDataList[monsterLevel / 10].OrderBy(x => x.Value.monsterLevel).ThenBy(y => y.Value.isBoss).ThenBy(y => y.Value.monsterName).ToDictionary(v => v.Key, v => v.Value);
            if (isOpenTileset)
            {
                if (monstropediaDataDungeon.monsterDataList[monsterLevel / 10].ElementAt(selectedMonsterID).Key != selectedMonstersKey)
                {
                    for (int i = 0; i < monstropediaDataDungeon.monsterDataList[monsterLevel / 10].Count; i++)
                    {
                        if (monstropediaDataDungeon.monsterDataList[monsterLevel / 10].ElementAt(i).Key == selectedMonstersKey)
                        {
                            selectedMonsterID = i;
                        }
                    }
                }

                // The page and slot are recomputed as in DevToolOpenMonster, so the open window
                // keeps pointing at the same monster.
                int nextPageFromLastSelectedMonsterID = selectedMonsterID / 9;
                if (nextPageFromLastSelectedMonsterID != currentPage)
                {
                    currentPage = nextPageFromLastSelectedMonsterID;
                }
                lastSelectedMonsterID = selectedMonsterID - currentPage * 9;
            }
        }

        monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].AccumulateMonsterDataCombat(monsterData, damageData, skillDontHaveDamageStat);
    }

    /// <summary>
    /// Counts a kill only when the type already has an entry in the dungeon data. During a dungeon,
    /// only AccumulateDungeonMonsterDataCombat adds entries in this class, so a type never recorded
    /// in combat is not counted.
    /// </summary>
    public void AccumulateDungeonMonsterKillCount(Character monster)
    {
        Character monsterData = monster;
        if (!ValidateMonsterEnum(monsterData)) return;

        int monsterLevel = 0; // for monstropedia saving
        monsterLevel = GetMonsterLevel(monsterData);
        if (monstropediaDataDungeon.monsterDataList[monsterLevel / 10].ContainsKey(monsterData.type.ToString()))
        {
            monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].AccumulateMonsterDataKillCount(monsterData.rank);
        }
    }

    /// <summary>
    /// Returns the value MonsterData.GetBuff gives for the requested type. It returns 0 for
    /// filtered monsters, for types with no entry in the dungeon data, for the empty type and for
    /// any other value. It always reads the dungeon data, whatever the scene.
    /// </summary>
    public int GetBuffAgainsMonster(Character monster, MonstropediaBuffType type)
    {
        Character monsterData = monster;
        if (!ValidateMonsterEnum(monsterData)) return 0;

        int monsterLevel = 0; // for monstropedia saving
        monsterLevel = GetMonsterLevel(monsterData);
        if (monstropediaDataDungeon.monsterDataList[monsterLevel / 10].ContainsKey(monsterData.type.ToString()))
        {
            switch (type)
            {
                case MonstropediaBuffType.empty: return 0;
                case MonstropediaBuffType.crit: return monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].GetBuff(monster, MonstropediaBuffType.crit);
                case MonstropediaBuffType.dodge: return monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].GetBuff(monster, MonstropediaBuffType.dodge);
                case MonstropediaBuffType.weaknessAir: return monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].GetBuff(monster, MonstropediaBuffType.weaknessAir);
                case MonstropediaBuffType.weaknessNature: return monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].GetBuff(monster, MonstropediaBuffType.weaknessNature);
                case MonstropediaBuffType.weaknessFire: return monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].GetBuff(monster, MonstropediaBuffType.weaknessFire);
                case MonstropediaBuffType.weaknessVoid: return monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].GetBuff(monster, MonstropediaBuffType.weaknessVoid);
                case MonstropediaBuffType.weaknessWater: return monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].GetBuff(monster, MonstropediaBuffType.weaknessWater);
                case MonstropediaBuffType.defense: return monstropediaDataDungeon.monsterDataList[monsterLevel / 10][monsterData.type.ToString()].GetBuff(monster, MonstropediaBuffType.defense);
                default: return 0;
            }
        }
        else
        {
            return 0;
        }
    }
}
