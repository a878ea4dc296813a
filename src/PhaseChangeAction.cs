/*
 * Relocates the source character to a random free floor tile in its room, then fully heals it. The
 * coroutine blocks input, hides the nameplate, frees the character's tiles and plays a soul
 * effect. It then chains two one-second chip tweens: the first sinks the chip and teleports the
 * character, the second raises it again. Only the last tween callback re-occupies the tiles,
 * restores health and mana, unblocks input and sets Finished. The coroutine returns after one
 * second, so completion depends on the tween callbacks and not on the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhaseChangeAction : BaseAction
{
    /// <summary>
    /// skillTile holds the destination chosen by CreateZoneForSkill.
    /// </summary>
    Vector3 skillTile;
    /// <summary>
    /// roomTiles collects candidate tiles; as a field it keeps earlier entries if
    /// CreateZoneForSkill runs again.
    /// </summary>
    List<NoninteractableEntity> roomTiles = new List<NoninteractableEntity>();

    public PhaseChangeAction(Character source, BaseEntity target = null, params object[] actionParameters) : 
        base(source, target, actionParameters)
    {
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        InputBlocker.inst.blockEnable = true;
        sourceCharacter.nameplateController.SetNameplateState(false);
        sourceCharacter.desumoning = true;
        // The character's own tile is freed before the candidates are gathered, so its current
        // tile can also be chosen.
        PathController.ChangeCollisionMapTileState(new CollisionElement(sourceCharacter.location, false, sourceCharacter.gridSize));
        GameObject effect = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_Soul"));
        effect.transform.position = sourceCharacter.gameObject.transform.position;
        effect.transform.parent = sourceCharacter.gameObject.transform;
        CreateZoneForSkill(sourceCharacter);
        // The chip sinks to two units below the destination's y. The root then moves to the
        // destination's x and z, keeping its own y, a second soul effect spawns there, and the
        // chip rises back to the destination's y.
        LeanTween.moveLocalY(sourceCharacter.chip.gameObject, skillTile.y - 2, 1f).onComplete = delegate{           
            sourceCharacter.gameObject.transform.position = new Vector3(skillTile.x, sourceCharacter.gameObject.transform.position.y, skillTile.z);
            effect = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_Soul"));
            effect.transform.position = skillTile;
            effect.transform.parent = sourceCharacter.gameObject.transform;
            LeanTween.moveLocalY(sourceCharacter.chip.gameObject, skillTile.y, 1f).onComplete = delegate { 
                // After the move, the new location is marked occupied before the character is
                // reset and made visible again.
                PathController.ChangeCollisionMapTileState(new CollisionElement(sourceCharacter.location, true, sourceCharacter.gridSize));
                sourceCharacter.StopAct();
                sourceCharacter.health.current = sourceCharacter.health.max;
                sourceCharacter.mana.current = sourceCharacter.mana.max;
                sourceCharacter.nameplateController.SetNameplateState(true);
                InputBlocker.inst.blockEnable = false;
                status = ActionStatus.Finished;
                sourceCharacter.desumoning = false;
            };
        };
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Candidates are Floor and DrainFloor tiles in the character's room whose x and z, with y set
    /// to 0, are free for size 1. Random.Range with integers excludes the upper bound, so the index
    /// runs from 0 to Count - 1. If no tile qualifies, roomTiles[0] throws.
    /// </summary>
    private void CreateZoneForSkill(Character player)
    {
        for (int i = 0; i < player.room.noninteractableEnties.Count; i++)
        {
            if (player.room.noninteractableEnties[i].type.EqualsOne(NonInteractableEntityType.Floor, NonInteractableEntityType.DrainFloor))
            {
                if (!PathController.GetColisionMapState(new Vector3(player.room.noninteractableEnties[i].gameObject.transform.position.x, 0, player.room.noninteractableEnties[i].gameObject.transform.position.z), 1))
                {

                    roomTiles.Add(player.room.noninteractableEnties[i]);

                }
            }
        }
        int rnd = UnityEngine.Random.Range(0, roomTiles.Count);
        skillTile = roomTiles[rnd].gameObject.transform.position;
    }

    public override void ActionLog()
    {
    }
}
