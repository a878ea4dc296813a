/*
 * Performs a single-target bite. It measures the distance to the target, applies the damage and
 * spawns a hit effect toward the target. It then plays the hit animation, checks the target's
 * health and finishes after half a second.
 */
using UnityEngine;
using System.Collections;

public class BiteAction : SingleTargetSkillAction
{
	public BiteAction (Character source = null,
		BaseEntity target = null,
		params object[] actionParameters)
		: base (source, target, actionParameters)
	{
        damageData=(DamageData)actionParameters[0];
	}
	
	public override IEnumerator Coroutine()
	{
        distance = Vector3.Distance((Vector3)MathHelper.TranslateVector(sourceCharacter), (Vector3)MathHelper.TranslateVector(targetEntity));
        // The DamageData that AddDamage returns replaces the stored one.
        damageData = AddDamage(damageData);

        int directionX = 0, directionZ = 0;
        GetDirection(out directionX, out directionZ);

        GameObject emitterItem;
        emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight")) as GameObject;
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

        CheckTargetCharacterHp(targetCharacter);

		yield return new WaitForSeconds (0.5f);
        
        status = ActionStatus.Finished;
        
        yield return null;
	}
}
