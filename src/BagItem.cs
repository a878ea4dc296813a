/*
 * Wraps one serialized item so a bag slot can exist while its item is null.
 */
using UnityEngine;
using FullSerializer;

[fsObject("1")]
public class BagItem
{
    [fsProperty("item")]
    public BaseItem item;
}
