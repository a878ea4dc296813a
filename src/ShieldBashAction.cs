/*
 * Shield bash that damages one target and, at max skill level, knocks it back. Coroutine damages
 * and checks the target, then spawns a quake effect on it. At max level it steps outward from the
 * target along the source-to-target direction, up to kickRange times, keeping each free floor tile
 * DoKick finds and stopping at the first blocked step. If a tile was kept, the target's collision
 * cells are toggled, the target slides there with a tilt, and the cells are toggled again.
 * Otherwise only a second hit animation plays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShieldBashAction : SingleTargetSkillAction {
    /// <summary>
    /// Tilt applied to the target during the slide; it is set inside the kick loops.
    /// </summary>
    Vector3 rotation;

    /// <summary>
    /// Maximum number of knockback steps, read from actionParams[2] for gold skills and
    /// actionParams[1] otherwise.
    /// </summary>
    int kickRange;
    Vector3 direction;
    /// <summary>
    /// Farthest free tile found by DoKick. Vector3.zero means no kick takes place.
    /// </summary>
    Vector3 kickPosition = Vector3.zero;
    public ShieldBashAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) {
    }

    public override IEnumerator Coroutine() {
        Global.characterSound.PlayShieldBashSound();
        if (currentSkill.isGoldSkill) {
            kickRange = (int)currentSkill.actionParams[2];
        }
        else {
            kickRange = (int)currentSkill.actionParams[1];
        }

        AddDamage(damageData);
        CheckTargetCharacterHp(targetCharacter);
        CheckTargetCombat(targetCharacter);
        int directionX = 0; int directionZ = 0;
        GetDirection(out directionX, out directionZ);
        HitAnimation(sourceCharacter, directionX, directionZ);

        GameObject targetedQuake = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("TargetedQuakeEffect"));
        targetedQuake.transform.parent = Global.levelGeometry.transform;
        if (targetEntity.chip != null) {
            targetedQuake.transform.position = new Vector3(targetEntity.chip.transform.position.x, targetEntity.chip.transform.position.y, targetEntity.chip.transform.position.z);
        }
        else {
            targetedQuake.transform.position = new Vector3(targetEntity.position.x, targetEntity.position.y, targetEntity.position.z);
        }

        if (currentSkill.maxLevel) {
            // Normalized vector from the source's chip to the target. For a target straight along
            // an axis it is a unit vector such as (1,0,0).
            direction = (targetEntity.position - sourceCharacter.chip.transform.position).normalized;
            var rotationCoef = 15f;
            // Any nonzero x selects the x loop, even when z is also nonzero.
            if (direction.x != 0) {
                // Example: kickRange 2, direction (1,0,0), target at x=3. The loop probes x=4,
                // then x=5, and keeps the last free one; a blocked x=4 stops the loop with no
                // kick.
                for (int i = 1; i <= kickRange; i++) {
                    Vector3 nextPosition;
                    if (targetEntity.chip != null) {
                        nextPosition = new Vector3(targetEntity.chip.transform.position.x + i * this.direction.x, targetEntity.chip.transform.position.y, targetEntity.chip.transform.position.z);
                    }
                    else {
                        nextPosition = new Vector3(targetEntity.position.x + i * this.direction.x, targetEntity.position.y, targetEntity.position.z);
                    }
                    if (DoKick(nextPosition) == false) 
                        break;
                    // Tilts 15 degrees about z, with the sign following the push direction.
                    if (direction.x > 0) {
                        rotation = new Vector3(0, 0, rotationCoef);
                    } else {
                        rotation = new Vector3(0, 0, -rotationCoef);

                    }
                }
            }
            else if (direction.z != 0) {
                for (int i = 1; i <= kickRange; i++) {
                    Vector3 nextPosition;
                    if (targetEntity.chip != null) {
                        nextPosition = new Vector3(targetEntity.chip.transform.position.x, targetEntity.chip.transform.position.y, targetEntity.chip.transform.position.z + i * this.direction.z);
                    }
                    else {
                        nextPosition = new Vector3(targetEntity.position.x + i * this.direction.x, targetEntity.position.y, targetEntity.position.z + i * this.direction.z);
                    }
                    if (DoKick(nextPosition) == false)
                        break;
                    if (direction.z > 0) {
                        rotation = new Vector3(rotationCoef, 0, 0);
                    } else {
                        rotation = new Vector3(-rotationCoef, 0, 0);
                    }
                }
            }
        }
        if (kickPosition != Vector3.zero) {
            float animationTime = 0.3f;
            // Writes the inverse of the current collision state at the target's cell. The same
            // toggle runs again after the slide, at the cell the target then occupies.
            PathController.ChangeCollisionMapTileState(new CollisionElement(MathHelper.TranslateVector(targetEntity), !PathController.GetColisionMapState(MathHelper.TranslateVector(targetEntity), targetEntity.gridSize), targetEntity.gridSize));
            // The tilt takes one eighth of the slide time.
            LeanTween.rotateLocal(targetEntity.gameObject, rotation, animationTime / 8f);

            LeanTween.moveLocalX(targetEntity.gameObject, kickPosition.x, animationTime).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveLocalZ(targetEntity.gameObject, kickPosition.z, animationTime).setEase(LeanTweenType.easeOutSine);

            LeanTween.rotateLocal(targetEntity.gameObject, new Vector3(0, 0, 0), 0.3f);
            // Waits out the slide plus the 0.3 second rotation back to zero before toggling the
            // cells again.
            yield return new WaitForSeconds(animationTime + 0.3f);
            PathController.ChangeCollisionMapTileState(new CollisionElement(MathHelper.TranslateVector(targetEntity), !PathController.GetColisionMapState(MathHelper.TranslateVector(targetEntity), targetEntity.gridSize), targetEntity.gridSize));
            yield return new WaitForSeconds(0.25f);

            sourceCharacter.StopAct();
            status = ActionStatus.Finished;
        }
        else {
            HitAnimation(targetCharacter, directionX, directionZ);
            yield return new WaitForSeconds(0.25f);

            sourceCharacter.StopAct();
            status = ActionStatus.Finished;
        }
    }

    /// <summary>
    /// Probes a tiny box at the given x and z at height 0. It returns true on the first "Floor"
    /// collider that is free on the collision map (keyed by absolute x and z) and stores that tile
    /// in kickPosition. It returns false, leaving kickPosition unchanged, when no collider
    /// qualifies.
    /// </summary>
    bool DoKick(Vector3 position) {
        Collider[] array = Physics.OverlapBox(new Vector3(position.x, 0, position.z), new Vector3(0.1f, 0.1f, 0.1f));
        for (int j = 0; j < array.Length; j++) {
            Vector2 vector = new Vector2(Mathf.Abs(array[j].gameObject.transform.position.x), array[j].gameObject.transform.position.z);
            bool temp = PathController.GetColisionMapState(vector, 1);
            if (array[j].gameObject.name.Contains("Floor") && temp == false ) {
                kickPosition = array[j].gameObject.transform.position;
                return true;
            }
        }
        return false;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
