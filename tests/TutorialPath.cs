using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// A new game's tutorial as a user plays it by clicks from the title menu's Play: the hero chosen, the map table, level 1
// (the Trader freed from his cell, the exit), then each tavern object the steps point at; shared by the tests that start
// from a game past the tutorial (GameTest.EnterTavern).
public abstract partial class GameTest
{
    static TutorialUI Tutorial => TutorialUI.inst;

    static bool HeroIdle() => Global.player.currentAction == null && !InputBlocker.inst.blockEnable;

    /// <summary>The doors on the way opened by clicks, the nearest the hero can walk to first, until the room is seen.</summary>
    void Reach(Room room)
    {
        for (int k = 0; k < 10 && !room.roomRevealed; k++)
        {
            var door = Global.dungeonController.rooms.SelectMany(r => r.interactableEntities).OfType<SimpleDoor>()
                .Where(d => d.entityType == InteractableEntityType.SimpleDoor && !d.doorState)
                .OrderBy(d => Vector2.Distance(d.location, Global.player.location))
                .First(d => { Click(d.gameObject.GetComponentInChildren<HighlightScriptDoors>().gameObject); Run(0.1f); return Global.player.currentAction != null; });
            Run(20f, () => door.doorState && HeroIdle());
        }
        Assert.True(room.roomRevealed);
    }

    /// <summary>A tavern object clicked: its screen opens; closed by its exit button.</summary>
    protected void Visit(string tavernObject, ActiveScreenType screen, string window, string exit)
    {
        Click(GameObject.Find(tavernObject));
        Run(0.5f);
        Assert.Equal(screen, Global.activeScreen);
        GameObject.Find(window).GetComponentsInChildren<Button>(true).First(b => b.name == exit).onClick.Invoke();
        Run(1f);
    }

    /// <summary>Play on a new game, by clicks, until level 1 is entered and the room of the Trader's cell is seen: the Trader.</summary>
    protected Character ReachTheTrader()
    {
        EngineLoop.LoadSceneNow("Tavern");
        var menu = Object.FindObjectOfType<TavernController>().tavernMainMenu.GetComponent<TavernMainMenu>();
        Run(60f, () => menu.enableMainMenu && menu.playButton.interactable);
        menu.playButton.onClick.Invoke();
        var characters = Object.FindObjectOfType<TavernCharacters>();
        Run(3f, () => characters.selectionEnabled && !InputBlocker.inst.blockEnable);
        // step 0: choose a hero; step 1: the map table; step 2: level 1, revealed on the map
        Assert.Equal((0, ActiveScreenType.Players), (Tutorial.count, Tutorial.screenType));
        Click(characters.chip.First(c => c.name == "Warrior"));
        Run(1f);
        Assert.Equal((CharactersEnums.Warrior, 1, ActiveScreenType.Map), (Global.player.type, Tutorial.count, Tutorial.screenType));
        Click(GameObject.Find("WorldMapTable"));
        Run(10f, () => WorldMap.inst.isInteractable && WorldMapCameraController.inst.canMove);
        Assert.Equal((2, ActiveScreenType.Dungeon), (Tutorial.count, Tutorial.screenType));
        WorldMap.inst.locations[0].enterances[0].dungeon.onClick.Invoke();
        Run(50f, () => Global.dungeonController != null && Global.dungeonController.dungeonIsLoaded);
        Assert.True(SaveManager.inst.initialSave.dungeonIntro);   // the region's intro, played on the first visit
        var screen = DungeonEventScreen.inst;
        Run(15f, () => screen.gameObject.activeSelf);
        Run(6f);
        screen.GetComponentInChildren<Button>().onClick.Invoke();
        Run(10f, () => Global.player.enteredDungeon && HeroIdle());

        // level 1, the tutorial's: the Trader freed from his cell, then the exit
        Assert.Equal(ConditionType.Tutorial, Global.dungeonEvent.currentCondition.conditionType);
        var trader = Global.dungeonController.characters.Single(c => c.type == CharactersEnums.Trader);
        Reach(trader.room);
        return trader;
    }

    /// <summary>Play on a new game and the tutorial's steps in their order, by clicks, until it is saved done.</summary>
    protected void PlayTutorial()
    {
        var trader = ReachTheTrader();
        // the lieutenant who holds the prison key, fought by clicks (his turns waited out by Space) until he dies
        var lieutenant = trader.room.characters.Single(c => c.type == CharactersEnums.TutorialLieutenant);
        for (int i = 0; i < 3 && !Global.player.inCombat; i++)   // the floor nearest him clicked: the hero walks up and combat begins
        {
            Click(trader.room.floors.OrderBy(f => Vector2.Distance(f.Key, lieutenant.location)).First(f => !PathController.GetColisionMapState(f.Key)).Value.gameObject.GetComponentInChildren<FloorScript>().gameObject);
            Run(10f, () => Global.player.inCombat);
        }
        for (int k = 0; k < 20 && Global.dungeonController.characters.Contains(lieutenant); k++)
        {
            Run(20f, () => Global.dungeonController.currentCharacter == Global.player && HeroIdle());
            var before = (lieutenant.health.current, Global.player.location);
            Click(lieutenant.gameObject.transform.FindDeepChildByTag("Model").gameObject);
            Run(5f, () => Global.player.currentAction == null || Global.player.currentAction.GetStatus == ActionStatus.Finished);
            Run(0.5f);
            if (before == (lieutenant.health.current, Global.player.location)) Input.PressKey(KeyCode.Space);
        }
        Run(5f, () => !Global.dungeonController.characters.Contains(lieutenant) && HeroIdle());
        Assert.True(lieutenant.isDying);
        var cell = trader.room.interactableEntities.OfType<SimpleDoor>().Single(d => d.entityType == InteractableEntityType.PrisonDoor);
        Click(cell.gameObject.GetComponentInChildren<PrisonDoorScript>().gameObject);
        Run(30f, () => Global.dungeonEvent.status == EventStatus.Complete && HeroIdle());
        Assert.DoesNotContain(CharacterStatus.Captured, trader.characterStatus);
        var exit = Global.dungeonController.rooms.SelectMany(r => r.interactableEntities).OfType<SimpleDoor>()
            .Single(d => d.entityType == InteractableEntityType.FakeDoor && !d.gameObject.GetComponentInChildren<DungeonEnteranceDoor>().enteranceRoom);
        Reach(Global.dungeonController.rooms.Single(r => r.interactableEntities.Contains(exit)));
        Click(exit.gameObject.GetComponentInChildren<HighlightScriptDoors>().gameObject);
        Run(30f, () => Object.FindObjectOfType<LevelComplete>() != null);
        Press(Button(Object.FindObjectOfType<LevelComplete>(), "WeaponItem"));   // a reward picked: Continue is clickable once it has spun
        var next = Button(Object.FindObjectOfType<LevelComplete>(), "ContinueButton");
        Run(6f, () => next.interactable);
        Press(next);

        // back in the tavern, level 2 revealed: steps 3 to 8, each tavern object's screen; leaving the last saves the tutorial done
        Run(30f, () => SceneManager.GetActiveScene().name == "Tavern" && Global.gameLevels[1].isRevealed);
        Run(10f, () => Tutorial.screenType == ActiveScreenType.Inventory && !InputBlocker.inst.blockEnable);
        Assert.True(Global.gameLevels[0].isCompleted);
        foreach (var (tavernObject, step, window, exitButton) in new[] { ("InventoryBag", ActiveScreenType.Inventory, "Inventory", "ExitButton"),
            ("SkillsBook", ActiveScreenType.SkillsBook, "SkillBook", "Exit"), ("Anvil", ActiveScreenType.RepairScreen, "RepairScreen", "ExitBtn"),
            ("LootItemBottom", ActiveScreenType.SharedStash, "SharedStash", "Exit"), ("TraderTutorial", ActiveScreenType.Trade, "TradeScreen", "ExitBtn"),
            ("Gemstone", ActiveScreenType.LegacyForge, "LegacyForge", "Exit") })
        {
            Assert.Equal(step, Tutorial.screenType);
            Assert.False(SaveManager.inst.initialSave.tutorial);
            Visit(tavernObject, step, window, exitButton);
        }
        Assert.Equal(ActiveScreenType.None, Tutorial.screenType);
        Assert.True(SaveManager.inst.initialSave.tutorial);
    }
}
