using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* open list: a binary min-heap on PathNode.Cost, so TopNode is always the cheapest node. A
/// grid of heap positions, one cell per map tile, makes FindByPosition and RemoveNode direct
/// lookups. Each tile holds at most one node.
/// </summary>
public class BinaryHeap
{
    private List<PathNode> nodes = new List<PathNode>();
    // Heap index + 1 of the node on each tile; 0 means the tile has no open node.
    private int[,] indexes;

    public BinaryHeap(int mapWidth, int mapHeight)
    {
        indexes = new int[mapWidth, mapHeight];
    }

    public int Count
    {
        get
        {
            return nodes.Count;
        }
    }

    public void AddNode(PathNode node)
    {
        nodes.Add(node);
        SetIndex(nodes.Count - 1);
        MoveUp(nodes.Count - 1);
    }

    /// <summary>
    /// Takes out the open node on the same tile as node; nothing happens if there is none.
    /// </summary>
    public void RemoveNode(PathNode node)
    {
        int index = IndexOf(node.Position);
        if (index < 0)
        {
            return;
        }
        indexes[(int)node.Position.x, (int)node.Position.y] = 0;
        int last = nodes.Count - 1;
        if (index != last)
        {
            nodes[index] = nodes[last];
            SetIndex(index);
        }
        nodes.RemoveAt(last);
        if (index < nodes.Count)
        {
            MoveDown(MoveUp(index));
        }
    }

    /// <summary>
    /// The lowest cost node, left in the heap; null when the heap is empty.
    /// </summary>
    public PathNode TopNode()
    {
        return nodes.Count > 0 ? nodes[0] : null;
    }

    public PathNode FindByPosition(Vector2 position)
    {
        int index = IndexOf(position);
        return index < 0 ? null : nodes[index];
    }

    /// <summary>
    /// Restores the order after the node's cost dropped.
    /// </summary>
    public void ResortNodeUp(PathNode node)
    {
        int index = IndexOf(node.Position);
        if (index >= 0)
        {
            MoveUp(index);
        }
    }

    private int IndexOf(Vector2 position)
    {
        int x = (int)position.x;
        int y = (int)position.y;
        if (x < 0 || y < 0 || x >= indexes.GetLength(0) || y >= indexes.GetLength(1))
        {
            return -1;
        }
        return indexes[x, y] - 1;
    }

    private void SetIndex(int index)
    {
        indexes[(int)nodes[index].Position.x, (int)nodes[index].Position.y] = index + 1;
    }

    private void Swap(int a, int b)
    {
        PathNode temp = nodes[a];
        nodes[a] = nodes[b];
        nodes[b] = temp;
        SetIndex(a);
        SetIndex(b);
    }

    private int MoveUp(int index)
    {
        while (index > 0)
        {
            int parent = (index - 1) / 2;
            if (nodes[parent].Cost <= nodes[index].Cost)
            {
                break;
            }
            Swap(parent, index);
            index = parent;
        }
        return index;
    }

    private void MoveDown(int index)
    {
        while (true)
        {
            int smallest = index;
            int left = index * 2 + 1;
            int right = left + 1;
            if (left < nodes.Count && nodes[left].Cost < nodes[smallest].Cost)
            {
                smallest = left;
            }
            if (right < nodes.Count && nodes[right].Cost < nodes[smallest].Cost)
            {
                smallest = right;
            }
            if (smallest == index)
            {
                return;
            }
            Swap(smallest, index);
            index = smallest;
        }
    }
}
