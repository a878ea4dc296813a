using UnityEngine;

/// <summary>
/// Links a scene object (a floor tile, a prop, a door) back to the entity it shows and the room it
/// belongs to. On a floor tile, entityAbove is whatever stands on it, kept up to date by the
/// character and prop triggers; null means the tile is free.
/// </summary>
public class EntityId : MonoBehaviour
{
    public BaseEntity entity;
    public BaseEntity entityAbove;
    public Room room;
    public EntityState state;
}
