/*
 * Turns a consumable item into a usable skill. Potions and food restore health or mana, scaled by
 * the user's maximum. Stat consumables give a buff to strength, agility, intellect or endurance,
 * replacing any earlier one. The skill and the item point at each other through consumeSkill. Each
 * use queues a ConsumableUseAction at the front of the character's action list and takes one item
 * off the stack. When the stack runs out, the skill moves to another matching stack in the first
 * inventory container, or unlinks from the item.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class ConsumeSkill : BaseSkill
{
    public ConsumeSkill(ConsumableItem item)
    {
        name = item.itemName;
        consumableItem = item;
        // Back-link from the item, so the item can reach this skill; it is moved or cleared when
        // the stack runs out.
        consumableItem.consumeSkill = this;
		// The item's starting cooldown applies only when the player is already in combat; outside
		// combat the skill is ready at once.
		if (Global.player.inCombat)
		{
			initialCooldown = item.initialCooldown;
		}
		else
		{
			initialCooldown = 0;
		}
		skillTypes = new List<SkillType> { SkillType.DefensiveSingleTarget, SkillType.SelfTarget };
	}

    public override bool CheckSkillValidation(Character source, BaseEntity target)
    {
        // The base checks must pass first. After that the skill is valid only for a health or mana
        // item while that resource is below its maximum. Stat items and a null item are rejected
        // here.
        bool result = base.CheckSkillValidation(source, target);

        if(!result)
        {
            return false;
        }

        if (consumableItem != null && ((consumableItem.consumableType == BuffEffectType.Mana && source.mana.current != source.mana.max) || (consumableItem.consumableType == BuffEffectType.Health && source.health.current != source.health.max)))
		{
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void CreateAction(Character source, BaseEntity target = null)
    {
		// The cooldown is refreshed on every use: the item value in combat, zero for potions
		// outside combat.
		if (source.inCombat)
		{
			initialCooldown = consumableItem.initialCooldown;
		}
		else if (consumableItem is Potion)
		{
			initialCooldown = 0;

			if (consumableItem.consumableType == BuffEffectType.Health && Global.player.inCombat)
			{
				// Potion button 0 is the health potion and button 1 is the mana potion, matching
				// the potions array index used below.
				ActionBar.inst.potionButtons[0].buttonState = ButtonState.MouseOver;
			}
			else if (consumableItem.consumableType == BuffEffectType.Mana && Global.player.inCombat)
			{
				ActionBar.inst.potionButtons[1].buttonState = ButtonState.MouseOver;
			}
		}
		// The restore branch needs a non-empty stack, no running cooldown, and the matching
		// resource below 100 percent.
		if (consumableItem.itemsInStack > 0 && currentCooldown == 0)
        {
            if ((consumableItem.consumableType == BuffEffectType.Health && source.health.GetPercent() < 100) || (consumableItem.consumableType == BuffEffectType.Mana && source.mana.GetPercent() < 100))
            {
				for (int j = 0; j < consumableItem.effects.Count; j++)
				{
					if (consumableItem.effects[j].type == BuffEffectType.Health)
					{
						if (consumableItem is Potion)
						{
							// Potion amounts scale with the user's maximum, truncated to an int:
							// modifier 0.3 with max health 200 and consumableReduce 1 gives 60.
							// Non-potion items keep their stored effectValue.
							consumableItem.effects[j].effectValue = (int)(consumableItem.effects[j].modifier * (float)source.health.max * Global.player.consumableReduce);
						}

					}
					else if (consumableItem.effects[j].type == BuffEffectType.Mana)
					{
						if (consumableItem is Potion)
						{
							consumableItem.effects[j].effectValue = (int)(consumableItem.effects[j].modifier * (float)source.mana.max * Global.player.consumableReduce);
						}
					}
				}

				// Index 0 puts the use ahead of any actions already queued for the character.
				source.InsertAction(0, new ConsumableUseAction(source, consumableItem.effects, new object[] { consumableItem }));

				consumableItem.itemsInStack--;

                // An empty stack leaves the inventory, and the skill looks in the first inventory
                // container for another stack that matches (Same for potions, Equals for food). If
                // it finds one, it rebinds to that stack and, for potions, also stores it in the
                // player's potion slot.
                if (consumableItem.itemsInStack == 0)
                {
                    sourceCharacter.RemoveItemFromInventory(consumableItem);

					if(consumableItem is Potion && Global.player.CheckPotionInInventory(consumableItem))
					{
						for (int j = 0; j < Global.player.inventory[0].items.Length; j++)
						{
							if (((Potion)consumableItem).Same(Global.player.inventory[0].items[j].item))
							{
									consumableItem = (consumableItem is Potion ? (Global.player.potions[(consumableItem.consumableType == BuffEffectType.Health ? 0 : 1)] = Global.player.inventory[0].items[j].item as Potion) : Global.player.inventory[0].items[j].item as ConsumableItem);
								consumableItem.consumeSkill = this;
								if(consumableItem is Potion && currentCooldown == 0)
								{
									StartCooldown(source);
								}
								break;
							}
						}
					}
					else if (consumableItem is Food && Global.player.CheckItemInInventory(consumableItem))
					{
						for (int j = 0; j < Global.player.inventory[0].items.Length; j++)
						{
							if (consumableItem.Equals(Global.player.inventory[0].items[j].item))
							{
								consumableItem = (consumableItem is Potion ? (Global.player.potions[(consumableItem.consumableType == BuffEffectType.Health ? 0 : 1)] = Global.player.inventory[0].items[j].item as Potion) : Global.player.inventory[0].items[j].item as ConsumableItem);
								consumableItem.consumeSkill = this;
								if (consumableItem is Potion && currentCooldown == 0)
								{
									StartCooldown(source);
								}
								break;
							}
						}
					}
                    else
                    {
                        // No replacement stack was found, so the item and the skill unlink from
                        // each other.
                        consumableItem.consumeSkill = null;
                        consumableItem = null;
                    }
                }
				else if(currentCooldown == 0)
				{
					StartCooldown(source);
				}

                Inventory.inst.UpdateInventory(false, false, true);
				ActionBar.inst.PotionUpdate();
				// Returning here keeps the stat-buff branch below from also running on the same
				// call.
				return;
			}
        }

        // Stat consumables skip the "below maximum" check and always apply when there are items in
        // the stack and no cooldown is running.
        if (consumableItem != null && consumableItem.itemsInStack > 0 && currentCooldown == 0 && (consumableItem.consumableType == BuffEffectType.Intellect || consumableItem.consumableType == BuffEffectType.Endurance || consumableItem.consumableType == BuffEffectType.Agility || consumableItem.consumableType == BuffEffectType.Strength))
        {
            for (int i = 0; i < source.buffs.Count; i++)
            {
                // Only the first buff whose name contains "Potion of" is removed, with
                // OnEffectRemove called first, so the new stat buff replaces it rather than
                // stacking with it.
                if (source.buffs[i].skillName.Contains("Potion of"))
                {
                    source.buffs[i].OnEffectRemove(source);
                    source.buffs.RemoveAt(i);
                    break;
                }
            }

			for (int j = 0; j < consumableItem.effects.Count; j++)
			{
				if (consumableItem.effects[j].type == BuffEffectType.Strength)
				{
					// The buff scales with the current stat value, truncated to an int.
					consumableItem.effects[j].effectValue = (int)(consumableItem.effects[j].modifier * source.strength.current);
				}
				else if (consumableItem.effects[j].type == BuffEffectType.Agility)
				{
					consumableItem.effects[j].effectValue = (int)(consumableItem.effects[j].modifier * source.agility.current);
				}
				else if (consumableItem.effects[j].type == BuffEffectType.Intellect)
				{
					consumableItem.effects[j].effectValue = (int)(consumableItem.effects[j].modifier * source.intellect.current);
				}
				else if (consumableItem.effects[j].type == BuffEffectType.Endurance)
				{
					consumableItem.effects[j].effectValue = (int)(consumableItem.effects[j].modifier * source.endurance.current);
				}
				if(consumableItem.effects[j].type == BuffEffectType.Strength || consumableItem.effects[j].type == BuffEffectType.Agility || consumableItem.effects[j].type == BuffEffectType.Intellect || consumableItem.effects[j].type == BuffEffectType.Endurance)
				{
					// Truncation can give zero, which is raised to 1: modifier 0.05 with strength
					// 15 gives 0.75, truncated to 0, raised to 1.
					if(consumableItem.effects[j].effectValue == 0)
					{
						consumableItem.effects[j].effectValue = 1;
					}
				}
			}

			source.InsertAction(0, new ConsumableUseAction(source, consumableItem.effects, new object[] { consumableItem }));

            consumableItem.itemsInStack--;

            if (consumableItem.itemsInStack == 0)
            {
                sourceCharacter.RemoveItemFromInventory(consumableItem);


				// Replacement stacks here are matched with Equals only, and the potion slots are
				// not updated.
				if (Global.player.CheckItemInInventory(consumableItem))
				{
					for (int j = 0; j < Global.player.inventory[0].items.Length; j++)
					{
						if (consumableItem.Equals(Global.player.inventory[0].items[j].item))
						{
							consumableItem = Global.player.inventory[0].items[j].item as ConsumableItem;
							consumableItem.consumeSkill = this;
							if (consumableItem is Potion && currentCooldown == 0)
							{
								StartCooldown(source);
							}
							break;
						}
					}
				}
				else
				{
					consumableItem.consumeSkill = null;
					consumableItem = null;
				}
			}
			else if (currentCooldown == 0)
			{
				StartCooldown(source);
			}

		}
    }
}
