/*
 * Performs a single-target strike: it plays its sound, places a hit effect at the target facing
 * the attack direction, runs the hit animation and applies damage, then finishes after half a
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuddenStrikeAction : SingleTargetSkillAction
{
    public SuddenStrikeAction(Character source = null, BaseEntity target = null, params object[] actionParameters) 
        : base(source, target, actionParameters) { }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlaySuddenStrikeSound();
        int directionX = 0;
        int directionZ = 0;

        GetDirection(out directionX, out directionZ);

        GameObject suddenStrikeHit = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("SuddenStrikeHit")) as GameObject;
        suddenStrikeHit.transform.parent = Global.levelGeometry.transform;
        suddenStrikeHit.transform.position = new Vector3(targetPosition.x, 0.4f, targetPosition.z);

        // Any direction not matched here, such as (0,-1), leaves the effect unrotated; the three
        // matched axes turn it 180, -90 or 90 degrees about Y.
        if (directionX == 0 && directionZ == 1)
        {
            suddenStrikeHit.transform.Rotate(new Vector3(0, 180, 0));
        }
        else if (directionX == 1 && directionZ == 0)
        {
            suddenStrikeHit.transform.Rotate(new Vector3(0, -90, 0));
        }
        else if (directionX == -1 && directionZ == 0)
        {
            suddenStrikeHit.transform.Rotate(new Vector3(0, 90, 0));
        }

        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

        // The returned damage data replaces the field, and the HP check runs on the target right
        // after.
        damageData = AddDamage(damageData);

        CheckTargetCharacterHp(targetCharacter);

        yield return new WaitForSeconds(0.5f);

        sourceCharacter.StopAct();

        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
