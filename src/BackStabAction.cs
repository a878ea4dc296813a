/// <summary>
/// Damages the target immediately, then spawns a bleeding-strike effect offset half a unit along
/// the attack direction and turned to face from the target back toward the caster. A second effect
/// is spawned at the caster, and the hit animation plays. After 0.5 s it checks the target's health
/// and combat state, stops the caster and finishes; ActionLog writes the offensive skill line.
/// </summary>
public class BackStabAction : SingleTargetSkillAction
{

    public BackStabAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {

    }

    public override System.Collections.IEnumerator Coroutine()
    {
        // The returned damage data is not stored, so damageData keeps its original values.
        AddDamage(damageData);

        int directionX = 0;
        int directionZ = 0;

        GetDirection(out directionX, out directionZ);
        
        UnityEngine.GameObject emitterItem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<UnityEngine.GameObject>("CFXM2_BleedingStrike"));
        emitterItem.transform.position = targetEntity.movable.gameObject.transform.position + new UnityEngine.Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

        // The vector points from the target to the caster, so the effect faces back along the
        // strike.
        var lookPos = sourceCharacter.gameObject.transform.position - targetEntity.position;
        var rotation = UnityEngine.Quaternion.LookRotation(lookPos);
        emitterItem.transform.localRotation = rotation;

        emitterItem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<UnityEngine.GameObject>("CartoonFight"));
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new UnityEngine.Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);
        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

        yield return new UnityEngine.WaitForSeconds(0.5f);
        CheckTargetCharacterHp(targetCharacter);
        CheckTargetCombat(targetCharacter);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;

        yield return new UnityEngine.WaitForEndOfFrame();
    }
    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog());
    }
}
