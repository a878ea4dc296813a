/*
 * Runs a plain melee strike as a coroutine. It settles dual wielding, spawns a hit effect between
 * attacker and target, and picks an attack sound from the attacker's kind and weapons. It then
 * plays the hit animation and checks the target's health. After half a second it stops the
 * attacker's act and marks the action Finished, while ActionLog writes the offensive log line.
 */
using UnityEngine;
using System.Collections;

public class BasicAttackAction : SingleTargetSkillAction
{
	public BasicAttackAction (Character source = null,
		BaseEntity target = null,
		params object[] actionParameters)
		: base (source, target, actionParameters)
	{
        // The first action parameter must be a boxed DamageData, so an empty parameter array or
        // another type throws here.
        damageData=(DamageData)actionParameters[0];
	}
    public override IEnumerator Coroutine()
    {
        DualWieldCheck();

        int directionX = 0, directionZ = 0;
        GetDirection(out directionX, out directionZ);

        GameObject emitterItem;
        emitterItem = GameObject.Instantiate (ResourceManager.GetObject<GameObject> ("CartoonFight")) as GameObject;
        // The effect sits half a unit toward the target on each axis GetDirection returns, and
        // half a unit up; for example, a direction of (1, 0) puts it at +0.5 on x.
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

        if (sourceCharacter is Player)
        {
            Weapon rightWeapon = sourceCharacter.rightHand as Weapon;
            Weapon leftWeapon = sourceCharacter.leftHand as Weapon;

            // For players, bare hands give the generic attack sound, and a sword, sword2, dagger
            // or axe in either hand gives the sword sound. Any other weapon plays no sound.
            if (rightWeapon == null && leftWeapon == null)
                Global.characterSound.PlayAttackSound();
            else if ((rightWeapon!=null && (rightWeapon.itemType == ItemType.sword || rightWeapon.itemType == ItemType.sword2))
                || (leftWeapon != null && (leftWeapon.itemType == ItemType.sword || leftWeapon.itemType == ItemType.sword2)))
                Global.characterSound.PlaySwordAttackSound();
            else if ((rightWeapon != null && rightWeapon.itemType == ItemType.dagger) || (leftWeapon != null && leftWeapon.itemType == ItemType.dagger))
                Global.characterSound.PlaySwordAttackSound();
            else if ((rightWeapon != null && rightWeapon.itemType == ItemType.axe) || (leftWeapon != null && leftWeapon.itemType == ItemType.axe))
                Global.characterSound.PlaySwordAttackSound();
        }
        else if (sourceCharacter.equipedItems.itemType == WeaponDamageType.Bite)
            Global.characterSound.PlayEnemyAttackSound();
        else
            Global.characterSound.PlaySwordAttackSound();

        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

        CheckTargetCharacterHp(targetCharacter);

		yield return new WaitForSeconds (0.5f);

        sourceCharacter.StopAct ();
        status = ActionStatus.Finished;
        
        yield return new WaitForEndOfFrame();
    }

    public override void ActionLog()
    {
         CombatLog.inst.AddText(OffensiveSkillLog (args));
    }
}
