/*
 * Fires a volley of arrows from the attacker at its target and nearby enemies. SelectNearTargets
 * fills the victims field and CalculateRangeForTargets builds a distance array parallel to it, so
 * both must run before the shot loop indexes them. The loop cycles through victims in turn for the
 * configured number of shots. Each arrow is a LeanTween whose completion callback applies damage,
 * with separate overloads for characters and crystals. The coroutine then waits for the tracked
 * arrows to land before stopping the attacker and marking the action Finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultishotAction : SingleTargetSkillAction
{
    /// <summary>
    /// Scratch reference written by SelectNearTargets. The loop in Coroutine declares its own local
    /// of the same name.
    /// </summary>
    private Character tempCharacter;
    private List<BaseEntity> victims = new List<BaseEntity>();
    /// <summary>
    /// Distance from the attacker to each victim, index-aligned with victims.
    /// </summary>
    private float[] victimsRange;
    private Bounds bounds;
    /// <summary>
    /// Character-bound arrows still in flight. Each one is removed in its tween callback, and the
    /// coroutine waits until the list is empty.
    /// </summary>
    List<GameObject> animatedArrows = new List<GameObject>();

    public MultishotAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }

    public override IEnumerator Coroutine()
    {
        // Shot count comes from actionParameters[2] at max skill level and from
        // actionParameters[1] otherwise.
        int shotsCount;
        if (currentSkill.maxLevel)
            shotsCount = (int)actionParameters[2];
        else
            shotsCount = (int)actionParameters[1];

        float animationSpeed = 0.5f / (int)Global.gameSpeed;

        SelectNearTargets();
        CalculateRangeForTargets(victims);

        var countInArray = victims.Count;
        var index = 0;

        for (var i = 0; i < shotsCount; i++)
        {
            // Flight time scales with distance at 0.1 seconds per unit, e.g. a victim 3 units away
            // gives 0.3 seconds. This replaces the initial value based on game speed.
            animationSpeed = victimsRange[index] / 10; //movement 1 square/0.1sec

            var tempCharacter = victims[index] as Character;
            if (tempCharacter != null)
            {
                CheckTargetCharacterHp(tempCharacter);

                // A victim left at negative health by CheckTargetCharacterHp gets no arrow, but
                // the shot still spends its delay.
                if (tempCharacter.health.current >= 0)
                    Multishot(tempCharacter.chip.transform.position, victimsRange[index], animationSpeed, tempCharacter);
            }
            else if (victims[index].gameObject.GetComponentInChildren<CrystalHandler>() != null)
                Multishot(victims[index].gameObject.transform.position, victimsRange[index], animationSpeed, victims[index].gameObject.GetComponentInChildren<CrystalHandler>());

            // Waits for the arrow's flight plus half a second before the next shot.
            yield return new WaitForSeconds(animationSpeed + 0.5f);

            // Wraps to the first victim after the last, e.g. with 3 victims and 5 shots the order
            // is 0, 1, 2, 0, 1.
            if (index == countInArray - 1)
                index = 0;
            else
                index++;
        }

        yield return new WaitForSeconds(animationSpeed);

        // Only arrows aimed at characters are added to animatedArrows, so this wait covers those
        // arrows.
        yield return new WaitUntil(() => animatedArrows.Count == 0);

        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    /// <summary>
    /// Spawns an arrow at the attacker's chip at height 0.7, aims it at the target and tweens it
    /// with an ease-in curve over animationSpeed seconds. The end height is the vertical center of
    /// the bounds of the victim's Model-tagged mesh. Damage, the combat log, the HP and combat
    /// checks, a hit effect and the hit animation all run in the completion callback, when the
    /// arrow arrives.
    /// </summary>
    void Multishot(Vector3 targetCoor, float distance, float animationSpeed, Character victim)
    {
        Global.characterSound.PlayMultiShotSound();

        int directionX = 0;
        int directionZ = 0;

        var arrow = Object.Instantiate(ResourceManager.GetObject<GameObject>("arrow_model"));
        arrow.transform.parent = Global.levelGeometry.transform;
        var arrowSound = Object.Instantiate(ResourceManager.GetObject<GameObject>("ShootBowEffect"));
        // The bow effect is parented to the arrow so it travels with it.
        arrowSound.transform.parent = arrow.transform;
        arrowSound.transform.localPosition = new Vector3(4.5f, 0, 0);
        arrowSound.transform.localScale = new Vector3(1, 1, 1);
        arrowSound.transform.localRotation = Quaternion.Euler(0f, 90, 0f);

        GetDirection(out directionX, out directionZ);

        arrow.transform.position = new Vector3(sourceCharacter.chip.transform.position.x, 0.7f, sourceCharacter.chip.transform.position.z);
        arrow.transform.LookAt(targetCoor);
        // Turns the model 90 degrees about Y after LookAt so its length lines up with the flight
        // path.
        arrow.transform.eulerAngles += new Vector3(0, 90, 0);

        var victimBody = victim.gameObject.transform.FindDeepChildByTag("Model");
        bounds = victimBody.gameObject.GetComponent<MeshRenderer>().bounds;
        animatedArrows.Add(arrow);
        LeanTween.move(arrow, new Vector3(targetCoor.x, bounds.center.y, targetCoor.z),
            animationSpeed).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
            {
                DamageData tempData = victim.AddDamage(damageData);
                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victim, damageData));
                CheckTargetCharacterHp(victim);
                CheckTargetCombat(victim);
                var arrowHit = Object.Instantiate(ResourceManager.GetObject<GameObject>("ArrowHit"));
                arrowHit.transform.position = victim.movable.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);
                HitAnimation(victim, directionX, directionZ);

                // The arrow leaves the tracking list before it is destroyed, so the coroutine's
                // WaitUntil can finish once every character arrow has landed.
                animatedArrows.Remove(arrow);
                Object.Destroy(arrow);
            });
    }

    /// <summary>
    /// Crystal version, with the same launch and flight. The end height comes from the first
    /// MeshRenderer under the crystal, and the callback only applies damage and spawns the hit
    /// effect. This arrow is not added to animatedArrows.
    /// </summary>
    void Multishot(Vector3 targetCoor, float distance, float animationSpeed, CrystalHandler victim)
    {
        Global.characterSound.PlayMultiShotSound();

        int directionX = 0;
        int directionZ = 0;

        var arrow = Object.Instantiate(ResourceManager.GetObject<GameObject>("arrow_model"));
        arrow.transform.parent = Global.levelGeometry.transform;
        var arrowSound = Object.Instantiate(ResourceManager.GetObject<GameObject>("ShootBowEffect"));
        arrowSound.transform.parent = arrow.transform;
        arrowSound.transform.localPosition = new Vector3(4.5f, 0, 0);
        arrowSound.transform.localScale = new Vector3(1, 1, 1);
        arrowSound.transform.localRotation = Quaternion.Euler(0f, 90, 0f);

        GetDirection(out directionX, out directionZ);

        arrow.transform.position = new Vector3(sourceCharacter.chip.transform.position.x, 0.7f, sourceCharacter.chip.transform.position.z);
        arrow.transform.LookAt(targetCoor);
        arrow.transform.eulerAngles += new Vector3(0, 90, 0);

        var victimBounds = victim.gameObject.GetComponentInChildren<MeshRenderer>().bounds;
        LeanTween.move(arrow, new Vector3(targetCoor.x, victimBounds.center.y, targetCoor.z),
            animationSpeed).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
            {
                victim.AddDamage(damageData);
                var arrowHit = Object.Instantiate(ResourceManager.GetObject<GameObject>("ArrowHit"));
                arrowHit.transform.position = victim.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);

                Object.Destroy(arrow);
            });
    }


    /// <summary>
    /// Adds the primary target first, then characters found in a box of half extents 2 (4 units per
    /// side) centered on the target at ground level.
    /// </summary>
    private void SelectNearTargets()
    {
        Vector3 targetCoor;
        // Entities without a chip fall back to their GameObject position.
        if (targetEntity.chip != null)
            targetCoor = targetEntity.chip.transform.position;
        else
            targetCoor = targetEntity.gameObject.transform.position;

        victims.Add(targetEntity);

        Collider[] hitColliders = Physics.OverlapBox(new Vector3(targetCoor.x, 0, targetCoor.z), new Vector3(2, 2, 2));

        for (var i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
            {
                var tempUpdater = hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();

                tempCharacter = tempUpdater.thisCharacter;

                // Keeps only characters whose entityType differs from the attacker's. It skips the
                // one on the target's chip so the target is not listed twice, and drops prisoners
                // and dying characters.
                if (sourceCharacter.entityType != tempCharacter.entityType)
                    if (targetEntity.chip == null || tempCharacter.chip.transform.position != targetEntity.chip.transform.position)
                         if (!(tempCharacter.behavior is PrisonerBehavior) && !tempCharacter.isDying)
                            victims.Add(tempCharacter);
            }
        }
    }

    /// <summary>
    /// Measures from the attacker's chip to each victim's chip, or to the victim's GameObject when
    /// it has no chip.
    /// </summary>
    private void CalculateRangeForTargets(List<BaseEntity> victims)
    {
        victimsRange = new float[victims.Count];

        for (var i = 0; i < victims.Count; i++)
        {
            if (victims[i].chip != null)
            {
                victimsRange[i] = Vector3.Distance(sourceCharacter.chip.transform.position,
                    victims[i].chip.transform.position);
            }
            else
            {
                victimsRange[i] = Vector3.Distance(sourceCharacter.chip.transform.position,
                    victims[i].gameObject.transform.position);
            }
        }
    }

    public override void ActionLog()
    {
    }
}
