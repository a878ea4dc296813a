/*
 * Fill modes: one color, three gradient layouts, or a projected or stretched texture.
 */
using UnityEngine;

public enum TFillMode
{
    SingleColor,
    VerticalGradient,
    HorizontalGradient,
    QuadGradient,
    ProjectedTexture,
    StretchedTexture
}
