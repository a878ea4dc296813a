/*
 * Holds a skill's usage conditions, saved through FullSerializer under the property labels shown.
 * CheckRequirements first tests the target: boss immunity, monster size, and a minimum health
 * percentage. Only if those pass does it check each required equipment slot on the source, read by
 * property name through reflection. It stops at the first failure and returns that failure as a
 * localized report. The flag isWeaponDamageType marks failures that come from a weapon category.
 */
using UnityEngine;
using I2.Loc;
using System.Reflection;

[FullSerializer.fsObject("1")]
public class EffectRequirements
{
	[FullSerializer.fsProperty("Usable for large mobs")]
	public bool usableForLargeMobs;
	[FullSerializer.fsProperty("Can use on boss")]
	public bool canUseOnBoss;
	[FullSerializer.fsProperty("Slot requirements")]
	public SlotRequirement[] slotRequirements;
	/// <summary>
	/// Minimum target health, as a whole percentage; 0 turns the check off.
	/// </summary>
	[FullSerializer.fsProperty("Enemy HP percent check")]
	public int enemyHPPercent;

	public EffectRequirements(bool usableForLargeMobs, bool canUseOnBoss, int hpRequirment = 0, params SlotRequirement[] slotRequirements)
	{
		this.usableForLargeMobs = usableForLargeMobs;
		this.canUseOnBoss = canUseOnBoss;
		this.slotRequirements = slotRequirements;
		this.enemyHPPercent = hpRequirment;
	}

	/// <summary>
	/// Returns true only when report stays null. The three target checks are exclusive else-ifs, so
	/// only the first one that fails is reported.
	/// </summary>
	public bool CheckRequirements(Character source, BaseEntity target, out string report, out bool isWeaponDamageType)
	{
		isWeaponDamageType = false;
		report = null;
		// A target counts as a boss when the runtime type of its behavior derives from
		// BossBehavior.
		if (!canUseOnBoss && target is Monster && ((Monster)target).behavior.GetType().IsSubclassOf(typeof(BossBehavior)))
		{
			 report = ScriptLocalization.Get("This is useless against boss");
		}
		else if (!usableForLargeMobs && target is Monster && ((Monster)target).gridSize > 1)
		{
			report = ScriptLocalization.Get("Monster is too big for this skill");
		}
		else if (target is Monster && enemyHPPercent != 0 && ((Monster)target).health.current * 100 / ((Monster)target).health.max < enemyHPPercent)
		{
			report = ScriptLocalization.Get("Enemy hp is too low for use this skill");
		}
		if (report == null && slotRequirements != null)
		{
			for (int i = 0; i < slotRequirements.Length; i++)
			{
				// slotName must name a public property on the source's runtime type that holds a
				// BaseItem; the lookup is by that exact string.
				PropertyInfo pInfo = source.GetType().GetProperty(slotRequirements[i].slotName);
				BaseItem item = pInfo.GetValue(source, null) as BaseItem;
				// An empty hand or a shield counts as missing a weapon here.
				if (item == null || item.itemType == ItemType.shield)
				{
					if (slotRequirements.Length == 1)
					{
						// A single requirement falls back to the other hand.
						pInfo = source.GetType().GetProperty(slotRequirements[i].slotName == "rightHand" ? "leftHand" : "rightHand");
						item = (BaseItem)pInfo.GetValue(source, null);
					}
				}
				// The branches below are tried in order, and only the first one that matches sets
				// the report for this slot.
				if (slotRequirements[i].itemType == ItemType.weapon && !(item is Weapon))
				{
					report = ScriptLocalization.Get("Weapon required");
				}
				else if (slotRequirements.Length != 1 && slotRequirements[i].itemAvailability && slotRequirements[i].itemType == ItemType.meleeWeapon && (!(item is Weapon) || ((Weapon)item).damageType != WeaponDamageType.Melee || (item is Weapon && ((Weapon)item).damageType == WeaponDamageType.Melee && ((Weapon)item).handedness != 1)))
				{
					report = ScriptLocalization.Get("Dual wield melee weapons");
					isWeaponDamageType = true;
					break;
				}
				else if (slotRequirements[i].itemType == ItemType.weapon && !slotRequirements[i].itemAvailability && item == null)
				{
					report = ScriptLocalization.Get("Melee or Ranged weapon");
					isWeaponDamageType = true;
				}
				else if (slotRequirements[i].itemType == ItemType.meleeWeapon && slotRequirements[i].itemAvailability && (!(item is Weapon) || ((Weapon)item).damageType != WeaponDamageType.Melee))
				{
					report = ScriptLocalization.Get("Melee weapon");
					isWeaponDamageType = true;
					break;
				}
				else if (slotRequirements[i].itemType == ItemType.rangedWeapon && slotRequirements[i].itemAvailability && (!(item is Weapon) || ((Weapon)item).damageType != WeaponDamageType.Ranged))
				{
					report = ScriptLocalization.Get("Ranged weapon");
					isWeaponDamageType = true;
					break;
				}
				else if (slotRequirements[i].itemType == ItemType.bow && slotRequirements[i].itemAvailability && (!(item is Weapon) || item.itemType != ItemType.bow))
				{
					report = ScriptLocalization.Get("bow").ToUpperInvariant();
					isWeaponDamageType = true;
					break;
				}
				else if (slotRequirements[i].itemType == ItemType.staff && slotRequirements[i].itemAvailability && (!(item is Weapon) || item.itemType != ItemType.staff))
				{
					report = ScriptLocalization.Get("staff").ToUpperInvariant();
					isWeaponDamageType = true;
					break;
				}
				else if (slotRequirements[i].itemType == ItemType.sword2 && slotRequirements[i].itemAvailability && (!(item is Weapon) || item.itemType != ItemType.sword2))
				{
					report = ScriptLocalization.Get("Two handed melee weapon");
					isWeaponDamageType = true;
					break;
				}
				else if (item == null && slotRequirements[i].itemAvailability)
				{
					report = string.Format(ScriptLocalization.Get("You have wrong item equiped. You need"), ScriptLocalization.Get(slotRequirements[i].itemType.ToString()));
				}
				else if (item != null && slotRequirements[i].itemAvailability && slotRequirements[i].itemType != ItemType.weapon && slotRequirements[i].itemType != ItemType.meleeWeapon && slotRequirements[i].itemType != ItemType.rangedWeapon && item.itemType != slotRequirements[i].itemType)
				{
					report = string.Format(ScriptLocalization.Get("You have wrong item equiped. You need"), ScriptLocalization.Get(slotRequirements[i].itemType.ToString()));
				}
				else if(item != null && !slotRequirements[i].itemAvailability && item.itemType == slotRequirements[i].itemType)
				{
					report = string.Format(ScriptLocalization.Get("You have wrong item equiped. You need"), ScriptLocalization.Get(slotRequirements[i].itemType.ToString()));
				}
				else if (item != null && item is EquipableItem && ((EquipableItem)item).durability.current == 0)
				{
					report = ScriptLocalization.Get("Your item is broken");
				}
				// The loop stops at the first slot that produced a report.
				if (report != null)
				{
					break;
				}
			}
		}
		return report == null ? true : false;
	}
}
