/*
 * Summons a troll minion as an NPC onto an empty tile. The summon count is always read from
 * actionParameters[1]. The constructor resolves the tile like the other summon actions. Coroutine
 * refunds mana when there is no tile or the count is 0, and otherwise places the minion, plays its
 * effect and rise animation, and reduces the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonTrollMinionAction : SingleTargetSkillAction
{
	private BaseEntity tile;

	private int duration;

	private int statsIncrease;

	private bool allowDoubleEffect;

	private BaseEntity master;

	private int index;

	private int count;

	public SummonTrollMinionAction(Character source, BaseEntity target = null, params object[] actionParameters)
		: base(source, target, actionParameters)
	{
		master = source;
		SimpleDoor simpleDoor = target as SimpleDoor;
		// Non-character, non-door targets are the tile. An open door resolves to the floor with
		// matching x and z.
		if (!(target is Character) && !(target is SimpleDoor))
		{
			tile = target;
		}
		else if (target is SimpleDoor && simpleDoor.doorState && simpleDoor != null)
		{
			Collider[] colliders = Physics.OverlapSphere(target.position, 1f, 4352);
			for (int i = 0; i < colliders.Length; i++)
			{
				FloorScript floor = colliders[i].GetComponentInChildren<FloorScript>();
				if (floor.gameObject.transform.position.x == target.position.x && floor.gameObject.transform.position.z == target.position.z)
				{
					tile = floor.entity;
					break;
				}
			}
		}
	}

	public override IEnumerator Coroutine()
	{
		// The sound plays before any check, so cancelled casts play it too.
		Global.characterSound.PlayTrollsummonSound();
		// Unlike the skeleton action, the slot does not depend on the skill's gold or max-level
		// flags.
		int index = 1;
		if ((tile == null || (actionParameters != null && actionParameters.Length > 0 && (int)actionParameters[index] == 0)) && sourceCharacter != null)
		{
			// The refund cost comes from damageData.skill rather than currentSkill.
			sourceCharacter.mana.current += damageData.skill.manaCost;
		}
		// Placement needs a tile with nothing on it and a stored count above 0. In every other
		// case the action is Cancelled.
		if (tile != null && tile.gameObject.transform.GetComponentInChildren<EntityId>().entityAbove == null && actionParameters != null && actionParameters.Length > 0 && (int)actionParameters[index] > 0)
		{
			EntityId entityId = tile.gameObject.transform.GetComponentInChildren<EntityId>();
			Character character = Character.Factory.Build(CharactersEnums.TrollMinion);
			character.ID = DungeonBuilder.characterID;
			character.gameObject.transform.position = tile.gameObject.transform.position;
			// Flips the collision state of the footprint by passing the negation of its current
			// value.
			PathController.ChangeCollisionMapTileState(new CollisionElement(character.location, !PathController.GetColisionMapState(character.location, character.gridSize), character.gridSize));
			entityId.room.AddCharacterToRoom(character);
			character.behavior = new SummonBehaviour(sourceCharacter, character, duration);
			character.behavior.character = character;
			// The minion is always an NPC instead of taking the caster's entityType.
			character.entityType = DynamicEntityType.NPC;
			character.chip.transform.localPosition = new Vector3(0f, -0.7f, 0f);
			MeshRenderer[] meshes = character.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < meshes.Length; i++)
			{
				meshes[i].enabled = true;
			}
			GameObject effect = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_SummonTrollMinion"));
			effect.transform.position = tile.gameObject.transform.position;
			effect.transform.parent = tile.gameObject.transform;
			Global.dungeonController.characters.Add(character);
			LeanTween.moveLocalY(character.chip.gameObject, 0f, 1f);
			// Matches the one-second rise of the chip from 0.7 below the floor.
			yield return new WaitForSeconds(1f);
			character.isRevealed = true;
			if (actionParameters != null && actionParameters.Length > 1)
			{
				actionParameters[index] = (int)actionParameters[index] - 1;
			}
			// master is held as a BaseEntity, so its action is stopped only when it is a
			// Character.
			if (master is Character)
			{
				(master as Character).StopAct();
			}
			if (sourceCharacter is Monster)
			{
				Monstropedia.inst.AccumulateDungeonMonsterDataCombat(base.damageData, sourceCharacter, true);
			}
			base.status = ActionStatus.Finished;
		}
		else
		{
			base.status = ActionStatus.Cancelled;
		}
	}

	public override void ActionLog()
	{
		CombatLog.inst.AddText(TargetlessSkillLog());
	}
}
