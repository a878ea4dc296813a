/*
 * Sets fires on the ground as a skill action. Coroutine places one fire at the target: on the
 * target character's tile nearest the source, or at the target's position otherwise. At max level
 * it also places a fire on each floor tile in an overlap box around that point that is empty or
 * holds a non-prisoner character. Each fire is a prefab with a small trigger collider, a volume
 * tied to the master setting and a SetOnFireControl carrying the duration, source, damage and this
 * action. Each time a fire is placed on a character target, that target is also damaged, logged
 * and checked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SetOnFireAction : SingleTargetSkillAction {
    /// <summary>
    /// Read from the second action parameter, which must hold a boxed int for the cast to succeed,
    /// and copied into each fire's control.
    /// </summary>
    int duration;
    public SetOnFireAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) {
        this.duration = (int)actionParameters[1];
    }

    public override IEnumerator Coroutine() {
        GameObject[] tiles = null;
        if (targetEntity is Character) {
            tiles = ((Character)targetEntity).GetTilesUnderCharacter;
            // Sorts nearest to the source first, so tiles[0] is the target tile facing the caster.
            Array.Sort(tiles,
                delegate (GameObject x, GameObject y) {
                    return Vector3.Distance(x.transform.position, sourceCharacter.position).CompareTo(Vector3.Distance(y.transform.position, sourceCharacter.position));
                });
            CreateSetOnFire(tiles[0].transform.position);
        }
        else {
            CreateSetOnFire(targetEntity.position);
        }

        if (currentSkill.maxLevel) {
            // The max-level box is centred on the first fire's point, so the first tile can match
            // again and get a second fire.
            var pos = tiles != null ? tiles[0].transform.position : targetEntity.position;
            Collider[] hitCollider = Physics.OverlapBox(pos, new Vector3(1, 1, 1));
            for (int i = 0; i < hitCollider.Length; i++) {
                if (hitCollider[i].gameObject.GetComponentInChildren<FloorScript>() != null) {
                    var script = hitCollider[i].gameObject.GetComponentInChildren<FloorScript>();
                    // An empty tile burns. An occupied tile burns only when its occupant is a
                    // Character whose behavior is not PrisonerBehavior.
                    if (script.entityAbove == null || (script.entityAbove is Character && !(((Character)script.entityAbove).behavior is PrisonerBehavior))) {
                        CreateSetOnFire(script.transform.position);
                    }
                }
            }
        }
        yield return new WaitForSeconds(0.5f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    void CreateSetOnFire(Vector3 vector3) {
        GameObject entityHit = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("SetOnFirePrefab"));
        entityHit.name = "SetOnFire";
        entityHit.transform.parent = Global.levelGeometry.transform;
        // Height is fixed at 0.4 whatever the y of the given position.
        entityHit.transform.position = new Vector3(vector3.x, 0.4f, vector3.z);
        entityHit.transform.localScale = new Vector3(1f, 1f, 1f);

        // Both branches give the same collider settings; the else branch only adds the BoxCollider
        // first.
        if (entityHit.GetComponent<BoxCollider>() != null) {
            entityHit.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
            entityHit.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, -0.4f);
            entityHit.GetComponent<BoxCollider>().isTrigger = true;
        }
        else {
            entityHit.AddComponent<BoxCollider>();
            entityHit.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
            entityHit.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, -0.4f);
            entityHit.GetComponent<BoxCollider>().isTrigger = true;
        }

        // The prefab must carry an AudioSource, which is registered with the environmental sound
        // list.
        Global.inviromentalSound.skills.Add(entityHit.GetComponent<AudioSource>());
        // Mutes the fire when the master volume is zero, and otherwise uses the environmental
        // volume.
        if (SaveManager.inst.volumeController.masterSoundVolume > 0) {
            entityHit.GetComponent<AudioSource>().volume = Global.inviromentalSound.volume;
        }
        else {
            entityHit.GetComponent<AudioSource>().volume = 0;
        }
        if (entityHit.GetComponent<SetOnFireControl>() != null) {
            entityHit.GetComponent<SetOnFireControl>().duration = duration;
            entityHit.GetComponent<SetOnFireControl>().master = this.sourceCharacter;
            entityHit.GetComponent<SetOnFireControl>().damage = damageData;
            // Gives the control a reference back to this action, for example to call
            // CheckTargetHP.
            entityHit.GetComponent<SetOnFireControl>().setOnFireAction = this;
        }
        else {
            entityHit.AddComponent<SetOnFireControl>();
            entityHit.GetComponent<SetOnFireControl>().duration = duration;
            entityHit.GetComponent<SetOnFireControl>().master = this.sourceCharacter;
            entityHit.GetComponent<SetOnFireControl>().damage = damageData;
            entityHit.GetComponent<SetOnFireControl>().setOnFireAction = this;
        }

        // This runs once per fire placed, so at max level a character target can be damaged and
        // logged several times.
        if (targetEntity is Character) {
            ((Character)targetEntity).AddDamage(damageData);
            CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, targetEntity, null));
            CheckTargetCharacterHp((Character)targetEntity);
            CheckTargetCombat((Character)targetEntity);
        }
    }

    /// <summary>
    /// Public wrapper over CheckTargetCharacterHp for code that holds a reference to this action.
    /// </summary>
    public void CheckTargetHP(Character character) {
        CheckTargetCharacterHp(character);
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
