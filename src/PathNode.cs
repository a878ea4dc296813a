/*
 * Search node for pathfinding: Position is its grid cell, Parent links back toward the start, G
 * holds the cost so far and Cost is G plus the h passed in. Equality depends only on Position;
 * CompareTo returns 1 for a node at the same Position and 0 otherwise.
 */
using System;
using UnityEngine;

public class PathNode : IComparable
{
    public Vector2 Position;

    public PathNode Parent;

    public int G;

    public int Cost;

    /// <summary>
    /// Example: g 2 and h 5 give Cost 7.
    /// </summary>
    public PathNode(Vector2 pos, PathNode parent, int g, int h)
    {
        this.Position = pos;
        this.Parent = parent;
        this.G = g;
        this.Cost = g + h;
    }

    public int CompareTo(object obj)
    {
        if (obj == null || !(obj is PathNode))
        {
            return 0;
        }
        if ((obj as PathNode).Position == this.Position)
        {
            return 1;
        }
        return 0;
    }

    public override bool Equals(object obj)
    {
        object obj1 = obj;
        if (obj1 == null || !(obj1 is PathNode))
        {
            return false;
        }
        return (obj1 as PathNode).Position == this.Position;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
