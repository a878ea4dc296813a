using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Struct that defines light range for a light source for geometry and props.
/// </summary>
public struct LightSource
{
    public GeometryEnums geometryEnum;
    public Vector2 arrayCoordinates;
    /// <summary>
    /// Row and column ranges bound the tiles this source lights.
    /// </summary>
    public ValueRange rowRange;
    public ValueRange colRange;

    public LightSource(GeometryEnums geometryEnum, Vector2 arrayCoordinates, ValueRange rowRange, ValueRange colRange)
    {
        this.geometryEnum = geometryEnum;
        this.arrayCoordinates = arrayCoordinates;
        this.rowRange = rowRange;
        this.colRange = colRange;
    }
}

/// <summary>
/// Struct that defines data that composes one layer for level generation. First you allow on how many tiles we are able to put these entities
/// , then you add these entities.
/// </summary>
public struct EntityDataLayer
{
    public ValueRange propCount;
    public List<Props> propEnum;
    public EntityData[] entities;

    public EntityDataLayer(ValueRange propCount, Props[] propEnum, EntityData[] entities)
    {
        this.propCount = propCount;
        // Copies the array into a new list, so later list edits leave the caller's array alone; a
        // null array throws ArgumentNullException.
        this.propEnum = new List<Props>(propEnum);
        // Unlike propEnum, the caller's array is kept by reference.
        this.entities = entities;
    }
}

/// <summary>
/// Struct that defines data that composes one entity for level generation.
/// </summary>
public struct EntityData
{
    public Props geometryEnum;
    public Vector2 arrayCoordinates;

    /// <summary>
    /// Omitting position leaves arrayCoordinates at Vector2.zero.
    /// </summary>
    public EntityData(Props geometryEnum, Vector2 position = default(Vector2))
    {
        this.geometryEnum = geometryEnum;
        this.arrayCoordinates = position;
    }
}
