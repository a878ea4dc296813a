/*
 * Pulls the target character next to the caster. A beam effect is stretched between the two,
 * followed by a 0.3 s pause. It then picks the caster tile nearest the target that shares the
 * target's x or z, moves the target one direction step from that tile, and snaps it there. Damage
 * and the collision-map update follow.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PullEnemyAction : SingleTargetSkillAction {
    private Vector3 oldPosition;
	private bool targetSelected;
	private Vector3 newPos;

    public PullEnemyAction(Character source = null, BaseEntity target = null,params object[] actionParameters) : base (source, target, actionParameters) {
		  // Grows with game speed: at speed 2 the pull tween lasts 1 second.
		  animationTime = 0.5f * (int)Global.gameSpeed;
    }

    public override IEnumerator Coroutine()
    {
        float distance = Vector3.Distance(sourceCharacter.location, targetEntity.location);
        oldPosition = targetCharacter.position;
        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);
        HitAnimation(sourceCharacter, directionX,directionZ);
        GameObject effect = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_PullEnemy"));
        effect.transform.parent = Global.levelGeometry.transform;
        effect.transform.position = new Vector3(sourceCharacter.position.x, 0.5f, sourceCharacter.position.z);
        ParticleSystemRenderer temp = effect.GetComponent<ParticleSystemRenderer>();
        // A lengthScale of twice the distance stretches the particles across the gap, and
        // LookRotation of caster minus target orients the effect along the line between them.
        temp.lengthScale = Vector3.Distance(sourceCharacter.position, targetCharacter.position) * 2;
        effect.transform.localRotation = Quaternion.LookRotation(sourceCharacter.gameObject.transform.position - targetCharacter.gameObject.transform.position);
        yield return new WaitForSeconds(0.3f);

        GameObject[] tiles = sourceCharacter.GetTilesUnderCharacter;
        // Sorting by distance to the target makes the loop pick the caster tile closest to the
        // target that lines up on x or z.
        Array.Sort(tiles, delegate (GameObject x, GameObject y)
        {
            return Vector3.Distance(x.transform.position, targetCharacter.position).CompareTo(Vector3.Distance(y.transform.position, targetCharacter.position));
        });
        for (int i = 0; i < tiles.Length; i++){
            if (tiles[i].transform.position.x == targetCharacter.position.x)
            {
                // Example: the nearest aligned caster tile at z = 3 with directionZ 1 gives newPos
                // z = 4, keeping the target's x and y. If no tile aligns, newPos keeps its
                // previous value, Vector3.zero on a fresh action.
                newPos = new Vector3(targetCharacter.position.x, targetCharacter.position.y, tiles[i].transform.position.z + directionZ);
                break;
            }
            if (tiles[i].transform.position.z == targetCharacter.position.z)
            {
                newPos = new Vector3(tiles[i].transform.position.x + directionX, targetCharacter.position.y, targetCharacter.position.z);
                break;
            }
        }
        LeanTween.move(targetCharacter.movable, newPos, animationTime);
        GameObject chip = targetCharacter.GetChildInGameobject("chip");
		yield return new WaitForSeconds(animationTime);
		// After the tween the root moves to newPos and the movable child is reset to local zero,
		// so the tweened offset is folded into the root.
		targetCharacter.gameObject.transform.position = newPos;
        targetCharacter.movable.transform.localPosition = Vector3.zero;
        AddDamage(damageData);
        // The old tile is marked free and the new tile occupied here. Damage lands after the pull completes.
        PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(oldPosition, false, targetCharacter.gridSize), new CollisionElement(newPos, true, targetCharacter.gridSize) });
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }
}
