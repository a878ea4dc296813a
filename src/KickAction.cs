/*
 * Kicks the target away along the caster-to-target axis by up to kickRange tiles, stopping before
 * the first tile that is not a free floor. DoKick probes each step and records the last free tile
 * in kickPosition. A tilt tween followed by a caster lean applies damage through DoDamage. If a
 * landing tile was found, the target hops to it in an arc and the collision map is updated;
 * otherwise it only takes damage. Input stays blocked for the whole sequence.
 */
using System.Collections;

using UnityEngine;

public class KickAction : SingleTargetSkillAction
{
    Vector3 oldPosition;
    Vector3 direction;
    Vector3 kickPosition = Vector3.zero;
    Vector3 rotation;
    int kickRange;

    public KickAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
    }
    public override IEnumerator Coroutine()
    {
        InputBlocker.inst.blockEnable = true;
        if (sourceCharacter.behavior is WizardOfGemsBoss)
            Global.characterSound.PlayBossKickSound();
        else
            Global.characterSound.PlayKickSound();
        oldPosition = targetCharacter.position;
        // Parameter index by skill type: a normal skill uses 1, or 2 at max level; a gold skill
        // uses 1, or 3 at max level.
        if (!currentSkill.isGoldSkill)
        {
            if (currentSkill.maxLevel)
            {
                kickRange = (int)actionParameters[2];
            }
            else
            {
                kickRange = (int)actionParameters[1];
            }
        }
        else
        {
            if (currentSkill.maxLevel)
            {
                kickRange = (int)actionParameters[3];
            }
            else
            {
                kickRange = (int)actionParameters[1];
            }
        }
  
        // The x axis is checked first; for an axis-aligned hit the component is ±1, so each step
        // moves one tile.
        direction = (targetEntity.position - sourceCharacter.chip.transform.position).normalized;
        float rotationCoef = 15;

        Vector3 nextPosition;
        if (direction.x != 0)
        {
            // Steps start from the target's unmoved position. For example, with a range of 3, free
            // tiles at 1 and 2 and a blocked tile at 3, the loop breaks at 3 and kickPosition
            // stays on tile 2.
            for (int i = 1; i <= kickRange; i++)
            {
                nextPosition = new Vector3(targetEntity.chip.transform.position.x + i * direction.x, targetEntity.chip.transform.position.y, targetEntity.chip.transform.position.z);
                if (!DoKick(nextPosition))
                {
                    break;
                }

                // The lean direction is set only after a successful step. If the first step fails,
                // rotation stays zero, the callback below skips damage, and the no-move branch
                // deals it instead, so damage is applied exactly once.
                if (direction.x > 0)
                {
                    rotation = new Vector3(0, 0, rotationCoef);
                }
                else
                {
                    rotation = new Vector3(0, 0, -rotationCoef);
                }
            }
        }
        else if (direction.z != 0)
        {
            for (int i = 1; i <= kickRange; i++)
            {
                nextPosition = new Vector3(targetEntity.chip.transform.position.x, targetEntity.chip.transform.position.y, targetEntity.chip.transform.position.z + i * direction.z);
                if (!DoKick(nextPosition))
                {
                    break;
                }

                if (direction.z > 0)
                {
                    rotation = new Vector3(rotationCoef, 0, 0);
                }
                else
                {
                    rotation = new Vector3(-rotationCoef, 0, 0);
                }
            }
        }
        // The target tilts 15 degrees about the axis perpendicular to the kick; the int casts give
        // ±1 only for axis-aligned directions.
        LeanTween.rotate(targetEntity.chip.gameObject, targetEntity.chip.gameObject.gameObject.transform.eulerAngles + new Vector3(-15 * (int)direction.z, 0f, 15 * (int)direction.x), 0.15f).onComplete = () =>
        {
            if (rotation.x != 0)
            {
                LeanTween.rotateX(sourceCharacter.chip.gameObject, rotationCoef, 0.1f).onComplete = () =>
                {
                    DoDamage();
                    LeanTween.rotateX(sourceCharacter.chip.gameObject, 0, 0.1f);
                };
            }
            else if (rotation.z != 0)
            {
                LeanTween.rotateZ(sourceCharacter.chip.gameObject, rotationCoef, 0.1f).onComplete = () =>
                {
                    DoDamage();
                    LeanTween.rotateZ(sourceCharacter.chip.gameObject, 0, 0.1f);
                };
            }
        };

        // This wait outlasts the 0.15 s tilt plus the 0.1 s lean, so damage lands before the
        // flight starts.
        yield return new WaitForSeconds(0.35f);

        // Vector3.zero serves as the "no landing tile found" value.
        if (kickPosition != Vector3.zero)
        {
            float startY = targetEntity.gameObject.transform.position.y;
            float animationTime = 0;
            float timeCoefficent = 0.3f;
            float posDifference = 0f;

            posDifference = Vector3.Distance(kickPosition, targetEntity.chip.transform.position);
            // Flight time scales with distance at 0.3 s per unit. For example, 2 units gives 0.6
            // s: spin over 0.075 s, then rise and fall over 0.3 s each.
            animationTime = Mathf.Abs(posDifference) * timeCoefficent;
            LeanTween.rotateLocal(targetEntity.chip.gameObject, rotation, animationTime / 8f);
            LeanTween.move(targetEntity.movable, new Vector3(kickPosition.x, 0f, kickPosition.z), animationTime);
            LTDescr desc = LeanTween.moveLocalY(targetEntity.chip.gameObject, 1, animationTime / 2f).setEase(LeanTweenType.animationCurve);
            desc.onComplete = () =>
            {
                LeanTween.moveLocalY(targetEntity.chip.gameObject, 0, animationTime / 2f).setEase(LeanTweenType.animationCurve).onComplete = () =>
                {
                    GameObject quakeEffect = Instantiate(ResourceManager.GetObject<GameObject>("TargetedQuakeEffect"));
                    quakeEffect.transform.parent = Global.levelGeometry.transform;
                    quakeEffect.transform.position = new Vector3(targetEntity.chip.transform.position.x, targetEntity.chip.transform.position.y, targetEntity.chip.transform.position.z);
                    // After landing, the root is moved to the tile and the child offsets left by
                    // the tweens are reset to zero.
                    targetEntity.gameObject.transform.position = kickPosition;
                    targetEntity.movable.transform.localPosition = Vector3.zero;
                    targetEntity.chip.transform.localPosition = Vector3.zero;
                    LeanTween.rotateLocal(targetEntity.chip.gameObject, new Vector3(0, 0, 0), animationTime / 8f).onComplete = () =>
                    {
                        targetCharacter.faceDirection = MathHelper.GetDirectionEnum(targetEntity.gameObject.transform.position, sourceCharacter.gameObject.transform.position, 1);
                        
                    };
                };
            };
            // Waits out the flight plus the final un-rotation, then a further quarter second.
            yield return new WaitForSeconds(animationTime + animationTime / 8f);

            yield return new WaitForSeconds(0.25f);
            // Frees the old tile and marks the new one as occupied; by this point
            // targetCharacter.position reflects the moved root.
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(oldPosition, false,targetCharacter.gridSize) });
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(targetCharacter.position, true, targetCharacter.gridSize) });
            sourceCharacter.StopAct();
            status = ActionStatus.Finished;
        }
        else
        {
            LeanTween.rotateLocal(targetEntity.chip.gameObject, new Vector3(0, 0, 0), 0.25f);
            DoDamage();
            yield return new WaitForSeconds(0.25f);
            targetCharacter.faceDirection = MathHelper.GetDirectionEnum(targetEntity.gameObject.transform.position, sourceCharacter.gameObject.transform.position, 1);
            sourceCharacter.StopAct();
            status = ActionStatus.Finished;
        }
        // Reached on both branches, releasing the input block set at the start.
        InputBlocker.inst.blockEnable = false;
    }

    /// <summary>
    /// Applies the hit animation, damage, HP and combat checks, and the log line. Logging happens
    /// here, so ActionLog stays empty.
    /// </summary>
    void DoDamage()
    {
        int path;
        int stop;
        GetDirection(out path, out stop);
        HitAnimation(targetCharacter, path, stop);
        AddDamage(damageData);
        CheckTargetCharacterHp(targetCharacter);
        CheckTargetCombat(targetCharacter);
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }

    /// <summary>
    /// Returns true and sets kickPosition when a non-occupied "Floor" collider sits at the given x
    /// and z; the collision-map lookup uses the absolute x, as elsewhere.
    /// </summary>
    bool DoKick(Vector3 position)
    {
        Collider[] hitCollidersCornerFloor = Physics.OverlapBox(new Vector3(position.x, 0f, position.z), new Vector3(0.1f, 0.1f, 0.1f));
        Vector2 tempFloor;
        for (int i = 0; i < hitCollidersCornerFloor.Length; i++)
        {
            tempFloor = new Vector2(Mathf.Abs(hitCollidersCornerFloor[i].gameObject.transform.position.x), hitCollidersCornerFloor[i].gameObject.transform.position.z);
            bool isOccupied = PathController.GetColisionMapState(tempFloor, 1);
            if (hitCollidersCornerFloor[i].gameObject.name.Contains("Floor") && !isOccupied)
            {
                kickPosition = hitCollidersCornerFloor[i].gameObject.transform.position;
                return true;
            }
        }
        return false;
    }
    public override void ActionLog()
    {
    }
}
