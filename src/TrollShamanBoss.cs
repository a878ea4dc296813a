/*
 * Controls a troll shaman boss that keeps its distance from its target, uses skills and can
 * teleport away. When the public attacked flag is set, Decide teleports to the free tile within 5
 * that lies farthest from the target in the same room. It falls back to normal behavior when no
 * such tile exists. Normal behavior runs away when closer than 6, tries skills and idles if
 * nothing was queued; beyond 15 the boss leaves combat.
 */
using UnityEngine;
using System.Linq;
public class TrollShamanBoss : BossBehavior
{
    private bool previousCombatState;
    private float runAwayDistance;
    public bool attacked = false;

    public TrollShamanBoss(Monster character) : base(character)
    {
        enterCombatRange = 10;
        endCombatRange = 15;
        previousCombatState = character.inCombat;
    }

    public TrollShamanBoss(int characterID) : base(characterID)
    {
        enterCombatRange = 10;
        endCombatRange = 15;
    }


    public override void Decide()
    {
        // The target is fetched before the null and reveal checks; out of combat it is cleared
        // again below.
        target = GetTarget(character);
        if (character == null || !character.room.roomRevealed)
            return;
        if (character.inCombat)
        {
            target = GetTarget(character);
            if (target == null || target.location != targetPreviousCoordinates)
                targetPreviousCoordinates = Vector2.zero;
        }
        else
        {
            target = null;
            character.ClearActions();
        }


        if (target == null)
        {
            IdleNonCombatAction();
        }
        else
        {
            if (attacked)
            {
                FloorScript tile = GetFreeTileToTeleportTo(5);
                if (tile == null)
                {
                    RunNormalBehavior();
                }
                else
                {
                    Teleport(tile);
                }
            }
            else
            {
                RunNormalBehavior();
            }

        }
    }

    private void RunNormalBehavior()
    {
        // Fixed at 6 on every call, so RunAway triggers at any distance below 6 while the target
        // is still within 15.
        runAwayDistance = 6;
        distance = PathController.GetDistance(character, target);
        if (distance <= endCombatRange)
        {
            if (distance < runAwayDistance)
            {
                RunAway(runAwayDistance);
            }


            CheckSelfTypeSkills();
            GetPossibleSkill();
            if (character.currentAction == null)
            {
                character.AddAction(new IdleAction(character, null));
            }
        }
        else
        {
            target = null;
            character.inCombat = false;
        }
    }

    private void Teleport(FloorScript tile)
    {
        // Uses the first skill typed Teleport and zeroes both its cooldowns so it can be cast at
        // once; attacked stays set if no such skill exists.
        for (int i = 0; i < character.skills.Length; i++)
        {
            if (character.skills[i].skillTypes.Contains(SkillType.Teleport))
            {
                character.skills[i].initialCooldown = character.skills[i].currentCooldown = 0;
                character.skills[i].CreateAction(character, tile.entity);
                attacked = false;
                break;
            }
        }
    }

    private FloorScript GetFreeTileToTeleportTo(int range)
    {
        // Candidate tiles lie within 5 of the boss; an empty result means no teleport this turn.
        FloorScript[] tiles = PathController.GetEmptyTiles(character.position, range);
        // check for emptiertiles
        if (tiles.Length == 0)
        {
            return null;
        }

        // Starts from the first tile whatever its room, and replaces it only with later tiles in
        // the boss's room that lie farther from the target.
        FloorScript tileToTeleport = tiles.First();
        float farthestDistance = Vector3.Distance(tileToTeleport.transform.position, target.position);
        for (int i = 1; i < tiles.Length; i++)
        {
            float dist = Vector3.Distance(tiles[i].transform.position, target.position);
            if (dist > farthestDistance && tiles[i].room == character.room)
            {
                tileToTeleport = tiles[i];
                farthestDistance = dist;
            }
        }

        // check if we are in the same room!!
        if (tileToTeleport.room != character.room)
        {
            return null;
        }
        return tileToTeleport;
    }
}
