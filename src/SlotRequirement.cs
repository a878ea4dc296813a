/*
 * One equipment slot condition for EffectRequirements: the slot's property name, the item type,
 * and whether that item must be present (the default) or absent.
 */
using UnityEngine;


[FullSerializer.fsObject("1")]
public struct SlotRequirement
{
	[FullSerializer.fsProperty("Slot name")]
	public string slotName;
	[FullSerializer.fsProperty("Item availability")]
	public bool itemAvailability;
	[FullSerializer.fsProperty("Item type")]
	public ItemType itemType;

	public SlotRequirement(string slotName, ItemType itemType, bool itemAvailability = true)
	{
		this.slotName = slotName;
		this.itemAvailability = itemAvailability;
		this.itemType = itemType;
	}
}
