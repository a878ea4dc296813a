/*
 * Packages shared stash state for FullSerializer: the two tab flag arrays are kept by reference,
 * and the item grid is turned into a list of row arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;

[fsObject("1")]
public class SharedStashContainer
{
    [fsProperty("Tab states")]
    public bool[] tabStates;
    [fsProperty("Active states")]
    public bool[] activeTabs;
    [fsProperty("Saved items")]
    public List<BaseItem[]> savedItems;

    public SharedStashContainer(
        bool[] tabStates,
        bool[] activeTabs,
        BaseItem[,] savedItems
    ) {
        this.tabStates = tabStates;
        this.activeTabs = activeTabs;

        this.savedItems = new List<BaseItem[]>();
        // A 3x4 grid becomes three new four-slot arrays, so later replacing slots in the source
        // grid leaves this copy unchanged.
        for (int i = 0; i < savedItems.GetLength(0); ++i) {
            this.savedItems.Add(new BaseItem[savedItems.GetLength(1)]);
            for (int j = 0; j < savedItems.GetLength(1); ++j) {
                this.savedItems[i][j] = savedItems[i, j];
            }
        }
    }
}
