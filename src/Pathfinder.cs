/*
 * A* search over a grid of bools where true marks a blocked tile, moving only orthogonally at cost
 * 10 per step with a Manhattan heuristic on the same scale. FindPath gives up at once if
 * PathController's collision map reports the start or end as occupied. Otherwise it expands nodes
 * taken from a BinaryHeap open list into a closed dictionary keyed by position, re-parenting open
 * nodes when a cheaper route appears. It returns null when the open list empties or the
 * closed-node cap is passed, and otherwise follows parent links back from the end to build the
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pathfinder
{
    private bool[,] tiles;
    /// <summary>
    /// Once the closed dictionary holds more than this many nodes (513 or more), the search stops
    /// and returns null, which bounds the work spent on far or unreachable targets.
    /// </summary>
    private int Max_ClosedNodes = 512;

    public Pathfinder(bool[,] nodes)
    {
        this.tiles = nodes;
    }

    /// <summary>
    /// Recherche un chemin d’un point A à un point B
    /// </summary>
    /// <param name="start">Point du départ</param>
    /// <param name="end">Point d’Arrivé</param>
    /// <returns>Chemin à suivre, ou null si inexistant</returns>
    public List<Vector2> FindPath(Vector2 start, Vector2 end)
    {

        if (PathController.GetColisionMapState(start, 1) 
            || PathController.GetColisionMapState(end, 1))
        {
            return null;
        }
        // The first dimension is x and the second is y, matching tiles[x, y].
        int mapWidth = tiles.GetLength(0);
        int mapHeight = tiles.GetLength(1);

        //Liste des noeuds ouverts
        BinaryHeap openList = new BinaryHeap(mapWidth, mapHeight);

        //Liste des noeuds fermés
        Dictionary<Vector2, PathNode> closedList = new Dictionary<Vector2, PathNode>();

        //Point courant tout juste visité. Le point de départ au debut de la boucle
        PathNode current = new PathNode(start, null, 0, 0);
        openList.AddNode(current);
        
        int startX, startY, endX, endY;
        int newCost;
        int tempH;
        Vector2 tempV = new Vector2();


        do
        {
            // The 3x3 neighbourhood is clamped to the map; for example, current at (0,3) gives x
            // from 0 to 1.
            startX = Mathf.Max((int)current.Position.x - 1, 0);
            startY = Mathf.Max((int)current.Position.y - 1, 0);
            endX = Mathf.Min((int)current.Position.x + 1, mapWidth - 1);
            endY = Mathf.Min((int)current.Position.y + 1, mapHeight - 1);

            for (int x = startX; x <= endX; ++x)
            {
                for (int y = startY; y <= endY; ++y)
                {
                    //Ne pas prendre en compte le point courant
                    if (x == current.Position.x && y == current.Position.y)
                        continue;
                    //S’il n’y a pas de chemin, on peut pas passer, sauter à l’autre
                    if (tiles[x, y] == true)
                        continue;

                    newCost = current.G;

                    //Les coins du voisinage sont ignorés
                    if ( x != (int)current.Position.x - 1 || y != (int)current.Position.y - 1)
                        if (x != (int)current.Position.x + 1 || y != (int)current.Position.y - 1)
                            if (x != (int)current.Position.x - 1 || y != (int)current.Position.y + 1)
                                if (x != (int)current.Position.x + 1 || y != (int)current.Position.y + 1)
                                {
                                    // Only the four orthogonal neighbours reach this point,
                                    // because the nested tests reject each diagonal corner.
                                    newCost = current.G + 10;

                                    tempV.x = x;
                                    tempV.y = y;

                                    tempH = ManhattanHeuristic(tempV, end);

                                    // The continue skips to the next y, so closed nodes are never
                                    // reopened.
                                    if (closedList.ContainsKey(tempV))
                                        continue;

                                    PathNode n = openList.FindByPosition(tempV);
                                    if (n == null)
                                    {
                                        openList.AddNode(new PathNode(tempV, current, newCost, tempH));
                                    }
                                    else if (n.G > newCost)
                                    {
                                        // An open node reached more cheaply, say G 40 against
                                        // newCost 30, takes current as its parent; its lowered
                                        // cost then needs ResortNodeUp to restore heap order.
                                        n.Parent = current;
                                        n.G = newCost;
                                        n.Cost = newCost + tempH;
                                        openList.ResortNodeUp(n);
                                    }
                                }
                }
            }

            // On the first pass this removes the start node added above.
            openList.RemoveNode(current);
            closedList.Add(current.Position, current);

            if (openList.Count == 0) //s’il n’y a plus d’éléments ouverts, on return null 
                return null;

            current = openList.TopNode();

            // The loop stops when the end node reaches the top of the heap, before that node is
            // expanded.
            if (current.Position.Equals(end))
                break;

            if (closedList.Count > Max_ClosedNodes)
                return null;
        } while (true);


        List<Vector2> path = new List<Vector2>();

        // The start node has no parent, so it is left out while the end is kept; from (0,0) to
        // (2,0) the path is (1,0), (2,0).
        for (; current.Parent != null; current = current.Parent)
        {
            path.Insert(0, current.Position);
        }

        return path;
    }

    /// <summary>
    /// For example, (1,2) to (4,0) gives 10 * (3 + 2) = 50.
    /// </summary>
    private int ManhattanHeuristic(Vector2 current, Vector2 end)
    {
        //c’est pas une diagonale
        return 10 * ((Mathf.Abs((int)current.x - (int)end.x)) + (Mathf.Abs((int)current.y - (int)end.y)));
    }

    /// <summary>
    /// Linear scan using Vector2 equality; returns null when no node has that position.
    /// </summary>
    private PathNode FindNodeInList(Vector2 position, List<PathNode> nodes)
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].Position == position)
            {
                return nodes[i];
            }
        }
        return null;
    }
}
