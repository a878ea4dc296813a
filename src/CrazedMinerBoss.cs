/*
 * Crazed miner boss AI that adds two timed turn-change handlers to the shared boss decision flow.
 * Decide subscribes DynamiteUpdate and MonsterSpawner to the dungeon controller's onTurnChange
 * while the test flag is false, then sets the flag. DynamiteUpdate counts turns and then drops a
 * dynamite stack onto a random empty floor tile, registering it as an interactable in the boss's
 * room. MonsterSpawner counts turns and then raises one of three dead miners on a free floor tile
 * next to a mining cart. Both handlers check the same condition (boss null, dead or out of combat)
 * to unsubscribe and clear test, so a later Decide call subscribes them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrazedMinerBoss : BossBehavior
{
	/// <summary>
	/// The floor tile picked by the last monster spawn.
	/// </summary>
	private BaseEntity tile;

	/// <summary>
	/// Candidate floor tiles for a monster spawn. The list is rebuilt on each spawn attempt.
	/// </summary>
	private List<NoninteractableEntity> floorObjects;

	/// <summary>
	/// This class's own counter, read and written by the Decide below. The property hides
	/// BossBehavior's, so code that goes through a BossBehavior reference reaches the base counter
	/// instead.
	/// </summary>
	private int _currentIncapacity;

	public Character[] minions;

	/// <summary>
	/// Turns left before the next dynamite throw. It starts at 0, so the first handled turn in
	/// combat throws, and each attempt resets it to 3.
	/// </summary>
	private int dynamiteSpawnTimer;

	/// <summary>
	/// Turns left before the next spawn attempt. It starts at 0, and each attempt resets it to 5.
	/// </summary>
	private int monsterSpawnTimer;

	/// <summary>
	/// True while both turn handlers are subscribed.
	/// </summary>
	private bool test;

	public CrazedMinerBoss(Character character)
		: base(character)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
		base.actions = new List<BaseAction>();
	}

	public CrazedMinerBoss(int characterID)
		: base(characterID)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
		base.actions = new List<BaseAction>();
	}

	public int currentIncapacity
	{
		get
		{
			return _currentIncapacity;
		}
		set
		{
			_currentIncapacity = value;
		}
	}

	/// <summary>
	/// Turn-change handler. It unsubscribes itself once the boss is null, dead or out of combat,
	/// and clears test, so the next Decide subscribes it again.
	/// </summary>
	public void DynamiteUpdate()
	{
		if (character == null || character.health.current <= 0 || !character.inCombat)
		{
			Global.dungeonController.onTurnChange -= DynamiteUpdate;
			test = false;
			return;
		}
		List<FloorScript> list = new List<FloorScript>();
		// Timer example: a throw sets the timer to 3. The next three turns count it down to 0, and
		// the fourth turn throws again, so there is one throw every fourth turn.
		if (dynamiteSpawnTimer > 0)
		{
			dynamiteSpawnTimer--;
		}
		else
		{
			// Candidates are Floor and DrainFloor entities in the boss's room whose FloorScript
			// has no entityAbove.
			for (int i = 0; i < character.room.noninteractableEnties.Count; i++)
			{
				if (character.room.noninteractableEnties[i].type == NonInteractableEntityType.Floor || character.room.noninteractableEnties[i].type == NonInteractableEntityType.DrainFloor)
				{
					FloorScript component = character.room.noninteractableEnties[i].gameObject.GetComponentInChildren<FloorScript>();
					if (component != null && component.entityAbove == null)
					{
						list.Add(component);
					}
				}
			}
			// Random.Range with integers excludes its upper bound. With an empty list nothing is
			// thrown, but the timer below still resets.
			int index = UnityEngine.Random.Range(0, list.Count);
			if (list != null && list.Count > 0)
			{
				// The Actor prefab is a holder: the dynamite is parented to its first child 1.5
				// units up, and the holder is then moved onto the chosen tile.
				GameObject gameObject = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("Actor"));
				gameObject.transform.position = Vector3.zero;
				Transform transform = gameObject.transform.GetChild(0);
				GameObject gameObject2 = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX_DynamiteShowUp"));
				// The show-up effect is placed offset from the tile's position.
				gameObject2.transform.position = list[index].transform.position + new Vector3(-0.5f, 1.5f, -0.5f);
				GameObject dynamite = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("DynamiteStack"));
				dynamite.gameObject.GetComponent<DynamiteStackHandler>().boss = character;
				Vector3 vector = list[index].transform.position;
				dynamite.transform.parent = transform;
				dynamite.transform.localPosition = new Vector3(0f, 1.5f, 0f);
				gameObject.transform.parent = Global.geometryLevel;
				gameObject.transform.position = vector;
				Global.characterSound.PlayBossThrowSound();
				// The dynamite drops to Y 0.005 over 0.5 seconds with an ease-in, and registration
				// waits until it lands.
				LTDescr lTDescr = LeanTween.moveY(dynamite, 0.005f, 0.5f);
				lTDescr.setEase(LeanTweenType.easeInSine);
				// On landing, every MeshRenderer under the holder is disabled. The dynamite then
				// becomes a DynamiteStack QuestInteractableEntity with an EntityId, a highlight
				// component, and a collision-map update for its tile.
				lTDescr.onComplete = delegate
				{
					MeshRenderer[] componentsInChildren = gameObject.gameObject.GetComponentsInChildren<MeshRenderer>();
					for (int j = 0; j < componentsInChildren.Length; j++)
					{
						componentsInChildren[j].GetComponent<Renderer>().enabled = false;
					}
					Props type = Props.Chest;
					InteractableEntity interactableEntity = null;
					type = (Props)Enum.Parse(typeof(Props), "DynamiteStack");
					interactableEntity = new QuestInteractableEntity(dynamite, (InteractableEntityType)Enum.Parse(typeof(InteractableEntityType), "DynamiteStack"));
					interactableEntity.room = character.room;
					character.room.interactableEntities.Add(interactableEntity);
					EntityId entityId = dynamite.AddComponent<EntityId>();
					entityId.entity = interactableEntity;
					entityId.room = character.room;
					entityId.state = EntityState.IsInteractable;
					dynamite.gameObject.GetComponent<DynamiteStackHandler>().id = entityId;
					dynamite.AddComponent<HighlightScriptInteractable>();
					character.room.interactableEntities.Add(interactableEntity);
					interactableEntity.isRevealed = true;
					PathController.ChangeCollisionMapTileState(new CollisionElement(interactableEntity.location, true, interactableEntity.gridSize));
				};
				// Only a Monster boss records the throw in the Monstropedia, as a fire skill named
				// Miners Dynamite with the DynamiteThrow icon.
				if (character is Monster)
				{
					DamageData damageData = new DamageData(ElementType.Fire, "Miners Dynamite", true, false, false, false);
					damageData.sourceCharacter = character;
					damageData.skill = new BaseSkill();
					damageData.skill.enemyEffects = new List<BuffEffect>();
					damageData.skill.enemyEffects.Add(new BuffEffect("Miners Dynamite", 0f, BuffEffectType.None, ElementType.Fire, BuffEffectSource.Skill));
					damageData.skill.enemyEffects[damageData.skill.enemyEffects.Count - 1].intitialDuration = 0;
					damageData.skill.name = damageData.skillName;
					damageData.skill.iconName = "DynamiteThrow";
					Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, character);
				}
			}
			// The timer resets even when no free tile was found.
			dynamiteSpawnTimer = 3;
		}
	}

	public override void Decide()
	{
		// Subscribes the two turn handlers unless they are already subscribed.
		if (!test)
		{
			// Subscribing happens before the incapacity and null checks, so an incapacitated boss
			// still arms both handlers.
			Global.dungeonController.onTurnChange += DynamiteUpdate;
			Global.dungeonController.onTurnChange += MonsterSpawner;
			test = true;
		}
		if (currentIncapacity != 0)
		{
			currentIncapacity--;
			character.distanceLeft = 0;
			character.OffensiveAction = true;
			return;
		}
		if (character == null)
		{
			return;
		}
		if (!character.room.roomRevealed)
		{
			return;
		}
		// From here, the chase, attack, aggro-point and patrol flow matches BossBehavior.Decide,
		// apart from the two extra guards below.
		if (character.inCombat)
		{
			target = GetTarget(character);
		}
		else
		{
			target = null;
			character.ClearActions();
		}
		if (target != null)
		{
			distance = PathController.GetDistance(character, target);
			if (distance <= endCombatRange)
			{
				GetPossibleSkill();
				if ((character.currentAction == null && character.distanceLeft > 0) || (character.currentAction != null && !character.currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction))))
				{
					path = PathController.GetPathToCharacter(character, target);
					if (path == null)
					{
						character.AddAction(new IdleAction(character));
					}
					else if (path.Count > 1)
					{
						character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
					}
					else
					{
						GetPossibleSkill();
						character.OffensiveAction = true;
						if (character.currentAction == null)
						{
							character.AddAction(new IdleAction(character));
						}
					}
				}
				else
				{
					GetPossibleSkill();
					character.OffensiveAction = true;
				}
			}
			else
			{
				target = null;
				character.inCombat = false;
			}
		}
		else if (agroPoint != Vector2.zero)
		{
			if (Vector2.Distance(agroPoint, character.location) >= endCombatRange / 2f)
			{
				path = PathController.GetPathToAgropoint(character, agroPoint);
				if (path != null)
				{
					character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
				}
			}
			else
			{
				agroPoint = Vector2.zero;
				target = GetTarget(character);
			}
		}
		else
		{
			// A dead boss with no target or aggro point stops here without idling or patrolling.
			if (character.health.current <= 0)
			{
				return;
			}
			target = null;
			agroPoint = Vector2.zero;
			character.inCombat = false;
			// This null check keeps the Count test from throwing when actions was never set.
			if (isPatrolling && actions != null && actions.Count == 0)
			{
				Vector2[] array = FindFreeTileInRoom();
				path = PathController.PatrolInRoom(character, array[UnityEngine.Random.Range(0, array.Length)]);
			}
			if (path == null || path.Count == 0)
			{
				character.AddAction(new IdleAction(character));
			}
			else
			{
				MoveCharacter(character);
			}
		}
	}

	/// <summary>
	/// This turn-change handler attempts a summon on every sixth handled turn. After an attempt
	/// sets the timer to 5, five turns count it down before the next attempt.
	/// </summary>
	public void MonsterSpawner()
	{
		if (character == null || character.health.current <= 0 || !character.inCombat)
		{
			Global.dungeonController.onTurnChange -= MonsterSpawner;
			test = false;
			return;
		}
		if (monsterSpawnTimer > 0)
		{
			monsterSpawnTimer--;
			return;
		}
		floorObjects = new List<NoninteractableEntity>();
		for (int i = 0; i < character.room.interactableEntities.Count; i++)
		{
			if (character.room.interactableEntities[i].entityType != InteractableEntityType.MiningCart)
			{
				continue;
			}
			// OverlapBox with half-extents of 1 gathers colliders around each mining cart. Those
			// whose object name contains Floor are candidate tiles.
			Collider[] array = Physics.OverlapBox(new Vector3(character.room.interactableEntities[i].gameObject.transform.position.x, character.room.interactableEntities[i].gameObject.transform.position.y, character.room.interactableEntities[i].gameObject.transform.position.z), new Vector3(1f, 1f, 1f));
			for (int j = 0; j < array.Length; j++)
			{
				if (array[j].gameObject.name.Contains("Floor"))
				{
					// The collision map is queried with the absolute x and the z of the floor.
					// Tiles for which GetColisionMapState returns true are skipped.
					Vector2 vector = new Vector2(Mathf.Abs(array[j].gameObject.transform.position.x), array[j].gameObject.transform.position.z);
					if (PathController.GetColisionMapState(vector))
					{
						continue;
					}
					// The collider is matched to a room floor entity by exact x and z, taking only
					// the first match. A tile near two carts can be added twice, which makes it
					// likelier to be chosen.
					for (int k = 0; k < character.room.noninteractableEnties.Count; k++)
					{
						if (character.room.noninteractableEnties[k].gameObject.transform.position.x == array[j].gameObject.transform.position.x && character.room.noninteractableEnties[k].gameObject.transform.position.z == array[j].gameObject.transform.position.z)
						{
							floorObjects.Add(character.room.noninteractableEnties[k]);
							break;
						}
					}
				}
			}
		}
		if (floorObjects.Count > 0)
		{
			tile = floorObjects[UnityEngine.Random.Range(0, floorObjects.Count)];
			EntityId componentInChildren = tile.gameObject.transform.GetComponentInChildren<EntityId>();
			// Range(1, 4) yields 1, 2 or 3. A 1 builds DeadMiner1 with DefaultBehavior; a 2 or 3
			// builds DeadMiner2 or DeadMiner3 with RangedBehavior.
			int num = UnityEngine.Random.Range(1, 4);
			Character monster = ((num != 1) ? ((num != 2) ? Character.Factory.Build(CharactersEnums.DeadMiner3) : Character.Factory.Build(CharactersEnums.DeadMiner2)) : Character.Factory.Build(CharactersEnums.DeadMiner1));
			monster.ID = DungeonBuilder.characterID;
			monster.gameObject.transform.position = tile.gameObject.transform.position;
			// The monster's tile is set to the opposite of its current collision state.
			PathController.ChangeCollisionMapTileState(new CollisionElement(monster.location, !PathController.GetColisionMapState(monster.location, monster.gridSize), monster.gridSize));
			componentInChildren.room.AddCharacterToRoom(monster);
			if (num == 1)
			{
				monster.behavior = new DefaultBehavior(monster);
			}
			else
			{
				monster.behavior = new RangedBehavior(monster);
			}
			monster.entityType = character.entityType;
			// The chip starts 0.7 below its rest position. The tween at the end raises it to 0
			// over 1 second.
			monster.chip.transform.localPosition = new Vector3(0f, -0.7f, 0f);
			MeshRenderer[] componentsInChildren = monster.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer meshRenderer in componentsInChildren)
			{
				meshRenderer.enabled = true;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_SummonImp"));
			gameObject.transform.position = tile.gameObject.transform.position;
			gameObject.transform.parent = tile.gameObject.transform;
			// Only a Monster boss logs the summon in the Monstropedia, with a Summon buff effect.
			if (character is Monster)
			{
				DamageData damageData = new DamageData(ElementType.Air, "Crazed Miner Monster Spawn", true, false, false, false);
				damageData.sourceCharacter = character;
				damageData.skill = new BaseSkill();
				damageData.skill.enemyEffects = new List<BuffEffect>();
				damageData.skill.enemyEffects.Add(new BuffEffect("Crazed Miner Monster Spawn", 0f, BuffEffectType.Summon, ElementType.Nature, BuffEffectSource.Skill));
				damageData.skill.enemyEffects[damageData.skill.enemyEffects.Count - 1].intitialDuration = 0;
				damageData.skill.name = damageData.skillName;
				damageData.skill.iconName = "Crazed Miner Monster Spawn";
				Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, character);
			}
			Global.dungeonController.characters.Add(monster);
			// The new monster is revealed and starts patrolling only after the rise animation
			// completes.
			LeanTween.moveLocalY(monster.chip.gameObject, 0f, 1f).onComplete = delegate
			{
				monster.isRevealed = true;
				monster.behavior.isPatrolling = true;
			};
		}
		// The timer resets whether or not a monster was spawned.
		monsterSpawnTimer = 5;
	}
}
