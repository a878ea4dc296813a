/*
 * Applies a potion to its drinker. The character processes the damage data, and the first effect
 * of the returned data is run as a buff effect. After a short wait the character stops acting and
 * the action finishes.
 */
using UnityEngine;
using System.Collections;

public class DrinkPotionAction : BuffAction{

	private int potionIndex;

	private bool potionFound;

	public DrinkPotionAction(Character character, DamageData data, int potionIndex, bool potionFound) : base(character, null) {
        damageData = data;
		sourceCharacter = character;
		this.potionIndex = potionIndex;
		this.potionFound = potionFound;
    }

	public override IEnumerator Coroutine(){
		// The returned damage data replaces the stored one, so the effect run next comes from the
		// processed result.
		damageData = sourceCharacter.AddDamage(damageData);
		sourceCharacter.RunBuffEffects(damageData.effects[0]);
		yield return new WaitForSeconds(0.1f);

		sourceCharacter.StopAct();

		status = ActionStatus.Finished;
	}

    public override void ActionLog()
    {
    }
}
