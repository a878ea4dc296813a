/*
 * Fires a beam from the caster toward the target. It raycasts every collider within the skill
 * range, keeps their floor scripts and sorts them by distance. Walking outward, it adds revealed
 * characters to victims until a non-character occupant, or a wall just beyond a tile, stops the
 * beam. Each victim is hit 0.2 s apart. Then the beam particle is spawned with its shape length
 * set to the distance reached.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class LaserBeamAction : AoeSkillAction
{
    int colisionRange;
    public LaserBeamAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {       
        // Nine times the integer value of the game speed setting.
        animationTime = 3f * 3f * (int)Global.gameSpeed;
        // The skill is logged once here; each victim gets its own line in Coroutine, so ActionLog
        // stays empty.
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
    public override IEnumerator Coroutine()
    {
        colisionRange = currentSkill.range;
        Vector2 temp = new Vector2();
        BaseEntity tempEntity = null;
        List<FloorScript> scripts = new List<FloorScript>();
        Vector3 direction = (targetEntity.position - sourceCharacter.position).normalized;
        // RaycastAll returns hits in no guaranteed order, hence the distance sort below.
        RaycastHit[] hitColliders = Physics.RaycastAll(sourceCharacter.gameObject.transform.position,direction, colisionRange);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            FloorScript script = hitColliders[i].collider.gameObject.GetComponentInChildren<FloorScript>();
            if (script != null)
            {
                scripts.Add(script);
            }
        }
        scripts.Sort((x, z) => Vector3.Distance(sourceCharacter.position, x.transform.position).CompareTo(Vector3.Distance(sourceCharacter.position, z.transform.position)));
        for (int i = 0; i < scripts.Count; i++)
        {
            // A victim must stand on a revealed tile, be a Character other than the caster, and
            // not be listed already.
            if (scripts[i] != null && scripts[i].entity.isRevealed && scripts[i].entityAbove != null && scripts[i].entityAbove != sourceCharacter && scripts[i].entityAbove is Character && !victims.Contains(scripts[i].entityAbove as Character))
            {
                victims.Add(scripts[i].entityAbove as Character);
            }
            // tempEntity tracks the farthest revealed tile that is empty or holds a character,
            // which is where the beam currently reaches.
            if (scripts[i] != null && (scripts[i].entityAbove == null || (scripts[i].entityAbove != null && scripts[i].entityAbove is Character)) && scripts[i].entity.isRevealed)
            {
                tempEntity = scripts[i].entity;
            }
            else if (scripts[i] != null && scripts[i].entityAbove != null && scripts[i].entity.isRevealed && !(scripts[i].entityAbove is Character))
            {
                // If a non-character occupant blocks the beam before any tile was reached, the
                // beam ends at that occupant.
                if (tempEntity == null)
                {
                    tempEntity = scripts[i].entityAbove;
                }
                break;
            }
            if (scripts[i] != null)
            {
                // Looks one tile ahead along the direction, using rounded absolute coordinates; a
                // wall there ends the beam on the current tile.
                temp = new Vector2(Mathf.Abs(Mathf.RoundToInt(scripts[i].gameObject.transform.position.x + direction.x)), Mathf.Abs(Mathf.RoundToInt(scripts[i].gameObject.transform.position.z + direction.z)));

                if (scripts[i].room.walls.ContainsKey(temp))
                {
                    tempEntity = scripts[i].entity;
                    break;
                }
            }
        }
        // With no tile reached, the beam length falls back to the full skill range.
        float range = tempEntity != null ? PathController.GetDistance(sourceCharacter.position, tempEntity.gameObject.transform.position) : colisionRange;
        for (int i = 0; i < victims.Count; i++)
        {
            HitAnimation(victims[i], Mathf.RoundToInt(direction.x), Mathf.RoundToInt(direction.z));
            victims[i].AddDamage(damageData);
            CheckTargetCharacterHp(victims[i]);
            CheckTargetCombat(victims[i]);
            CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, victims[i], damageData));
            yield return new WaitForSeconds(0.2f);
        }
        GameObject beam = Instantiate(ResourceManager.GetObject<GameObject>("CFX_LaserBeam"));
        beam.transform.position = sourceCharacter.movable.transform.position + new Vector3(0f, 0.5f, 0f);
        // The beam faces the target itself, while its length comes from the distance computed
        // above.
        beam.transform.localRotation = Quaternion.LookRotation(targetEntity.gameObject.transform.position - sourceCharacter.gameObject.transform.position);

        ParticleSystem effect = beam.GetComponent<ParticleSystem>();
        var shape = effect.shape;
        shape.length = range;
        yield return new WaitForSeconds(0.6f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }
    public override void ActionLog()
    {
    }
}
