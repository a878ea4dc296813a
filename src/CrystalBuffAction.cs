/*
 * Applies the damage data's effects as harmless buffs to the target character, shows a glow half a
 * unit above it, waits half a second and finishes; the source is a quest entity rather than a
 * character.
 */
using UnityEngine;
using System.Collections;

public class CrystalBuffAction : SingleTargetSkillAction{

	public CrystalBuffAction(QuestInteractableEntity source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters){}

	public override IEnumerator Coroutine(){
		damageData.isHarmful = false;
		targetCharacter.AddBuffs(damageData.effects);
		GameObject particleEffect = ((GameObject)GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_LightGlow_A_Air")));
		particleEffect.transform.position = targetCharacter.position + new Vector3(0.0f, 0.5f, 0.0f);

		yield return new WaitForSeconds(0.5f);

		status = ActionStatus.Finished;
	}

    public override void ActionLog ()
    {
    }
}
