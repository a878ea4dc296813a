/*
 * Base for wearable items. It carries durability, the disabled, disarmed and identified flags, and
 * five attribute bonuses, which it can apply to or remove from a character and list for display.
 * Identification happens once. It may raise quality by one step and then copy the fields of a
 * regenerated item back into this same object, so every holder of this reference sees the upgrade.
 * When quality reaches 5, the item is recorded as legendary.
 */
using UnityEngine;
using FullSerializer;
using I2.Loc;

[fsObject("1")]
public class EquipableItem : BaseItem, IEquipable
{
    #region Variables

    [fsProperty("Durability")]
    public Durability durability;

    [fsProperty("Is disabled")]
    public bool isDisabled;

    [fsProperty("Is disarmed")]
    public bool isDisarmed;

    [fsProperty("Is identified")]
    bool _isIdentified;

    public int strength;
    public int agility;
    public int intellect;
    public int endurance;
    public int luck;

    #endregion 

    #region Properties

    /// <summary>
    /// Every new item starts with a freshly constructed Durability.
    /// </summary>
    public EquipableItem()
    {
        durability = new Durability();
    }

    /// <summary>
    /// Read-only from outside; only IdentifyItem sets the backing flag, and it never clears it.
    /// </summary>
    public bool isIdentified
    {
        get
        {
            return _isIdentified;
        }
    }

    #endregion

    #region Functions

    public virtual BaseItem GetItem()
    {
        return this;
    }

    /// <summary>
    /// Adds each of the five bonuses to the character's current attribute. RemoveItemStats
    /// subtracts the same five, so the two calls must be paired, with the bonuses unchanged in
    /// between, to restore the original values.
    /// </summary>
    protected void AddItemStats(Character character)
    {
        character.strength.current = character.strength.current + this.strength;
        character.agility.current = character.agility.current + this.agility;
        character.intellect.current = character.intellect.current + this.intellect;
        character.endurance.current = character.endurance.current + this.endurance;
        character.luck.current = character.luck.current + this.luck;
    }

    protected void RemoveItemStats(Character character)
    {
        character.strength.current = character.strength.current - this.strength;
        character.agility.current = character.agility.current - this.agility;
        character.intellect.current = character.intellect.current - this.intellect;
        character.endurance.current = character.endurance.current - this.endurance;
        character.luck.current = character.luck.current - this.luck;
    }

    /// <summary>
    /// Returns alternating localized labels and values for strength, endurance, intellect, luck and
    /// agility in that order, followed by the durability object: eleven entries in all.
    /// </summary>
    public virtual object[] ItemStatDescription()
    {
        return new object[] { ScriptLocalization.Get("Strength"), this.strength, ScriptLocalization.Get("Endurance"), this.endurance, ScriptLocalization.Get("Intellect"), this.intellect, ScriptLocalization.Get("Luck"), this.luck, ScriptLocalization.Get("Agility"), this.agility, this.durability };
    }

    /// <summary>
    /// Fills the tooltip's main comparison row. An item without a main stat leaves it empty with no
    /// arrow; Armor, Helmet, Shield and Weapon show their main value and its difference.
    /// </summary>
    public virtual void MainStatCompare(EquipableItem mainItem, EquipableItem comparedItem, ItemTooltipComparer compareStruct)
    {
        compareStruct.SetData(string.Empty, string.Empty, 0);
    }

	/// <summary>
	/// Does nothing once the item is identified, so repeated calls neither reroll quality nor
	/// replay the sound.
	/// </summary>
	public void IdentifyItem(bool enableUpdate = true, bool playSound = true)
    {
		if (!this.isIdentified)
		{
			if (enableUpdate)
			{

				// The float draw lies between 0 and 100, so a draw below 5 gives about a 5%
				// chance. Items already at quality 5 never upgrade.
				if (this.qualitylevel < 5 && Random.Range (0f, 100f) < 5f)
				{
					this.qualitylevel++;

					EquipableItem update = this;
					// The item generator returns an upgraded item, and its values are copied into
					// this object rather than replacing it.
					update = Global.itemGenerator.UpgradeAfterQualityIncrease (this);

					// Type tests run in this order and only the first match copies fields. Weapons
					// also take element and damage range; Armor, Helmet and Shield take armor
					// value; Amulet and Ring take only attributes, durability, name and price. An
					// equipable of none of these types keeps its old stats even though its quality
					// rose.
					if (this is Gem)
					{
						((Gem)(object)this).ability = ((Gem)(object)update).ability;
						((Gem)(object)this).resist = new BaseStat[((Gem)(object)update).resist.Length];
						// The resist array is rebuilt and filled element by element, so this gem
						// does not share the array object with the generated one.
						for (int i = 0; i < ((Gem)(object)update).resist.Length; i++)
						{
							((Gem)(object)this).resist [i] = ((Gem)(object)update).resist [i];
						}
						((Gem)(object)this).itemValue = ((Gem)(object)update).itemValue;
					}
					else if (this is Weapon)
					{
						((Weapon)(object)this).itemName = ((Weapon)(object)update).itemName;
						((Weapon)(object)this).strength = ((Weapon)(object)update).strength;
						((Weapon)(object)this).agility = ((Weapon)(object)update).agility;
						((Weapon)(object)this).intellect = ((Weapon)(object)update).intellect;
						((Weapon)(object)this).endurance = ((Weapon)(object)update).endurance;
						((Weapon)(object)this).luck = ((Weapon)(object)update).luck;
						((Weapon)(object)this).durability = ((Weapon)(object)update).durability;
						((Weapon)(object)this).elementType = ((Weapon)(object)update).elementType;
						((Weapon)(object)this).minDamage = ((Weapon)(object)update).minDamage;
						((Weapon)(object)this).maxDamage = ((Weapon)(object)update).maxDamage;
						((Weapon)(object)this).itemValue = ((Weapon)(object)update).itemValue;
					}
					else if (this is Amulet)
					{
						((Amulet)(object)this).itemName = ((Amulet)(object)update).itemName;
						((Amulet)(object)this).strength = ((Amulet)(object)update).strength;
						((Amulet)(object)this).agility = ((Amulet)(object)update).agility;
						((Amulet)(object)this).intellect = ((Amulet)(object)update).intellect;
						((Amulet)(object)this).endurance = ((Amulet)(object)update).endurance;
						((Amulet)(object)this).luck = ((Amulet)(object)update).luck;
						((Amulet)(object)this).durability = ((Amulet)(object)update).durability;
						((Amulet)(object)this).itemValue = ((Amulet)(object)update).itemValue;
					}
					else if (this is Armor)
					{
						((Armor)(object)this).itemName = ((Armor)(object)update).itemName;
						((Armor)(object)this).strength = ((Armor)(object)update).strength;
						((Armor)(object)this).agility = ((Armor)(object)update).agility;
						((Armor)(object)this).intellect = ((Armor)(object)update).intellect;
						((Armor)(object)this).endurance = ((Armor)(object)update).endurance;
						((Armor)(object)this).luck = ((Armor)(object)update).luck;
						((Armor)(object)this).durability = ((Armor)(object)update).durability;
						((Armor)(object)this).armorValue = ((Armor)(object)update).armorValue;
						((Armor)(object)this).itemValue = ((Armor)(object)update).itemValue;
					}
					else if (this is Helmet)
					{
						((Helmet)(object)this).itemName = ((Helmet)(object)update).itemName;
						((Helmet)(object)this).strength = ((Helmet)(object)update).strength;
						((Helmet)(object)this).agility = ((Helmet)(object)update).agility;
						((Helmet)(object)this).intellect = ((Helmet)(object)update).intellect;
						((Helmet)(object)this).endurance = ((Helmet)(object)update).endurance;
						((Helmet)(object)this).luck = ((Helmet)(object)update).luck;
						((Helmet)(object)this).durability = ((Helmet)(object)update).durability;
						((Helmet)(object)this).armorValue = ((Helmet)(object)update).armorValue;
						((Helmet)(object)this).itemValue = ((Helmet)(object)update).itemValue;
					}
					else if (this is Shield)
					{
						((Shield)(object)this).itemName = ((Shield)(object)update).itemName;
						((Shield)(object)this).strength = ((Shield)(object)update).strength;
						((Shield)(object)this).agility = ((Shield)(object)update).agility;
						((Shield)(object)this).intellect = ((Shield)(object)update).intellect;
						((Shield)(object)this).endurance = ((Shield)(object)update).endurance;
						((Shield)(object)this).luck = ((Shield)(object)update).luck;
						((Shield)(object)this).durability = ((Shield)(object)update).durability;
						((Shield)(object)this).armorValue = ((Shield)(object)update).armorValue;
						((Shield)(object)this).itemValue = ((Shield)(object)update).itemValue;
					}
					else if (this is Ring)
					{
						((Ring)(object)this).itemName = ((Ring)(object)update).itemName;
						((Ring)(object)this).strength = ((Ring)(object)update).strength;
						((Ring)(object)this).agility = ((Ring)(object)update).agility;
						((Ring)(object)this).intellect = ((Ring)(object)update).intellect;
						((Ring)(object)this).endurance = ((Ring)(object)update).endurance;
						((Ring)(object)this).luck = ((Ring)(object)update).luck;
						((Ring)(object)this).durability = ((Ring)(object)update).durability;
						((Ring)(object)this).itemValue = ((Ring)(object)update).itemValue;
					}

					// This sits inside the upgrade branch, so it fires only when this
					// identification raised quality from 4 to 5, never for items that were already
					// at 5.
					if (qualitylevel == 5)
					{
						// In the dungeon scene the count goes to the player record; elsewhere the
						// achievement controller is told directly.
						if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Scenes.DungeonScene.ToString())
						{
							Global.player.legendaryItemsLooted++;
						}
						else
						{
							AchievementsController.inst.LegendaryItemLooted (1);
						}
					}
				}

			}

			// The sound plays whether or not quality changed.
			if (playSound)
				Global.uiSound.IdentifySound ();

			this._isIdentified = true;
		}
    }

    #endregion
}
