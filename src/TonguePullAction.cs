/*
 * Pulls the target to the cell beside the caster in the direction from GetDirection, shown with a
 * stretched tongue particle, a tilt of the target's "chip" child and a tween of its movable child.
 * When the tween ends, the root object is placed at the destination and movable is reset to local
 * zero, so the shown and stored positions match. Damage is then applied and the collision map
 * updated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class TonguePullAction : SingleTargetSkillAction
{

    private Vector3 oldPosition;
    private bool targetSelected;

    public TonguePullAction(Character source = default(Character), BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        // The animation time scales with Global.gameSpeed cast to int, giving 0.5 × speed.
        animationTime = 0.5f * (int)Global.gameSpeed;
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayTonguePullSound();

        targetCharacter.faceDirection = MathHelper.GetDirectionEnum(sourceCharacter, targetCharacter);
        float distance = Vector3.Distance((Vector3)sourceCharacter.location, (Vector3)targetEntity.location);
        oldPosition = targetCharacter.position;
        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX,out directionZ);
        HitAnimation(sourceCharacter, directionX, directionZ);
        GameObject effect = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_Tongue"));
        effect.transform.parent = Global.levelGeometry.transform;
        effect.transform.position = new Vector3(sourceCharacter.position.x, 0.5f, sourceCharacter.position.z);
        ParticleSystemRenderer temp = effect.GetComponent<ParticleSystemRenderer>();
        // The particle length is twice the caster–target distance; for example, 3 units gives 6.
        temp.lengthScale = Vector3.Distance(sourceCharacter.position, targetCharacter.position) * 2f;
        // Points the effect along the vector from the target to the caster.
        effect.transform.localRotation = Quaternion.LookRotation(sourceCharacter.gameObject.transform.position - targetCharacter.gameObject.transform.position);
        yield return new WaitForSeconds(0.3f);

        // The destination is the caster's position plus (directionX, 0, directionZ).
        LeanTween.move(targetCharacter.movable, sourceCharacter.position + new Vector3(directionX, 0, directionZ), animationTime);
        GameObject chip = targetCharacter.GetChildInGameobject("chip");
        // Tilts the chip 15° on x and z for 0.1 s. The tilt is undone at the rotateLocal call
        // below.
        LeanTween.rotateLocal(chip, chip.transform.eulerAngles - new Vector3(15,0,15), 0.1f);
        yield return new WaitForSeconds(animationTime);

        // The tween moved only the movable child, so the root is moved here and the child's offset
        // is cleared.
        targetCharacter.gameObject.transform.position = sourceCharacter.position + new Vector3(directionX, 0, directionZ);
        targetCharacter.movable.transform.localPosition = Vector3.zero;
        LeanTween.rotateLocal(chip, Vector3.zero, 0.1f).setOnComplete(
			()=>{
				targetCharacter.faceDirection = MathHelper.GetDirectionEnum(sourceCharacter, targetCharacter);
			}
		);
        AddDamage(damageData);
        // Frees the cells the target left, using the position saved before the pull, and marks
        // the cells it landed on.
        PathController.ChangeCollisionMapTileState(new CollisionElement(oldPosition, false, targetCharacter.gridSize), new CollisionElement(targetCharacter.position, true, targetCharacter.gridSize));
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }
}
