/*
 * Resolves a cleave swing that can hit more than the chosen target. Before striking, it drops one
 * effect from the shared damage data: Bleeding for a hammer, Stun for any other right-hand weapon.
 * It measures the distance to the target, using the target's nearest tile for characters. It then
 * gathers extra victims from floor colliders near the target, and deals damage, effects and
 * animations to each one. If the target is out of reach or is on the wrong side, the action ends
 * as Cancelled instead of Finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CleaveAction : SingleTargetSkillAction{

	public CleaveAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters){}

    public override IEnumerator Coroutine(){
        Global.characterSound.PlayCleaveSwingSound();

        // With an empty right hand, neither effect is removed and no hit sound plays later.
        if (sourceCharacter.rightHand != null){
            if (sourceCharacter.rightHand.itemType == ItemType.hammer){
                // Only the first matching effect is removed; the break stops the loop, so
                // duplicate Bleeding entries beyond the first stay in the list.
                for (int i = 0; i < damageData.effects.Count; i++){
                    if (damageData.effects[i].message == "Bleeding"){
                        damageData.effects.RemoveAt(i);
                        break;
                    }
                }
            }else{
                for (int i = 0; i < damageData.effects.Count; i++){
                    if (damageData.effects[i].message == "Stun"){
                        damageData.effects.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        // Default distance between the two entities' translated positions, kept when the target is
        // not a Character.
        distance = Vector3.Distance(MathHelper.TranslateVector(sourceCharacter), MathHelper.TranslateVector(targetEntity));

        // A character can stand on several tiles, so its tiles are sorted by distance to the
        // attacker and the closest one is measured. This lets a large target count as adjacent
        // when any of its tiles touches the attacker.
        if (targetEntity is Character){
            GameObject[] tiles = ((Character)targetEntity).GetTilesUnderCharacter;
            Array.Sort(tiles, delegate(GameObject x, GameObject y){
                return Vector3.Distance(x.transform.position, sourceCharacter.position).CompareTo(Vector3.Distance(y.transform.position, sourceCharacter.position));
            });

            // tiles[0] is the nearest tile after the sort; an empty tile array would throw here.
            distance = Vector3.Distance(MathHelper.TranslateVector(sourceCharacter), MathHelper.TranslateVector(tiles[0]));
        }

        List<BaseEntity> victims = new List<BaseEntity>();
        victims.Add(targetEntity);

        // && binds tighter than ||, so the distance and entity-type checks apply only to
        // DynamicEntity targets, and a QuestInteractableEntity target passes regardless of
        // distance. A DynamicEntity of the attacker's own entity type, or one farther than 1,
        // leads to Cancelled.
        if (distance <= 1 && targetEntity is DynamicEntity && ((DynamicEntity)targetEntity).entityType != sourceCharacter.entityType || targetEntity is QuestInteractableEntity){
            List<Collider> hitColliders = new List<Collider>(Physics.OverlapSphere(MathHelper.TranslateVector(targetEntity.location), 1, 4352));
            // Keeps only colliders within 1.5 of the attacker. After a RemoveAt, the next element
            // shifts into slot i, and i-- makes the loop check it instead of skipping it.
            for (int i = 0; i < hitColliders.Count; i++){
                if (Vector3.Distance(hitColliders[i].gameObject.transform.position, sourceCharacter.gameObject.transform.position) > 1.5f) {
                    hitColliders.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < hitColliders.Count; i++){
                FloorScript script = hitColliders[i].gameObject.GetComponentInChildren<FloorScript>();
                // Extra Monster victims must stand on a floor tile, not be the attacker, not
                // already be listed, and have line of sight to the main target.
                if (script != null && script.entityAbove != null && script.entityAbove != sourceCharacter && (script.entityAbove is Monster) && !victims.Contains(script.entityAbove) && PathController.CheckLineOfSide(script.entityAbove, targetEntity, null, null))
                {
                    victims.Add((Character)script.entityAbove);
                }
                if (script != null && script.entityAbove != null && script.entityAbove != sourceCharacter && (script.entityAbove is QuestInteractableEntity) && ((QuestInteractableEntity)script.entityAbove).isHitable && PathController.CheckLineOfSide(script.entityAbove, targetEntity, null, null))
                {
                    victims.Add(script.entityAbove);
                }
            }

            int directionX = 0;
            int directionZ = 0;
            GetDirection(out directionX, out directionZ);
            HitAnimation(sourceCharacter, directionX, directionZ);

            // targetCharacter and questEntity are reassigned for each victim before damage is
            // applied. The as casts leave whichever field does not match the victim's type null.
            for (int i = 0; i < victims.Count; i++){
                targetCharacter = victims[i] as Character;
                questEntity = victims[i] as QuestInteractableEntity;

                AddDamage(damageData);
                CombatLog.inst.AddText(UseAoESkill(sourceCharacter, targetEntity, damageData));

                GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_GroundHit")) as GameObject;
                emitterItem.transform.position = victims[i].gameObject.transform.position;

                Character tempVictims = victims[i] as Character;

                CheckTargetCharacterHp(tempVictims);

                GetDirection(out directionX, out directionZ);
                HitAnimation(targetCharacter, tempVictims, directionX, directionZ);
            }

            // Hit sound variant 0 is used for a hammer and 1 for any other weapon; the swing sound
            // already played at the start.
            if (sourceCharacter.rightHand != null){
                if (sourceCharacter.rightHand.itemType == ItemType.hammer){
                    Global.characterSound.PlayCleaveHitSound(0);
                }else{
                    Global.characterSound.PlayCleaveHitSound(1);
                }
            }

            yield return new WaitForSeconds(0.5f);
            status = ActionStatus.Finished;
        }
        else{
            status = ActionStatus.Cancelled;
        }

        // Reached on both the Finished and Cancelled paths.
        yield return new WaitForEndOfFrame();
    }

    public override void ActionLog ()
    {
    }
}
