/*
 * Throws a shuriken that hits the target and then bounces between nearby enemies. Each hit lands
 * in a tween completion callback, and each flight is followed by a wait slightly longer than the
 * flight. The number of targets depends on the skill's gold and max-level state. Each bounce
 * lowers the shared first effect's modifier by a fixed percentage, and the original value is
 * restored once the chain ends. SelectNextTarget supplies each bounce target, skipping characters
 * already hit, and a quest-entity first target ends the chain after one hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RicochetingThrowAction : SingleTargetSkillAction {
        BaseEntity lastCharacterTarget;
        List<Vector3> pathPositions;
        Character targetTemp;
        /// <summary>
        /// Characters already hit during this throw; SelectNextTarget skips anyone listed.
        /// </summary>
        List<Character> enemyCoordinatesList = new List<Character>();
        List<Character> enemyDamagedList = new List<Character>();
        /// <summary>
        /// Character picked by the latest SelectNextTarget call, read by the bounce tween that
        /// follows it.
        /// </summary>
        Character target;

        /// <summary>
        /// Percentage taken off the first effect's modifier on each bounce, read from
        /// actionParameters[4].
        /// </summary>
        int damageReduction;
        int possibleTargetCount;
        int starRadius;
        /// <summary>
        /// Original modifier, saved because the bounces edit the shared effect in place.
        /// </summary>
        float modifier;


    public RicochetingThrowAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        damageReduction = (int)actionParameters[4];
        starRadius = currentSkill.radius;
    }

    public override IEnumerator Coroutine()
    {
        DamageData damage = damageData;

        modifier = damage.effects[0].modifier;
        float distance = Vector3.Distance(sourceCharacter.location, targetEntity.location);
        float animationSpeed = 0;
        float speedCoef = 0.2f;

        // Flight time is 0.2 s per unit of caster-to-target distance, so 5 units gives 1 s.
        animationSpeed = distance * speedCoef;

        // Target count: parameter 1 for a normal skill below max level, 2 for a normal max-level
        // or a gold lower-level skill, 3 for a gold max-level skill. The first hit counts as one,
        // so the loop runs count minus 1 bounces.
        if (!currentSkill.isGoldSkill && (currentSkill.maxLevel))
        {
            possibleTargetCount = (int)actionParameters[2];
        }
        else if (currentSkill.isGoldSkill && currentSkill.maxLevel)
        {
            possibleTargetCount = (int)actionParameters[3];
        }
        else if (currentSkill.isGoldSkill && !currentSkill.maxLevel)
        {
            possibleTargetCount = (int)actionParameters[2];
        }
        else
        {
            possibleTargetCount = (int)actionParameters[1];
        }

        enemyCoordinatesList.Add(targetCharacter);
        Vector3 currentTarget = targetPosition;
        Vector3 direction;
        if (targetCharacter != null)
        {
            direction = (targetCharacter.position - sourceCharacter.position).normalized;
        }
        else
        {
            direction = (targetEntity.position - sourceCharacter.position).normalized;
        }

        GameObject arrow = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetObject<GameObject>("ShurikenThrow"));
        arrow.transform.position = sourceCharacter.movable.transform.position;
        arrow.transform.position = new Vector3(arrow.transform.position.x, 0.75f, arrow.transform.position.z);
        // Damage is applied in onComplete, when the shuriken arrives, not at the yield below.
        LeanTween.move(arrow, new Vector3(targetEntity.position.x, 0.3f, targetEntity.position.z), animationSpeed).onComplete = () =>
        {
            if (targetCharacter != null)
            {
                CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, targetCharacter, damage));
                targetCharacter.AddDamage(damage);
                if (!damage.isDodged)
                {
                    Global.characterSound.PlayRicochetingThrowSound();
                }
                HitAnimation(targetCharacter, Mathf.RoundToInt(direction.x), Mathf.RoundToInt(direction.z));
            }
            else if (targetEntity is QuestInteractableEntity)
            {
                IQuestInteractableEntityController questTarget = targetEntity.gameObject.GetComponentInChildren<IQuestInteractableEntityController>();
                questTarget.AddDamage(damageData);
                CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, targetEntity, damage));
                if (!damage.isDodged)
                {
                    Global.characterSound.PlayRicochetingThrowSound();
                }
                // Hitting a quest entity sets the count to 1, so the bounce loop runs zero times.
                possibleTargetCount = 1;
            }
        };
        // The extra 0.2 s lets onComplete run before the loop reads possibleTargetCount.
        yield return new WaitForSeconds(animationSpeed + 0.2f);

        for (int i = 0; i < possibleTargetCount - 1; i++)
        {
            // Each bounce searches around the previous hit position; Vector3.zero means no new
            // enemy was found and ends the chain.
            Vector3 nextTargetCheck = SelectNextTarget(starRadius, currentTarget);
            if (nextTargetCheck != Vector3.zero)
            {
                distance = Vector3.Distance(sourceCharacter.location, targetEntity.location);
                animationSpeed = 0;
                animationSpeed = distance * speedCoef;
                currentTarget = nextTargetCheck;
                // Example with damageReduction 20 and modifier 1.0: successive bounces use 0.8,
                // 0.6 and 0.4, because the reduction accumulates on the shared effect.
                damage.effects[0].modifier -= damageReduction / 100f;
                direction = (target.position - sourceCharacter.position).normalized;
                enemyCoordinatesList.Add(target);

                // The callback reads the target field when it fires, and the wait below keeps the
                // next SelectNextTarget call from replacing that field first.
                LeanTween.move(arrow, new Vector3(target.position.x, 0.3f, target.position.z), animationSpeed).onComplete = () =>
                {
                    CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, target, damage));
                    target.AddDamage(damage);
                    if (!damage.isDodged)
                    {
                        Global.characterSound.PlayRicochetingThrowSound();
                    }
                    HitAnimation(target, Mathf.RoundToInt(direction.x), Mathf.RoundToInt(direction.z));
                };
                yield return new WaitForSeconds(animationSpeed + 0.2f);

            }
            else
            {
                break;
            }
        }

        yield return new WaitForSeconds(0.02f);
        // Restoring the saved modifier undoes every per-bounce reduction on the shared effect.
        damage.effects[0].modifier = modifier;

        GameObject.Destroy(arrow);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    /// <summary>
    /// Grows an OverlapBox around lastTarget with half-extents 0, 1, up to radius minus 1, so
    /// radius 3 probes boxes 0, 2 and 4 units wide. It returns the ground position of the first
    /// collider with an UpdateCharacterRoom whose character has another entityType, is not a
    /// prisoner, is not dying and is not yet in enemyCoordinatesList, and it sets target to that
    /// character.
    /// </summary>
    private Vector3 SelectNextTarget(float radius, Vector3 lastTarget)
    {
        for (int i = 0; i < radius; i++)
        {
            Collider[] enemies = Physics.OverlapBox(new Vector3(lastTarget.x, 0f, lastTarget.z),
                                                new Vector3(i, i, i));
            for (int j = 0; j < enemies.Length; j++)
            {
                if (enemies[j].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                {
                    UpdateCharacterRoom updateScript = enemies[j].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                    targetTemp = updateScript.thisCharacter;
                    if (sourceCharacter.entityType != targetTemp.entityType && !(targetTemp.behavior is PrisonerBehavior) && !targetTemp.isDying)
                    {
                        Vector3 tempTarget = new Vector3(enemies[j].gameObject.transform.position.x, 0f, enemies[j].gameObject.transform.position.z);
                        bool coordinatesFree = false;
                        for (int z = 0; z < enemyCoordinatesList.Count; z++)
                        {
                            // coordinatesFree becomes true when the character was already hit, and
                            // such characters are passed over.
                            if (enemyCoordinatesList[z] == targetTemp)
                            {
                                coordinatesFree = true;
                                break;
                            }
                        }
                        if (coordinatesFree == false)
                        {
                            target = updateScript.thisCharacter;
                            return tempTarget;
                        }
                    }
                }
            }
        }
        return Vector3.zero;
    }

    public override void ActionLog()
    {
    }

}
