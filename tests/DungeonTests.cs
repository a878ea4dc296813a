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
    public void TheFirstLevelsPlaceASkillShrineAndASpikeTrap()
    {
        System.Func<InteractableEntityType, bool> placed = type => Global.dungeonController.rooms.SelectMany(r => r.interactableEntities).Any(e => e.entityType == type);
        for (int tries = 0; tries < 10; tries++)   // a level of the first band, drawn again while chance has left one out
        {
            if (tries > 0) NewStart();
            NewGameAt(2);
            Run(20f, () => Global.dungeonController != null && Global.dungeonController.dungeonIsLoaded);
            if (placed(InteractableEntityType.SkillShrine) && placed(InteractableEntityType.SpikeTrap)) break;
        }
        Assert.True(placed(InteractableEntityType.SkillShrine) && placed(InteractableEntityType.SpikeTrap));
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ALevelOfTheSnowBandGeneratesToo()
    {
        NewGameAt(11);
        Run(20f, () => Global.dungeonController != null && Global.dungeonController.dungeonIsLoaded);

        AssertGenerated();
        Assert.All(Global.dungeonController.characters.OfType<Monster>(), m => Assert.Equal(CharactersEnums.Wolf, m.type));
        Assert.Contains(Global.dungeonController.rooms.SelectMany(r => r.interactableEntities), e => e.gameObject.GetComponentsInChildren<Transform>(true).Any(t => t.name.StartsWith("SnowDoor")));
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void FromTheMapTheHeroWalksInADoorRevealsAMonsterAndTheTurnsGoRound()
    {
        NewGameAt(2);
        var screen = DungeonEventScreen.inst;
        Run(25f, () => screen.gameObject.activeSelf);
        // the first room is revealed, the hero has dropped in and his PlayerEnterExitScript opened the roulette
        Assert.True(Global.dungeonController.dungeonIsLoaded);
        Assert.True(Global.player.room.roomRevealed);
        Assert.False(Global.player.enteredDungeon);
        Run(6f);   // the wheel stops, the buff is given, the button reads Continue
        var button = screen.GetComponentInChildren<Button>();
        Assert.Equal("CONTINUE", button.GetComponentInChildren<Text>().text);
        button.onClick.Invoke();
        Assert.False(screen.gameObject.activeSelf);
        Run(10f, () => Global.player.enteredDungeon && !InputBlocker.inst.blockEnable);
        Assert.True(Global.player.enteredDungeon);
        Assert.Empty(DungeonErrors());

        // the doors to rooms not yet revealed are clicked, one by one, until a monster is revealed (a level drawn with none
        // behind its doors, as now and then, is drawn again); the hero walks up to it and combat begins
        var monster = RevealAMonster();
        for (int tries = 0; monster == null && tries < 4; tries++)
        {
            NewStart();
            EnterDungeon(2);
            monster = RevealAMonster();
        }
        var hero = Global.player;
        for (int i = 0; i < 3 && !hero.inCombat; i++)   // the floor nearest the monster clicked: the hero walks up to it
        {
            Click(monster.room.floors.OrderBy(f => Vector2.Distance(f.Key, monster.location)).First(f => !PathController.GetColisionMapState(f.Key)).Value.gameObject.GetComponentInChildren<FloorScript>().gameObject);
            Run(10f, () => hero.inCombat);
        }
        Assert.True(hero.inCombat);
        Assert.Contains(Global.dungeonController.characters.OfType<Monster>(), m => m.isRevealed && m.inCombat);
        // the End Turn button, then Space, end his turn; the monsters take theirs and the turn comes back to him
        foreach (var end in new System.Action[] { ActionBar.inst.endTurnButton.onClick.Invoke, () => Input.PressKey(KeyCode.Space) })
        {
            UntilHerosTurn();
            int turn = Global.turnCounter;
            end();
            Run(0.1f);
            UntilHerosTurn();
            Assert.Equal(turn + 1, Global.turnCounter);
        }
        Assert.Empty(DungeonErrors());
    }
}
