/*
 * Spawns a poison puddle on each floor tile that a box check around the caster finds, except the
 * tile the caster stands on. Each puddle becomes a SkillEntity added to the caster's room and
 * stored in its tile's skillEntityAbove. Its controller receives the caster, the shared damage
 * data and the first effect's initial duration. After the short animation wait the caster stops
 * acting and the action is marked finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PoisonPuddleAction : NoTargetSkillAction {
    private Vector3 oldPosition;

    public PoisonPuddleAction(Character source = null, BaseEntity target = null,params object[] actionParameters) : base (source, target, actionParameters) {
          animationTime = 0.3f;
    }

    public override IEnumerator Coroutine()
    {
        // OverlapBox takes half-extents, so a skill radius of 2 probes a 4-unit cube centred at
        // ground height under the caster; colliders without a FloorScript child are ignored below.
        Collider[] hitTiles = Physics.OverlapBox(new Vector3(sourceCharacter.movable.transform.position.x, 0f, sourceCharacter.movable.transform.position.z),
                                                         new Vector3(damageData.skill.radius, damageData.skill.radius, damageData.skill.radius));
        Global.characterSound.PlayPoisonPuddleSound();
        for (int i = 0; i < hitTiles.Length; i++)
        {
            FloorScript targetTile = hitTiles[i].gameObject.GetComponentInChildren<FloorScript>();
            // Tiles that already hold a skill entity are not excluded, so a new puddle overwrites
            // the tile's skillEntityAbove reference.
            if (targetTile != null && targetTile.entityAbove != sourceCharacter)
            {
                GameObject poisonTrap = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_PoisonPuddle"));
                poisonTrap.transform.position = targetTile.transform.position;
                poisonTrap.transform.parent = Global.levelGeometry.transform;
                SkillEntity fireEntity = new SkillEntity(poisonTrap, targetTile.room);
                sourceCharacter.room.interactableEntities.Add(fireEntity);
                targetTile.skillEntityAbove = fireEntity;
                poisonTrap.GetComponent<PoisonPudddleControler>().master = sourceCharacter;
                poisonTrap.GetComponent<PoisonPudddleControler>().damage = damageData;
                // Every puddle is handed the same damageData object, and its lifetime comes from
                // the first effect's initial duration.
                poisonTrap.GetComponent<PoisonPudddleControler>().duration = damageData.effects[0].intitialDuration;
            }
        }
        yield return new WaitForSeconds(animationTime);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
