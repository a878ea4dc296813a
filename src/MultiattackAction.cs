/*
 * Runs a melee multi-hit skill as a coroutine. It collects the target plus enemy characters on
 * floor tiles found by three one-unit raycasts from the attacker, then pads that list with random
 * repeats up to the hit count in the skill's parameters. It strikes one entry every half second.
 * The first strike goes to the original target, and each later strike picks a random remaining
 * entry and removes it after hitting, so a character repeated in the list can be hit more than
 * once. Damage, sound, hit animation, a spawned effect and a combat log line go with each strike,
 * and status becomes Finished at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiattackAction : MultipleTargetSkillAction
{
    /// <summary>
    /// Index into victims for the current strike: 0 on the first pass and random after that.
    /// </summary>
    private int rand;

    public MultiattackAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }

    public override IEnumerator Coroutine()
    {
        var victims = new List<BaseEntity>();

        // Points from the target toward the attacker, and the first ray is cast along it. It is
        // later turned to a perpendicular axis for the two side rays.
        var direction = sourceCharacter.gameObject.transform.position - targetEntity.gameObject.transform.position;

        victims.Add(targetEntity);

        var hitColliders = Physics.RaycastAll(sourceCharacter.gameObject.transform.position, direction.normalized, 1);
        for (var i = 0; i < hitColliders.Length; i++)
        {
            var script = hitColliders[i].collider.gameObject.GetComponentInChildren<FloorScript>();
            // Only characters whose entityType differs from the attacker's are added, so empty
            // tiles and allies are skipped.
            if (script != null && script.entityAbove != null && script.entityAbove is Character && ((Character)script.entityAbove).entityType != sourceCharacter.entityType)
                victims.Add(script.entityAbove as Character);
        }

        // Moves the nonzero axis across to get a perpendicular direction, e.g. (0,0,1) becomes
        // (1,0,0). When both x and z are nonzero the z branch runs and the old x is overwritten.
        if (direction.z != 0)
        {
            direction.x = direction.z;
            direction.z = 0;
        }
        else if (direction.x != 0)
        {
            direction.z = direction.x;
            direction.x = 0;
        }

        hitColliders = Physics.RaycastAll(sourceCharacter.gameObject.transform.position, direction.normalized, 1);
        for (var i = 0; i < hitColliders.Length; i++)
        {
            var script = hitColliders[i].collider.gameObject.GetComponentInChildren<FloorScript>();
            if (script != null && script.entityAbove != null && script.entityAbove is Character && ((Character)script.entityAbove).entityType != sourceCharacter.entityType) 
                victims.Add(script.entityAbove as Character);
        }

        // Finds the skill slot whose name matches damageData.skillName. If no slot matches, slot 0
        // is used.
        int skill = 0;
        for (var i = 0; i < sourceCharacter.skills.Length; i++)
        {
            if (sourceCharacter.skills[i] != null && damageData.skillName == sourceCharacter.skills[i].name)
            {
                skill = i;
                break;
            }
        }

        // actionParams[1] holds the hit count at normal level and actionParams[2] holds it at max
        // level.
        int index = 1;
        if (sourceCharacter.skills[skill].maxLevel)
        {
            index = 2;
        }

        // Reverses the perpendicular direction so the third ray covers the opposite side, e.g.
        // (1,0,0) becomes (-1,0,0).
        direction *= -1;
        hitColliders = Physics.RaycastAll(sourceCharacter.gameObject.transform.position, direction.normalized, 1);
        for (var i = 0; i < hitColliders.Length; i++)
        {
            var script = hitColliders[i].collider.gameObject.GetComponentInChildren<FloorScript>();
            if (script != null && script.entityAbove != null && script.entityAbove is Character && ((Character)script.entityAbove).entityType != sourceCharacter.entityType)
                victims.Add(script.entityAbove as Character);
        }

        // Pads with random repeats so there is one entry per hit. With 2 victims and a hit count
        // of 4, two random copies are appended; Random.Range with int bounds excludes the upper
        // bound. If there are already more victims than hits, the extra ones may never be picked.
        if (victims.Count < (int)sourceCharacter.skills[skill].actionParams[index])
            for (var i = victims.Count; i < (int)sourceCharacter.skills[skill].actionParams[index]; i++)
                victims.Add(victims[Random.Range(0, victims.Count)]);


        for (var i = 0; i < (int)sourceCharacter.skills[skill].actionParams[index]; i++)
        {
            // Entry 0 is the original target, so the first strike always lands on it.
            if (i == 0)
                rand = 0;
            else
                rand = Random.Range(0, victims.Count);

            // Whole-unit offsets from attacker to victim. They place the effect halfway toward the
            // victim and orient the hit animation.
            int positionX = (int)victims[rand].gameObject.transform.position.x - (int)sourceCharacter.gameObject.transform.position.x;
            int positionZ = (int)victims[rand].gameObject.transform.position.z - (int)sourceCharacter.gameObject.transform.position.z;

            var tempCharacter = victims[rand] as Character;
            var tempEntity = victims[rand] as QuestInteractableEntity;

            if (tempCharacter != null)
            {
                tempCharacter.AddDamage(damageData);
                Global.characterSound.PlayMultiAttackSound();
                HitAnimation(sourceCharacter, tempCharacter, positionX, positionZ);
            }
            else if (tempEntity != null)
            {
                tempEntity.controller.AddDamage(damageData);
                Global.characterSound.PlayMultiAttackSound();
                HitAnimation(sourceCharacter, tempCharacter, positionX, positionZ);
            }

            // Removing the struck entry keeps the list one entry per remaining hit, so the random
            // index stays in range.
            victims.RemoveAt(rand);

            var emitterItem = Object.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight"));
            emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * positionX, 0.5f, 0.5f * positionZ);
            CombatLog.inst.AddText(OffensiveSkillLog());

            // Spaces the strikes half a second apart.
            yield return new WaitForSeconds(0.5f);
        }

        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
    }
}
