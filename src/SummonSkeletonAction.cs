/*
 * Summons a skeleton for the caster onto an empty tile and counts down a summon limit kept in
 * actionParameters. The constructor finds the tile the same way as the other summon actions.
 * Coroutine picks the parameter slot from the skill's gold and max-level flags, refunds mana and
 * logs when it cannot summon, and otherwise builds the skeleton. It copies stats over from the
 * caster, swaps in the upgraded look for gold skills, raises the model and stops the master's
 * action.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonSkeletonAction : SingleTargetSkillAction
{
	private BaseEntity tile;

	private int duration;

	private int statsIncrease;

	private bool allowDoubleEffect;

	private Character master;

	private int index;

	public SummonSkeletonAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
		: base(source, target, actionParameters)
	{
		master = source;
		SimpleDoor simpleDoor = target as SimpleDoor;
		// Characters are never used as tiles. An open door resolves to the floor under it with
		// matching x and z, and anything else leaves tile null.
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
		// Example: gold and max level read slot 3, either flag alone reads slot 2, and neither
		// reads slot 1.
		int index = 1;
		if (currentSkill.isGoldSkill && currentSkill.maxLevel)
		{
			index = 3;
		}
		else if (currentSkill.isGoldSkill || currentSkill.maxLevel)
		{
			index = 2;
		}
		// Refunds mana when there is no tile or the stored count is 0. The count must be a boxed
		// int.
		if (tile == null || (int)actionParameters[index] == 0)
		{
			sourceCharacter.mana.current += currentSkill.manaCost;
		}
		// Only the empty-tile case gets a message here. A zero count refunds mana and cancels
		// silently.
		if (tile == null)
		{
			List<CombatLogText> log = new List<CombatLogText>();
			log.Add(new CombatLogText(string.Format(ScriptLocalization.Get("IsUsableOnEmptyTile"), new CombatLogText(ScriptLocalization.Get(currentSkill.name), CombatLog.inst.skillNameColor))));
			CombatLog.inst.AddText(log);
			CombatLog.inst.AddFloatingText(log);
			yield return new WaitForSeconds(1f);
		}
		// Also requires that nothing stands on the tile. Otherwise the action is Cancelled without
		// a refund.
		if (tile != null && tile.gameObject.transform.GetComponentInChildren<EntityId>().entityAbove == null && (int)actionParameters[index] > 0)
		{
			Global.characterSound.PlaySummonSkeletonSound();
			EntityId entityId = tile.gameObject.transform.GetComponentInChildren<EntityId>();
			Character character = Character.Factory.Build(CharactersEnums.Skeleton);
			character.name = "Summoned Skeleton";
			character.ID = DungeonBuilder.characterID;
			character.gameObject.transform.position = tile.gameObject.transform.position;
			// Flips the collision state of the skeleton's footprint by passing the negation of its
			// current value.
			PathController.ChangeCollisionMapTileState(new CollisionElement(character.location, !PathController.GetColisionMapState(character.location, character.gridSize), character.gridSize));
			entityId.room.AddCharacterToRoom(character);
			// Bound to the caster for the duration field and placed on the caster's side via
			// entityType.
			character.behavior = new SummonBehaviour(sourceCharacter, character, duration);
			character.behavior.character = character;
			character.entityType = sourceCharacter.entityType;
			character.chip.transform.localPosition = new Vector3(0f, -0.7f, 0f);
			// Runs the inherited stat calculation from the caster onto the new skeleton.
			StatCalculation(sourceCharacter, character);
			MeshRenderer[] meshes = character.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
			// Gold casts make the skeleton melee and rename it. They replace the mesh and material
			// on the second filter and renderer, and set the collider to the same mesh.
			if (currentSkill.isGoldSkill)
			{
				character.equipedItems.itemType = WeaponDamageType.Melee;
				character.name = ScriptLocalization.Get("Cursed Summoned Skeleton");
				Mesh mesh = Resources.Load<Mesh>("Prefabs/Other/UpgradedSummonedSkeleton");
				Material material = Resources.Load<Material>("Prefabs/Other/UpgradedSummonedSkeleton");
				MeshFilter[] meshFilters = character.gameObject.transform.GetComponentsInChildren<MeshFilter>();
				meshFilters[1].mesh = mesh;
				meshes[1].material = material;
				MeshCollider meshCollider = character.gameObject.transform.GetComponentInChildren<MeshCollider>();
				meshCollider.sharedMesh = mesh;
			}
			for (int i = 0; i < meshes.Length; i++)
			{
				meshes[i].enabled = true;
			}
			GameObject effect = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_Soul"));
			effect.transform.position = tile.gameObject.transform.position;
			effect.transform.parent = tile.gameObject.transform;
			Global.dungeonController.characters.Add(character);
			LeanTween.moveLocalY(character.chip.gameObject, 0f, 1f);
			// The wait covers the one-second rise of the chip from 0.7 below the floor.
			yield return new WaitForSeconds(1f);
			character.isRevealed = true;
			// Writes back one fewer summon, for example 2 becomes 1.
			actionParameters[index] = (int)actionParameters[index] - 1;
			if (sourceCharacter is Monster)
			{
				// Monster casters add this cast to the Monstropedia combat data.
				Monstropedia.inst.AccumulateDungeonMonsterDataCombat(base.damageData, sourceCharacter, true);
			}
			master.StopAct();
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
