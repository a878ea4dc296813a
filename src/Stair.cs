using UnityEngine;

/// <summary>
/// Class for stairs. Stores entity type and location of given entity.
/// </summary>
public class Stair
{
    public GeometryEnums entity;
    public Vector2 location;


    /// <summary>
    /// Leaves entity at its default value and location at zero.
    /// </summary>
    public Stair() { }

    public Stair(GeometryEnums entity, Vector2 location)
    {
        this.entity = entity;
        this.location = location;
    }
}
