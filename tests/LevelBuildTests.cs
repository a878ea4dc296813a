using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Levels as DungeonBuilder joins the rooms of the room data, entered from the map.</summary>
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
            var cut = RoomsOutOfReach();
            Assert.True(cut.Length == 0, $"level {level}: rooms {string.Join(", ", cut)} out of reach");
        }
    }
}
