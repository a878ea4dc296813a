using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The Tavern's books: the skill book, the monster book and the achievements' counters (the tutorial: TutorialTests).
public class BookTests : GameTest
{
    // The tavern once the boot has built the game, with the Warrior chosen as the game does (a saved game brings him back).
    void TavernWithHero()
    {
        EngineLoop.LoadSceneNow("Tavern");
        Run(60f, () => Global.gameLevels != null && GameObject.Find("TavernLoading") == null);
        if (SaveManager.inst.initialSave.selectedPlayer != CharactersEnums.Warrior)
            Object.FindObjectOfType<TavernCharacters>().SelectCharacter(5);
        Run(1f);
    }

    // The next start on the same saves (a new process has no levels built).
    void Restart()
    {
        EngineLoop.Reset();
        FreshProcess();
        TavernWithHero();
    }

    static void Stand(string name) => GameObject.Find(name).GetComponent<HighlightScriptTavern>().OnMouseDown();
    static Transform Book => SkillBook.inst.transform.Find("SkillBookImage");
    static void Press(Transform t, string path) => t.Find(path).GetComponent<Button>().onClick.Invoke();

    static void Send<T>(GameObject go, Action<T, PointerEventData> call, int clicks = 1) where T : IEventSystemHandler
        => ExecuteEvents.Execute<T>(go, new PointerEventData(null) { clickCount = clicks }, (h, d) => call(h, (PointerEventData)d));

    static void Click(GameObject go, int clicks = 1)
    {
        Send<IPointerDownHandler>(go, (h, e) => h.OnPointerDown(e), clicks);
        Send<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e), clicks);
    }

    static void Gems(ElementType element, int grade, int stacks)
    {
        for (int i = 0; i < stacks; i++) Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(element, grade, 20));
    }

    // Learned (as in the dungeon), with full experience and a stack of gems, the skill is upgraded once in the book; closing saves.
    void UpgradeInBook(string name)
    {
        var skill = SkillBook.inst.GetSkill(name);
        skill.isLearned = true;
        skill.experience = (int)skill.experienceForLevel;
        Gems(skill.elementType, 1, 1);
        Stand("SkillsBook");
        Click(Book.Find("SkillInfo/ActivePart/UpgradeButton").gameObject);
        Press(Book, "Exit");
        Run(0.5f);
    }

    // The save once the game has written what is asked.
    T Saved<T>(string file, Func<T, bool> ok)
    {
        T read = default(T);
        for (int i = 0; i < 100; i++, Thread.Sleep(50))
            try { if (ok(read = SaveManager.inst.Deserialize<T>(dataPath + "/Save/", file))) break; } catch (Exception) { }
        return read;
    }

    [Fact]
    public void SkillBookEquipsUpgradesToGoldAndSaves()
    {
        TavernWithHero();
        var book = SkillBook.inst;
        var cleave = book.GetSkill("Cleave");
        var fireball = book.GetSkill("Fire Ball");
        cleave.isLearned = fireball.isLearned = true;
        Gems(ElementType.Physical, 1, 6);
        Gems(ElementType.Physical, 2, 2);
        Func<int[]> gems = () => new[] { Global.player.GemCount(ElementType.Physical, 1), Global.player.GemCount(ElementType.Physical, 2) };
        var left = gems();
        Stand("SkillsBook");

        // A double click equips Cleave (the physical tab's) to the first free slot; Fireball is dragged to the second.
        var item = Book.Find("ListOfSkills/Skills/Skill0").gameObject;
        Click(item, 1);
        Click(item, 2);
        Run(0.5f);
        Click(Book.Find("Fire Tab").gameObject);
        Send<IBeginDragHandler>(item, (h, e) => h.OnBeginDrag(e));
        Input.SetMousePosition(Camera.allCameras[1].WorldToScreenPoint(ActionBar.inst.skillButtons[1].buttonObj.transform.position));
        Send<IDragHandler>(item, (h, e) => h.OnDrag(e));
        Send<IEndDragHandler>(item, (h, e) => h.OnEndDrag(e));
        Assert.Equal(new[] { cleave, fireball }, Global.player.skills.Take(2));
        int experience = book.selectedSkillInfo.skill.experience;
        Input.PressKey(KeyCode.W);   // no debug key in the player
        Run(0.05f);
        Assert.Equal(experience, book.selectedSkillInfo.skill.experience);

        // Each upgrade takes the element's gems, up to level 10; then, with the gold scroll, the skill turns gold at level 1.
        Click(Book.Find("Physical Tab").gameObject);
        for (int n = 0; n < 11; n++)
        {
            cleave.canUpgradeToGold = n == 10;
            cleave.experience = (int)cleave.experienceForLevel;
            book.selectedSkillInfo.UpdateInfo();
            if (n != 9) { left[0] -= cleave.smallGemLeft; left[1] -= cleave.largeGemLeft; }
            Click(Book.Find("SkillInfo/ActivePart/UpgradeButton").gameObject);
            Assert.Equal(n < 9 ? n + 2 : n == 9 ? 10 : 1, cleave.level);
        }
        Assert.True(cleave.isGoldSkill);
        Assert.Equal(left, gems());

        Press(Book, "Exit");
        Run(0.5f);
        var save = Saved<GameDataContainer>("game save.json", s => s.skillBookTest.Any(k => k.name == "Cleave" && k.isGoldSkill));
        Assert.Contains(save.skillBookTest, k => k.name == "Cleave" && k.isGoldSkill && k.level == 1);
        Assert.Equal(new[] { "Cleave", "Fire Ball" }, save.players.First(p => p.characterEnum == CharactersEnums.Warrior).skills.Take(2).Select(s => s?.name));

        // Fireball dragged from the bar onto a potion's button has no slot there: it is unequipped.
        var slot = ActionBar.inst.skillButtons[1].buttonObj;
        Send<IBeginDragHandler>(slot, (h, e) => h.OnBeginDrag(e));
        Input.SetMousePosition(Camera.allCameras[1].WorldToScreenPoint(ActionBar.inst.potionButtons[0].buttonObj.transform.position));
        Send<IDragHandler>(slot, (h, e) => h.OnDrag(e));
        Send<IEndDragHandler>(slot, (h, e) => h.OnEndDrag(e));
        Assert.Null(Global.player.skills[1]);
        Assert.False(fireball.isLocked);
        Assert.Empty(errors);
    }

    // Each skill of the data, learned (as in the dungeon), taken by the book's Upgrade from level 1 to gold, each upgrade's
    // experience and gems given (play gathers them over many levels); the book's info is read, its description given, at each step.
    [Fact]
    public void EachSkillGoesUpToGoldInTheBook()
    {
        TavernWithHero();
        var book = SkillBook.inst;
        book.allSkills.ForEach(s => s.isLearned = true);
        Stand("SkillsBook");
        for (int tab = 0; tab < 6; tab++)
            for (int i = 0; i < book.categories[tab].Count; i++)
            {
                Click(Book.Find((ElementType)tab + " Tab").gameObject);
                Click(Book.Find("ListOfSkills/Skills/Skill" + i).gameObject);
                var skill = book.selectedSkillInfo.skill;
                void Described() => Assert.True(Book.Find("SkillInfo/Skill Description").GetComponent<Text>().text != "", skill.name + " " + skill.level + (skill.isGoldSkill ? " gold" : ""));
                for (int n = 0; n < 10; n++)
                {
                    skill.canUpgradeToGold = n == 9;
                    skill.experience = (int)skill.experienceForLevel;
                    foreach (var grade in new[] { 1, 2 })
                    {
                        int count = grade == 1 ? skill.smallGemLeft : skill.largeGemLeft;
                        if (count > 0) Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(skill.elementType, grade, count));
                    }
                    book.selectedSkillInfo.UpdateInfo();
                    Described();
                    Click(Book.Find("SkillInfo/ActivePart/UpgradeButton").gameObject);
                }
                Assert.True(skill.isGoldSkill && skill.level == 1, skill.name);
                Described();
            }
        Assert.Equal(16, book.allSkills.Count(s => s.isGoldSkill));
        Assert.Empty(errors);
    }

    [Fact]
    public void AnUnlearnedSkillCannotBeUpgraded()
    {
        TavernWithHero();
        var cleave = SkillBook.inst.GetSkill("Cleave");
        cleave.isLearned = true;
        cleave.experience = (int)cleave.experienceForLevel;
        Gems(ElementType.Physical, 1, 1);
        Stand("SkillsBook");   // Cleave, which may be upgraded, is shown first
        Click(Book.Find("ListOfSkills/Skills/Skill1").gameObject);
        var skill = SkillBook.inst.selectedSkillInfo.skill;
        Assert.False(skill.isLearned);
        Click(Book.Find("SkillInfo/ActivePart/UpgradeButton").gameObject);
        Assert.Equal(1, skill.level);
        Assert.Empty(errors);
    }

    // A change made in the book after a restart is saved (the book must not stay on the entries read from the save).
    [Fact]
    public void SkillBookChangeAfterARestartIsSaved()
    {
        TavernWithHero();
        UpgradeInBook("Cleave");
        Saved<GameDataContainer>("game save.json", s => s.skillBookTest.Any(k => k.name == "Cleave" && k.level == 2));
        Restart();
        Assert.Equal(2, SkillBook.inst.GetSkill("Cleave").level);
        UpgradeInBook("Cleave");
        var save = Saved<GameDataContainer>("game save.json", s => s.skillBookTest.Any(k => k.name == "Cleave" && k.level == 3));
        Assert.Contains(save.skillBookTest, k => k.name == "Cleave" && k.level == 3);
    }

    [Fact]
    public void AchievementsCountTheirEventsKeepThemAndReadThemBack()
    {
        TavernWithHero();
        Global.player.goldValue += 1500;   // gold earned in the tavern
        UpgradeInBook("Cleave");           // an upgrade, paid with physical gems
        Func<AchievementsContainer, int[]> counts = a => new[] { a.goldEarnedTotal, a.totalTimeSkillsUpgraded, a.physicalGemsUsed };
        var expected = new[] { 1500, 1, SkillBook.inst.GetSkill("Cleave").tier + 2 };
        Assert.Equal(expected, counts(SaveManager.inst.gameAchievements));
        Assert.Equal(expected, counts(SaveManager.inst.Deserialize<AchievementsContainer>(dataPath + "/Save/", "progress.json")));
        Restart();
        Assert.Equal(expected, counts(SaveManager.inst.gameAchievements));
        Assert.Empty(errors);   // the Galaxy stand-in, never signed in, refuses each call and the game goes on
    }

    // A dungeon run as the dungeon reports it to the monster book: built, the monster's hit on the hero, its death, the level done.
    static void Dungeon(int level, string monster, int hit)
    {
        Global.GetCurrentLevelIndex = level;
        Monstropedia.inst.NewDungeonStarted();
        var m = (Monster)SaveManager.inst.Deserialize<CharacterContainer>(Resources.Load<TextAsset>("Characters/Monsters/" + monster)).LoadCharacter(new Monster(), false);
        Monstropedia.inst.AccumulateDungeonMonsterDataCombat(new DamageData(ElementType.Physical, "", true, false, false) { sourceCharacter = m, damageValue = hit }, m);
        Monstropedia.inst.AccumulateDungeonMonsterKillCount(m);
        Monstropedia.inst.DungeonComplete();
    }

    [Fact]
    public void MonstropediaOfANewGameOffersNoSkillPaging()
    {
        TavernWithHero();
        Stand("MonsterBookStand");
        Click(Monstropedia.inst.transform.Find("Panel/SkillPosition/Next").gameObject);
        Assert.True(Monstropedia.inst.isActive);
        Assert.Empty(errors);
    }

    [Fact]
    public void MonstropediaKeepsWhatTheDungeonsGatheredAndPagesThroughIt()
    {
        TavernWithHero();
        Stand("MonsterBookStand");   // opened once before: its first opening sets the open tilesets from the game's progress
        Press(Monstropedia.inst.transform, "Panel/Close");
        Dungeon(1, "Rat", 3);
        Assert.True(File.Exists(dataPath + "/Save/Monstropedia.json"));
        Dungeon(11, "Wolf", 5);

        Restart();
        Stand("MonsterBookStand");
        Run(1f);
        Assert.True(Monstropedia.inst.isActive);
        var panel = Monstropedia.inst.transform.Find("Panel");
        Func<string[]> shown = () => new[] { "MonsterName", "Damage/Value" }.Select(n => panel.Find("RightPanel/" + n).GetComponent<Text>().text).ToArray();
        Assert.Equal(new[] { "Rat", "3" }, shown());
        Click(panel.Find("TilesetsBackPart/Tileset1").gameObject);
        Assert.Equal(new[] { "Wolf", "5" }, shown());
        Assert.Empty(errors);
    }
}
