using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level of the world map: the dungeon is generated from the Rooms data (DungeonBuilder), entered through the loading
/// screen ObjectiveScreen instantiates (DungeonTransition), the event roulette, the walk in and the turn loop.
/// </summary>
public class DungeonTests : DungeonTest
{
    static int RoomCount(RoomType type) => Global.dungeonController.rooms.Count(r => r.roomType == type);

    void AssertGenerated()
    {
        var controller = Global.dungeonController;
        Assert.InRange(RoomCount(RoomType.Room), 9, 13);
        Assert.True(RoomCount(RoomType.Coridor) > 0);
        // the collision map is filled: walls block, the hero's tile is his
        var map = PathController.collisionMap;
        Assert.Equal(55, map.GetLength(0));
        Assert.Contains(controller.rooms.SelectMany(r => r.noninteractableEnties), t => t.type == NonInteractableEntityType.Wall && map[(int)t.location.x, (int)t.location.y]);
        // monsters of the level's range are placed, the hero stands in the entrance room
        var monsters = controller.characters.OfType<Monster>().ToList();
        Assert.NotEmpty(monsters);
        Assert.All(monsters, m => Assert.True(m.levelRange[0].minValue <= Global.GetCurrentLevelIndex && Global.GetCurrentLevelIndex <= m.levelRange[0].maxValue));
        Assert.Same(Global.player, controller.characters[0]);
        Assert.Contains(Global.player, Global.player.room.characters);
        Assert.Contains(Global.player.room.interactableEntities, e => e.entityType == InteractableEntityType.FakeDoor);
        Assert.NotNull(SaveManager.inst.initialSave.dungeonData.dungeonMap);
    }

    [Fact]
    public void LevelOneTheTutorialsGeneratesFromItsRoomsWithTheHeroAndTheTraderInHisCell()
    {
        NewGameAt(1);
        EngineLoop.LoadSceneNow("DungeonScene");
        Run(0.1f);

        Assert.Equal(ConditionType.Tutorial, Global.dungeonEvent.currentCondition.conditionType);
        Assert.Equal(3, RoomCount(RoomType.Room));   // its entrance, the prison and the exit
        Assert.Contains(Global.player.room.interactableEntities, e => e.entityType == InteractableEntityType.FakeDoor);
        var trader = Global.dungeonController.characters.Single(c => c.type == CharactersEnums.Trader);
        Assert.Contains(CharacterStatus.Captured, trader.characterStatus);
        Assert.Contains(trader.room.interactableEntities, e => e.entityType == InteractableEntityType.PrisonDoor);
        Assert.Equal(0, Global.player.overallEnemiesCount);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ALevelOfTheSnowBandGeneratesToo()
    {
        NewGameAt(11);
        EngineLoop.LoadSceneNow("DungeonScene");
        Run(0.1f);

        AssertGenerated();
        Assert.All(Global.dungeonController.characters.OfType<Monster>(), m => Assert.Equal(CharactersEnums.Wolf, m.type));
        Assert.Contains(Global.dungeonController.rooms.SelectMany(r => r.interactableEntities), e => e.gameObject.GetComponentsInChildren<Transform>(true).Any(t => t.name.StartsWith("SnowDoor")));
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void TheHeroEntersThroughTheRouletteAndTheTurnLoopRuns()
    {
        NewGameAt(2);
        // as ObjectiveScreen.LoadLevel: the loading screen loads the DungeonScene and sets it up when the old scene goes
        var transition = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/DungeonTransition")).GetComponent<IDungeonTransition>();
        transition.SetObjective(Global.dungeonEvent.currentCondition.condition);

        var screen = DungeonEventScreen.inst;
        Run(15f, () => screen.gameObject.activeSelf);
        // the first room is revealed, the hero has dropped in and his PlayerEnterExitScript opened the roulette
        Assert.True(Global.dungeonController.dungeonIsLoaded);
        Assert.True(Global.player.room.roomRevealed);
        Assert.True(screen.gameObject.activeSelf);
        Assert.False(Global.player.enteredDungeon);
        var start = Global.player.location;

        Run(6f);   // the wheel stops, the buff is given, the button reads Continue
        var button = screen.GetComponentInChildren<Button>();
        Assert.Equal("CONTINUE", button.GetComponentInChildren<Text>().text);
        button.onClick.Invoke();
        Assert.False(screen.gameObject.activeSelf);

        Run(10f, () => Global.player.enteredDungeon && !InputBlocker.inst.blockEnable);
        // the hero walked down the stairs through the door, which closed behind him; input is free
        Assert.True(Global.player.enteredDungeon);
        Assert.False(InputBlocker.inst.blockEnable);
        Assert.NotEqual(start, Global.player.location);
        Assert.Contains(Global.player.room.floors.Keys, l => l == Global.player.location);
        var door = (SimpleDoor)Global.player.room.interactableEntities.First(e => e.entityType == InteractableEntityType.FakeDoor);
        Assert.True(PathController.GetColisionMapState(door.location));

        int turn = Global.turnCounter;
        Run(1f);
        Assert.True(Global.turnCounter > turn);
        Assert.Empty(DungeonErrors());
    }
}
