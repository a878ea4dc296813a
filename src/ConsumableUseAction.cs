/*
 * Applies a consumable's buff effects to the character, plays an eat, drink or potion sound chosen
 * from the first effect, and counts drunk potions on the player. It then refreshes the health,
 * mana and inventory displays, waits briefly, and marks the action Finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ConsumableUseAction : BuffAction{

	public List<BuffEffect> effects;

	public ConsumableUseAction(Character character, List<BuffEffect> effects, params object[] args) : base(character, null) {
		sourceCharacter = character;
		this.effects = effects;
		this.args = args;
	}

	public override IEnumerator Coroutine(){
		sourceCharacter.AddBuffs(effects);

		// effects must be non-empty, because the sound and the potion counter are both chosen from
		// effects[0] alone.
		switch(effects[0].item.itemType){
		case ItemType.food:
			// Food with a Health effect plays the eat sound; any other food effect plays the drink
			// sound.
			if (effects[0].type == BuffEffectType.Health){
				Global.characterSound.PlayEatSound();
			}else{
				Global.characterSound.PlayDrinkSound();
			}
			break;
		case ItemType.potion:
			Global.uiSound.DrinkPotion();
			break;
		}

		if (effects[0].effectSource == BuffEffectSource.Potion){
			Global.player.potionsDrunk++;
		}
		ActionBar.inst.HealthUpdate();
		ActionBar.inst.ManaUpdate();
		Inventory.inst.UpdateInventory(true, false, false);

		yield return new WaitForSeconds(0.1f);

		sourceCharacter.StopAct();

		status = ActionStatus.Finished;
	}

    public override void ActionLog()
    {
    }
}
