/*
 * Text alignment values Left, Center and Right, numbered 0 to 2; Left is the default.
 */
using UnityEngine;


public enum TTextAlignment
{
    Left        = 0,
    Center      = 1,
    Right       = 2
}
