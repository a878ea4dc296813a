/*
 * Keeps a serialized 24-slot bag, each slot filled at construction with an empty BagItem, and
 * gathers the items of one runtime type from it.
 */
using UnityEngine;
using FullSerializer;
using System.Collections.Generic;
using UnityEngine.UI;

[fsObject("1")]
public class Bag
{
    [fsProperty("items")]
    public BagItem[] items = new BagItem[24];

    public Bag()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = new BagItem();
        }
    }

    public List<BaseItem> GetAllItemsOfType<T>()
    {
        var returnList = new List<BaseItem>();
        for (int i = 0; i < items.Length; i++)
        {
            // Empty slots hold a null item, which fails the type test and is skipped.
            if (items[i] != null && items[i].item is T)
            {
                returnList.Add(items[i].item);
            }
        }
        return returnList;
    }
}
