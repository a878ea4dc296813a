/// <summary>
/// Fires a number of arcane missiles from the caster, spreading them round-robin over the primary
/// target and nearby enemies. The count comes from actionParameters and depends on whether the
/// skill is at max level. SelectNearTargets builds enemyTargetsArray, and CalculateRangeForTargets
/// fills enemyTargetsRangeArray in the same index order. Each shot's flight time is derived from
/// that distance. ArcaneMissilesShoot spawns the projectile and applies damage only when its tween
/// completes, so the coroutine waits out each flight plus 0.1 s before the next. After the last
/// missile it checks combat state for every character target, waits 0.2 s and finishes.
/// </summary>
public class ArcaneMissilesAction : SingleTargetSkillAction
{
    private Character tempCharacter;
    private System.Collections.Generic.List<BaseEntity> enemyTargetsArray = new System.Collections.Generic.List<BaseEntity>();
    private float[] enemyTargetsRangeArray;

    public ArcaneMissilesAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        // The targetless log entry is written when the action is created; the individual hits are
        // logged as each missile lands.
        CombatLog.inst.AddText(TargetlessSkillLog());
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        int missileCount;
        if (SkillBook.inst.GetSkill(damageData.skillName).maxLevel)
        {
            // Max level reads parameter index 2, otherwise index 1.
            missileCount = (int)actionParameters[2];
        }
        else
        {
            missileCount = (int)actionParameters[1];
        }
        float animationSpeed = 0f;
        SelectNearTargets();
        CalculateRangeForTargets(enemyTargetsArray);
        float speedCoef = 0.3f;
        int countInArray = enemyTargetsArray.Count;
        int index = 0;

        for (int i = 0; i < missileCount; i++)
        {

            // A distance of 3 gives 3 * 0.3 = 0.9 s; a close target at 1.4 gets the product
            // doubled, 0.84 s, so short hops are not too fast.
            if (enemyTargetsRangeArray[index] > 1.6f)
            {
                animationSpeed = enemyTargetsRangeArray[index] * speedCoef;
            }
            else
            {
                animationSpeed = enemyTargetsRangeArray[index] * speedCoef + enemyTargetsRangeArray[index] * speedCoef;
            }

            // A slot whose target is a non-hitable entity or a character with negative health is
            // used up without a shot or a wait.
            if ((enemyTargetsArray[index] is Character && ((Character)enemyTargetsArray[index]).health.current >= 0) || ((enemyTargetsArray[index] is QuestInteractableEntity && ((QuestInteractableEntity)enemyTargetsArray[index]).isHitable)))
            {
                ArcaneMissilesShoot(enemyTargetsArray[index].position, enemyTargetsRangeArray[index], animationSpeed, enemyTargetsArray[index]);
                yield return new UnityEngine.WaitForSeconds(animationSpeed + 0.1f);
            }

            // With 3 targets and 5 missiles the targets are hit in the order 0, 1, 2, 0, 1.
            if (index == countInArray - 1)
            {
                index = 0;
            }
            else
            {
                index++;
            }

            // This health check runs on the target the index has just advanced to, not the one
            // that was shot.
            if (enemyTargetsArray[index] is Character)
            {
                CheckTargetCharacterHp(enemyTargetsArray[index] as Character);
            }
        }

        for (int i = 0; i < enemyTargetsArray.Count; i++)
        {
            if (enemyTargetsArray[i] is Character)
            {
                CheckTargetCombat(enemyTargetsArray[i] as Character);
            }
        }



        yield return new UnityEngine.WaitForSeconds(0.2f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    private void ArcaneMissilesShoot(UnityEngine.Vector3 targetCoor, float distance, float animationSpeed, BaseEntity selectedCharacter)
    {
        DamageData damage;
        // Returns without spawning anything when the character, or an entity's CrystalHandler, is
        // already at 0 health or below.
        if (selectedCharacter is Character)
        {
            CheckTargetCharacterHp(selectedCharacter as Character);
            if (((Character)selectedCharacter).health.current <= 0)
            {
                return;
            }
        }
        else if ((selectedCharacter.gameObject.GetComponentInChildren<CrystalHandler>() != null && selectedCharacter.gameObject.GetComponentInChildren<CrystalHandler>().health.current <= 0))
        {
            return;
        }
        Global.characterSound.PlayArcaneMissileSound();

        // The missile starts above the caster's chip at height 0.7 and is parented to the level
        // geometry.
        UnityEngine.Vector3 targetPos = sourceCharacter.chip.transform.position;
        UnityEngine.GameObject arcaneMissiles = UnityEngine.Object.Instantiate(ResourceManager.GetObject<UnityEngine.GameObject>("ArcaneMissilesEffect"));
        arcaneMissiles.transform.parent = Global.levelGeometry.transform;
        arcaneMissiles.transform.position = new UnityEngine.Vector3(targetPos.x, 0.7f, targetPos.z);
        // Close targets get a straight eased move down to height 0.5. Farther ones move in X and Z
        // over the full time while Y rises to 1.5 in the first half and falls to 0.5 in the
        // second, which traces an arc.
        if (distance <= 1.6f)
        {
            LeanTween.move(arcaneMissiles, new UnityEngine.Vector3(targetCoor.x, 0.5f, targetCoor.z), animationSpeed).setEase(LeanTweenType.easeInOutSine).onComplete = () =>
            {
                if (selectedCharacter is Character)
                {
                    // Damage is applied only on arrival, and the result is kept locally, so the
                    // shared damageData is not reassigned.
                    damage = ((Character)selectedCharacter).AddDamage(damageData);
                    CheckTargetCharacterHp(selectedCharacter as Character);
                    CombatLog.inst.AddText(UseOffensiveSkill(null, selectedCharacter, damage));
                }
                else if ((selectedCharacter.gameObject.GetComponentInChildren<CrystalHandler>() != null))
                {
                    selectedCharacter.gameObject.GetComponentInChildren<CrystalHandler>().AddDamage(damageData);
                }
                UnityEngine.Object.Destroy(arcaneMissiles);
            };
        }
        else
        {
            LeanTween.moveX(arcaneMissiles, targetCoor.x, animationSpeed).setEase(LeanTweenType.easeInOutSine);
            LeanTween.moveZ(arcaneMissiles, targetCoor.z, animationSpeed).setEase(LeanTweenType.easeInOutSine);
            LeanTween.moveY(arcaneMissiles, 1.5f, animationSpeed / 2f).setEase(LeanTweenType.easeInOutSine).onComplete = () =>
            {
                // The descent is chained to the end of the ascent so the two halves add up to
                // animationSpeed.
                LeanTween.moveY(arcaneMissiles, 0.5f, animationSpeed / 2).setEase(LeanTweenType.easeInOutSine).onComplete = () =>
                {
                    if (selectedCharacter is Character)
                    {
                        damage = ((Character)selectedCharacter).AddDamage(damageData);
                        CheckTargetCharacterHp(selectedCharacter as Character);
                        CombatLog.inst.AddText(UseOffensiveSkill(null, selectedCharacter, damage));
                    }
                    else if ((selectedCharacter.gameObject.GetComponentInChildren<CrystalHandler>() != null))
                    {
                        selectedCharacter.gameObject.GetComponentInChildren<CrystalHandler>().AddDamage(damageData);
                    }
                    UnityEngine.Object.Destroy(arcaneMissiles);
                };
            };
        }
    }

    private void SelectNearTargets()
    {
        // Position is read from targetEntity before the null check below.
        UnityEngine.Vector3 target = targetEntity.position;
        if (targetEntity != null)
        {
            // The primary target is added first, so it sits at index 0 and takes the first
            // missile.
            enemyTargetsArray.Add(targetEntity);
        }
        if (targetEntity is Character)
        {
            // OverlapBox takes half extents, so this searches a 4-unit box centered on the target
            // at y 0.
            var area = UnityEngine.Physics.OverlapBox(new UnityEngine.Vector3(target.x, 0, target.z), new UnityEngine.Vector3(2f, 2f, 2f));
            for (int i = 0; i < area.Length; i++)
            {
                UpdateCharacterRoom updateCharacterRoom = area[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                if (updateCharacterRoom == null)
                {
                    continue;
                }
                tempCharacter = updateCharacterRoom.thisCharacter;
                // A neighbor must have a different entityType than the caster and must not share
                // the primary target's position, which would add it twice.
                if (tempCharacter != null && sourceCharacter.entityType != tempCharacter.entityType && tempCharacter.position != targetEntity.position)
                {
                    // Accepted when the character has no behavior, or is not a prisoner and is
                    // either not a summon or a summon whose master exists and differs in
                    // entityType from the caster.
                    if (tempCharacter.behavior == null || (!(tempCharacter.behavior is PrisonerBehavior) &&
                        (!(tempCharacter.behavior is SummonBehaviour) || (tempCharacter.behavior is SummonBehaviour
                        && tempCharacter.behavior.master != null && tempCharacter.behavior.master.entityType != sourceCharacter.entityType))))
                    {
                        enemyTargetsArray.Add(tempCharacter);
                    }
                }
            }
        }
    }

    private void CalculateRangeForTargets(System.Collections.Generic.List<BaseEntity> arr)
    {
        // Distances are measured from the caster's chip and stored at the same indices as arr.
        enemyTargetsRangeArray = new float[arr.Count];
        for (int i = 0; i < arr.Count; i++)
        {
            enemyTargetsRangeArray[i] = UnityEngine.Vector3.Distance(sourceCharacter.chip.transform.position, arr[i].position);
        }
    }
    public override void ActionLog()
    {
        // Each landing missile writes its own log line.
        return;
    }
}
