using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// the action component that handles throwing dynamite
/// </summary>
public class DynamiteThrowAction : SingleTargetSkillAction
{
    bool targetSelected = false;
    public GameObject dynamite;
    public BaseEntity dynamiteEntity;

    /// <summary>
    /// Initialize a new instance of a skill action
    /// </summary>
    /// <param name="source">The character that is assigned to this action</param>
    /// <param name="target">The target entity of this action</param>
    /// <param name="actionParameters">different variable provided for inherited classes</param>
    public DynamiteThrowAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        animationTime = 0.3f;
    }

    /// <summary>
    /// Override method. Stop when current action ended.
    /// </summary>
    /// <returns>current action coroutine</returns>
    public override IEnumerator Coroutine()
    {
        // Damage is overwritten to 2600 on every run, replacing the skill's own value for
        // effects[0].
        this.damageData.effects[0].effectValue=2600;
        Global.characterSound.PlayDynamiteThrowSound();

        // Reparenting to the level geometry keeps the dynamite from following its former parent
        // while it flies.
        dynamite.transform.parent = Global.levelGeometry.transform;
        dynamite.GetComponent<DynamiteStackHandler>().isActivated = true;
        dynamite.GetComponent<DynamiteStackHandler>().highlighter.FlashingOff();
        yield return new WaitForSeconds(.1f);
        float distance = Vector3.Distance(dynamite.transform.position, targetEntity.location);
        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);

        PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(dynamiteEntity.location, false, dynamiteEntity.gridSize) });        

        // Within 1.6 units it flies straight at height 0.5. Farther away, x and z tween over
        // animationTime while y rises to 1.5 in the first half and drops back to 0.5 in the
        // second. With animationTime 0.3, each half lasts 0.15 s.
        if (distance <= 1.6f)//short distance: the dynamite flies straight to the target
        {    
            LeanTween.move(dynamite, new Vector3(targetEntity.position.x, 0.5f, targetEntity.position.z), animationTime).setEase(LeanTweenType.easeInOutSine).onComplete = () =>
            {
                // Damage is applied in the tween callback, so it lands when the flight ends rather
                // than when the coroutine starts.
                AddDamage(damageData);
                HitAnimation(targetCharacter, directionX, directionZ);
                CheckTargetCharacterHp(targetCharacter);

                Destroy (dynamite);

                GameObject emitterItem = Instantiate (ResourceManager.GetObject<GameObject> ("CFX_Explosion")); 
                // The explosion is offset 0.25 along the GetDirection axes and lifted 0.5 above
                // the target.
                emitterItem.transform.position =  targetEntity.movable.transform.position + new Vector3(0.25f*directionX, 0.5f, 0.25f*directionZ);
            };
        }
        else
        {
            LeanTween.moveX(dynamite, targetEntity.position.x, animationTime).setEase(LeanTweenType.easeInOutSine);
            LeanTween.moveZ(dynamite, targetEntity.position.z, animationTime).setEase(LeanTweenType.easeInOutSine);

            LeanTween.moveY(dynamite, 1.5f, animationTime / 2).setEase (LeanTweenType.easeInOutSine).onComplete = () => {

                LeanTween.moveY (dynamite, 0.5f, animationTime / 2).setEase (LeanTweenType.easeInOutSine).onComplete = () => {

                    AddDamage (damageData);
                    HitAnimation (targetCharacter, directionX, directionZ);
                    CheckTargetCharacterHp (targetCharacter);

                    Destroy (dynamite);

                    GameObject emitterItem = Instantiate (ResourceManager.GetObject<GameObject> ("CFX_Explosion")); 
                    emitterItem.transform.position = targetEntity.movable.transform.position + new Vector3 (0.25f * directionX, 0.5f, 0.25f * directionZ); 
                };
            };
        }

        //Destroy the InteractableEntity
        dynamiteEntity.room.interactableEntities.Remove(dynamiteEntity as InteractableEntity);

        if (sourceCharacter is Monster)
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);

        // Waits 0.3 + 0.2 + 0.6 = 1.1 s, longer than the 0.3 s flight, so the tween callbacks have
        // run before the action reports Finished.
        yield return new WaitForSeconds(animationTime + 0.2f + 0.6f);

        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    /// <summary>
    /// Override method. Outputs the log texts that describe this action result.
    /// </summary>
    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }
}
