using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Tests that play in a generated dungeon: a new game at a level, as the Tavern and the world map leave it.</summary>
public abstract class DungeonTest : GameTest
{
    /// <summary>
    /// The Tavern with the hero chosen (his chip clicked), the map table clicked and the level's entrance clicked, as a user
    /// goes; the levels between the tutorial's (done, level 2 revealed, as the save keeps them) and it done and it revealed, as
    /// playing them leaves the map. Runs until the loading screen is up.
    /// </summary>
    protected void NewGameAt(int level, CharactersEnums hero = CharactersEnums.Warrior)
    {
        Random.InitState(level);
        EnterTavern(0);
        var title = Object.FindObjectOfType<TavernMainMenu>();   // the title menu, while it shows: its Play
        if (title != null) { title.playButton.onClick.Invoke(); Run(1f); }
        var chips = Object.FindObjectOfType<TavernCharacters>().chip;
        if (hero != Global.player.type) chips.First(c => c.name == hero.ToString()).SendMessage("OnMouseDown", SendMessageOptions.RequireReceiver);
        for (int i = 2; i < level; i++) Global.gameLevels[i - 1].isRevealed = Global.gameLevels[i - 1].isCompleted = Global.gameLevels[i].isRevealed = true;
        Object.FindObjectOfType<TavernController>().gameObject.SendMessage("OnMouseDown", SendMessageOptions.RequireReceiver);
        Run(10f, () => WorldMap.inst.isInteractable && WorldMapCameraController.inst.canMove);
        WorldMap.inst.locations[(level - 1) / 10].enterances[(level - 1) % 10].dungeon.onClick.Invoke();
        Run(20f, () => DungeonEventScreen.inst.gameObject.activeSelf || Object.FindObjectOfType<DungeonTransition>() != null);
    }

    /// <summary>A new start, as a new test's: the engine, the game's statics and the saves.</summary>
    protected void NewStart()
    {
        EngineLoop.Reset();
        FreshProcess();
        System.IO.Directory.Delete(dataPath, true);
    }

    /// <summary>The errors of this job: those of the world map's own reaction to a scene load (point 1, not here) are left out.</summary>
    protected string[] DungeonErrors() => errors.Where(e => !e.Contains("WorldMap.OnLevelWasLoaded")).ToArray();

    /// <summary>The level generated and entered as the game does it: loading screen, roulette, the walk in; input free.</summary>
    protected void EnterDungeon(int level, CharactersEnums hero = CharactersEnums.Warrior)
    {
        NewGameAt(level, hero);
        WalkIn();
    }

    /// <summary>The level entered as EnterDungeon does, with the objective of this type as EventGenerator gives it.</summary>
    protected void Enter(int level, ConditionType type)
    {
        NewGameAt(level);
        Global.gameLevels[level - 1].dungeonEvent = Global.dungeonEvent = new EventGenerator(ScenarioType.Linear, type).dungeonEvent;
        WalkIn();
        Assert.Equal(type, Global.dungeonEvent.currentCondition.conditionType);
        Assert.Equal(EventStatus.InProgress, Global.dungeonEvent.status);
    }

    /// <summary>The level loading: the event screen's roulette, ended by its Continue button, and the hero's walk in.</summary>
    protected void WalkIn()
    {
        var screen = DungeonEventScreen.inst;
        Run(25f, () => screen.gameObject.activeSelf);
        Run(6f);
        screen.GetComponentInChildren<Button>().onClick.Invoke();
        Run(10f, () => Global.player.enteredDungeon && !InputBlocker.inst.blockEnable);
        Assert.True(Global.player.enteredDungeon);
    }

    /// <summary>A monster of the level brought onto a tile of the hero's room, as a push or a summon places it.</summary>
    protected static Monster Place(Monster m, Vector2 at)
    {
        PathController.ChangeCollisionMapTileState(new CollisionElement(m.location, false, m.gridSize));
        m.gameObject.transform.position = new Vector3(-at.x, 0, at.y);
        PathController.ChangeCollisionMapTileState(new CollisionElement(at, true, m.gridSize));
        if (!Global.player.room.characters.Contains(m)) Global.player.room.AddCharacterToRoom(m);
        m.isRevealed = true;
        return m;
    }

    /// <summary>The window's button of this name, shown or not.</summary>
    protected static Button Button(Component window, string name) => window.GetComponentsInChildren<Button>(true).First(b => b.name == name);

    /// <summary>The hero has the turn and is free to act: no action running, input not blocked.</summary>
    protected static bool HeroFree() => Global.dungeonController.currentCharacter is Player && Global.player.currentAction == null && !InputBlocker.inst.blockEnable;

    /// <summary>Until the hero's turn has begun (a new turn is prepared once the loop is back at him) and he is free to act.</summary>
    protected void UntilHerosTurn(float seconds = 20f) => Run(seconds, () => Global.dungeonController.currentCharacter == Global.player && !Global.dungeonController.oncePerTurn && HeroFree());

    /// <summary>The hero ends his turn with the key, as the player does; until his next.</summary>
    protected void EndTurn()
    {
        int turn = Global.turnCounter;
        Input.PressKey(KeyCode.Space);
        Run(20f, () => Global.turnCounter > turn);
        UntilHerosTurn();
    }

    /// <summary>The combat log's text.</summary>
    protected static string Log => GameObject.Find("LogText").GetComponent<Text>().text;

    /// <summary>The combat log's newest row with the hero as its subject, "You ..." or "Your ..." (rows go on top, each after a newline).</summary>
    protected static string HerosNewestLogLine => Log.Split('\n').First(r => r.Contains(">You</color>") || r.Contains(">Your</color>"));

    /// <summary>The floor script of the tile at this location (of the first room that holds it).</summary>
    protected static FloorScript Floor(Vector2 at) => Global.dungeonController.FindTileByLocation(at).gameObject.GetComponentInChildren<FloorScript>();

    /// <summary>The skill put in the bar's first slot (as the book's drag leaves it), chosen with its key and, for a skill
    /// that needs a target, cast on the tile clicked, as the hero casts it.</summary>
    protected void Cast(string name, Vector2? at)
    {
        var skill = Select(name);
        if (at != null) Click(Floor(at.Value).gameObject);
        Assert.Equal(skill.actionName, Global.player.GetAllActions().Last().GetType().Name);
        Run(10f, () => Global.player.GetActionCount == 0);
    }

    /// <summary>The skill put in the bar's first slot, as the book's drag leaves it, and chosen with its key on the hero's turn.</summary>
    protected BaseSkill Select(string name)
    {
        UntilHerosTurn();
        var skill = SkillBook.inst.GetSkill(name);
        skill.isLearned = true;
        skill.currentCooldown = 0;
        Global.player.mana.current = Global.player.mana.max;
        Global.player.skills[0] = skill;
        ActionBar.inst.UpdateActionBar();
        Input.PressKey(KeyCode.Alpha1);
        Run(0.05f);
        return skill;
    }

    /// <summary>The level's monsters that fight: its prisoners (a rescue level's) left out.</summary>
    protected static Monster[] Monsters => Global.dungeonController.characters.OfType<Monster>().Where(m => !(m.behavior is PrisonerBehavior)).ToArray();

    /// <summary>The doors from revealed rooms to others clicked, nearest a monster first, until one is revealed: that one, or null.</summary>
    protected Monster RevealAMonster()
    {
        var monsters = Monsters.ToList();
        for (var door = NextDoor(monsters); door != null && !monsters.Any(m => m.isRevealed); door = NextDoor(monsters))
        {
            Click(door.gameObject.GetComponentInChildren<HighlightScriptDoors>().gameObject);
            Run(20f, () => door.doorState && (Global.player.currentAction == null || Global.player.inCombat) && !InputBlocker.inst.blockEnable);
        }
        return monsters.FirstOrDefault(m => m.isRevealed);
    }

    static SimpleDoor NextDoor(System.Collections.Generic.List<Monster> monsters) => Global.dungeonController.rooms.SelectMany(r => r.interactableEntities).OfType<SimpleDoor>()
        .OrderBy(d => monsters.Min(m => Vector2.Distance(m.location, d.location))).FirstOrDefault(d => !d.doorState && d.entityType != InteractableEntityType.FakeDoor
        && new[] { true, false }.All(seen => new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right }.Any(v => Global.dungeonController.rooms.Any(r => r.roomRevealed == seen && r.floors.ContainsKey(d.location + v)))));
}
