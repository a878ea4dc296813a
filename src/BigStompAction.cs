/*
 * Performs an area stomp. The caster collects each character found in a box around it, then jumps
 * up and slams down. It spawns a stomp effect, then damages, animates and logs each collected
 * character except itself. Half a second later it stops its act and finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BigStompAction : AoeSkillAction
{
    public BigStompAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        animationTime = 0.5f;
    }

    public override IEnumerator Coroutine()
    {
        // The box is centred at ground level under the caster, with half-extents equal to the
        // skill radius; a radius of 2 spans 4 units on each axis.
        Collider[] colliders = Physics.OverlapBox(new Vector3(sourceCharacter.movable.transform.position.x, 0, sourceCharacter.movable.transform.position.z), new Vector3(damageData.skill.radius, damageData.skill.radius, damageData.skill.radius));

        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
            {
                UpdateCharacterRoom characterScript = colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                victims.Add(characterScript.thisCharacter);
            }
        }

        float startingY = sourceCharacter.movable.transform.position.y;

        // The caster rises to local height 2.5 in 0.2 seconds, then drops back to the starting
        // height in 0.1 seconds. Each wait matches its tween.
        LeanTween.moveLocalY(sourceCharacter.movable, 2.5f, 0.2f);
        Global.characterSound.PlayBigJumpSound();

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocalY(sourceCharacter.movable,startingY, 0.1f);

        yield return new WaitForSeconds(0.1f);

        Global.characterSound.PlayBigStompSound();

        GameObject emitterItem;
        emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_BigStomp")) as GameObject;
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position;

        // The count is taken first because each pass handles victims[0] and then removes it, so
        // the list is empty by the end.
        var victimsCount = victims.Count;
        for (int i = 0; i < victimsCount; ++i)
        {
            if (victims[0] != sourceCharacter)
            {
                victims[0].AddDamage(damageData);

                // The hit direction is the difference of the truncated x and z positions of victim
                // and caster.
                int positionX = (int)victims[0].gameObject.transform.position.x - (int)sourceCharacter.gameObject.transform.position.x;
                int positionZ = (int)victims[0].gameObject.transform.position.z - (int)sourceCharacter.gameObject.transform.position.z;

                HitAnimation(victims[0], positionX, positionZ);
                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[0], damageData));
            }
            victims.RemoveAt(0);            
        }

        yield return new WaitForSeconds(0.5f);

        sourceCharacter.StopAct();
        status = ActionStatus.Finished;

        yield return new WaitForEndOfFrame();
    }

    public override void ActionLog()
    {
    }
}
