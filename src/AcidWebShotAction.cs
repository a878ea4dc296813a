/// <summary>
/// Fires a web effect from the caster to the target, applies damage once, and, unless that hit is
/// dodged, fades in an acid web model at the target. The model's alpha is tweened from 0 to 1 over
/// durationOfModel through updateValue1, which reads the webShotObj field. The coroutine then waits
/// for whichever is longer, distance times 0.2 or durationOfModel, and only then checks the
/// target's health and combat state and marks the action finished.
/// </summary>
public class AcidWebShotAction : SingleTargetSkillAction
{

    private int duration;
    private UnityEngine.GameObject webShotObj;
    private float durationOfModel = 0.5f;
    public AcidWebShotAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        // The flight time is divided by the integer game speed, so at speed 2 it becomes 0.0625 s.
        animationTime = 0.125f / (int)Global.gameSpeed;
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        Global.characterSound.PlayWebShootSound();
        UnityEngine.GameObject effect = UnityEngine.Object.Instantiate(ResourceManager.GetObject<UnityEngine.GameObject>("CFX_Web"));
        effect.transform.position = sourceCharacter.gameObject.transform.position;

        // damageData is replaced by the returned data, so the isDodged test below reflects this
        // hit.
        damageData = AddDamage(damageData);

        if (!damageData.isDodged)
        {
            webShotObj = UnityEngine.Object.Instantiate(ResourceManager.GetObject<UnityEngine.GameObject>("AcidWebShot"));
            webShotObj.name = "WebShot";
            // Alpha starts at 0 so the model stays invisible until the tween raises it.
            webShotObj.GetComponent<UnityEngine.Renderer>().material.color = new UnityEngine.Color(0.5f, 1f, 0.25f, 0f);
            webShotObj.transform.position = targetCharacter.gameObject.transform.position;
            webShotObj.transform.parent = Global.player.chip.gameObject.transform;
            // updateValue1 writes to webShotObj, so the field must be assigned before this tween
            // starts.
            LeanTween.value(webShotObj, updateValue1, 0, 1, durationOfModel);

        }

        effect.transform.position = sourceCharacter.gameObject.transform.position;
        float distance = UnityEngine.Vector3.Distance(sourceCharacter.location, targetEntity.location);
        float animationSpeed = 0;
        float speedCoef = 0.2f;
        animationSpeed = distance * speedCoef;
        LeanTween.move(effect, targetCharacter.gameObject.transform.position, animationTime).onComplete = () =>
        {
            UnityEngine.Object.Destroy(effect);
           
        };

        // With a distance of 4 this waits 0.8 s; with a distance of 2 the product is 0.4, below
        // 0.5, so it waits 0.5 s instead.
        if (animationSpeed >= durationOfModel)
        {
            yield return new UnityEngine.WaitForSeconds(animationSpeed);
        }
        else
        {
            yield return new UnityEngine.WaitForSeconds(durationOfModel);
        }

        CheckTargetCharacterHp(targetCharacter);
        CheckTargetCombat(targetCharacter);
        status = ActionStatus.Finished;
    }
    private void updateValue1(float val)
    {
        // Same color as the spawned model; only the alpha changes per tween step.
        webShotObj.GetComponent<UnityEngine.Renderer>().material.color = new UnityEngine.Color(0.5f, 1f, 0.25f, val);
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog());
    }
}
