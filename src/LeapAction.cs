using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Leap skill: the source jumps onto the target's tile, the target is pushed to a random free
/// neighbouring tile, and at max level the landing stomps nearby characters.
/// </summary>
public class LeapAction : SingleTargetSkillAction
{
	Vector3 sourceEndPosition;
	Vector3 sourceStartPosition;
	Direction direction;
	PathHighlight script;
	Vector3 knockbackPosition;
	Vector3 _rotation;
	/// <summary>
	/// Tilt for the leap direction, cached after first use. Directions other than the four listed
	/// leave it at zero, so it is recomputed on every read.
	/// </summary>
	public Vector3 rotation
	{
		get
		{
			if (_rotation == Vector3.zero)
			{
				if (direction == Direction.left)
				{
					_rotation = new Vector3(0f, 0f, 20f);
				}
				else if (direction == Direction.right)
				{
					_rotation = new Vector3(0f, 0f, -20f);
				}
				else if (direction == Direction.top)
				{
					_rotation = new Vector3(20f, 0f, 0f);
				}
				else if (direction == Direction.bot)
				{
					_rotation = new Vector3(-20f, 0f, 0f);
				}
			}
			return _rotation;
		}
	}

	bool knocked;

	public LeapAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
	{
		// Scales with game speed, e.g. speed 2 gives 0.15 s. The same value drives the move tween,
		// the chip hop and the waits below.
		animationTime = 0.3f / (int)Global.gameSpeed;

		direction = MathHelper.GetDirectionEnum(sourceCharacter, targetEntity);

		// targetLocation is 2D: x holds world x and y holds world z, as the move tween below reads
		// it back.
		targetLocation.x = targetEntity.gameObject.transform.position.x;
		targetLocation.y = targetEntity.gameObject.transform.position.z;

		// Runs in the constructor so a leap with no free knockback tile is already Cancelled
		// before Coroutine starts.
		PrecalculateTiles();
	}

	public override IEnumerator Coroutine()
	{
		//Setting the start position for the source character before the leap
		sourceStartPosition = sourceCharacter.position;

		//Setting the target Characters position to be knocked back and changing the collision data

		if (targetEntity.position != knockbackPosition)
		{
			// Marks the knockback tile occupied before the target moves, using the character's
			// grid size or 1 for other Character entities.
			if(targetCharacter != null)
			PathController.ChangeCollisionMapTileState(new[] { new CollisionElement(knockbackPosition, true, targetCharacter.gridSize) });
			else if(targetEntity != null && targetEntity is Character)
			PathController.ChangeCollisionMapTileState(new[] { new CollisionElement(knockbackPosition, true, 1) });
		}

		//Leaping mechanic
		GameObject camera = sourceCharacter.GetChildInGameobject("Camera");

		if (camera != null)
		{
			// Parents the camera to the moving child so the view follows the jump.
			camera.transform.parent = sourceCharacter.movable.transform;
		}


		GameObject chip = sourceCharacter.GetChildInGameobject("chip");

		//Jump in the source character direction
		LeanTween.move(sourceCharacter.movable, new Vector3(targetLocation.x, 0f, targetLocation.y), animationTime);
		// The chip rises for the first half of the leap and falls in the second, so the hop ends
		// when the move ends.
		LTDescr desc = LeanTween.moveLocalY(chip, 1f, animationTime / 2).setEase(LeanTweenType.animationCurve);
		desc.onComplete = delegate ()
		{
			LeanTween.moveLocalY(chip, 0f, animationTime / 2).setEase(LeanTweenType.animationCurve);

			//Playing cross air jump sound
			Global.characterSound.PlayLeapSound();
		};
		// True whenever the player is in combat, or out of combat only when the player is the one
		// leaping.
		if ((!Global.player.inCombat && sourceCharacter == Global.player) || Global.player.inCombat)
		{
			Global.player.CheckMovementActions();
		}

		// Waits 90% of the leap, then the knockback tween takes the last 10%, so the target is
		// pushed as the source lands.
		yield return new WaitForSeconds(animationTime * 0.9f);

		//Source flies at target character and knocks it back
		if (targetEntity != null && targetEntity is Character)
		{
			desc = LeanTween.move(targetEntity.movable, knockbackPosition, animationTime * 0.1f);
		}



		GameObject effect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_SmokePuffsAlt"));
		effect.transform.position = targetEntity.position;


		yield return new WaitForSeconds(animationTime * 0.1f);

		//Stomp after landing if max level
		if (currentSkill.maxLevel)
		{
			Stomp();
		}
		else if (sourceCharacter is Monster)
		{
			Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
		}

		//Resetting the characters positions
		sourceCharacter.gameObject.transform.position = sourceEndPosition;
		chip.transform.localPosition = Vector3.zero;
		sourceCharacter.movable.transform.localPosition = Vector3.zero;


		//Resetting the target characters position
		if (targetEntity != null && targetEntity is Character)
		{
			targetEntity.gameObject.transform.position = knockbackPosition;
			targetEntity.movable.transform.localPosition = Vector3.zero;

			targetCharacter.faceDirection = MathHelper.GetDirectionEnum(targetCharacter.position, sourceEndPosition);
		}


		yield return new WaitForSeconds(0.5f);




		//Changing the collision status of the source character depending on the leap tile
		if (sourceStartPosition != sourceEndPosition)
		{
			// Frees the start tile only if the source actually left it; a leap that stayed in
			// place keeps its tile occupied.
			PathController.ChangeCollisionMapTileState(new[] { new CollisionElement(sourceStartPosition, false, sourceCharacter.gridSize) });

			if (targetEntity != null)
			{
				sourceCharacter.faceDirection = MathHelper.GetDirectionEnum(sourceStartPosition, targetEntity.position);
			}
			else
			{
				sourceCharacter.faceDirection = MathHelper.GetDirectionEnum(sourceStartPosition, sourceEndPosition);
			}
		}


		status = ActionStatus.Finished;
	}

	void Stomp()
	{
		// Stomp damage is physical, with a health effect of 0.25 and a one-turn immobilize applied
		// to every character in the box.
		DamageData stompDmg = new DamageData(ElementType.Physical, "Stomp", true);
		//Adding damage effect
		stompDmg.effects.Add(new BuffEffect("Stomp", .25f, BuffEffectType.Health, ElementType.Physical, BuffEffectSource.Skill));
		stompDmg.effects[0].applyEffectName = "AddStats";

		stompDmg.effects.Add(new BuffEffect("Stomp", 0f, BuffEffectType.Health, ElementType.Physical, BuffEffectSource.Skill));
		stompDmg.effects[1].applyEffectName = "Immobilize";
		stompDmg.effects[1].removeEffectName = "RemoveImmobilize";
		//Immobilize
		stompDmg.effects[1].intitialDuration = 1;

		//Hitting surrounding characters
		//Creating a list to keep track of targets hit
		List<Character> targets = new List<Character>();
		// Half extents of 2 give a 4x4x4 box centred on the landing point at ground height.
		Collider[] surrounding = Physics.OverlapBox(new Vector3(sourceCharacter.movable.transform.position.x, 0, sourceCharacter.movable.transform.position.z), new Vector3(2f, 2f, 2f));

		for (int i = 0; i < surrounding.Length; i++)
		{
			//Checking if the current surrounding objects are a character
			if (surrounding[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
			{
				UpdateCharacterRoom room = surrounding[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
				targets.Add(room.thisCharacter);
			}
		}

		//Stomping effect
		GameObject stompEffect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_Stomp"));
		stompEffect.transform.position = sourceCharacter.movable.gameObject.transform.position;


		//Applying stun effect and calculating damage
		var count = targets.Count;

		// Consumes the list as a queue: it always handles element 0, then removes it, for the
		// count taken before the loop.
		for (int i = 0; i < count; i++)
		{
			//Making sure the target is not the source character
			if (targets[0] != sourceCharacter)
			{
				targets[0].AddDamage(stompDmg);
				// Shortens only the first Stomp buff found by one turn, right after it was added.
				for (int a = 0; a < targets[0].buffs.Count; a++)
				{
					if (targets[0].buffs[a].skillName == "Stomp")
					{
						targets[0].buffs[a].duration--;
						break;
					}
				}

				// Positions are truncated to ints, e.g. target x 3.7 and source x 2.2 give 3 - 2 =
				// 1.
				int directionX = (int)targets[0].gameObject.transform.position.x - (int)sourceCharacter.gameObject.transform.position.x;
				int directionZ = (int)targets[0].gameObject.transform.position.z - (int)sourceCharacter.gameObject.transform.position.z;

				HitAnimation(targets[0], directionX, directionZ);
			}

			targets.RemoveAt(0);
		}
	}

	void PrecalculateTiles()
	{
		//Precalculating the knockback position so the character will always be knocked back instead of having a random position
		var knockbackableTiles = PathController.GetEmptyTiles(targetEntity.position, 1f);

		// Picks a random empty tile within 1 of the target. With none, the target stays in place.
		knockbackPosition = (knockbackableTiles == null || knockbackableTiles.Length == 0) ? targetEntity.position : knockbackableTiles[Random.Range(0, knockbackableTiles.Length)].entity.position;

		//The source character will leap towards the same direction only if there is room for the target character to get knocked back
		sourceEndPosition = (knockbackPosition == targetPosition) ? sourceCharacter.position : targetPosition;

		//Cancelling the leap action if there is no room for the target character to get knocked back
		if (knockbackableTiles == null || knockbackableTiles.Length == 0)
		{
			status = ActionStatus.Cancelled;
		}
	}

	public override void ActionLog()
	{
		CombatLog.inst.AddText(TargetlessSkillLog());
	}
}
