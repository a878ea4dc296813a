/*
 * Describes one placeable prop: its kind, drop chance, level range, height-by-width footprint and
 * rotatability, which is forced off for single-cell props.
 */
using HighlightingSystem;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public struct PropData
{
    public Props propEnum;
    public int dropChance;
    public ValueRange levelRange;
    public int height;
    public int width;
    public bool isRotatable;

    public PropData(Props propEnum, int dropChance, ValueRange levelRange, bool isRotatable, int height, int width)
    {
        this.propEnum = propEnum;
        this.dropChance = dropChance;
        this.levelRange = levelRange;
        this.height = height;
        this.width = width;
        // Any other footprint product keeps the passed flag, e.g. 2x1 or 1x2.
        this.isRotatable = ((width * height == 1) ? false : isRotatable); //zabezpieczenie aby chest 1x1 sie nie obracal
    }
}
