/*
 * Fires an arrow at the target and applies the skill's first effect to it. At effect level 10 it
 * can also hit a second character standing two tiles from the caster near the target with the
 * second effect. When the skill has two effects, the constructor splits the damage data into one
 * copy per effect. The coroutine flies the arrow, applies damage on arrival, plays the hit effect
 * and animation, waits again and then finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerShotAction : SingleTargetSkillAction {
    /// <summary>
    /// Damage for the extra victim of the level-10 pierce; it is only built when the skill data has
    /// exactly two effects.
    /// </summary>
    DamageData pierceDamage;
    /// <summary>
    /// Damage for the main target, holding only the first effect when two are present and a full
    /// clone otherwise.
    /// </summary>
    DamageData firstDamage;

    public PowerShotAction(Character source = null, BaseEntity target = null,params object[] actionParameters) : base (source, target, actionParameters) {
          animationTime = 0.25f / (int)Global.gameSpeed;
          // Each clone gets its own new effect list. pierceDamage keeps the second effect and
          // takes that effect's value as its damage value, while firstDamage keeps only the first
          // effect.
          if (damageData.effects.Count == 2)
          {
              pierceDamage = damageData.Clone() as DamageData;
              pierceDamage.effects = new List<BuffEffect>(damageData.effects.ToArray());
              pierceDamage.effects.RemoveAt(0);
              pierceDamage.damageValue = pierceDamage.effects[0].effectValue;
              firstDamage = damageData.Clone() as DamageData;
              firstDamage.effects = new List<BuffEffect>(damageData.effects.ToArray());
              firstDamage.effects.RemoveAt(1);
          }
          else
          {
              firstDamage = damageData.Clone() as DamageData;
          }
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayPowerShotSound();
        Vector3 newTargetPosition = new Vector3(targetPosition.x, 0.75f, targetPosition.z);
        Character victim = null;
        // At effect level 10 the colliders near the target are searched for a floor holding a
        // Character exactly 2 grid units from the caster with line of sight; the first match
        // redirects the arrow and becomes the victim.
        if (damageData.effects[0].level == 10)
        {
            Collider[] hitColliders = Physics.OverlapSphere(MathHelper.TranslateVector(targetEntity.location), 1, 4352);

            for (int i = 0; i < hitColliders.Length; i++)
            {
                FloorScript floor = hitColliders[i].gameObject.GetComponentInChildren<FloorScript>();
                if (floor != null && floor.entityAbove != null)
                {
                    // Exact equality with 2 admits only tiles two steps along a row or column:
                    // offset (2, 0) gives 2, while a diagonal (1, 1) gives about 1.41.
                    if (floor.entityAbove.GetType().IsSubclassOf(typeof(Character)) && Vector2.Distance(floor.entityAbove.location, sourceCharacter.location) == 2)
                    {
                        if (PathController.OnLineVision(floor.entityAbove.gameObject.transform.position, sourceCharacter.gameObject.transform.position))
                        {
                            newTargetPosition = new Vector3(floor.entityAbove.gameObject.transform.position.x, 0.75f, floor.entityAbove.gameObject.transform.position.z);
                            victim = (Character)(object)floor.entityAbove;
                            break;
                        }
                    } 
                }
            }
        }

        GameObject arrow = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetObject<GameObject>("arrow_model"));
        arrow.transform.position = sourceCharacter.movable.transform.position;
        arrow.transform.position = new Vector3(arrow.transform.position.x, 0.75f, arrow.transform.position.z);
        arrow.transform.LookAt(newTargetPosition);
        // Flight time is the caster-to-target distance divided by 10, so 5 units gives 0.5 s; it
        // is measured to the original target even when the arrow is redirected.
        animationTime = Vector3.Distance(sourceCharacter.movable.transform.position, targetEntity.movable.transform.position) / 10;
        // LookAt points the arrow's forward axis at the destination, and the added 90 degrees of
        // yaw turns the model on top of that.
        arrow.transform.eulerAngles += new Vector3(0f, 90f, 0f);
        LeanTween.move(arrow, newTargetPosition, animationTime);
        yield return new WaitForSeconds(animationTime);
        GameObject.Destroy(arrow);
        // Pierce damage lands and is logged separately before the main hit.
        if(victim!= null) {
            victim.AddDamage(pierceDamage);
            CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, victim, pierceDamage));
        }

        // A quest entity with a controller takes the first damage instead of targetCharacter.
        if(questEntity != null && questEntity.controller != null) {
            questEntity.controller.AddDamage(firstDamage);
        } else {
            targetCharacter.AddDamage(firstDamage); 
        }
        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);
        GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("ArrowHit"));
        emitterItem.transform.position = targetEntity.movable.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);

        if(targetCharacter != null) {
            HitAnimation(targetCharacter, directionX, directionZ);
        }

        GameObject.Destroy(emitterItem);
        // The final wait reuses the flight time plus 0.1 s before StopAct and Finished.
        yield return new WaitForSeconds(animationTime + 0.1f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
