/*
 * Keeps the player's potion slots in step with the inventory, matching potions by itemName.
 */
using UnityEngine;

public static class UserInterface {
    public static void SetPlayerExperience() {
    }

    public static void EnableSkills() {
    }

    /// <summary>
    /// A potion whose name is already in any slot is not placed again; otherwise it overwrites slot
    /// potionIndex.
    /// </summary>
    public static void SetPotion(int potionIndex, Potion potion) {
        for(int i = 0; i < Global.player.potions.Length; i++) {
            if(Global.player.potions[i] != null && Global.player.potions[i].itemName == potion.itemName) {
                return;
            }
        }
        Global.player.potions[potionIndex] = potion;
    }

    /// <summary>
    /// Slots 0 and 1 are kept only when some inventory item has the same name, and an unmatched
    /// slot is cleared. A match with a non-empty stack replaces the slot with that inventory
    /// instance. Slots past index 1 are never cleared here.
    /// </summary>
    public static void UpdatePotions() {
        bool heath = false, mana = false;
        for(int j = 0; j < Global.player.inventory.Length; j++) {
            for(int k = 0; k < Global.player.inventory[j].items.Length; k++) {
                for(int i = 0; i < Global.player.potions.Length; i++) {
                    if(Global.player.inventory[j].items[k].item is Potion && 
                        Global.player.potions[i] != null && 
                        Global.player.inventory[j].items[k].item.itemName == Global.player.potions[i].itemName) {
                        if(((Potion)Global.player.inventory[j].items[k].item).itemsInStack > 0) {
                            Global.player.potions[i] = ((Potion)Global.player.inventory[j].items[k].item);
                        }
                        if(i == 0) {
                            heath = true;
                        }
                        if(i == 1) {
                            mana = true;
                        }
                    }
                }
            }
        }
        if(!heath) {
            Global.player.potions[0] = null;
        }
        if(!mana) {
            Global.player.potions[1] = null;
        }
    }
}
