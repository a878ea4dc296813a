/*
 * Adds damageData's effects to the target, fades in a web model attached to the target's chip over
 * 0.5 s, and moves a projectile effect from the caster to the target. The coroutine waits for the
 * longer of distance × 0.2 and the 0.5 s fade before finishing.
 */
using System.Collections;
using UnityEngine;

public class WebShootAction : SingleTargetSkillAction
{
	private int duration;
    private GameObject webShotObj;
    private float durationOfModel = 0.5f;

    public WebShootAction(Character source = default(Character), 
                          BaseEntity target = null,
                          params object[] actionParameters) 
                          : base(source, target, actionParameters)
    {
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayWebShootSound();
        targetCharacter.AddBuffs(damageData.effects);

        GameObject effect = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX_Web"));
        
        webShotObj = Object.Instantiate(ResourceManager.GetObject<GameObject>("WebShot"));
        webShotObj.name = "WebShot";
        // The model starts fully transparent; updateValue1 raises its alpha from 0 to 1 over
        // durationOfModel.
        webShotObj.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0); 
        
        webShotObj.transform.position = targetCharacter.gameObject.transform.position;
        // Parenting the model to the chip makes it follow the target.
        webShotObj.transform.parent = targetCharacter.chip.gameObject.transform;

        effect.transform.position = sourceCharacter.gameObject.transform.position;
        LeanTween.value(webShotObj, updateValue1, 0f, 1f, durationOfModel);

        float distance = Vector3.Distance((Vector3)sourceCharacter.location, (Vector3)targetEntity.location);
        float animationSpeed = 0f;
        float speedCoef = 0.2f;
        // For example, distance 5 gives 1.0 s, which is longer than the fade, so the wait is 1.0
        // s; distance 2 gives 0.4 s, so the wait is 0.5 s.
        animationSpeed = distance * speedCoef;

        // The projectile travels over animationTime and destroys itself when it arrives.
        LeanTween.move(effect, targetCharacter.gameObject.transform.position, animationTime).setOnComplete(()=>{
            Object.Destroy(effect);
        });

        if (animationSpeed >= durationOfModel)
        {
            yield return new WaitForSeconds(animationSpeed);
        }
        else
        {
            yield return new WaitForSeconds(durationOfModel);
        }

        if (sourceCharacter is Monster)
        {
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
        }

        status = ActionStatus.Finished;
        
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }

    /// <summary>
    /// Called by LeanTween.value with each value from 0 to 1, and sets the model's alpha to that
    /// value.
    /// </summary>
    private void updateValue1(float val)
    {
        webShotObj.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, val);
    }
}
