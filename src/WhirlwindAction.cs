/*
 * Whirlwind skill. It hits each non-prisoner character other than the caster inside a cube around
 * the caster, and damages quest-interactable entities standing on floor tiles in that cube. When
 * the skill's maxLevel flag is set, it also knocks small characters away from the caster. Effects
 * circle the caster over four 0.5 s legs, and the action is marked finished in the last leg's
 * callback rather than when the coroutine ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WhirlwindAction : SingleTargetSkillAction {
	int skillArea;
	/// <summary>
	/// The log entry is added at construction, before Coroutine runs.
	/// </summary>
	public WhirlwindAction( Character source = null, BaseEntity target = null, params object[] actionParameters ) : base( source, target, actionParameters ){
		CombatLog.inst.AddText( TargetlessSkillLog() );
	}

	public override IEnumerator Coroutine(){
		skillArea = SkillBook.inst.GetSkill(this.damageData.skillName).radius;
		Global.characterSound.PlayWhirlwindSound ();
		// OverlapBox takes half extents, so the cube is twice the radius wide. For example, a
		// radius of 2 covers a 4 by 4 by 4 box centred on the caster.
		Collider[] overlappedColliders = Physics.OverlapBox( new Vector3( sourceCharacter.gameObject.transform.position.x ,sourceCharacter.gameObject.transform.position.y, sourceCharacter.gameObject.transform.position.z), new Vector3( skillArea, skillArea, skillArea) );

		List<GameObject> freeFloorTileList = new List<GameObject>();
		List<Character> enemy = new List<Character>();
		List<BaseEntity> crytals = new List<BaseEntity>();
		for (int i = 0; i < overlappedColliders.Length; i++) {
			FloorScript script = overlappedColliders[i].gameObject.GetComponentInChildren<FloorScript>();
			// Only floor objects other than the one at the caster's chip position, or objects
			// carrying UpdateCharacterRoom, are processed.
			if ( ( overlappedColliders [i].gameObject.name.Contains ("Floor") && overlappedColliders [i].transform.position != sourceCharacter.chip.transform.position) || overlappedColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null ) {
				// The collision map is queried with the absolute x and the raw z of the object;
				// DoAction uses the same form.
				Vector2 curretObjectCoor = new Vector2 ( Mathf.Abs( overlappedColliders [i].gameObject.transform.position.x), overlappedColliders [i].gameObject.transform.position.z );
				if ( PathController.GetColisionMapState ( curretObjectCoor, 1 ) == false ) {
					freeFloorTileList.Add (overlappedColliders [i].gameObject);
				}

				// A quest-interactable entity above a floor tile is collected for damage later.
				if ( script != null && script.entityAbove is QuestInteractableEntity ) {
					crytals.Add(script.entityAbove);
				}

			// Any character in range other than the caster and other than prisoners becomes a
			// target.
			if (overlappedColliders [i].gameObject.GetComponentInChildren<UpdateCharacterRoom> () != null && overlappedColliders [i].gameObject.GetComponentInChildren<UpdateCharacterRoom> ().thisCharacter != this.sourceCharacter && !(overlappedColliders [i].gameObject.GetComponentInChildren<UpdateCharacterRoom> ().thisCharacter.behavior is PrisonerBehavior)) {					
					freeFloorTileList.Add (overlappedColliders [i].gameObject);
					enemy.Add (overlappedColliders [i].gameObject.GetComponentInChildren<UpdateCharacterRoom> ().thisCharacter);
				}
			}
			
		}
		GameObject whirlwindPersonEffect = (GameObject)GameObject.Instantiate( ResourceManager.GetObject<GameObject>("WhirlwindEffectPlayerLoop")  );
		// The effect is parented to the level geometry and put at ground height under the caster.
		whirlwindPersonEffect.transform.parent = Global.levelGeometry.transform;
		whirlwindPersonEffect.transform.position = new Vector3( sourceCharacter.gameObject.transform.position.x, 0f,  sourceCharacter.gameObject.transform.position.z );

		yield return new WaitForSeconds( 0.4f); 

		float windAnimationTime = 0.5f;
		GameObject whirlwindEffect = (GameObject)GameObject.Instantiate( ResourceManager.GetObject<GameObject>("WhirlwindEffectLoop")  );
		whirlwindEffect.transform.parent = Global.levelGeometry.transform;
		// The circling effect starts at the corner offset (-0.5, +0.5) from the caster.
		whirlwindEffect.transform.position = new Vector3( sourceCharacter.gameObject.transform.position.x - 0.5f, 0f, sourceCharacter.gameObject.transform.position.z + 0.5f  );

		// Four chained 0.5 s tweens carry the effect through the corners (-0.5,-0.5), (+0.5,-0.5)
		// and (+0.5,+0.5), then back to (-0.5,+0.5), about 2 s in all. Each corner is worked out
		// from the caster's position when that leg starts.
		LeanTween.move ( whirlwindEffect, new Vector3(sourceCharacter.gameObject.transform.position.x - 0.5f, 0f, sourceCharacter.gameObject.transform.position.z - 0.5f), windAnimationTime).setEase(LeanTweenType.easeInOutSine ).onComplete = () => {
			LeanTween.move ( whirlwindEffect, new Vector3(sourceCharacter.gameObject.transform.position.x + 0.5f, 0f, sourceCharacter.gameObject.transform.position.z - 0.5f), windAnimationTime).setEase(LeanTweenType.easeInOutSine ).onComplete = () => {
				LeanTween.move ( whirlwindEffect, new Vector3(sourceCharacter.gameObject.transform.position.x + 0.5f, 0f, sourceCharacter.gameObject.transform.position.z + 0.5f), windAnimationTime).setEase(LeanTweenType.easeInOutSine ).onComplete = () => {
					LeanTween.move ( whirlwindEffect, new Vector3(sourceCharacter.gameObject.transform.position.x - 0.5f, 0f, sourceCharacter.gameObject.transform.position.z + 0.5f), windAnimationTime).setEase(LeanTweenType.easeInOutSine ).onComplete = () => {
						GameObject.Destroy( whirlwindPersonEffect );
						GameObject.Destroy( whirlwindEffect ); 
						// Completion is signalled here, after the last leg ends.
						this.sourceCharacter.StopAct();
						this.status = ActionStatus.Finished;
					};
				};
			};
		};
		
		

		// Damage is applied right after the effect chain starts, not after it finishes.
		for (int i = 0; i < enemy.Count; i++) {
			DoAction ( enemy[i] );
		}

		for (int i = 0; i < crytals.Count; i++) {
			// Each collected entity needs an IQuestInteractableEntityController component in its
			// children.
			IQuestInteractableEntityController controller = crytals[i].gameObject.GetComponentInChildren<IQuestInteractableEntityController>();
			controller.AddDamage( damageData );
			CombatLog.inst.AddText( UseAoESkill( sourceCharacter, crytals[i], damageData ) );
		}

		// The coroutine ends after 0.01 s while the effect is still running, so callers must rely
		// on status for completion.
		yield return new WaitForSeconds( 0.01f );
	}

	void DoAction( Character character ) {
		Vector3 newPosition;
		var vectorX = character.position.x - sourceCharacter.gameObject.transform.position.x ;
		var vectorZ = character.position.z - sourceCharacter.gameObject.transform.position.z ;

		// Mirrors the target's offset from the caster. For example, a caster at x 3, z 5 and a
		// target at x 4, z 5 give an offset of (1, 0) and a destination of x 5, z 5.
		newPosition = new Vector3 ( character.position.x + vectorX ,0.0f,  character.position.z + vectorZ );
		DamageData damage = character.AddDamage(this.damageData);
		if ( !this.damageData.isDodged ) {
			Global.characterSound.PlayMultiAttackSound ();
		}

		CombatLog.inst.AddText( UseAoESkill( sourceCharacter, character, damageData ) );
		Vector2 curretObjectCoor = new Vector2 ( Mathf.Abs( newPosition.x), newPosition.z );

		// Knockback happens only when the destination tile is free and the skill's maxLevel flag
		// is true.
		if (PathController.GetColisionMapState (curretObjectCoor, 1) == false && SkillBook.inst.GetSkill(this.damageData.skillName).maxLevel) {
			// Characters with gridSize 2 or more take damage but are not moved.
			if (character.gridSize < 2) {
				// Sets the character's current tile to the opposite of its present collision state
				// before the move.
				PathController.ChangeCollisionMapTileState (new CollisionElement[]{ new CollisionElement (MathHelper.TranslateVector (character), (!PathController.GetColisionMapState (MathHelper.TranslateVector (character), character.gridSize)), character.gridSize) });

				// Moves in local coordinates, so newPosition is used as local x and z.
				LeanTween.moveLocalX (character.gameObject, newPosition.x, 0.5f);
				LeanTween.moveLocalZ (character.gameObject, newPosition.z, 0.5f);

				// A 0.5-unit hop up over 0.25 s and back down over 0.25 s matches the 0.5 s
				// horizontal move. The second state flip runs after landing, at the character's
				// position at that time.
				LeanTween.moveLocalY (character.gameObject, 0.5f, 0.25f).setEase (LeanTweenType.easeInOutSine).onComplete = () => {
					LeanTween.moveLocalY (character.gameObject, 0f, 0.25f).setEase (LeanTweenType.easeInOutSine).onComplete = () => {
						PathController.ChangeCollisionMapTileState (new CollisionElement[]{ new CollisionElement (MathHelper.TranslateVector (character), (!PathController.GetColisionMapState (MathHelper.TranslateVector (character), character.gridSize)), character.gridSize) });
					};
				};
			}
		}
	}

	public override void ActionLog () {
			
	}
}
