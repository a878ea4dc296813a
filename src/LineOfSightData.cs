/*
 * Bundles the characters, obstacles and floor entities found along a line of sight. distance is
 * set to the floor count once, at construction, and does not track later changes to the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineOfSightData
{
    public List<Character> characters;
    public int distance;
    public List<BaseEntity> obstacles;
    public List<BaseEntity> floor;
    
    public LineOfSightData(List<Character> characters, List<BaseEntity> obstacles, List<BaseEntity> floor)
    {
        this.characters = characters;
        this.distance = floor.Count;
        this.obstacles = obstacles;
        this.floor = floor;
    }
}
