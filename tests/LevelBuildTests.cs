using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Levels as DungeonBuilder joins the rooms of the room data, entered from the map; a level left by the pause menu.</summary>
public class LevelBuildTests : DungeonTest
{
    /// <summary>The ids of the rooms (corridors too) none of whose floors a walk from the hero's room reaches, step by step over floors (a door's tile is one).</summary>
    static int[] RoomsOutOfReach()
    {
        var rooms = Global.dungeonController.rooms;
        var floors = new HashSet<Vector2>(rooms.SelectMany(r => r.floors.Keys));
        var reached = new HashSet<Vector2>(Global.player.room.floors.Keys);
        for (var next = new Queue<Vector2>(reached); next.Count > 0;)
        {
            var at = next.Dequeue();
            foreach (var to in new[] { at + Vector2.up, at + Vector2.down, at + Vector2.left, at + Vector2.right })
                if (floors.Contains(to) && reached.Add(to)) next.Enqueue(to);
        }
        return rooms.Where(r => !r.floors.Keys.Any(reached.Contains)).Select(r => r.roomID).ToArray();
    }

    [Fact]
    public void EveryRoomOfAGeneratedLevelIsReachedFromTheEntrance()
    {
        // forty levels, each drawn anew (the game seeds its generator from the clock): about one in twenty had rooms cut off
        foreach (int level in Enumerable.Range(2, 44).Where(l => l % 10 != 0))
        {
            if (level > 2) NewStart();
            NewGameAt(level);
            Run(30f, () => Global.dungeonController != null && Global.dungeonController.dungeonIsLoaded);
            Assert.Empty(errors);   // a corridor on the map's edge threw out of the generation, about one level in a hundred
            var cut = RoomsOutOfReach();
            Assert.True(cut.Length == 0, $"level {level}: rooms {string.Join(", ", cut)} out of reach");
        }
    }

    [Fact]
    public void LeavingACrystalLevelByThePauseMenuDisablesTheCrystalsBeforeTheControllerGoes()
    {
        Enter(3, ConditionType.DestroyGemCrystals);
        Assert.NotEmpty(Object.FindObjectsOfType<CrystalHandler>());
        Input.PressKey(KeyCode.Escape);
        Run(0.2f);
        Button(PauseMenu.inst, "ExitToMap").onClick.Invoke();
        Run(0.5f);
        Button(Global.messageBox, "YesButton").onClick.Invoke();
        Run(20f, () => SceneManager.GetActiveScene().name == "Tavern" && !InputBlocker.inst.blockEnable);
        Assert.Equal("Tavern", SceneManager.GetActiveScene().name);
        // as Unity unloads a scene, every object is disabled before any is destroyed: each crystal leaves the controller's
        // turn event in OnDisable while the controller is there (its OnDestroy, run after the controller's, still throws)
        Assert.DoesNotContain(errors, e => e.Contains("OnDisable"));
    }
}
