/*
 * A single persistent controller for a skill book window. It loads skill definitions from JSON
 * text assets, merges saved progress into them and sorts the player skills into six element
 * categories. It then shows those skills six at a time with tabs and pages. Awake wires child UI
 * objects by name, builds the skill lists through InitialSkillBook and hides the window with
 * Exit(false). EnableWindow opens the book on tab 0, and ChangeElementTab and ChangePage fill the
 * six slots from categories[selectedTabIndex]. Skills reach the action bar by dragging
 * (SkillDragEnd) or by double-clicking (SkillClick, then checkMouseDoubleClick), and both paths
 * save the game afterwards.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SkillBook : MonoBehaviour
{
    /// <summary>
    /// Returns the cached instance, or on first access searches the scene for a SkillBook and keeps
    /// its object across scene loads. Awake also sets _instance, so whichever of the two runs first
    /// decides the instance.
    /// </summary>
    public static SkillBook inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SkillBook>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private static SkillBook _instance;

    /// <summary>
    /// Built once, on first access. It calls OnEnable on every UICollider child first, so those
    /// components run their setup before the BoxColliders are collected. The array is then cached,
    /// so colliders added later are never included.
    /// </summary>
    public BoxCollider[] colliders
    {
        get
        {
            if (_colliders == null)
            {
                UICollider[] uiSprites = gameObject.GetComponentsInChildren<UICollider>();
                foreach (UICollider t in uiSprites)
                {
                    t.OnEnable();
                }

                _colliders = gameObject.GetComponentsInChildren<BoxCollider>();
            }

            return _colliders;
        }
    }

    private BoxCollider[] _colliders;

    /// <summary>
    /// Character index stored by SelectPlayer.
    /// </summary>
    private int selectedCharacter;

    public SkillInfo selectedSkillInfo;
    /// <summary>
    /// The six visible slots, created in Awake from the "Skills" object. ChangeElementTab and
    /// ChangePage assign skills into them, and a slot holds null when the page has fewer skills.
    /// </summary>
    private SkillBookListItem[] listItems;

    public Pagination pagination;

    /// <summary>
    /// Tab index follows the order wired in Awake (Physical 0, Air 1, Nature 2, Fire 3, Void 4,
    /// Water 5). categories is indexed by (int)elementType, so a tab shows its own element only if
    /// the enum uses this same order.
    /// </summary>
    private MyToggleButton[] tabs = new MyToggleButton[6];
    /// <summary>
    /// Seven class ribbons. EnableWindow indexes them with tavernCharacters.selectedCharacterIndex
    /// and disables any ribbon whose object name contains a captured character's enum name.
    /// </summary>
    private MyToggleButton[] ribbons = new MyToggleButton[7];
    /// <summary>
    /// -1 means no tab is chosen. EnableWindow resets the field to -1 so that ChangeElementTab(0)
    /// always counts as a change and refills the slots.
    /// </summary>
    private int _selectedTabIndex = -1;

    private Canvas mainCanvas;

    /// <summary>
    ///  Element tab index
    /// </summary>
    public int selectedTabIndex
    {
        get => _selectedTabIndex;
        // Acts only when the value changes: it selects that tab's toggle and sends pagination back
        // to page 0. Assigning the current index again leaves the page as it is.
        set
        {
            if (value != _selectedTabIndex)
            {
                _selectedTabIndex = value;
                ToggleController.inst.OnMouseDown(tabs[value], true);
                pagination.currentSelectedPage = 0;
            }
        }
    }

    /// <summary>
    /// Six lists, one per element, rebuilt by InitialSkillBook from playerSkill entries only.
    /// EnableWindow re-sorts each list with learned skills first, then by name.
    /// </summary>
    public List<BaseSkill>[] categories;

    private List<BaseSkill> _allSkills;

    /// <summary>
    /// A null or empty list triggers InitialSkillBook, so the first read loads the book. If loading
    /// yields no skills, every later read loads the text assets again.
    /// </summary>
    public List<BaseSkill> allSkills
    {
        get
        {
            if (_allSkills == null || _allSkills.Count == 0)
            {
                InitialSkillBook();
            }

            return _allSkills;
        }
        set { _allSkills = value; }
    }

    /// <summary>
    /// Per-skill progress records (name, level, learned, experience, gold flags). InitialSkillBook
    /// uses them to restore state from the save, or creates them from fresh skills.
    /// </summary>
    private List<BaseSkillReferences> _allSkillsTest;
    public List<BaseSkillReferences> allSkillsTest
    {
        get => _allSkillsTest;
        set => _allSkillsTest = value;
    }

    private Dictionary<string, BaseSkill> _dictionary;

    /// <summary>
    /// Built lazily from allSkills, keeping playerSkill entries keyed by name. Dictionary.Add
    /// throws on a repeated name. InitialSkillBook replaces the dictionary through the setter.
    /// </summary>
    public Dictionary<string, BaseSkill> dictionary
    {
        get
        {
            if (_dictionary == null)
            {
                _dictionary = new Dictionary<string, BaseSkill>();
                for (int i = 0; i < allSkills.Count; i++)
                {
                    if (allSkills[i].playerSkill)
                    {
                        _dictionary.Add(allSkills[i].name, allSkills[i]);
                    }
                }
            }

            return _dictionary;
        }
        set { _dictionary = value; }
    }


    /// <summary>
    /// Rebuilt after each scene load with the skills learned at that moment.
    /// </summary>
    public List<BaseSkill> dropableSkills;

    private TavernCharacters _tavernCharacters;

    /// <summary>
    /// Searched for once and cached. Unity's null check treats a destroyed object as null, so the
    /// search runs again after the cached object is destroyed, for example by a scene change.
    /// </summary>
    public TavernCharacters tavernCharacters
    {
        get
        {
            if (_tavernCharacters == null)
            {
                _tavernCharacters = FindObjectOfType<TavernCharacters>();
            }

            return _tavernCharacters;
        }
        set { _tavernCharacters = value; }
    }

    /// <summary>
    /// isOpen is set by EnableWindow and cleared by Exit only in the Tavern scene. While dragging
    /// is true, Escape does not close the book.
    /// </summary>
    bool isOpen, dragging;

    /// <summary>
    /// Counts clicks within the mouseTimerLimit window of 0.2 s. checkMouseDoubleClick acts only
    /// when the count is exactly 2.
    /// </summary>
    private int mouseClicks = 0;

    private bool mouseClicksStarted = false;
    private MyToggleButton clickButton;

    private float mouseTimerLimit = 0.2f;

    /// <summary>
    /// Inside this class this private field hides the inherited Object.name. SkillClick sets it and
    /// checkMouseDoubleClick clears it.
    /// </summary>
    private string name;
    private float highlightTimer = 4f;

    /// <summary>
    /// Every skill definition deserialized from Resources/Skills, keyed by name and rebuilt on each
    /// InitialSkillBook call. Dictionary.Add throws if two assets share a name.
    /// </summary>
    public Dictionary<string, BaseSkill> defaultSkills;
    /// <summary>
    /// Scale of the first child, captured in Awake and passed to OpenWindowAnimation each time the
    /// book opens.
    /// </summary>
    private Vector3 defaultSize;

    private Text title;
    private string originalTitle;

    /// <summary>
    /// The first SkillBook to wake becomes the instance and persists across scenes. A later copy
    /// has its object destroyed, but Destroy is deferred, so the rest of this Awake still runs on
    /// that copy.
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
                Destroy(gameObject);
        }

        // The canvas is hidden at once, so nothing shows before Exit(false) deactivates the object
        // at the end of Awake.
        mainCanvas = gameObject.GetComponent<Canvas>();
        mainCanvas.enabled = false;

        // One pass over every descendant, including this transform, matched by exact object name.
        // Renaming any of these objects in the scene breaks the wiring below.
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name == "SkillInfo")
            {
                // The detail panel that shows the selected skill.
                selectedSkillInfo = new SkillInfo(children[i]);
            }
            else if (children[i].name == "ListOfSkills")
            {
                SqueezeButton nextPageBtn = null;
                SqueezeButton prevPageBtn = null;
                GameObject pageSquares = null;

                // A second, nested search limited to the list area, collecting the slot root, the
                // page markers and both page buttons.
                Transform[] children2 = children[i].GetComponentsInChildren<Transform>();
                for (int j = 0; j < children2.Length; j++)
                {
                    if (children2[j].name == "Skills")
                    {
                        Transform skillsParentTs = children2[j];
                        // Exactly six slots, taken by index from the first six children of
                        // "Skills", so that object needs at least six children.
                        listItems = new SkillBookListItem[6];
                        for (int k = 0; k < listItems.Length; k++)
                        {
                            listItems[k] = new SkillBookListItem(skillsParentTs.GetChild(k));
                        }
                    }
                    else if (children2[j].name == "Pages")
                    {
                        pageSquares = children2[j].gameObject;
                    }
                    else if (children2[j].name == "NextButton")
                    {
                        nextPageBtn = children2[j].gameObject.GetComponent<SqueezeButton>();
                    }
                    else if (children2[j].name == "BackButton")
                    {
                        prevPageBtn = children2[j].gameObject.GetComponent<SqueezeButton>();
                    }
                }

                // The pagination object receives whichever buttons were found, or null for missing
                // ones, and ChangePage as the callback it uses to switch pages.
                pagination = new Pagination(prevPageBtn, nextPageBtn, pageSquares, ChangePage);
            }
            else if (children[i].name == "Exit")
            {
                Button exitButton = children[i].gameObject.GetComponent<Button>();
                // Exit plays its own close sound because playSound defaults to true, and the
                // button click sound plays as well.
                exitButton.onClick.AddListener(() =>
                {
                    Exit();
                    Global.uiSound.ButtonClick();
                });
            }
            else if (children[i].name.Contains("Tab"))
            {
                if (children[i].name == "Physical Tab")
                {
                    tabs[0] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Air Tab")
                {
                    tabs[1] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Nature Tab")
                {
                    tabs[2] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Fire Tab")
                {
                    tabs[3] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Void Tab")
                {
                    tabs[4] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Water Tab")
                {
                    tabs[5] = children[i].GetComponent<MyToggleButton>();
                }
            }
            else if (children[i].name.Contains("ribbon"))
            {
                if (children[i].name == "Mage ribbon")
                {
                    ribbons[0] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Archer ribbon")
                {
                    ribbons[1] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Paladin ribbon")
                {
                    ribbons[2] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Warlock ribbon")
                {
                    ribbons[3] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Rogue ribbon")
                {
                    ribbons[4] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Warrior ribbon")
                {
                    ribbons[5] = children[i].GetComponent<MyToggleButton>();
                }
                else if (children[i].name == "Summoner ribbon")
                {
                    ribbons[6] = children[i].GetComponent<MyToggleButton>();
                }
            }
        }

        // pagination is only created inside the "ListOfSkills" branch, so Awake needs that child
        // to exist before this line runs.
        pagination.toggleButton = tabs[0];

        defaultSize = gameObject.transform.GetChild(0).gameObject.transform.localScale;

        // Loading here makes allSkills, categories and dictionary ready before the window is first
        // opened.
        InitialSkillBook();

        // Found before Exit(false) hides the book: an inactive object's Text is not found.
        title = transform.Find("SkillBookImage").Find("Title").GetComponentInChildren<Text>();
        // The localized "SkillBook" text. Update writes it back into the title whenever the
        // displayed text differs.
        originalTitle = I2.Loc.ScriptLocalization.Get("SkillBook");

        // Hides the book without sound. isOpen is still false here, so the Tavern save branch in
        // Exit is skipped.
        Exit(false);
    }

    /// <summary>
    /// Marks each unlearned skill as learned at level 1. Skills already learned keep their level.
    /// </summary>
    public void RevealAllSkills()
    {
        for (int i = 0; i < allSkills.Count; i++)
        {
            if (!allSkills[i].isLearned)
            {
                allSkills[i].isLearned = true;
                allSkills[i].level = 1;
            }
        }
    }

    /// <summary>
    /// Only learned skills gain the gold flag; unlearned skills are left unchanged.
    /// </summary>
    public void UpgradeAllSkillToGold()
    {
        for (int i = 0; i < allSkills.Count; i++)
        {
            if (allSkills[i].isLearned && !allSkills[i].isGoldSkill)
            {
                allSkills[i].isGoldSkill = true;
            }
        }
    }

    /// <summary>
    /// Resets only learned skills: they become unlearned, drop to level 1 and lose the gold flag.
    /// Unlearned skills keep whatever level and gold flag they had.
    /// </summary>
    public void ClearSkillBook()
    {
        for (int i = 0; i < allSkills.Count; i++)
        {
            if (allSkills[i].isLearned)
            {
                allSkills[i].isLearned = false;
                allSkills[i].level = 1;
                allSkills[i].isGoldSkill = false;
            }
        }
    }

    /// <summary>
    /// search skill by skillName if exist return skill 
    /// </summary>
    /// <param name="skillName"></param>
    /// <returns></returns>
    public BaseSkill GetSkill(string skillName)
    {
        // Tries the name dictionary first, which holds playerSkill entries only. It then scans
        // allSkills, so non-player skills are found too. Returns null if no skill has that name.
        if (dictionary.ContainsKey(skillName))
        {
            return dictionary[skillName];
        }

        for (int i = 0; i < allSkills.Count; i++)
        {
            if (allSkills[i].name == skillName)
            {
                return allSkills[i];
            }
        }

        return null;
    }

    public void SkillSelect(int buttonIndex)
    {
        // Copies the slot's skill into the detail panel only when it differs, so reselecting the
        // same slot does not reassign the panel.
        if (listItems != null && listItems.Length > buttonIndex)
        {
            if (selectedSkillInfo.skill != listItems[buttonIndex].skill)
            {
                selectedSkillInfo.skill = listItems[buttonIndex].skill;
            }
        }
    }


    /// <summary>
    /// check skill json integrity
    /// </summary>
    /// <param name="skill"></param>
    public void ValidateSkillJson(BaseSkill skill)
    {
        // Only writes log lines; the skill is neither changed nor rejected. Only normal effects
        // are also checked for updateParams.
        if (skill.damageData == null)
            Debug.Log(skill.name + "/damage data is null");

        // normal effect
        if (skill.normalEffects == null || skill.normalEffects.Count == 0)
            Debug.Log(skill.name + "/normal effect is empty");
        else
        {
            //examine normal effect
            for (int j = 0; j < skill.normalEffects.Count; j++)
            {
                if (skill.normalEffects[j].applyEffectName == string.Empty)
                    Debug.Log(skill.name + "/normalEffects/apply effect name is empty");
                if (skill.normalEffects[j].tooltipData == null)
                    Debug.Log(skill.name + "/normalEffects/tooltipData is empty");
                if (skill.normalEffects[j].updateParams == null)
                    Debug.Log(skill.name + "/normalEffects/updateParams is empty");
            }
        }

        // upgraded normal effect
        if (skill.upgradedNormalEffects == null || skill.upgradedNormalEffects.Count == 0)
            Debug.Log(skill.name + "/upgraded normal effect is empty");
        else
        {
            //examine upgraded normal effect
            for (int j = 0; j < skill.upgradedNormalEffects.Count; j++)
            {
                if (skill.upgradedNormalEffects[j].applyEffectName == string.Empty)
                    Debug.Log(skill.name + "/upgradedNormalEffects/apply effect name is empty");
                if (skill.upgradedNormalEffects[j].tooltipData == null)
                    Debug.Log(skill.name + "/upgradedNormalEffects/tooltipData is empty");
            }
        }

        // gold effect
        if (skill.goldEffects == null || skill.goldEffects.Count == 0)
            Debug.Log(skill.name + "/gold effect is empty");
        else
        {
            // examine gold effect
            for (int j = 0; j < skill.goldEffects.Count; j++)
            {
                if (skill.goldEffects[j].applyEffectName == string.Empty)
                    Debug.Log(skill.name + "/goldEffects/apply effect name is empty");
                if (skill.goldEffects[j].tooltipData == null)
                    Debug.Log(skill.name + "/goldEffects/tooltipData is empty");
            }
        }

        // upgraded gold effect
        if (skill.upgradedGoldEffects == null || skill.upgradedGoldEffects.Count == 0)
            Debug.Log(skill.name + "/upgraded gold effect is empty");
        else
        {
            // examine upgraded gold effect
            for (int j = 0; j < skill.upgradedGoldEffects.Count; j++)
            {
                if (skill.upgradedGoldEffects[j].applyEffectName == string.Empty)
                    Debug.Log(skill.name + "/upgradedGoldEffects/apply effect name is empty");
                if (skill.upgradedGoldEffects[j].tooltipData == null)
                    Debug.Log(skill.name + "/upgradedGoldEffects/tooltipData is empty");
            }
        }
    }

    /// <summary>
    /// Returns the live list itself, so the caller works on the same skill objects the book uses.
    /// </summary>
    public List<BaseSkill> SaveSkills()
    {
        return allSkills;
    }


    /// <summary>
    /// Initialized play skills list
    /// </summary>
    public void InitialSkillBook()
    {
        // All JSON assets in Resources/Skills are read on every call. The skill objects placed in
        // allSkills below are the same instances held in defaultSkills. A later call returns early
        // but still rebuilds defaultSkills, after which the two collections hold different
        // objects.
        TextAsset[] textAsset = Resources.LoadAll<TextAsset>("Skills");

        defaultSkills = new Dictionary<string, BaseSkill>();
        for (int i = 0; i < textAsset.Length; i++)
        {
            BaseSkill tmpSkill = SaveManager.inst.Deserialize<BaseSkill>(textAsset[i]);
            defaultSkills.Add(tmpSkill.name, tmpSkill);
        }

        // Once allSkills is filled, a repeat call stops here, so categories and dictionary are not
        // rebuilt.
        if (_allSkills != null && _allSkills.Count > 0)
            return;

        // The branch is chosen by whether the save has a skillBook, but progress is restored from
        // skillBookTest.
        if (SaveManager.inst.initialSave.skillBook == null)
        {
            _allSkills = new List<BaseSkill>();

            foreach (var skill in defaultSkills.Values)
            {
                if (skill.isPlayerUsable)
                {
                    _allSkills.Add(skill);

                    // Each usable skill is checked for missing JSON data as it is added; problems
                    // are only logged.
                    ValidateSkillJson(_allSkills[_allSkills.Count - 1]);
                }
            }
            
            // This snapshot is taken before the sort below, so allSkillsTest follows the
            // dictionary's enumeration order, not the sorted order.
            allSkillsTest = new List<BaseSkillReferences>();
            for (var index = 0; index < _allSkills.Count; index++)
            {
                allSkillsTest.Add(ConvertBaseSkillToBaseSkillTest(_allSkills[index]));
            }
            
            // Learned skills come first, then names in alphabetical order. For example, an
            // unlearned "Arrow" and a learned "Fireball" sort as Fireball, then Arrow, because
            // descending order places true before false.
            _allSkills = _allSkills.OrderByDescending(x => x.isLearned).ThenBy(y => y.name).ToList();
        }
        else
        {
            _allSkills = new List<BaseSkill>();
            // The save's own list is assigned here, not a copy, so later edits to allSkillsTest
            // change the save data too.
            _allSkillsTest = SaveManager.inst.initialSave.skillBookTest;
            foreach (var skill in defaultSkills.Values)
            {
                if (skill.isPlayerUsable)
                {
                    // Every record is compared, so if two records share a name, the last one wins.
                    // A skill with no record keeps the values from its JSON. This branch does not
                    // sort; EnableWindow sorts the categories instead.
                    for (int i = 0; i < allSkillsTest.Count; i++)
                    {
                        if (skill.name == allSkillsTest[i].name)
                        {
                            skill.isGoldSkill = _allSkillsTest[i].isGoldSkill;
                            skill.isLearned = _allSkillsTest[i].isLearned;
                            skill.level = _allSkillsTest[i].level;
                            skill.experience = _allSkillsTest[i].experience;
                            skill.canUpgradeToGold = _allSkillsTest[i].canUpgradeToGold;
                        }
                    }

                    _allSkills.Add(skill);
                }
            }
        }

        // One list per element, indexed by (int)elementType. An elementType value of 6 or more
        // would index past the array.
        categories = new List<BaseSkill>[]
        {
            new List<BaseSkill>(),
            new List<BaseSkill>(),
            new List<BaseSkill>(),
            new List<BaseSkill>(),
            new List<BaseSkill>(),
            new List<BaseSkill>(),
        };
        for (int i = 0; i < allSkills.Count; i++)
        {
            if (allSkills[i].playerSkill)
            {
                categories[(int) allSkills[i].elementType].Add(allSkills[i]);
            }
        }

        // Rebuilt through the setter, so the getter's lazy path is skipped and the dictionary
        // holds playerSkill entries only.
        dictionary = new Dictionary<string, BaseSkill>();
        for (int i = 0; i < allSkills.Count; i++)
        {
            if (allSkills[i].playerSkill)
            {
                try
                {
                    dictionary.Add(allSkills[i].name, allSkills[i]);    
                }
                catch (Exception)
                {
                    dictionary.Add(allSkills[i].name, allSkills[i]);
                }
            }
        }
    }

    /// <summary>
    /// Copies only the progress fields kept in the save. Definition data stays in the JSON assets.
    /// </summary>
    private BaseSkillReferences ConvertBaseSkillToBaseSkillTest(BaseSkill baseSkill)
    {
        return new BaseSkillReferences()
        {
            name = baseSkill.name,
            level = baseSkill.level,
            isLearned = baseSkill.isLearned,
            experience = baseSkill.experience,
            isGoldSkill = baseSkill.isGoldSkill,
            canUpgradeToGold = baseSkill.canUpgradeToGold
        };
    }

    /// <summary>
    /// Reads the JSON definitions, not allSkills. It keeps player skills whose dropLevel is at most
    /// level, so level 3 includes drop levels up to 3.
    /// </summary>
    public BaseSkill[] GetSkillsByMinDropLevel(int level)
    {
        List<BaseSkill> list = new List<BaseSkill>();
        foreach (var skill in defaultSkills.Values)
        {
            if (skill.dropLevel <= level && skill.playerSkill)
            {
                list.Add(skill);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Finds the book entry by name and updates it. The new-skill sound plays even when no entry
    /// matches.
    /// </summary>
    public void LearnSkill(SkillItem skillItem, bool learn = true)
    {
        BaseSkill skill = skillItem.skill;
        Global.uiSound.PlayNewSkillSound();
        for (int i = 0; i < allSkills.Count; i++)
        {
            if (allSkills[i].name == skill.name)
            {
                // When unlearning, an item flagged canUpgradeToGold only clears that flag and
                // keeps scanning. Otherwise the skill becomes unlearned, takes the item's gold
                // flag and the loop stops.
                if (!learn)
                {
                    if (skillItem.skill.canUpgradeToGold)
                    {
                        allSkills[i].canUpgradeToGold = false;
                    }
                    else
                    {
                        allSkills[i].isLearned = learn;
                        allSkills[i].isGoldSkill = skillItem.skill.isGoldSkill;
                        break;
                    }
                }
                else
                {
                    // When learning, the entry is marked learned, takes the item's gold flag and
                    // gets a combat log line and a tooltip.
                    allSkills[i].isLearned = learn;
                    allSkills[i].isGoldSkill = skillItem.skill.isGoldSkill;
                    string str = I2.Loc.ScriptLocalization.Get("Added new skill in skillbook");
                    if (skillItem.skill.canUpgradeToGold)
                    {
                        allSkills[i].canUpgradeToGold = true;
                        // The localized "Added new skill" text is a format string. Its {0}
                        // receives either the gold scroll text, itself formatted with the skill
                        // name, or just the skill name.
                        str = string.Format(str, string.Format(I2.Loc.ScriptLocalization.Get("Scroll of Gold"),
                            I2.Loc.ScriptLocalization.Get(allSkills[i].name)));
                        CombatLog.inst.AddText(new CombatLogText(str, CombatLog.inst.levelupColor));

                        Tooltip.inst.ShowTooltip(null, "NewSkill", allSkills[i]);
                    }
                    else
                    {
                        str = string.Format(str, I2.Loc.ScriptLocalization.Get(allSkills[i].name));
                        CombatLog.inst.AddText(new CombatLogText(str, CombatLog.inst.levelupColor));
                        Tooltip.inst.ShowTooltip(null, "NewSkill", allSkills[i]);

                        // Only in the tutorial condition is a newly learned skill also placed on
                        // the first empty, unlocked action bar slot.
                        if (Global.dungeonEvent.currentCondition.condition.condition == ConditionType.Tutorial)
                        {
                            for (int j = 0; j < Global.player.skills.Length; j++)
                            {
                                if (Global.player.skills[j] == null &&
                                    ActionBar.inst.skillButtons[j].buttonState != ButtonState.Locked)
                                {
                                    Global.player.skills[j] = allSkills[i];
                                    ActionBar.inst.UpdateActionBar(false, false);
                                    break;
                                }
                            }
                        }
                    }

                    break;
                }
            }
        }
    }

    public SkillItem GenerateSkillItem(int level = 0)
    {
        return null;
    }

    private void OnEnable()
    {
        // The scene-loaded handler is registered only while the object is active. Exit deactivates
        // the object, so scene loads while the book is closed do not rebuild dropableSkills.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // Collects the learned skills at load time; skills learned later are added only after the
        // next scene load while the object is active.
        dropableSkills = new List<BaseSkill>();
        for (int i = 0; i < allSkills.Count; i++)
        {
            if (allSkills[i].isLearned)
            {
                dropableSkills.Add(allSkills[i]);
            }
        }
    }

    /// <summary>
    /// Choosing the tab already shown re-checks the slot holding the selected skill and returns
    /// without refilling. If no skill is selected it also returns. If the selected skill is not on
    /// the shown page, it falls through and refills the slots from the start of the category.
    /// </summary>
    public void ChangeElementTab(int tabIndex)
    {
        if (selectedTabIndex == tabIndex)
        {
            if (selectedSkillInfo.skill == null)
                return;
            for (int i = 0; i < listItems.Length; i++)
            {
                if (selectedSkillInfo.skill.Equals(listItems[i].skill))
                {
                    listItems[i].btn.isOn = true;
                    return;
                }
            }
        }

        // Goes through the property, which resets pagination to page 0 only when the tab actually
        // changes.
        selectedTabIndex = tabIndex;

        // Shows the first six skills of the category; the remaining slots are cleared to null.
        for (int i = 0; i < listItems.Length; i++)
        {
            listItems[i].skill = null;
            if (i < categories[selectedTabIndex].Count)
            {
                listItems[i].skill = categories[selectedTabIndex][i];
            }
        }

        // The first slot becomes the selection, which is null for an empty category.
        selectedSkillInfo.skill = listItems[0].skill;

        // The pagination buttons are set from the category size.
        pagination.SetButtons(categories[selectedTabIndex].Count);
        
        UpdateListOfSkils();

    }

    public bool ChangePage(int pageNumber, out bool nextPage, out bool previousPage)
    {
        // Example with six slots and 14 skills. Page 1: limit 6, slots show skills 6 to 11, next
        // is true because 12 < 14, previous is true. Page 2: limit 12, slots show 12 and 13 and
        // four nulls, next is false because 18 >= 14. Page 3: limit 18 >= 14, so it returns false
        // and leaves the slots as they are.
        int limit = (pageNumber) * listItems.Length;
        if (limit < categories[selectedTabIndex].Count)
        {
            for (int i = 0; i < listItems.Length; i++)
            {
                if (i + limit < categories[selectedTabIndex].Count)
                {
                    listItems[i].skill = categories[selectedTabIndex][i + limit];
                }
                else
                {
                    listItems[i].skill = null;
                }
            }

            selectedSkillInfo.skill = listItems[0].skill;

            nextPage = (pageNumber + 1) * listItems.Length >= categories[selectedTabIndex].Count ? false : true;

            previousPage = pageNumber == 0 ? false : true;

            UpdateListOfSkils();
            return true;
        }
        else
        {
            // Out-of-range pages report previous as available and next as not, and change nothing
            // on screen.
            nextPage = false;
            previousPage = true;
            return false;
        }
    }
    
    public void UpdateSkillBorders()
    {
        // Compares the current sprite name to pick a frame, so a sprite is loaded only when the
        // frame must change. Empty slots are skipped.
        for (int i = 0; i < listItems.Length; i++)
        {
            if (listItems[i].skill != null)
            {
                if (listItems[i].skill.isGoldSkill && listItems[i].activeSkillBase.sprite.name != "Skill base gold frame")
                {
                    listItems[i].activeSkillBase.sprite = Resources.Load<Sprite>("Sprites/SkillBook/Skill base gold frame");
                }
                else if (!listItems[i].skill.isGoldSkill && listItems[i].activeSkillBase.sprite.name != "Skill base")
                {
                    listItems[i].activeSkillBase.sprite = Resources.Load<Sprite>("Sprites/SkillBook/Skill base");
                }
            }
        }
    }

    public void SelectPlayer(int charIndex)
    {
        // The character is reselected in the tavern only when that chip's object name differs from
        // the saved selected player's enum text.
        if (tavernCharacters.chip[charIndex].transform.name != SaveManager.inst.initialSave.selectedPlayer.ToString())
        {
            tavernCharacters.SelectCharacter(charIndex, false);
        }

        selectedCharacter = charIndex;

        // The detail panel is refreshed only while the book is open; the slot list is refreshed in
        // either case.
        if (isOpen)
            selectedSkillInfo.UpdateInfo();

        UpdateListOfSkils();
    }

    /// <summary>
    /// Searches tab by tab and page by page, paging with ChangePage until no next page remains, and
    /// compares skills by name. On a match it fixes pagination on that page, clears the first
    /// slot's toggle and selects the found slot. If no match is found, the book is left on the last
    /// tab's last page.
    /// </summary>
    public void SelectSkill(BaseSkill skill)
    {
        if (skill == null)
            return;

        bool next, prev;
        int pageNumber = 0;
        int savedPage = pagination.currentSelectedPage;
        for (int i = 0; i < tabs.Length; i++)
        {
            pageNumber = 0;
            next = true;
            ChangeElementTab(i);
            while (next)
            {
                ChangePage(pageNumber, out next, out prev);
                for (int j = 0; j < listItems.Length; j++)
                {
                    if (listItems[j].skill != null && skill.name == listItems[j].skill.name)
                    {
                        pagination.currentSelectedPage = pageNumber;
                        pagination.UpdateBtn(pageNumber, next, prev);
                        listItems[0].btn.isOn = false;
                        SkillSelect(j);
                        listItems[j].btn.isOn = true;
                        return;
                    }
                }

                pageNumber++;
            }
        }
    }

    public void EnableWindow()
    {
        for (int i = 0; i < categories.Length; i++)
        {
            // Sorting replaces each category list with a new one, learned skills first, then by
            // name. The order of allSkills is not changed.
            categories[i] = categories[i].OrderByDescending(x => x.isLearned).ThenBy(y => y.name).ToList();
        }

        Global.activeScreen = ActiveScreenType.SkillsBook;
        Global.uiSound.OpenUISound();
        // The object is activated after the canvas is enabled, which also re-registers the
        // scene-loaded handler through OnEnable.
        mainCanvas.enabled = true;
        gameObject.SetActive(true);
        gameObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);
        isOpen = true;
        // Forces ChangeElementTab(0) to count as a change, so tab 0 is selected and page 0 is
        // filled every time the book opens.
        _selectedTabIndex = -1;
        ChangeElementTab(0);


        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = true;
        }

        // All ribbons are re-enabled first, so that only characters captured at this moment stay
        // disabled below.
        for (int j = 0; j < ribbons.Length; j++)
        {
            ribbons[j].button.interactable = true;
        }

        for (int j = 0; j < SaveManager.inst.initialSave.players.Count; j++)
        {
            if (SaveManager.inst.initialSave.players[j].characterStatus.Contains(CharacterStatus.Captured))
            {
                for (int k = 0; k < ribbons.Length; k++)
                {
                    if (ribbons[k].transform.name.Contains(SaveManager.inst.initialSave.players[j].characterEnum
                        .ToString()))
                    {
                        ribbons[k].button.interactable = false;
                        break;
                    }
                }
            }
        }

        // The selected tavern character index must be below seven, the number of ribbons.
        ribbons[tavernCharacters.selectedCharacterIndex].isOn = true;
        ActionBar.inst.OpenActionBar(false);
    }

    private void OnLocalizationChange()
    {
        // Passes the localization refresh to the detail panel and to each slot.
        selectedSkillInfo.OnLocalizationChange();
        for (int i = 0; i < listItems.Length; i++)
        {
            listItems[i].OnLocalizationChange();
        }
    }

    public void Exit(bool playSound = true)
    {
        // These steps run on every call: they clear the active screen, hide and deactivate the
        // window, disable the colliders, deselect toggles and close the action bar.
        Global.activeScreen = ActiveScreenType.None;

        CharacterInformationUIController.inst.ShowInformationWindow(Global.player);

        mainCanvas.enabled = false;
        // Deactivation stops Update, so Escape is only handled while the book is open, and
        // OnDisable removes the scene-loaded handler.
        gameObject.SetActive(false);
        if (playSound)
            Global.uiSound.CloseUISound();

        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }

        ToggleController.inst.DeselectAll();

        ActionBar.inst.CloseActionBar();
        // The save and tutorial steps run only when the book was open and the active scene is
        // "Tavern". Elsewhere isOpen stays true.
        if (isOpen)
        {
            if (SceneManager.GetActiveScene().name == "Tavern")
            {
                ToolTip.inst.HideToolTip();
                // Called while isOpen is still true, so SelectPlayer also refreshes the detail
                // panel.
                inst.SelectPlayer(tavernCharacters.selectedCharacterIndex);
                isOpen = false;

                SaveManager.inst.SaveGame();
                for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
                {
                    if (SaveManager.inst.initialSave.players[i].characterEnum == Global.player.type)
                    {
                        // The current player's save record is replaced by a fresh SaveCharacter
                        // result, and a missing skills array is given seven empty slots before
                        // saving again.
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
    }

    public void UpdateListOfSkils()
    {
        // Only slots holding a skill are refreshed; empty slots are skipped.
        for (int i = 0; i < listItems.Length; i++)
        {
            if (listItems[i].skill != null)
            {
                listItems[i].UpdateData();
            }
        }
    }

    public void SkillDragStart(MyToggleButton tgButton)
    {
        dragging = true;
        // The drag uses the skill in the detail panel, not the pressed button. Only a learned
        // skill that is not locked starts a drag. Setting data is what later handlers test to tell
        // that a drag is running.
        if (selectedSkillInfo.skill.isLearned && !selectedSkillInfo.skill.isLocked)
        {
            DragableObject.inst.transform.SetParent(gameObject.transform);
            DragableObject.inst.gameObject.SetActive(true);
            DragableObject.inst.image.sprite = selectedSkillInfo.skill.skillImage;
            DragableObject.inst.data = new object[] {selectedSkillInfo.skill};
            DragableObject.inst.gameObject.transform.localScale = Vector3.one;
            DragableObject.inst.gameObject.transform.localScale *= 0.4f;
        }
    }

    public void SkillDrag(MyToggleButton tgButton)
    {
        if (DragableObject.inst.data != null)
        {
            // Follows the mouse through the second entry in Camera.allCameras and keeps the
            // object's current z, so at least two cameras must be active.
            DragableObject.inst.transform.position = Camera.allCameras[1].ScreenToWorldPoint(new Vector3(
                Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));
        }
    }

    /// <summary>
    /// method assigns skill to action bar
    /// </summary>
    /// <param name="tgButton"></param>
    public void SkillDragEnd(MyToggleButton tgButton)
    {
        dragging = false;
        if (DragableObject.inst.data == null)
            return;

        DragableObject.inst.gameObject.transform.localScale /= 0.3f;
        BaseSkill skill = DragableObject.inst.data[0] as BaseSkill;
        if (tgButton.button.interactable && skill != null && skill.isLearned && !skill.isLocked)
        {
            // A drop is accepted only on the slot nearest to the drop point. That slot must not be
            // Locked, and it must lie within 1.3 times the spacing between the first two slots.
            // For example, with 50 units between slots, a drop 60 units away still counts and one
            // 70 units away does not.
            DragableObject.inst.transform.SetParent(ActionBar.inst.skillButtons[0].buttonObj.transform.parent);

            // The nearest slot is found by sorting a copy of the slot array by distance, leaving
            // the order of the action bar's own array unchanged.
            ActionBarButton[] buttons = ActionBar.inst.skillButtons.Clone() as ActionBarButton[];

            Array.Sort(buttons,
                (x, y) => Vector3.Distance(DragableObject.inst.transform.position, x.buttonObj.transform.position)
                    .CompareTo(Vector3.Distance(DragableObject.inst.transform.position, y.buttonObj.transform.position)));

            float maxDistance = Vector3.Distance(ActionBar.inst.skillButtons[0].buttonObj.transform.position,
                ActionBar.inst.skillButtons[1].buttonObj.transform.position) * 1.3f;

            for (int i = 0; i < ActionBar.inst.skillButtons.Length; i++)
            {
                if (ActionBar.inst.skillButtons[i] == buttons[0] &&
                    ActionBar.inst.skillButtons[i].buttonState != ButtonState.Locked &&
                    Vector3.Distance(ActionBar.inst.skillButtons[i].buttonObj.transform.position,
                        DragableObject.inst.transform.position) <= maxDistance)
                {
                    // If the dropped skill already sits in another slot j, the player's skills at
                    // i and j are swapped first.
                    for (int j = 0; j < ActionBar.inst.skillButtons.Length; j++)
                    {
                        if (i != j && skill.Equals(ActionBar.inst.skillButtons[j].skill))
                        {
                            BaseSkill temp = Global.player.skills[i];
                            Global.player.skills[i] = Global.player.skills[j];
                            Global.player.skills[j] = temp;
                            break;
                        }
                    }

                    // isLocked is set when a skill goes on the bar and checked before any new
                    // placement. The skill now in slot i has it cleared, then the dropped skill
                    // takes slot i.
                    skill.isLocked = true;

                    if (Global.player.skills[i] != null)
                        Global.player.skills[i].isLocked = false;

                    Global.uiSound.SkillUnEquipSound();
                    Global.player.skills[i] = skill;

                    break;
                }
            }

            UpdateListOfSkils();
            ActionBar.inst.UpdateActionBar(true, false);
            // The nearest slot's state returns to Default whether or not the drop was close enough
            // to place the skill.
            buttons[0].buttonState = ButtonState.Default;
        }

        // The game is saved after every drag that carried data, including rejected drops.
        SaveManager.inst.SaveGame();
        DragableObject.inst.gameObject.SetActive(false);
    }

    public void SkillClick(MyToggleButton tgButton)
    {
        name = selectedSkillInfo.skill.name;

        if (selectedSkillInfo.skill.name == name)
        {
            mouseClicks++;
            // The first click stores the button and schedules checkMouseDoubleClick 0.2 s later.
            // Further clicks inside that window only raise the counter.
            if (!mouseClicksStarted)
            {
                clickButton = tgButton;
                mouseClicksStarted = true;
                Invoke(nameof(checkMouseDoubleClick), mouseTimerLimit);
            }
        }
    }

    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !dragging)
        {
            Exit();
        }

        // The test hotkeys run only in development builds and only while a skill is selected.
        if (Debug.isDebugBuild && selectedSkillInfo.skill != null)
            SkillDebugHotkeys();

        // The title is set back to the localized book title whenever its text has changed.
        if (title.text != originalTitle)
        {
            title.text = originalTitle;
        }
    }

    private void SkillDebugHotkeys()
    {
        // Q logs the tier and gold flag. W adds 1 experience, Shift+W adds 10 and Ctrl+W sets
        // experience to the amount needed for the level. E allows a gold upgrade.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Debug.Log(selectedSkillInfo.skill.tier);
            Debug.Log(selectedSkillInfo.skill.canUpgradeToGold + " = test value of skil");
        }

        if (Input.GetKeyDown(KeyCode.W) && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl))
        {
            selectedSkillInfo.skill.experience += 1;
            UpdateListOfSkils();
            selectedSkillInfo.UpdateInfo();

            // The fill is experience divided by experienceForLevel, so 30 of 120 tweens the bar to
            // 0.25 over half a second.
            UiController.UpdateFillAmount(selectedSkillInfo.expBarImage,
                selectedSkillInfo.skill.experience / selectedSkillInfo.skill.experienceForLevel, 0.5f,
                LeanTweenType.linear);
        }
        else if (Input.GetKeyDown(KeyCode.W) && Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl))
        {
            selectedSkillInfo.skill.experience += 10;
            UpdateListOfSkils();
            selectedSkillInfo.UpdateInfo();
            UiController.UpdateFillAmount(selectedSkillInfo.expBarImage,
                selectedSkillInfo.skill.experience / selectedSkillInfo.skill.experienceForLevel, 0.5f,
                LeanTweenType.linear);
        }
        else if (Input.GetKeyDown(KeyCode.W) && Input.GetKey(KeyCode.LeftControl))
        {
            selectedSkillInfo.skill.experience = (int)selectedSkillInfo.skill.experienceForLevel;
            UpdateListOfSkils();
            selectedSkillInfo.UpdateInfo();
            UiController.UpdateFillAmount(selectedSkillInfo.expBarImage,
                selectedSkillInfo.skill.experience / selectedSkillInfo.skill.experienceForLevel, 0.5f,
                LeanTweenType.linear);
        }



        if (Input.GetKeyDown(KeyCode.E))
        {
            selectedSkillInfo.skill.canUpgradeToGold = true;
        }
    }

    public void checkMouseDoubleClick()
    {
        // Exactly two clicks are needed; a third click within the window cancels the action. The
        // selected skill goes into the first slot that is not Locked and is Empty, but only if it
        // is learned and not already locked.
        if (mouseClicks == 2)
        {
            for (int i = 0; i < ActionBar.inst.skillButtons.Length; i++)
            {
                if (ActionBar.inst.skillButtons[i].buttonState != ButtonState.Locked)
                    if (ActionBar.inst.skillButtons[i].buttonState == ButtonState.Empty &&
                        !selectedSkillInfo.skill.isLocked && selectedSkillInfo.skill.isLearned)
                    {
                        Global.uiSound.SkillEquipSound();
                        Global.player.skills[i] = selectedSkillInfo.skill;
                        selectedSkillInfo.skill.isLocked = true;

                        ActionBar.inst.UpdateActionBar(true, false);
                        break;
                    }
            }

            // Saving and the slot refresh run whenever exactly two clicks arrived, even if no slot
            // accepted the skill.
            SaveManager.inst.SaveGame();

            UpdateListOfSkils();

            name = null;
        }

        // The counter and flag are always reset, so the next click starts a new window.
        mouseClicks = 0;
        mouseClicksStarted = false;
    }
}
