/*
 * Sends a line of quake effects out from the caster along one axis, one tile every 0.2 seconds up
 * to the skill's range. Coroutine fixes the direction and steps outward. SpawnEffect checks
 * colliders at each step: a blocked floor ends the line, and opposing characters found there take
 * damage. The shared stopAction flag carries the stop across steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetedQuakeAction : SingleTargetSkillAction
{
	private Vector3 direction;

	private int tileRange;

	private Character target;

	private DamageData damage;

	private bool stopAction;

	private float delay;

	private List<GameObject> tiles = new List<GameObject>();

	public TargetedQuakeAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
		: base(source, target, actionParameters)
	{
		// The skill log is written when the action is built, so ActionLog stays empty.
		CombatLog.inst.AddText(TargetlessSkillLog());
	}

	public override IEnumerator Coroutine()
	{
		Global.characterSound.PlayTargetedQuakeSound();
		tileRange = currentSkill.range;
		if (targetEntity != null)
		{
			// Example: a target three tiles east gives direction (1,0,0), so steps land at x+1,
			// x+2 and so on up to the range.
			direction = (targetEntity.position - sourceCharacter.chip.transform.position).normalized;
		}
		else if (target != null)
		{
			direction = (target.position - sourceCharacter.chip.transform.position).normalized;
		}
		// The x axis wins: any x offset sends the line along x only, keeping z. If both components
		// are 0, no effect spawns.
		if (direction.x != 0f)
		{
			for (int j = 1; j <= tileRange; j++)
			{
				// Once a step has set stopAction, the remaining steps spawn nothing and do not
				// wait.
				if (!stopAction)
				{
					Vector3 position = new Vector3(sourceCharacter.chip.transform.position.x + (float)j * direction.x, sourceCharacter.chip.transform.position.y, sourceCharacter.chip.transform.position.z);
					SpawnEffect(position);
					yield return new WaitForSeconds(0.2f);
					delay += 0.2f;
				}
			}
		}
		else if (direction.z != 0f)
		{
			for (int i = 1; i <= tileRange; i++)
			{
				if (!stopAction)
				{
					Vector3 position2 = new Vector3(sourceCharacter.chip.transform.position.x, sourceCharacter.chip.transform.position.y, sourceCharacter.chip.transform.position.z + (float)i * direction.z);
					SpawnEffect(position2);
					yield return new WaitForSeconds(0.2f);
					delay += 0.2f;
				}
			}
		}
		// One last pause after the line, then the caster's action stops and this action finishes.
		yield return new WaitForSeconds(0.2f);
		sourceCharacter.StopAct();
		base.status = ActionStatus.Finished;
	}

	private void SpawnEffect(Vector3 position)
	{
		// A small box at floor height (y 0) around the step position picks up the tile and
		// anything standing on it.
		Collider[] colliders = Physics.OverlapBox(new Vector3(position.x, 0f, position.z), new Vector3(0.1f, 0.1f, 0.1f));
		for (int i = 0; i < colliders.Length; i++)
		{
			Vector2 tilePosition = new Vector2(Mathf.Abs(colliders[i].gameObject.transform.position.x), colliders[i].gameObject.transform.position.z);
			// A blocked floor sets stopAction. A collider carrying UpdateCharacterRoom clears the
			// flag and ends the scan, so a tile with a character on it keeps the line going.
			if (colliders[i].gameObject.name.Contains("Floor") && PathController.GetColisionMapState(tilePosition))
			{
				stopAction = true;
			}
			else if (colliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
			{
				stopAction = false;
				break;
			}
		}
		if (stopAction)
		{
			return;
		}
		for (int j = 0; j < colliders.Length; j++)
		{
			Vector2 tilePosition2 = new Vector2(Mathf.Abs(colliders[j].gameObject.transform.position.x), colliders[j].gameObject.transform.position.z);
			// An effect spawns for each free floor collider or character collider at this step.
			if ((colliders[j].gameObject.name.Contains("Floor") && !PathController.GetColisionMapState(tilePosition2)) || colliders[j].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
			{
				GameObject effect = Object.Instantiate(ResourceManager.GetObject<GameObject>("TargetedQuakeEffect"));
				effect.transform.parent = Global.levelGeometry.transform;
				effect.transform.position = new Vector3(position.x, position.y, position.z);
			}
			if (!(colliders[j].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null))
			{
				continue;
			}
			UpdateCharacterRoom characterRoom = colliders[j].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
			targetCharacter = characterRoom.thisCharacter;
			// Only characters on a different side from the caster are damaged, checked for combat
			// and hp, and logged.
			if (targetCharacter != null && sourceCharacter.entityType != targetCharacter.entityType)
			{
				targetCharacter = characterRoom.thisCharacter;
				damage = AddDamage(base.damageData);
				CheckTargetCombat(targetCharacter);
				CheckTargetCharacterHp(targetCharacter);
				CombatLog.inst.AddText(UseAoESkill(sourceCharacter, targetCharacter, base.damageData));
			}
		}
	}

	public override void ActionLog()
	{
	}
}
