using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The action component that handles energy beam effect. 
/// </summary>
public class EnergyBeamAction : SingleTargetSkillAction
{
    /// <summary>
    /// Initialize a new instance of a skill action
    /// </summary>
    /// <param name="source">The character that is assigned to this action</param>
    /// <param name="target">The target entity of this action</param>
    /// <param name="actionParameters">different variable provided for inherited classes</param>
    public EnergyBeamAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {     
        // animationTime is 9 times the integer value of Global.gameSpeed, for example 18 when that
        // value is 2.
        animationTime = 9f * (int)Global.gameSpeed;
    }

    /// <summary>
    /// Override method. Stop when current action ended.
    /// </summary>
    /// <returns>current action coroutine</returns>
    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayEnergyBeamSound();

        List<Character> victims = new List<Character>();

        GameObject[] tiles = sourceCharacter.GetTilesUnderCharacter;

        // The source's tiles are sorted nearest-first to the target, so on a multi-tile character
        // the direction starts from the tile facing the target.
        Array.Sort(tiles, (x, y) => Vector3.Distance(x.transform.position, targetCharacter.position).CompareTo(Vector3.Distance(y.transform.position, targetCharacter.position)));
        Vector3 direction = (targetCharacter.position - tiles[0].transform.position).normalized;
        // The ray starts at the source's transform, not at the chosen tile. RaycastAll returns
        // hits in no guaranteed order, so victims follow hit order.
        RaycastHit[] hitColliders = Physics.RaycastAll(sourceCharacter.gameObject.transform.position, direction, damageData.skill.range);
        for (int i = 0; i < hitColliders.Length; ++i)
        {
            FloorScript script = hitColliders[i].collider.gameObject.GetComponentInChildren<FloorScript>();
            // Only characters standing on hit floor tiles count. The source is excluded, and a
            // character is added once even if several of its tiles are hit.
            if (script != null && script.entityAbove != null && script.entityAbove != sourceCharacter && script.entityAbove is Character && !victims.Contains(script.entityAbove as Character))
            {
                victims.Add(script.entityAbove as Character);
            }
        }

        for (int i = 0; i < victims.Count; ++i)
        {
            // Each axis is rounded to -1, 0 or 1 for the hit animation. A diagonal such as (0.71,
            // 0, 0.71) becomes (1, 1).
            HitAnimation(victims[i], Mathf.RoundToInt(direction.x), Mathf.RoundToInt(direction.z));
            victims[i].AddDamage(damageData);
            CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[i], damageData));
        }

        GameObject beam = Instantiate(ResourceManager.GetObject<GameObject>("CFX3_EnergyBeam"));
        beam.transform.position = new Vector3(sourceCharacter.movable.transform.position.x, 0.55f, sourceCharacter.movable.transform.position.z);
        // The rotation is built from source minus target, and the shape length is the full skill
        // range regardless of what was hit.
        beam.transform.localRotation = Quaternion.LookRotation(sourceCharacter.gameObject.transform.position - targetEntity.gameObject.transform.position);
        ParticleSystem effect = beam.GetComponent<ParticleSystem>();
        ParticleSystem.ShapeModule shape = effect.shape;
        shape.length = damageData.skill.range;

        yield return new WaitForSeconds(.1f);
        yield return new WaitForSeconds(0.5f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    /// <summary>
    /// Override method. No operation.
    /// </summary>
    public override void ActionLog()
    {
    }
}
