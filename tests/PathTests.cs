/*
 * Exercises the hero's path search through PathController's static collisionMap, where true marks
 * a blocked cell. Each test replaces that shared map before calling FindPath.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The A* search that moves the hero: Pathfinder over PathController's collision map, with BinaryHeap as its open list.</summary>
public class PathTests : GameTest
{
    /// <summary>
    /// Builds a wall in column x = 4 from y = 0 to 5, leaving row 6 and above open to go around.
    /// </summary>
    static bool[,] MapWithWall()
    {
        var map = new bool[10, 10];
        for (int y = 0; y < 6; y++) map[4, y] = true;
        return map;
    }

    [Fact]
    public void FindsTheShortestWayAroundAWall()
    {
        PathController.collisionMap = MapWithWall();
        List<Vector2> path = PathController.FindPath(new Vector2(2, 2), new Vector2(6, 2));

        Assert.NotNull(path);
        // From (2,2) to (6,2) the way climbs to y = 6 at the wall (4 up), crosses 4 columns and
        // comes back down 4, so 12 steps. The start cell is not in the list.
        Assert.Equal(12, path.Count);
        Assert.Equal(new Vector2(6, 2), path[path.Count - 1]);
        var previous = new Vector2(2, 2);
        foreach (var step in path)
        {
            Assert.False(PathController.collisionMap[(int)step.x, (int)step.y]);
            Assert.Equal(1f, Mathf.Abs(step.x - previous.x) + Mathf.Abs(step.y - previous.y));
            previous = step;
        }
    }

    [Fact]
    public void NoPathToABlockedOrWalledOffCell()
    {
        var map = MapWithWall();
        PathController.collisionMap = map;
        Assert.Null(PathController.FindPath(new Vector2(2, 2), new Vector2(4, 2)));

        // Filling the whole column closes the gap above the wall, so the right half cannot be
        // reached.
        for (int y = 0; y < 10; y++) map[4, y] = true;
        PathController.collisionMap = map;
        Assert.Null(PathController.FindPath(new Vector2(2, 2), new Vector2(6, 2)));
    }
}
