using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Tests that play in a generated dungeon: a new game at a level, as the Tavern and the world map leave it.</summary>
public abstract class DungeonTest : GameTest
{
    /// <summary>A new game with the hero chosen and a level opened, as the Tavern and the world map leave it.</summary>
    protected void NewGameAt(int level, CharactersEnums hero = CharactersEnums.Warrior)
    {
        Random.InitState(level);
        // the objects a game brings from the Tavern, as a first scene that holds only those
        EngineLoop.SceneSetup = name => Host.SceneSetup.PersistentObjects();
        EngineLoop.LoadSceneNow("Boot");
        EngineLoop.SceneSetup = Host.SceneSetup.Build;
        // the hero choice, as TavernCharacters.SelectCharacter makes it
        SaveManager.inst.initialSave.selectedPlayer = hero;
        Global.player = new Player(SaveManager.inst.initialSave.GetPlayerData);
        // the level, as MapItems and ObjectiveScreen.OpenWindow set it
        Global.gameLevels = SaveManager.inst.initialSave.gameLevels;
        Global.GetCurrentLevelIndex = level;
        Global.gameLevels[level - 1].dungeonEvent = Global.dungeonEvent = new EventGenerator().dungeonEvent;
        Global.gameLevels[level - 1].players.Add(hero);
    }

    /// <summary>The errors of this job: those of the world map's own reaction to a scene load (point 1, not here) are left out.</summary>
    protected string[] DungeonErrors() => errors.Where(e => !e.Contains("WorldMap.OnLevelWasLoaded")).ToArray();


    /// <summary>The level generated and entered as the game does it: loading screen, roulette, the walk in; input free.</summary>
    protected void EnterDungeon(int level, CharactersEnums hero = CharactersEnums.Warrior)
    {
        NewGameAt(level, hero);
        WalkIn();
    }

    /// <summary>The level of Global.dungeonEvent generated and entered as the game does it: loading screen, roulette, the walk in.</summary>
    protected void WalkIn()
    {
        var transition = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/DungeonTransition")).GetComponent<IDungeonTransition>();
        transition.SetObjective(Global.dungeonEvent.currentCondition.condition);
        var screen = DungeonEventScreen.inst;
        Run(15f, () => screen.gameObject.activeSelf);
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

    /// <summary>The hero has the turn and is free to act: no action running, input not blocked.</summary>
    protected static bool HeroFree() => Global.dungeonController.currentCharacter is Player && Global.player.currentAction == null && !InputBlocker.inst.blockEnable;

    /// <summary>Until the hero's turn has begun (a new turn is prepared once the loop is back at him) and he is free to act.</summary>
    protected void UntilHerosTurn() => Run(20f, () => Global.dungeonController.currentCharacter == Global.player && !Global.dungeonController.oncePerTurn && HeroFree());
}
