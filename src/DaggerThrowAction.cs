/*
 * Animates a thrown dagger from the attacker to the target and applies damage when it lands. It
 * clones the dagger held in the character's right hand if one is found, otherwise a bronze dagger
 * model. It attaches a trail effect, faces the dagger by grid direction, and tweens it with a
 * duration proportional to distance. The coroutine itself returns almost at once; the tween's
 * completion callback deals the damage, stops the act and sets Finished.
 */
using UnityEngine;
using System.Collections;

public class DaggerThrowAction : SingleTargetSkillAction{
	private GameObject rightHand;

	public DaggerThrowAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters){}

	public override IEnumerator Coroutine(){
		GameObject dagger = null;

		// Searches the character's chip hierarchy for a transform named RightHand, then for a
		// Dagger below it; dagger stays null if either is absent.
		Transform[] ch = sourceCharacter.chip.GetComponentsInChildren<Transform>();
		for (int i = 0; i < ch.Length; i++){
			if (ch[i].name == "RightHand" ){
					rightHand = ch[i].gameObject;

					Transform[] ch2 = rightHand.GetComponentsInChildren<Transform>();
					for (int ii = 0; ii < ch2.Length; ii++){
						if (ch2[ii].name == "Dagger" ){
							dagger = ch2[ii].gameObject;
							break;
						}
					}
			}
		}

		Global.characterSound.PlayDaggerThrowSound();

		// daggerY holds the flight height so the dagger travels level instead of dropping to the
		// target's height.
		float daggerY = 0.0f;
		GameObject daggerObj;

		if (dagger != null){
			daggerObj = ((GameObject)GameObject.Instantiate(dagger));
			daggerObj.transform.position = rightHand.transform.position;
			daggerObj.transform.rotation = rightHand.transform.rotation;
			daggerY = dagger.transform.position.y;
		}else{
			daggerObj = ((GameObject)GameObject.Instantiate(ResourceManager.GetObject<GameObject>("BronzeDagger")));
			daggerObj.transform.position = sourceCharacter.position + new Vector3(0.0f, 0.5f, 0.0f);
			daggerObj.transform.rotation = sourceCharacter.gameObject.transform.rotation;
			daggerY = sourceCharacter.position.y + 0.5f;

		}

		// The thrown copy is enlarged to 1.5, and the trail effect is parented to it so the effect
		// moves with the dagger.
		daggerObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		GameObject daggerThrowEffect = (GameObject)GameObject.Instantiate(ResourceManager.GetObject<GameObject>("DaggerThrowEffect"));
		daggerThrowEffect.transform.parent = daggerObj.transform;
		daggerThrowEffect.transform.position = daggerObj.transform.position;
		daggerThrowEffect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		daggerThrowEffect.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);

		int directionX = 0;
		int directionZ = 0;

		GetDirection(out directionX, out directionZ);
		float rotationValue = 0.0f;

		// Maps facing to a yaw: (0,1) gives 180, (1,0) gives -90 and (-1,0) gives 90. Any other
		// direction, including (0,-1), keeps 0.
		if (directionX == 0 && directionZ == 1){
			rotationValue = 180.0f;
		}else if (directionX == 1 && directionZ == 0){
			rotationValue = -90.0f;
		}else if (directionX == -1 && directionZ == 0){
			rotationValue = 90.0f;
		}

        // Characters are measured chip to chip; other entities are measured to their position.
        float distance;
        if (targetEntity is Character) {
            distance = Vector3.Distance(sourceCharacter.chip.transform.position,
                ((Character)targetEntity).chip.transform.position);
        }else {
            distance = Vector3.Distance(sourceCharacter.chip.transform.position,
                targetEntity.position);
        }

        float animationSpeed = 0f;
        float speedCoef = 0.2f;

        // Flight time grows with distance: 5 units at 0.2 per unit gives a one-second tween.
        animationSpeed = distance * speedCoef;
        
		daggerObj.transform.localRotation = Quaternion.LookRotation(daggerObj.transform.position - targetEntity.gameObject.transform.position);
        daggerObj.transform.rotation = Quaternion.Euler(-90.0f, rotationValue, daggerObj.transform.rotation.z);


		// Damage, the HP check, StopAct and the Finished status all happen only in this callback,
		// once the dagger reaches the target.
		LeanTween.move(daggerObj, new Vector3(targetEntity.gameObject.transform.position.x, daggerY, targetEntity.gameObject.transform.position.z), animationSpeed).setEase(LeanTweenType.easeInQuint).onComplete = () => {
			GameObject.Destroy(daggerObj);

			AddDamage(damageData);
            CheckTargetCharacterHp(targetCharacter);
			sourceCharacter.StopAct();

			status = ActionStatus.Finished;

            return;
		};

		// The coroutine ends after this short wait, long before the tween finishes.
		yield return new WaitForSeconds(0.01f);
	}

    public override void ActionLog ()
    {
        // The log is written without extra arguments.
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
