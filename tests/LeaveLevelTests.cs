using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Leaving a level through the game's own classes: the open exit and the scroll of return, the level-complete window and
/// the way back to the Tavern; defeat and the prison; traps and zones; the pause menu.
/// </summary>
public class LeaveLevelTests : DungeonTest
{
    static Player Hero => Global.player;

    static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>A hit of the hero's weapon with this value, dodge left out.</summary>
    static DamageData Blow(int value)
    {
        var data = Hero.autoAttack.GetDamage(WeaponDamageType.Melee);
        data.effects[0].effectValue = value;
        data.isCrit = false;
        data.ignoreDodge = true;
        return data;
    }

    /// <summary>Every monster of the level takes a lethal hit and goes to its death, as a skill's hit ends it.</summary>
    static void KillAll()
    {
        foreach (var m in Global.dungeonController.characters.OfType<Monster>().ToList())
        {
            m.AddDamage(Blow(10000));
            m.isDying = true;
            Global.dungeonController.CheckTargetHp(m);
        }
    }

    /// <summary>The level's exit door.</summary>
    static SimpleDoor Exit => Global.dungeonController.rooms.SelectMany(r => r.interactableEntities).OfType<SimpleDoor>()
        .First(d => d.entityType == InteractableEntityType.FakeDoor && !d.gameObject.GetComponentInChildren<DungeonEnteranceDoor>().enteranceRoom);

    /// <summary>A skill looted in this level, as the loot gives it: listed with the level and learned.</summary>
    static BaseSkill Loot(string name)
    {
        Hero.AddItemToInventory(new SkillItem(SkillBook.inst.GetSkill(name).Clone()));
        Assert.True(SkillBook.inst.GetSkill(name).isLearned);
        return SkillBook.inst.GetSkill(name);
    }

    /// <summary>A right click on the hero window's cell holding an item of this kind, as the engine sends it.</summary>
    static T RightClick<T>() where T : BaseItem
    {
        Inventory.inst.UpdateInventory();
        var cell = Inventory.inst.inventoryCells.First(c => c.item is T);
        Input.ClickMouse(1);
        cell.gameObject.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData(EventSystem.current));
        return (T)cell.item;
    }

    /// <summary>The save on disk (read again while it is being written).</summary>
    GameDataContainer Saved()
    {
        for (int i = 0; ; i++)
            try { return SaveManager.inst.Deserialize<GameDataContainer>(dataPath + "/Save/", "game save.json"); }
            catch (System.Exception) when (i < 40) { System.Threading.Thread.Sleep(50); }
    }

    [Fact]
    public void TheScrollOfReturnAndAClickOnTheOpenExitTakeTheHeroOutWithHisRewardToTheTavern()
    {
        Enter(2, ConditionType.DefeatAllEnemies);
        var exit = Exit;
        Assert.NotEqual(EntityState.IsInteractable, exit.gameObject.GetComponentInChildren<EntityId>().state);
        int monsters = Global.dungeonController.characters.OfType<Monster>().Count();

        // the objective (defeat all enemies) met opens the exit
        KillAll();
        Run(10f, () => exit.gameObject.GetComponentInChildren<EntityId>().state == EntityState.IsInteractable);
        Assert.Equal(EventStatus.Complete, Global.dungeonEvent.status);
        Assert.Equal(EntityState.IsInteractable, exit.gameObject.GetComponentInChildren<EntityId>().state);

        // a new hero carries five scrolls of return: one read takes him beside the exit
        var scroll = RightClick<ScrollOfReturn>();
        Run(5f, () => !Hero.teleportingToExit && Vector2.Distance(Hero.location, exit.location) < 2 && !InputBlocker.inst.blockEnable);
        Assert.Equal(4, scroll.itemsInStack);
        Assert.InRange(Vector2.Distance(Hero.location, exit.location), 1f, 1.5f);   // a tile beside it

        // a click on the exit walks him out; the level-complete window pays out
        int gold = Hero.goldValue, xp = Hero.experience;
        Click(exit.gameObject.GetComponentInChildren<HighlightScriptDoors>().gameObject);
        Run(20f, () => Object.FindObjectOfType<LevelComplete>() != null);
        Assert.True(Hero.dungeonLevelCompleted);
        var screen = Object.FindObjectOfType<LevelComplete>();
        Run(0.1f);
        // level 2: gold 2 * (50 + 3 a monster), experience round((2 / 0.5) * 0.15 * 2) + 5
        Assert.Equal(gold + 2 * (50 + monsters * 3), Hero.goldValue);
        Assert.Equal(xp + 6, Hero.experience);
        Assert.True(Global.gameLevels[1].isCompleted);
        Assert.Null(SaveManager.inst.initialSave.dungeonData);
        Assert.True(Saved().gameLevels[1].isCompleted);
        Assert.Empty(DungeonErrors());

        // one sealed item of the three; continue leads back to the Tavern
        int sealedItems = Hero.inventory[0].items.Count(c => c.item is SealedItem);
        Button(screen, "WeaponItem").onClick.Invoke();
        Assert.False(Button(screen, "ArmorItem").interactable || Button(screen, "GemItem").interactable);
        var next = (SqueezeButton)Button(screen, "ContinueButton");
        Run(6f, () => next.interactable);
        Assert.Equal(sealedItems + 1, Hero.inventory[0].items.Count(c => c.item is SealedItem));
        Assert.Contains(Saved().players.First(p => p.characterEnum == CharactersEnums.Warrior).inventory[0].items, c => c.item is SealedItem s && s.isWeapon);
        next.onClick.Invoke();
        Run(20f, () => ActiveScene == "Tavern");
        Assert.Equal("Tavern", ActiveScene);
    }

    [Fact]
    public void AHeroAtZeroHealthIsCapturedLosesTheLevelsSkillsAndGoesBackToTheTavern()
    {
        EnterDungeon(2);
        var skill = Loot("War Cry");
        var monster = Monsters[0];
        var bite = monster.autoAttack.GetDamage(WeaponDamageType.Melee);
        bite.effects[0].effectValue = 10000;
        bite.ignoreDodge = true;
        Hero.AddDamage(bite);
        Run(5f, () => Object.FindObjectOfType<DefeatScreen>() != null);
        var screen = Object.FindObjectOfType<DefeatScreen>();
        Assert.NotNull(screen);
        Run(0.1f);
        Assert.False(SkillBook.inst.GetSkill("War Cry").isLearned);
        Assert.Contains(CharacterStatus.Captured, Hero.characterStatus);
        var saved = Saved();
        Assert.Contains(CharacterStatus.Captured, saved.players.First(p => p.characterEnum == CharactersEnums.Warrior).characterStatus);
        Assert.Null(saved.dungeonData);
        Assert.Equal(new[] { CharactersEnums.Warrior }, Global.gameLevels[1].capturedPlayers);

        screen.GetComponentInChildren<Button>().onClick.Invoke();
        Run(20f, () => ActiveScene == "Tavern" && !InputBlocker.inst.blockEnable);
        Assert.Equal("Tavern", ActiveScene);
        Assert.False(Global.gamePaused);
    }

    [Fact]
    public void ACapturedHeroWaitsInAPrisonRoomOfHisLevel()
    {
        // the Mage was captured in level 2, as the defeat screen leaves him; the Warrior goes in
        NewGameAt(2);
        SaveManager.inst.initialSave.players.First(p => p.characterEnum == CharactersEnums.Mage).characterStatus.Add(CharacterStatus.Captured);
        Global.gameLevels[1].players.Add(CharactersEnums.Mage);
        Run(20f, () => Global.dungeonController != null && Global.dungeonController.dungeonIsLoaded);
        var prisoner = Global.dungeonController.characters.Single(c => c.type == CharactersEnums.Mage);
        Assert.IsType<PrisonerBehavior>(prisoner.behavior);
        Assert.Contains(prisoner.room.interactableEntities, e => e.entityType == InteractableEntityType.PrisonDoor);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void AfterTheHundredthLevelTheTavernShowsTheCredits()
    {
        EnterDungeon(100);
        KillAll();
        Run(5f, () => Global.dungeonEvent.status == EventStatus.Complete);
        Hero.AddAction(new DungeonExitAction(Hero));   // the last step of the walk out
        Run(5f, () => Object.FindObjectOfType<LevelComplete>() != null);
        var screen = Object.FindObjectOfType<LevelComplete>();
        Button(screen, "GemItem").onClick.Invoke();
        var next = (SqueezeButton)Button(screen, "ContinueButton");
        Run(6f, () => next.interactable);
        next.onClick.Invoke();
        Run(20f, () => ActiveScene == "Tavern" && CreditScreenController.inst != null);
        Assert.True(CreditScreenController.inst.gameObject.activeSelf);
        Assert.False(Global.showCredits);
        Assert.False(WorldMapCameraController.inst.canMove);
    }

    [Fact]
    public void ThePauseMenuLeavesToTheMapWithoutTheLevelAndTheTavernWorksAgain()
    {
        Enter(2, ConditionType.DefeatAllEnemies);   // no crystals, whose OnDestroy throws as the level unloads (LevelBuildTests)
        var skill = Hero.skills[0] = Loot("War Cry");   // on the bar, as the book's drag puts it
        skill.currentCooldown = 2;

        Input.PressKey(KeyCode.Escape);
        Run(0.2f);
        var menu = PauseMenu.inst;
        Assert.True(menu.gameObject.activeSelf);
        Assert.True(Global.gamePaused);
        Assert.Equal(ActiveScreenType.Pause, Global.activeScreen);
        Button(menu, "ExitToMap").onClick.Invoke();
        Run(0.5f);
        Button(Global.messageBox, "YesButton").onClick.Invoke();
        Assert.Equal(0, skill.currentCooldown);
        Assert.Null(SaveManager.inst.initialSave.dungeonData);
        Assert.False(menu.gameObject.activeSelf);
        Run(20f, () => ActiveScene == "Tavern" && !InputBlocker.inst.blockEnable);
        Assert.Equal("Tavern", ActiveScene);
        Assert.False(SkillBook.inst.GetSkill("War Cry").isLearned);

        // the Tavern works again by clicks: the hero screen from the bag, the map from the table
        Run(3f);
        Click(GameObject.Find("InventoryBag"));
        Run(1f);
        Assert.True(Inventory.inst.gameObject.activeSelf);
        Button(Inventory.inst, "ExitButton").onClick.Invoke();
        Run(1f);
        Click(Object.FindObjectOfType<TavernController>().gameObject);
        Run(10f, () => WorldMap.inst.isInteractable);
        Assert.True(WorldMap.inst.isInteractable);
        Assert.Empty(errors);
    }

    /// <summary>The free floor tiles beside the hero.</summary>
    static Vector2[] FreeTilesBesideHero() => new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right }.Select(d => Hero.location + d)
        .Where(l => Hero.room.floors.ContainsKey(l) && !PathController.GetColisionMapState(l)).ToArray();

    [Fact]
    public void ABearTrapCatchesTheFirstEnemyOnItsTileAndAnUntouchedOneFallsApartAfterItsTurns()
    {
        EnterDungeon(2);
        var skill = SkillBook.inst.GetSkill("Bear Trap");
        var tiles = FreeTilesBesideHero();
        BearTrapControl TrapAt(Vector2 at)
        {
            skill.currentCooldown = 0;
            Hero.mana.current = Hero.mana.max;
            skill.CreateAction(Hero, Hero.room.floors[at]);
            Run(3f, () => Hero.currentAction == null && Object.FindObjectsOfType<BearTrapControl>().Any(t => MathHelper.TranslateVector(t.transform.position) == at));
            return Object.FindObjectsOfType<BearTrapControl>().First(t => MathHelper.TranslateVector(t.transform.position) == at);
        }
        var trap = TrapAt(tiles[0]);
        Assert.Same(Hero, trap.master);
        Assert.NotNull(Hero.room.floors[tiles[0]].gameObject.GetComponentInChildren<FloorScript>().skillEntityAbove);

        // a monster that steps on it is hurt, stopped there, and the trap is spent
        var m = Monsters[0];
        m.endurance.initial = 500; m.RecalculateStats(); m.health.ResetCurrentValue();
        m.dodge.modifier = -100;   // the trap's hit can be dodged
        int hp = m.health.current;
        Place(m, tiles[0] + (tiles[0] - Hero.location));
        m.AddAction(new MoveAction(m, null, Hero.room.floors[tiles[0]].gameObject.transform.position));
        m.AddAction(new MoveAction(m, null, Hero.room.floors[tiles[0]].gameObject.transform.position));
        Place(m, tiles[0]);
        Run(0.5f);
        Assert.True(m.health.current < hp);
        Assert.True(m.GetActionCount <= 1);
        Assert.True(trap == null);
        Assert.Null(Hero.room.floors[tiles[0]].gameObject.GetComponentInChildren<FloorScript>().skillEntityAbove);

        // one nobody steps on goes after its three turns
        var other = TrapAt(tiles[1]);
        int turn = Global.turnCounter;
        for (int i = 0; i < 6 && other != null; i++)
        {
            if (Hero.inCombat) Input.PressKey(KeyCode.Space);   // the hero ends his turn
            Run(5f, () => Global.turnCounter > turn + i);
        }
        Assert.True(other == null);
        Assert.InRange(Global.turnCounter - turn, 2, 4);
        Assert.Empty(DungeonErrors());
    }

    // A skill learned at a shrine, kept by the level done, put on the bar in the Tavern's book: in the next level the mouse
    // resting on its button shows its panel.
    [Fact]
    public void ASkillPutOnTheBarInTheBookShowsItsPanelUnderTheMouseInALevel()
    {
        Enter(2, ConditionType.DefeatAllEnemies);
        var shrine = DungeonItemTests.PropBesideHero("SkillShrine");
        shrine.items.Add(new SkillItem(SkillBook.inst.GetSkill("Teleport").Clone()));   // a shrine's single item, as a saved one is restored
        Run(0.1f);
        Click(shrine.gameObject);
        Run(3f, () => shrine.chestIsEmpty);
        KillAll();
        var exit = Exit;
        Run(10f, () => exit.gameObject.GetComponentInChildren<EntityId>().state == EntityState.IsInteractable);
        RightClick<ScrollOfReturn>();   // beside the exit, which a click walks him out of
        Run(5f, () => !Hero.teleportingToExit && Vector2.Distance(Hero.location, exit.location) < 2 && !InputBlocker.inst.blockEnable);
        Click(exit.gameObject.GetComponentInChildren<HighlightScriptDoors>().gameObject);
        Run(20f, () => Object.FindObjectOfType<LevelComplete>() != null);
        var screen = Object.FindObjectOfType<LevelComplete>();
        Press(Button(screen, "GemItem"));
        Run(6f, () => Button(screen, "ContinueButton").interactable);
        Press(Button(screen, "ContinueButton"));
        Run(20f, () => ActiveScene == "Tavern" && !InputBlocker.inst.blockEnable);
        Run(3f);

        // the book: the Void tab, the skill double clicked onto the bar; closed
        Click(GameObject.Find("SkillsBook"));
        var book = SkillBook.inst.transform.Find("SkillBookImage");
        var item = book.Find("ListOfSkills/Skills/Skill" + SkillBook.inst.categories[4].FindIndex(s => s.name == "Teleport")).gameObject;
        foreach (var go in new[] { book.Find("Void Tab").gameObject, item, item })
            ExecuteEvents.Execute<IPointerClickHandler>(go, new PointerEventData(EventSystem.current), (h, d) => h.OnPointerClick((PointerEventData)d));
        Run(0.5f);
        Assert.Equal("Teleport", Hero.skills[0]?.name);
        Press(Button(SkillBook.inst, "Exit"));
        Run(0.5f);

        // the next level from the map; the mouse on the skill's button
        Click(Object.FindObjectOfType<TavernController>().gameObject);
        Run(10f, () => WorldMap.inst.isInteractable && WorldMapCameraController.inst.canMove);
        // the map's reveal of level 3 ends with a save: the click waits until it is written (as the clicks of a user take time)
        var since = System.DateTime.UtcNow;
        Run(0.1f);
        for (int i = 0; i < 100 && System.IO.File.GetLastWriteTimeUtc(dataPath + "/Save/game save.json") < since; i++) System.Threading.Thread.Sleep(50);
        Press(WorldMap.inst.locations[0].enterances[2].dungeon);
        WalkIn();
        var button = ActionBar.inst.skillButtons.First(b => b.skill?.name == "Teleport").buttonObj;
        ExecuteEvents.Execute<IPointerEnterHandler>(button, new PointerEventData(EventSystem.current) { pointerEnter = button }, (h, d) => h.OnPointerEnter((PointerEventData)d));
        Run(1f);
        var panel = Tooltip.inst.transform;   // the host's slots: Part1 the skill panel, Text2 its title, Part2 its rows
        Assert.True(panel.Find("Part1").gameObject.activeSelf);
        Assert.Equal("Teleport", panel.Find("Text2").GetComponent<Text>().text);
        Assert.True(panel.Find("Part2/Cost").gameObject.activeSelf);
        Assert.Equal(SkillBook.inst.GetSkill("Teleport").manaCost.ToString(), panel.Find("Part2/Cost/Value").GetComponent<Text>().text);
        Assert.Empty(DungeonErrors());
    }
}
