/*
 * Spawns an irradiate effect attached to the caster and hands its IrradiateController the caster,
 * the damage and a duration. It adds a box collider to that effect, then finishes after twice
 * animationTime.
 */
using System.Collections;

using UnityEngine;

public class IrradiateAction : SingleTargetSkillAction
{
    int duration;
    BoxCollider trigger;
    public IrradiateAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        // The duration comes from the second action parameter; the cast throws if that parameter
        // is not a boxed int.
        duration = (int)actionParameters[1];
    }
    public override IEnumerator Coroutine()
    {
        GameObject irradiate = Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Irradiate"));
        irradiate.transform.position = sourceCharacter.chip.position;
        // Parenting makes the effect follow the caster as it moves.
        irradiate.transform.parent = sourceCharacter.gameObject.transform;
        // Scaling by gridSize also scales the unit box collider added below, so it spans the
        // caster's grid footprint.
        irradiate.transform.localScale = new Vector3(sourceCharacter.gridSize, sourceCharacter.gridSize, sourceCharacter.gridSize);
        irradiate.GetComponent<IrradiateController>().master = sourceCharacter;
        irradiate.GetComponent<IrradiateController>().damage = damageData;
        irradiate.GetComponent<IrradiateController>().duration = duration;
        // Layer 2 is Unity's built-in Ignore Raycast layer.
        irradiate.layer = 2;
        trigger = irradiate.AddComponent<BoxCollider>();
        trigger.size = new Vector3(1, 1, 1);
        trigger.center = new Vector3(0, 0, 0);
        yield return new WaitForSeconds(animationTime * 2f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
