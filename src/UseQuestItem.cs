/*
 * Carries out the use of a quest entity. For a lever, it plays the "LeverAnimation" clip with a
 * sound and marks the lever activated. For every entity type it then waits 0.5 s, stops the caster
 * and finishes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;



public class UseQuestItem : BaseAction
{
    private QuestInteractableEntity target;


    public UseQuestItem(Character source, QuestInteractableEntity target, params object[] actionParameters) : base(source, target, actionParameters)
    {
        this.target = target;
    }

    public override IEnumerator Coroutine()
    {
        if (target.entityType == InteractableEntityType.Lever)
        {
            LeverHandler leverHandler = target.gameObject.GetComponentInChildren<LeverHandler>();
            // The sound and clip play only when a state with that name exists, but isActivated is
            // set in either case.
            foreach (AnimationState state in leverHandler.animation)
            {
                if (state.name == "LeverAnimation")
                {
                    Global.uiSound.PlayLeverPullSound();
                    leverHandler.animation.Play(state.name);
                    break;
                }
            }
            leverHandler.isActivated = true;
        }

        yield return new WaitForSeconds(0.5f);            

        
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {

    }

}
