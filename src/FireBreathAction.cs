/*
 * Casts a fire breath in a straight line from the caster. It aims at the nearest tile of a
 * character target, or straight at any other target, and raycasts along that direction to collect
 * floor tiles. Walking the tiles nearest first, it gathers revealed characters other than the
 * caster and prisoners, and stops at a revealed entity that blocks shots or at a wall. The
 * blocker's distance sets the visible flame length. Victims are then hit one by one with 0.2 s
 * pauses before the flame effect is spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;

/// <summary>
/// The action component that handles fire breath effect. 
/// </summary>
public class FireBreathAction : AoeSkillAction
{
    /// <summary>
    /// Length of the ray: int.MaxValue for boss monsters, otherwise the skill range.
    /// </summary>
    private int colisionRange;
    /// <summary>
    /// Initialize a new instance of a skill action
    /// </summary>
    /// <param name="source">The character that is assigned to this action</param>
    /// <param name="target">The target entity of this action</param>
    /// <param name="actionParameters">different variable provided for inherited classes</param>
    public FireBreathAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        // The animation time scales with the game speed after it is cast to int.
        animationTime = 9f * (int)Global.gameSpeed;
        // The cast is logged when the action is constructed, before the coroutine runs.
        CombatLog.inst.AddText(TargetlessSkillLog());
    }

    /// <summary>
    /// Override method. Stop when current action ended.
    /// </summary>
    /// <returns>current action coroutine</returns>
    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayFireBreathSound();

        //Boss monsters can shoot beyond skill range
        if (sourceCharacter is Monster && (sourceCharacter as Monster).rank == CharacterRank.Boss)
            colisionRange = int.MaxValue;
        else
            colisionRange = currentSkill.range;

        // Grid key of the cell one step past the current tile, looked up in the room's walls.
        Vector2 temp = Vector2.zero;
        // The first thing that stops the flame; null means the flame runs the full skill range.
        BaseEntity tempEntity = null;
        List<FloorScript> scripts = new List<FloorScript>();

        GameObject[] tiles = sourceCharacter.GetTilesUnderCharacter;
        Vector3 direction;
        if (targetEntity is Character)
        {
            GameObject[] tilesTarget = (targetEntity as Character).GetTilesUnderCharacter;
            // Multi-tile targets are aimed at the target cell closest to the caster's first tile.
            Array.Sort(tilesTarget, (x, y) => Vector3.Distance(tiles[0].transform.position, x.transform.position).CompareTo(Vector3.Distance(tiles[0].transform.position, y.transform.position)));
            direction = (tilesTarget[0].transform.position - tiles[0].transform.position).normalized;
        }
        else
            direction = ((Vector3)targetEntity.position - (Vector3)sourceCharacter.position).normalized;
        // RaycastAll returns hits in no guaranteed order, which is why the tiles are sorted below.
        RaycastHit[] hitColliders = Physics.RaycastAll(sourceCharacter.gameObject.transform.position, direction, colisionRange);
        for (int i = 0; i < hitColliders.Length; ++i)
        {
            FloorScript script = hitColliders[i].collider.gameObject.GetComponentInChildren<FloorScript>();
            if (script != null)
            {
                scripts.Add(script);
            }
        }
        // The order matters because the loop breaks at the first blocker, so victims beyond it
        // must not be reached first.
        scripts.Sort((x, z) => Vector3.Distance(sourceCharacter.position, x.transform.position).CompareTo(Vector3.Distance(sourceCharacter.position, z.transform.position)));
        for (int i = 0; i < scripts.Count; ++i)
        {
            // A victim must stand on a revealed tile, be a character other than the caster, not be
            // listed already and not have prisoner behaviour.
            if (scripts[i]!=null && scripts[i].entity.isRevealed && scripts[i].entityAbove != null && scripts[i].entityAbove != sourceCharacter && scripts[i].entityAbove is Character && !victims.Contains(scripts[i].entityAbove as Character)
                && !((scripts[i].entityAbove as Character).behavior is PrisonerBehavior))
            {
                victims.Add(scripts[i].entityAbove as Character);
            }

            // A revealed non-character entity that cannot be shot through ends the scan;
            // characters further along are spared.
            if (scripts[i] != null && scripts[i].entityAbove != null && scripts[i].entity.isRevealed && !(scripts[i].entityAbove is Character) && !scripts[i].entityAbove.canShootThrough)
            {
                if (tempEntity == null)
                    tempEntity = scripts[i].entityAbove;
                break;
            }
            else if (scripts[i] != null)
            {
                // Example: a tile at x 3, z 5 with direction (1, 0, 0) gives the key (4, 5).
                temp = new Vector2(Mathf.Abs(Mathf.RoundToInt(scripts[i].gameObject.transform.position.x + direction.x)), Mathf.Abs(Mathf.RoundToInt(scripts[i].gameObject.transform.position.z + direction.z)));
                if (scripts[i].room.walls.ContainsKey(temp))
                {
                    // The tile in front of the wall becomes the end point, so the flame stops
                    // short of the wall.
                    tempEntity = scripts[i].entity;
                    break;
                }
            }
        }

        float range;
        if (tempEntity != null)
        {
            // The flame length is the distance from the caster to the blocker.
            range = PathController.GetDistance(sourceCharacter.position, tempEntity.gameObject.transform.position);
        }
        else
        {
            // With no blocker the plain skill range is used, even for bosses whose ray was
            // unlimited.
            range = currentSkill.range;
        }

        // Each victim takes the hit animation along the rounded direction, damage, health and
        // combat checks, and a log line.
        for (int i = 0; i < victims.Count; ++i)
        {
            HitAnimation(victims[i], Mathf.RoundToInt(direction.x), Mathf.RoundToInt(direction.z));
            victims[i].AddDamage(damageData);
            CheckTargetCharacterHp(victims[i]);
            CheckTargetCombat(victims[i]);
            CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, victims[i], damageData));
            // The 0.2 s pause staggers the hits, so the flame only appears after the last victim.
            yield return new WaitForSeconds(.2f);
        }

        GameObject beam = Instantiate(ResourceManager.GetObject<GameObject>("CFX_Flame2"));
        beam.transform.position = sourceCharacter.movable.transform.position + new Vector3(0,0.5f,0);
        beam.transform.localRotation = Quaternion.LookRotation(direction);
        ParticleSystem effect = beam.GetComponent<ParticleSystem>();
        ParticleSystem.ShapeModule shape = effect.shape;
        // Stretches the particle shape so the drawn flame matches the computed range.
        shape.length = range;

        // The action ends 0.6 s after the flame appears.
        yield return new WaitForSeconds(.6f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    /// <summary>
    /// Override method. Outputs the log texts that describe this action result.
    /// </summary>
    public override void ActionLog()
    {
    }
}
