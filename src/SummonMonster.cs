/*
 * Summons one monster onto a floor tile, either for a character casting a skill or for a quest
 * object, and runs as a coroutine-driven action. Each constructor turns the target into a tile and
 * reads how many summons remain. Coroutine refunds mana and logs a message when nothing can be
 * summoned. Otherwise it builds the monster and, for multi-cell monsters, searches nearby tiles or
 * other monster types until the footprint fits. It then places the monster, binds it to the caster
 * or the quest controller, and writes the reduced count back into the action parameters.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonMonster : BaseAction
{
	private Character master;

	/// <summary>
	/// Set to true for any summoner that is not a Boss, including quest sources, and copied onto
	/// the spawned character.
	/// </summary>
	private bool crystal;

	/// <summary>
	/// Keeps the original target so the fallback search can return to it after switching to a
	/// different monster type.
	/// </summary>
	private BaseEntity startTarget;

	private BaseEntity target;

	private QuestInteractableEntity questEntity;

	/// <summary>
	/// Candidate replacement types: every dungeon monster whose first level range contains the next
	/// level index.
	/// </summary>
	private List<CharactersEnums> characterEnums = new List<CharactersEnums>();

	private FloorScript[] script;

	private BaseEntity tile;

	private int summonCount;

	/// <summary>
	/// Slot in actionParameters that holds the remaining summon count: 0 without a skill, 1 for a
	/// normal skill and 2 for a gold skill.
	/// </summary>
	private int paramIndex;

	private CharactersEnums monsterType;

	private Character character;

	private int tileCount;

	public SummonMonster(Character source, BaseEntity target, CharactersEnums monsterType, params object[] actionParameters)
		: base(source, target, actionParameters)
	{
		master = source;
		this.target = target;
		startTarget = target;
		SimpleDoor simpleDoor = target as SimpleDoor;
		// A target that is neither a character nor a door is the tile itself. For an open door,
		// the floor whose x and z match the door exactly is used, and the first match wins. In any
		// other case tile stays null and the coroutine ends cancelled.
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
		paramIndex = ((currentSkill != null) ? (currentSkill.isGoldSkill ? 2 : 1) : 0);
		// The slot must hold a boxed int. For example, a gold skill cast reads
		// actionParameters[2].
		summonCount = (int)actionParameters[paramIndex];
		this.monsterType = monsterType;
	}

	public SummonMonster(QuestInteractableEntity source, BaseEntity target, CharactersEnums monsterType, params object[] actionParameters)
		: base(source, target, actionParameters)
	{
		questEntity = source;
		this.target = target;
		startTarget = target;
		SimpleDoor simpleDoor = target as SimpleDoor;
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
		paramIndex = ((currentSkill != null) ? (currentSkill.isGoldSkill ? 2 : 1) : 0);
		// Quest summons always count as one, but paramIndex is still computed because the
		// coroutine writes the decremented count back to that slot.
		summonCount = 1;
		this.monsterType = monsterType;
	}

	public override IEnumerator Coroutine()
	{
		// Mana goes back to the caster whenever the cast cannot succeed, either because there is
		// no tile or because no summons are left.
		if ((tile == null || summonCount == 0) && sourceCharacter != null && currentSkill != null)
		{
			sourceCharacter.mana.current += currentSkill.manaCost;
		}
		// After either message the flow still reaches the placement check below, which fails, so
		// the action ends Cancelled.
		if (tile == null && currentSkill != null)
		{
			List<CombatLogText> log = new List<CombatLogText>();
			log.Add(new CombatLogText(currentSkill.name, CombatLog.inst.skillNameColor));
			log.Add(new CombatLogText(string.Format(ScriptLocalization.Get("IsUsableOnEmptyTile"), new CombatLogText(ScriptLocalization.Get(currentSkill.name), CombatLog.inst.skillNameColor))));
			CombatLog.inst.AddText(log);
			CombatLog.inst.AddFloatingText(log);
			yield return new WaitForSeconds(1f);
		}
		else if (summonCount == 0)
		{
			List<CombatLogText> log = new List<CombatLogText>();
			log.Add(new CombatLogText(string.Format(ScriptLocalization.Get("CannotSummonMaxCount"), ScriptLocalization.Get("monsters"))));
			CombatLog.inst.AddText(log);
			CombatLog.inst.AddFloatingText(log);
			yield return new WaitForSeconds(1f);
		}
		// Placement needs a tile, nothing standing on it (entityAbove null) and at least one
		// summon left.
		if (tile != null && tile.gameObject.transform.GetComponentInChildren<EntityId>().entityAbove == null && summonCount > 0)
		{
			EntityId entityId = tile.gameObject.transform.GetComponentInChildren<EntityId>();
			if (sourceCharacter != null && sourceCharacter is Boss)
			{
				Global.characterSound.PlayWerewolfSummonSound();
			}
			else
			{
				crystal = true;
				Global.characterSound.PlayCrystalSummonSound();
			}
			character = Character.Factory.Build(monsterType);
			// Collision state true means blocked, since placement below happens only when it is
			// false. The search runs only for monsters larger than one cell whose footprint at the
			// target is blocked.
			if (character.gridSize > 1 && PathController.GetColisionMapState(target.position, character.gridSize))
			{
				Monster[] allMonsters = Global.dungeonBuilder.allMonsters.ToArray();
				int index = Global.GetCurrentLevelIndex + 1;
				for (int i = 0; i < allMonsters.Length; i++)
				{
					if (allMonsters[i].levelRange[0].minValue <= index && allMonsters[i].levelRange[0].maxValue >= index)
					{
						characterEnums.Add(allMonsters[i].type);
					}
				}
				// Each pass collects empty tiles within 5 units and walks them in order until a
				// footprint fits. If none fits, a different candidate type is tried from the start
				// target. The loop ends once a spot fits or the candidates run out.
				do
				{
					script = PathController.GetEmptyTiles(target.position, 5f);
					tileCount = 0;
					do
					{
						target = script[tileCount].entity;
						tileCount++;
					}
					while (PathController.GetColisionMapState(target.position, character.gridSize) && tileCount != script.Length);
					if (!PathController.GetColisionMapState(target.position, character.gridSize) || tileCount != script.Length)
					{
						// A continue inside do-while jumps straight to the loop condition, which
						// is false here because a free spot was found.
						continue;
					}
					// Candidates equal to the requested type are dropped as they are reached. The
					// first differing one is built and removed, so no candidate is built twice.
					int enumIndex = 0;
					while (enumIndex < characterEnums.Count)
					{
						if (characterEnums[enumIndex] != monsterType)
						{
							character = Character.Factory.Build(characterEnums[enumIndex]);
							target = startTarget;
							characterEnums.RemoveAt(enumIndex);
							break;
						}
						characterEnums.RemoveAt(enumIndex);
						enumIndex++;
					}
				}
				while (PathController.GetColisionMapState(target.position, character.gridSize) && characterEnums.Count != 0);
			}
			// If the search failed, nothing is placed, but the action still finishes and the count
			// is not reduced.
			if (!PathController.GetColisionMapState(target.position, character.gridSize))
			{
				character.ID = DungeonBuilder.characterID;
				character.gameObject.transform.position = target.position;
				// Flips the collision state of the footprint by passing the negation of its
				// current value.
				PathController.ChangeCollisionMapTileState(new CollisionElement(character.location, !PathController.GetColisionMapState(character.location, character.gridSize), character.gridSize));
				entityId.room.AddCharacterToRoom(character);
				if (sourceCharacter != null)
				{
					// A caster's summon gets SummonBehaviour with int.MaxValue as its duration and
					// takes the caster's side.
					character.behavior = new SummonBehaviour(sourceCharacter, character, int.MaxValue);
					character.behavior.character = character;
					character.entityType = sourceCharacter.entityType;
				}
				else
				{
					// Quest summons are patrolling NPCs counted as enemies. They are registered
					// with the quest controller, which is notified when their combat state
					// changes.
					Global.player.overallEnemiesCount++;
					character.behavior = new DefaultBehavior(character);
					character.behavior.isPatrolling = true;
					character.entityType = DynamicEntityType.NPC;
					character.OnCombatStateChange += questEntity.controller.EntityUpdate;
					questEntity.controller.AddObject(character);
				}
				character.crystal = crystal;
				// The chip starts 0.7 below the floor and is tweened up to 0 over one second,
				// matching the wait before the summon is revealed.
				character.chip.transform.localPosition = new Vector3(0f, -0.7f, 0f);
				MeshRenderer[] meshes = character.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
				for (int j = 0; j < meshes.Length; j++)
				{
					meshes[j].enabled = true;
				}
				GameObject effect = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_Soul"));
				effect.transform.position = target.position;
				effect.transform.parent = target.gameObject.transform;
				Global.dungeonController.characters.Add(character);
				LeanTween.moveLocalY(character.chip.gameObject, 0f, 1f);
				// A boss master records the minion in the first empty slot. If every slot is full,
				// the minion is not recorded.
				if (master != null && master.behavior is BossBehavior)
				{
					BossBehavior bossBehavior = master.behavior as BossBehavior;
					for (int k = 0; k < bossBehavior.minions.Length; k++)
					{
						if (bossBehavior.minions[k] == null)
						{
							bossBehavior.minions[k] = character;
							break;
						}
					}
				}
				yield return new WaitForSeconds(1f);
				character.isRevealed = true;
				if (actionParameters != null && actionParameters.Length > paramIndex)
				{
					// Example: a stored 3 becomes 2, so the next use of these parameters sees one
					// summon fewer.
					actionParameters[paramIndex] = summonCount - 1;
				}
			}
			if (master != null)
			{
				master.StopAct();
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
	}
}
