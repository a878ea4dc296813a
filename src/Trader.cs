/*
 * Holds the trader's stock, gold and refresh price, and fills the stock with random items.
 * RandomizeTraderItems rebuilds five bags, draws a pool of generated items and places a random
 * number of them in the leading slots of each bag. UpdateStackableItems then merges consumable
 * stacks that share a name. The inventory and the item pool are serialized with FullSerializer
 * under the given names.
 */
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;

public class Trader
{
    [fsProperty("Inventory")]
    public List<Bag> inventory = new List<Bag>();
    [fsProperty("Inventory items")]
    private List<BaseItem> randomItems = new List<BaseItem>();

    private int bagCount = 1;
    /// <summary>
    /// Starting gold; buying and selling in the trade window change it directly.
    /// </summary>
    public int goldCount = 10000;

    /// <summary>
    /// Recomputed on each randomize as player level times 100, e.g. level 3 gives 300.
    /// </summary>
    public int refreshCost = 100;

    public Trader()
    {
        this.RandomizeTraderItems();
    }

    public void RandomizeTraderItems()
    {
        // Before game levels exist nothing is generated, so constructing a Trader early leaves its
        // inventory empty.
        if(Global.gameLevels == null)
            return;
        bagCount = 5;
        // A list with the wrong number of bags is replaced entirely, then topped up to five.
        if(inventory.Count != bagCount)
            inventory = new List<Bag>();
        while(inventory.Count < bagCount)
            inventory.Add(new Bag());
        refreshCost = Global.player.level * 100;
        GenerateRandomItems();
        int tmpRandom;
        // Every slot gets a fresh BagItem, so the previous stock is discarded.
        for(int i = 0; i < inventory.Count; i++)
        {
            for(int j = 0; j < inventory[i].items.Length; j++)
            {
                inventory[i].items[j] = new BagItem();
            }
        }
        for(int i = 0; i < inventory.Count; i++)
        {
            // Fills slots from index 0 upward; the random bound is drawn anew on each pass and
            // depends on the bag's slot count, and each chosen item is removed from the pool so no
            // item is placed twice.
            for(int j = 0; j < Random.Range(inventory[i].items.Length - 10, inventory[i].items.Length - 7); j++)
            {
                tmpRandom = Random.Range(0, randomItems.Count);
                inventory[i].items[j].item = randomItems[tmpRandom];
                randomItems.RemoveAt(tmpRandom);
            }
        }
        this.UpdateStackableItems(true);
    }

    private void GenerateRandomItems()
    {
        randomItems.Clear();
        Global.itemGenerator.GenerateWeapon(ItemType.empty, ItemMaterialType.None, 0, -1);
        // Fifteen rounds of ten generator calls each give a pool of 150 items, with potions and
        // food generated twice per round.
        for(int j = 0; j < 15; j++)
        {
            randomItems.Add(Global.itemGenerator.GenerateWeapon(ItemType.empty, ItemMaterialType.None, 0, -1));
            randomItems.Add(Global.itemGenerator.GenerateArmor(0, 0, ItemMaterialType.None));
            randomItems.Add(Global.itemGenerator.GenerateRing(0, 0, ItemMaterialType.None));
            randomItems.Add(Global.itemGenerator.GenerateConsumableGem(Global.itemGenerator.GetConsumableElements, 0, 0));
            randomItems.Add(Global.itemGenerator.GeneratePotion(BuffEffectType.None, 0, 0));
            randomItems.Add(Global.itemGenerator.GeneratePotion(BuffEffectType.None, 0, 0));
            randomItems.Add(Global.itemGenerator.GenerateFood(BuffEffectType.None, 0, 0));
            randomItems.Add(Global.itemGenerator.GenerateFood(BuffEffectType.None, 0, 0));
            randomItems.Add(Global.itemGenerator.GenerateShield(0, 0, ItemMaterialType.None));
            randomItems.Add(Global.itemGenerator.GenerateHemlet(0, 0, ItemMaterialType.None));
        }
    }

    /// <summary>
    /// Gathers every consumable with its bag and slot, then merges later stacks with the same
    /// itemName into earlier ones, up to maxStack. Merging into a stack starts and continues only
    /// while it holds fewer than 5. For example, with maxStack 10, stacks of 4 and 3 become 7 and
    /// 0, and stacks of 4 and 8 become 10 and 2. An emptied stack leaves its slot null, or, after
    /// randomizing, the slot gets a new item from GenerateWeapon.
    /// </summary>
    public void UpdateStackableItems(bool isRandomized)
    {
        List<ConsumableItem> _items = new List<ConsumableItem>();
        List<int> _cols = new List<int>();
        List<int> _rows = new List<int>();
        for(int i = 0; i < this.inventory.Count; i++)
        {
            for(int j = 0; j < this.inventory[i].items.Length; j++)
            {
                if(this.inventory[i].items[j].item != null)
                {
                    if(this.inventory[i].items[j].item.GetType().IsSubclassOf(typeof(ConsumableItem)))
                    {
                        _items.Add((ConsumableItem)this.inventory[i].items[j].item);
                        _cols.Add(i);
                        _rows.Add(j);
                    }
                }
            }
        }
        for(int i = 0; i < _items.Count - 1; i++)
        {
            if(_items[i] != null && _items[i].itemsInStack < 5)
            {
                for(int j = i + 1; j < _items.Count; j++)
                {
                    if(_items[j] != null && _items[i].itemsInStack < 5)
                    {
                        if(_items[i].itemName == _items[j].itemName)
                        {
                            int firstItem = _items[i].itemsInStack;
                            int secondItem = _items[j].itemsInStack;
                            if(firstItem + secondItem > _items[i].maxStack)
                            {
                                _items[i].itemsInStack = _items[i].maxStack;
                                _items[j].itemsInStack = firstItem + secondItem - _items[i].maxStack;
                            }
                            else
                            {
                                _items[i].itemsInStack = firstItem + secondItem;
                                _items[j].itemsInStack = 0;
                            }
                            if(_items[j].itemsInStack == 0)
                            {
                                _items[j] = null;
                                if(isRandomized)
                                {
                                    this.inventory[_cols[j]].items[_rows[j]].item = Global.itemGenerator.GenerateWeapon(ItemType.empty, ItemMaterialType.None, 0, -1);
                                }
                                else
                                {
                                    this.inventory[_cols[j]].items[_rows[j]].item = null;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
