/*
 * Drives one dungeon floor tile: it works out which entity stands on the tile and routes mouse
 * input on it. Clicks become attacks, skill casts, door opening, loot pickup or a movement path.
 * Hover sets the cursor texture, places skill previews and can tint a monster's reachable tiles.
 * Entity, room and the entity above are filled lazily from the sibling EntityId, and the entity
 * above is checked again on every read. The range highlight is paired:
 * HighlightMonstersAttackRangeMouseEnter stores renderer colours and enabled flags in parallel
 * arrays that HighlightMonstersAttackRangeMouseExit restores and then releases. The tile also
 * plays the drain-floor effect for the current level band and applies that floor's damage.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloorScript : MonoBehaviour
{
	public bool disabeColoring;

	private bool _floorHighlighted;

	private bool dmgDealed;

	/// <summary>
	/// When true, OnMouseExit leaves the cursor texture as it is instead of resetting it to the
	/// default cursor.
	/// </summary>
	public bool cursor;

	private NoninteractableEntity _entity;

	private Room _room;

	/// <summary>
	/// False after EntityType runs; CheckRoomEnterState sets it true when no door stands here or
	/// the door is open. SimulatOnMouseDown uses it to choose between door handling and walking.
	/// </summary>
	private bool isFloor;

	/// <summary>
	/// DoorScript components of the room enter at this tile's location, kept between clicks; only
	/// the first one is opened.
	/// </summary>
	private DoorScript[] script;

	[SerializeField]
	public GameObject[] effects;

	private BaseEntity _target;

	private EntityId _entityId;

	[HideInInspector]
	public SkillPreview skillPreview;

	private ParticleSystem[] particleSystems;

	private bool _entityIsReviealed;

	private BaseEntity _entityAbove;

	private BaseEntity _skillEntityAbove;

	public bool dontUseEnemyRangeHighlight;

	/// <summary>
	/// Tiles currently tinted for the hovered monster's range; the three arrays below run parallel
	/// to it by index.
	/// </summary>
	public List<FloorScript> entityAboveNearTilesOfRange = new List<FloorScript>();

	public MeshRenderer[] entityAboveNearTilesOfRangeMeshRenderer;

	/// <summary>
	/// True at an index when that tile's renderer was disabled and only the highlight turned it on,
	/// so the exit handler turns it off again.
	/// </summary>
	private bool[] entityAboveNearTilesWasActivatedMeshRenderer;

	public Color[] entityAboveNearTilesOfRangeColor;

	/// <summary>
	/// Set when a range highlight is drawn. It blocks a second highlight and lets the exit handler
	/// know there are saved colours to restore.
	/// </summary>
	public bool wasActivatedHighlightForMonstersAttackRange;

	/// <summary>
	/// Border-drawing component added to this tile's own GameObject; each new range highlight
	/// destroys the old one and adds a fresh one.
	/// </summary>
	private PathHighlight pathHighlight;

	public bool canBeUsedForComabatDirection;

	/// <summary>
	/// While false, the exit handler passes tile colouring back to the selected Targeted Quake
	/// controller instead of redrawing the player's enemy highlight; the two flags below do the
	/// same for Fire Breath and Piercing Attack.
	/// </summary>
	public bool dontValidateTargetedQuake = true;

	public bool dontValidateFireBreath = true;

	public bool dontValidatePiercingAttack = true;

	public bool floorHighlighted
	{
		get
		{
			return this._floorHighlighted;
		}
		set
		{
			this._floorHighlighted = value;
		}
	}

	/// <summary>
	/// Casts the EntityId entity with "as". When that entity is not a NoninteractableEntity the
	/// cache stays null and the cast runs again on every read.
	/// </summary>
	public NoninteractableEntity entity
	{
		get
		{
			return this._entity ?? (this._entity = (this.entityId.entity as NoninteractableEntity));
		}
		set
		{
			this._entity = value;
		}
	}

	public Room room
	{
		// A null room triggers EntityType, which fills both the entity and the room from EntityId.
		get
		{
			if (this._room == null)
			{
				this.EntityType();
			}
			return this._room;
		}
		set
		{
			this._room = value;
		}
	}

	public EntityId entityId
	{
		get
		{
			if (this._entityId == null)
			{
				this._entityId = base.gameObject.GetComponent<EntityId>();
			}
			return this._entityId;
		}
	}

	/// <summary>
	/// The entity standing on the tile when there is one, otherwise the floor entity itself; used
	/// as the action target and as the hovered-tile value.
	/// </summary>
	public BaseEntity target
	{
		get
		{
			if (this.entityAbove != null)
			{
				return this.entityAbove;
			}
			return this.entity;
		}
	}

	public bool entityIsReviealed
	{
		get
		{
			return this._entityIsReviealed;
		}
		// Each assignment of true starts its own 1.5 second coroutine, which may switch on the
		// drain-floor effect once it ends.
		set
		{
			this._entityIsReviealed = value;
			if (value)
			{
				base.StartCoroutine(this.WaitCoroutine(1.5f, base.gameObject));
			}
		}
	}

	public BaseEntity entityAbove
	{
		// For furniture-like interactables (beds, shelves, sarcophagi, boats, tables, broken walls
		// and similar) and for crystals and levers, the cached value is returned without checks.
		// Any other cache is checked and possibly rebuilt by scanning the room.
		get
		{
			InteractableEntity interactableEntity = this._entityAbove as InteractableEntity;
			if (interactableEntity != null && (interactableEntity.entityType == InteractableEntityType.Bed1 || interactableEntity.entityType == InteractableEntityType.Bed2 || interactableEntity.entityType == InteractableEntityType.BookShelf || interactableEntity.entityType == InteractableEntityType.WoodPile || interactableEntity.entityType == InteractableEntityType.Sarcophagus1 || interactableEntity.entityType == InteractableEntityType.Sarcophagus2 || interactableEntity.entityType == InteractableEntityType.Log1 || interactableEntity.entityType == InteractableEntityType.Log2 || interactableEntity.entityType == InteractableEntityType.Boat1 || interactableEntity.entityType == InteractableEntityType.Boat2 || interactableEntity.entityType == InteractableEntityType.TableWithChairs || interactableEntity.entityType == InteractableEntityType.TableWithChair || interactableEntity.entityType == InteractableEntityType.BrokenWall1 || interactableEntity.entityType == InteractableEntityType.BrokenWall2))
			{
				return this._entityAbove;
			}
			QuestInteractableEntity questInteractableEntity = this._entityAbove as QuestInteractableEntity;
			if (questInteractableEntity != null && (questInteractableEntity.entityType == InteractableEntityType.Crystal1 || questInteractableEntity.entityType == InteractableEntityType.Crystal2 || questInteractableEntity.entityType == InteractableEntityType.Lever))
			{
				return this._entityAbove;
			}
			StaticEntity staticEntity = this._entityAbove as StaticEntity;
			// Drops the cache when the entity has moved off this tile or is a SimpleDoor, unless
			// it is a static entity whose grid coordinates still include this tile. A door dropped
			// here is found again by the interactable scan below.
			if (this._entityAbove != null && (this._entityAbove.location != this.entity.location || this._entityAbove is SimpleDoor) && ((staticEntity != null && !staticEntity.gridCoordinates.Contains(this.entity.location)) || staticEntity == null))
			{
				this._entityAbove = null;
			}
			// When the collision map state for this location with argument 1 is false, the cache
			// is dropped and the scan below decides afresh.
			if (!PathController.GetColisionMapState(this.entity.location, 1))
			{
				this._entityAbove = null;
			}
			if (this._entityAbove == null && this.room != null)
			{
				// Characters are matched against all grid cells they cover, so a 2x2 monster is
				// found from any of its four tiles. The character is also told which floor entity
				// lies under it.
				for (int i = 0; i < this.room.characters.Count; i++)
				{
					if (this.room.characters[i].GetCharacterGridCoordinates.Contains(this.entity.location))
					{
						this._entityAbove = this.room.characters[i];
						this.room.characters[i].enitityUnderCharacter = this.entity;
						return this._entityAbove;
					}
				}
				for (int j = 0; j < this.room.interactableEntities.Count; j++)
				{
					// Only active, non-passable interactables that are not skill entities count as
					// standing on the tile; passable ones and skill entities are reached through
					// other paths, such as skillEntityAbove.
					if (!(this.room.interactableEntities[j] is PassableInteractableEntity) && !(this.room.interactableEntities[j] is SkillEntity) && this.room.interactableEntities[j].location == this.entity.location && this.room.interactableEntities[j].gameObject != null && this.room.interactableEntities[j].gameObject.activeSelf)
					{
						this._entityAbove = this.room.interactableEntities[j];
						return this._entityAbove;
					}
				}
			}
			return this._entityAbove;
		}
		set
		{
			// The value is stored only when the room holds a non-passable, non-skill interactable
			// at this location; otherwise the assignment is ignored.
			for (int i = 0; i < this.room.interactableEntities.Count; i++)
			{
				if (this.room.interactableEntities[i].location == this.entity.location && !(this.room.interactableEntities[i] is SkillEntity) && !(this.room.interactableEntities[i] is PassableInteractableEntity))
				{
					this._entityAbove = value;
				}
			}
		}
	}

	public BaseEntity skillEntityAbove
	{
		get
		{
			// The cache is cleared only when it has left this tile and is not a SkillEntity; a
			// SkillEntity stays cached even after it moves.
			if (this._skillEntityAbove != null && this._skillEntityAbove.location != this.entity.location && !(this._skillEntityAbove is SkillEntity))
			{
				this._skillEntityAbove = null;
			}
			if (this._skillEntityAbove == null && this.room != null)
			{
				for (int i = 0; i < this.room.interactableEntities.Count; i++)
				{
					if (this.room.interactableEntities[i].location == this.entity.location && this.room.interactableEntities[i].gameObject != null && this.room.interactableEntities[i].gameObject.activeSelf && this.room.interactableEntities[i] is SkillEntity)
					{
						this._skillEntityAbove = this.room.interactableEntities[i];
						return this._skillEntityAbove;
					}
				}
			}
			return this._skillEntityAbove;
		}
		set
		{
			// Assigning null also removes the matching SkillEntity from the room's interactable
			// list, not only from this cache.
			for (int i = 0; i < this.room.interactableEntities.Count; i++)
			{
				if (this.room.interactableEntities[i].location == this.entity.location && this.room.interactableEntities[i] is SkillEntity)
				{
					if (value == null)
					{
						this.room.interactableEntities.RemoveAt(i);
					}
					this._skillEntityAbove = value;
				}
			}
		}
	}

	private void Start()
	{
		// EntityType runs first so that entity is set before isRevealed is read.
		this.EntityType();
		if (base.GetComponentInChildren<ParticleSystemRenderer>() != null && this.entity.isRevealed)
		{
			base.StartCoroutine(this.WaitCoroutine(1.5f, base.gameObject));
		}
	}

	/// <summary>
	/// Public so that a click can be replayed without a real mouse event. The branches are tried in
	/// order: attack, depleted-crystal notice, skill cast, door, loot, and finally walking.
	/// </summary>
	public void SimulatOnMouseDown()
	{
		Global.arrow.HideArrow();
		if (InputBlocker.inst.blockEnable && !Global.player.pathRecreateAllowed)
		{
			return;
		}
		// Tiles that are not revealed ignore clicks.
		if (!this.entity.isRevealed || InputBlocker.inst.blockEnable)
		{
			return;
		}
		BaseSkill baseSkill = null;
		// A skill counts only while its action-bar button is selected; with no skill selected,
		// clicking on a creature attacks it.
		if (ActionBar.inst.currentButton != null && ActionBar.inst.currentButton.isSelected)
		{
			baseSkill = ActionBar.inst.currentButton.skill;
		}
		if (this.entityAbove != null && (this.entityAbove is Character || (this.entityAbove is QuestInteractableEntity && ((QuestInteractableEntity)this.entityAbove).isHitable)) && baseSkill == null && this.entityAbove.gameObject != null)
		{
			// The range tint is restored first so the attack does not leave tiles coloured.
			this.HighlightMonstersAttackRangeMouseExit();
			if (this.entityAbove != null)
			{
				Global.player.autoAttack.CreateAction(Global.player, this.target);
			}
			// When the auto-attack produced no action, for example because the target is out of
			// reach, and the behaviour still wants to attack, the player moves toward the target.
			if (Global.player.currentAction == null && Global.player.behavior.tryToAttack)
			{
				CombatController.MoveToCharacter(this.entityAbove, this.room);
			}
		}
		else if (baseSkill == null && this.entityAbove is QuestInteractableEntity)
		{
			CrystalHandler componentInChildren = this.entityAbove.gameObject.GetComponentInChildren<CrystalHandler>();
			// A quest entity that cannot be hit and whose crystal health is zero or less only
			// writes a localized notice; the player does not move.
			if (componentInChildren != null && componentInChildren.health.current <= 0)
			{
				List<CombatLogText> list = new List<CombatLogText>();
				list.Add(new CombatLogText(ScriptLocalization.Get("crystal depleted")));
				CombatLog.inst.AddText(list);
				CombatLog.inst.AddFloatingText(list);
			}
		}
		else
		{
			if (baseSkill != null)
			{
				if (this.wasActivatedHighlightForMonstersAttackRange && !this.dontUseEnemyRangeHighlight)
				{
					this.HighlightMonstersAttackRangeMouseExit();
				}
				// The skill is cast at target, so it hits the creature on the tile when there is
				// one and the floor otherwise.
				baseSkill.CreateAction(Global.player, this.target);
				if (this.skillPreview != null)
				{
					UnityEngine.Object.Destroy(this.skillPreview);
					this.skillPreview = null;
				}
				return;
			}
			// Sets isFloor true unless a closed door stands here; a closed door keeps this a door
			// click.
			if (!this.isFloor)
			{
				this.CheckRoomEnterState();
			}
			if (!this.isFloor)
			{
				// When several room enters share this location, the last match wins; with no
				// match, script keeps its value from an earlier click.
				for (int i = 0; i < this.room.roomEnters.Count; i++)
				{
					if (this.entity.location == this.room.roomEnters[i].location)
					{
						this.script = this.room.roomEnters[i].gameObject.GetComponentsInChildren<DoorScript>();
					}
				}
				if (this.script != null && this.script.Length > 0 && !this.script[0].doorOpened && Global.player.CheckOpenDoorAction())
				{
					this.script[0].doorOpened = true;
					this.script[0].OpenDoor();
				}
				return;
			}
			if (this.isFloor)
			{
				HighlightScriptFloor component = base.GetComponent<HighlightScriptFloor>();
				// Loot on the tile takes the click instead of movement.
				if (component != null && component.objectAbove != null)
				{
					LootObjectScript componentInChildren2 = component.objectAbove.GetComponentInChildren<LootObjectScript>();
					if (componentInChildren2 != null)
					{
						componentInChildren2.OnMouseDown();
						// Clicking an emptied anvil while the dungeon event condition is not met
						// prints a hint instead.
						if (componentInChildren2.chestIsEmpty && componentInChildren2.type == Props.Anvil && !Global.dungeonEvent.currentCondition.isSatisfied)
						{
							List<CombatLogText> list2 = new List<CombatLogText>();
							list2.Add(new CombatLogText(ScriptLocalization.Get("Find all weapon")));
							CombatLog.inst.AddText(list2);
							CombatLog.inst.AddFloatingText(list2);
						}
						return;
					}
				}
				// When a character stands here it is passed in, so the path is built toward that
				// character rather than onto its tile.
				PathController.CreatePath(base.transform.position, Global.player, this.room, (this.entityAbove != null && this.entityAbove is Character) ? ((Character)this.entityAbove) : null);
				Vector3 endPathTransform = base.gameObject.transform.position;
				if (this.entityAbove != null && this.entityAbove is Character)
				{
					// For a creature the arrow ends on whichever of its tiles has the shortest
					// arrow path.
					endPathTransform = this.GetClosestTilePosition(endPathTransform);
				}
				MovementArrow.DrawLinesPath(endPathTransform, false);
			}
		}
	}

	/// <summary>
	/// Requires entityAbove to be a Character. Each tile under it is scored by arrow-path length,
	/// and a tile with no path scores 100. Example: lengths 4, none and 4 give scores 4, 100 and 4;
	/// the minimum is 4 and the last tied tile, index 2, is chosen. When no score is below 100 and
	/// none equals 100, the input position is returned unchanged.
	/// </summary>
	private Vector3 GetClosestTilePosition(Vector3 destinationPosition)
	{
		GameObject[] getTilesUnderCharacter = ((Character)this.entityAbove).GetTilesUnderCharacter;
		List<int> list = new List<int>();
		for (int i = 0; i < getTilesUnderCharacter.Length; i++)
		{
			List<Vector3> list2 = PathController.CreatePathForArrow(getTilesUnderCharacter[i].transform.position);
			if (list2 != null)
			{
				list.Add(list2.Count);
			}
			else
			{
				list.Add(100);
			}
		}
		int num = 100;
		for (int j = 0; j < list.Count; j++)
		{
			if (num > list[j])
			{
				num = list[j];
			}
		}
		for (int k = 0; k < list.Count; k++)
		{
			if (num == list[k])
			{
				destinationPosition = getTilesUnderCharacter[k].transform.position;
			}
		}
		return destinationPosition;
	}

	private void OnMouseDown()
	{
		// The hover preview is removed before the click is handled so it does not remain after a
		// cast or a move.
		if (this.skillPreview != null)
		{
			UnityEngine.Object.Destroy(this.skillPreview);
			this.skillPreview = null;
		}
		this.SimulatOnMouseDown();
	}

	public void OnMouseUp()
	{
	}

	/// <summary>
	/// Fills entity and room from the sibling EntityId. The room is set before entityAbove is read,
	/// because the entityAbove getter reads room, whose getter calls back into this method while
	/// the room is null.
	/// </summary>
	private void EntityType()
	{
		this.isFloor = false;
		this.entity = (NoninteractableEntity)this.entityId.entity;
		this.room = this.entityId.room;
		// The EntityId value is used only when the room scan in the getter finds nothing on the
		// tile.
		if (this.entityAbove == null)
		{
			this._entityAbove = this.entityId.entityAbove;
		}
		if (this.room.roomEnters.Count > 0)
		{
			for (int i = 0; i < this.room.roomEnters.Count; i++)
			{
				if (this.entity == this.room.roomEnters[i])
				{
					this.isFloor = false;
				}
			}
		}
	}

	/// <summary>
	/// Switches on one effect per band of ten levels. For example, level 27 is not at most 10 or 20
	/// but is at most 30, so effects[2] is used. Levels above 50 fall back to effects[0], as do
	/// levels of 10 or below.
	/// </summary>
	public void ChangeDrainFloorState()
	{
		int currentLevelIndex = Global.GetCurrentLevelIndex;
		if (currentLevelIndex <= 10)
		{
			this.effects[0].SetActive(true);
		}
		else if (currentLevelIndex <= 20)
		{
			this.effects[1].SetActive(true);
		}
		else if (currentLevelIndex <= 30)
		{
			this.effects[2].SetActive(true);
		}
		else if (currentLevelIndex <= 40)
		{
			this.effects[3].SetActive(true);
		}
		else if (currentLevelIndex <= 50)
		{
			this.effects[4].SetActive(true);
		}
		else
		{
			this.effects[0].SetActive(true);
		}
	}

	private void CheckRoomEnterState()
	{
		if (this.entityAbove != null && this.entityAbove is SimpleDoor)
		{
			DoorScript componentInChildren = this.entityAbove.gameObject.GetComponentInChildren<DoorScript>();
			// The door counts as open when either the SimpleDoor state or its DoorScript says so.
			if (((SimpleDoor)this.entityAbove).doorState || (componentInChildren != null && componentInChildren.doorOpened))
			{
				this.isFloor = true;
			}
		}
		else
		{
			this.isFloor = true;
		}
	}

	/// <summary>
	/// Acts only in combat, on the player's own turn and with no action running, for a revealed
	/// monster that is not stunned, dying or a prisoner, and only when no highlight is already
	/// active. It clears the player's path highlight and records this tile in Global as the
	/// highlight owner.
	/// </summary>
	public void HighlightMonstersAttackRangeMouseEnter()
	{
		if (this.entityAbove != null && this.entityAbove.isRevealed && this.entityAbove is Monster && Global.player.inCombat && !this.wasActivatedHighlightForMonstersAttackRange && Global.player.currentAction == null && !((Monster)this.entityAbove).characterStatus.Contains(CharacterStatus.Stun) && !((Monster)this.entityAbove).isDying && Global.dungeonController.currentCharacter == Global.player && !(((Monster)this.entityAbove).behavior is PrisonerBehavior))
		{
			Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
			Global.isHighlightMonsterRange = true;
			Global.isHighlightMonsterRangeCurrentTile = this;
			if (this.entityAbove.gridSize == 2)
			{
				this.entityAboveNearTilesOfRange.Clear();
				this.wasActivatedHighlightForMonstersAttackRange = true;
				// Monsters two tiles wide get their reachable tiles from PathController rather
				// than from the overlap search used below.
				this.entityAboveNearTilesOfRange = PathController.FindTilesFor2x2Monster(this.entityAbove);
				this.entityAboveNearTilesOfRangeMeshRenderer = new MeshRenderer[this.entityAboveNearTilesOfRange.Count];
				this.entityAboveNearTilesOfRangeColor = new Color[this.entityAboveNearTilesOfRange.Count];
				this.entityAboveNearTilesWasActivatedMeshRenderer = new bool[this.entityAboveNearTilesOfRange.Count];
				List<GameObject> list = new List<GameObject>();
				for (int i = 0; i < this.entityAboveNearTilesOfRangeMeshRenderer.Length; i++)
				{
					this.entityAboveNearTilesOfRangeMeshRenderer[i] = this.entityAboveNearTilesOfRange[i].gameObject.GetComponentInChildren<MeshRenderer>();
					if (!this.entityAboveNearTilesOfRangeMeshRenderer[i].enabled)
					{
						this.entityAboveNearTilesWasActivatedMeshRenderer[i] = true;
						this.entityAboveNearTilesOfRangeMeshRenderer[i].enabled = true;
					}
					else
					{
						this.entityAboveNearTilesWasActivatedMeshRenderer[i] = false;
					}
					// The original colour is saved before the blue tint is applied, so the exit
					// handler can put it back.
					this.entityAboveNearTilesOfRangeColor[i] = this.entityAboveNearTilesOfRangeMeshRenderer[i].material.color;
					this.entityAboveNearTilesOfRangeMeshRenderer[i].material.color = new Color(0f, 0f, 0.8f, 1f);
				}
				// Any earlier border component on this tile is destroyed so that only one draws at
				// a time.
				if (this.pathHighlight)
				{
					UnityEngine.Object.Destroy(this.pathHighlight);
				}
				this.pathHighlight = base.gameObject.AddComponent<PathHighlight>();
				this.pathHighlight.runLateUpdate = false;
				this.pathHighlight.characterInfo = this.entityAbove.gameObject.GetComponentInChildren<UpdateCharacterRoom>();
				for (int j = 0; j < this.entityAboveNearTilesOfRangeMeshRenderer.Length; j++)
				{
					this.pathHighlight.validTiles.Add(this.entityAboveNearTilesOfRangeMeshRenderer[j].gameObject);
					this.pathHighlight.validPositions.Add(MathHelper.TranslateVector(this.entityAboveNearTilesOfRangeMeshRenderer[j].transform.position));
				}
				this.pathHighlight.changeBorderColorOnOverOnMonsters = true;
				this.pathHighlight.AddBorderLine();
			}
			else
			{
				this.entityAboveNearTilesOfRange.Clear();
				this.wasActivatedHighlightForMonstersAttackRange = true;
				// Collects colliders in a box whose half-extents equal maxDistance around the
				// monster, then keeps only floor tiles whose path length from the monster is at
				// most maxDistance. With maxDistance 3, a tile three steps away stays, but a box
				// corner needing five steps is left out.
				Collider[] array = Physics.OverlapBox(new Vector3(this.entityAbove.gameObject.transform.position.x, this.entityAbove.gameObject.transform.position.y, this.entityAbove.gameObject.transform.position.z), new Vector3((float)this.entityAbove.maxDistance, (float)this.entityAbove.maxDistance, (float)this.entityAbove.maxDistance));
				for (int k = 0; k < array.Length; k++)
				{
					if (array[k].gameObject.GetComponentInChildren<FloorScript>())
					{
						List<Vector2> pathTileLocations = PathController.GetPathTileLocations(this.entityAbove as Character, MathHelper.TranslateVector(array[k].transform.position));
						if (pathTileLocations != null && pathTileLocations.Count <= this.entityAbove.maxDistance)
						{
							this.entityAboveNearTilesOfRange.Add(array[k].GetComponent<FloorScript>());
						}
					}
				}
				// A box of half-extent 0.1 at the monster's position also adds the floor under the
				// monster itself.
				array = Physics.OverlapBox(new Vector3(this.entityAbove.gameObject.transform.position.x, this.entityAbove.gameObject.transform.position.y, this.entityAbove.gameObject.transform.position.z), new Vector3(0.1f, 0.1f, 0.1f));
				for (int l = 0; l < array.Length; l++)
				{
					if (array[l].gameObject.GetComponentInChildren<FloorScript>())
					{
						this.entityAboveNearTilesOfRange.Add(array[l].GetComponent<FloorScript>());
					}
				}
				this.entityAboveNearTilesOfRangeMeshRenderer = new MeshRenderer[this.entityAboveNearTilesOfRange.Count];
				this.entityAboveNearTilesOfRangeColor = new Color[this.entityAboveNearTilesOfRange.Count];
				this.entityAboveNearTilesWasActivatedMeshRenderer = new bool[this.entityAboveNearTilesOfRange.Count];
				for (int m = 0; m < this.entityAboveNearTilesOfRangeMeshRenderer.Length; m++)
				{
					this.entityAboveNearTilesOfRangeMeshRenderer[m] = this.entityAboveNearTilesOfRange[m].GetComponentInChildren<MeshRenderer>();
					if (!this.entityAboveNearTilesOfRangeMeshRenderer[m].enabled)
					{
						this.entityAboveNearTilesWasActivatedMeshRenderer[m] = true;
						this.entityAboveNearTilesOfRangeMeshRenderer[m].enabled = true;
					}
					else
					{
						this.entityAboveNearTilesWasActivatedMeshRenderer[m] = false;
					}
					this.entityAboveNearTilesOfRangeColor[m] = this.entityAboveNearTilesOfRangeMeshRenderer[m].material.color;
					this.entityAboveNearTilesOfRangeMeshRenderer[m].material.color = new Color(0f, 0f, 0.8f, 1f);
				}
				if (this.pathHighlight)
				{
					UnityEngine.Object.Destroy(this.pathHighlight);
				}
				this.pathHighlight = base.gameObject.AddComponent<PathHighlight>();
				this.pathHighlight.runLateUpdate = false;
				this.pathHighlight.characterInfo = this.entityAbove.gameObject.GetComponentInChildren<UpdateCharacterRoom>();
				for (int n = 0; n < this.entityAboveNearTilesOfRangeMeshRenderer.Length; n++)
				{
					this.pathHighlight.validTiles.Add(this.entityAboveNearTilesOfRangeMeshRenderer[n].gameObject);
					this.pathHighlight.validPositions.Add(MathHelper.TranslateVector(this.entityAboveNearTilesOfRangeMeshRenderer[n].transform.position));
				}
				this.pathHighlight.changeBorderColorOnOverOnMonsters = true;
				this.pathHighlight.AddBorderLine();
			}
		}
	}

	public void HighlightMonstersAttackRangeMouseExit()
	{
		// Does nothing unless a highlight was drawn and the entity here is still a Monster, since
		// only then do the saved arrays exist.
		if (this.entityAbove != null && this.entityAbove is Monster && this.wasActivatedHighlightForMonstersAttackRange)
		{
			this.wasActivatedHighlightForMonstersAttackRange = false;
			for (int i = 0; i < this.entityAboveNearTilesOfRangeMeshRenderer.Length; i++)
			{
				this.entityAboveNearTilesOfRangeMeshRenderer[i].material.color = this.entityAboveNearTilesOfRangeColor[i];
				if (this.entityAboveNearTilesWasActivatedMeshRenderer[i])
				{
					// Only renderers that the highlight switched on are switched off again; tiles
					// that were already visible stay visible.
					this.entityAboveNearTilesOfRangeMeshRenderer[i].enabled = false;
				}
			}
			this.entityAboveNearTilesOfRange.Clear();
			this.entityAboveNearTilesOfRangeMeshRenderer = null;
			this.entityAboveNearTilesWasActivatedMeshRenderer = null;
			this.entityAboveNearTilesOfRangeColor = null;
			if (this.pathHighlight.borders != null && this.pathHighlight.borders.Count > 0)
			{
				for (int j = 0; j < this.pathHighlight.borders.Count; j++)
				{
					UnityEngine.Object.Destroy(this.pathHighlight.borders[j]);
				}
				this.pathHighlight.changeBorderColorOnOverOnMonsters = false;
				this.pathHighlight.borders.Clear();
			}
			// The global owner is released before colours are handed back, so later hovers can
			// start a new highlight.
			Global.isHighlightMonsterRange = false;
			Global.isHighlightMonsterRangeCurrentTile = null;
			PathHighlight componentInChildren = Global.player.gameObject.GetComponentInChildren<PathHighlight>();
			if (ActionBar.inst.currentButton != null)
			{
				BaseSkill skill = ActionBar.inst.currentButton.skill;
				// When the validation flag is off and Targeted Quake is the selected skill, its
				// controller recolours the tiles and the function ends early. Fire Breath and
				// Piercing Attack below follow the same pattern.
				if (!this.dontValidateTargetedQuake && skill != null && skill.name == "Targeted Quake" && skill.targetedQuakeController != null)
				{
					TargetedQuakeController component = skill.targetedQuakeController.GetComponent<TargetedQuakeController>();
					component.ValidateTileColorAndCheckWithMonsterColor();
					component.ResetColorAfterMouseExit();
					componentInChildren.ClearHighlight();
					return;
				}
				if (!this.dontValidateFireBreath && skill != null && skill.name == "Fire Breath" && skill.fireBreathController != null)
				{
					FireBreathController component2 = skill.fireBreathController.GetComponent<FireBreathController>();
					component2.ValidateTileColorAndCheckWithMonsterColor();
					component2.ResetColorAfterMouseExit();
					componentInChildren.ClearHighlight();
					return;
				}
				if (!this.dontValidatePiercingAttack && skill != null && skill.name == "Piercing Attack" && skill.piercingAttackController != null)
				{
					PiercingAttackController component3 = skill.piercingAttackController.GetComponent<PiercingAttackController>();
					component3.ValidateTileColorAndCheckWithMonsterColor();
					component3.ResetColorAfterMouseExit();
					componentInChildren.ClearHighlight();
					return;
				}
			}
			// Without such a skill, the player's highlight is cleared and redrawn as its enemy
			// highlight.
			componentInChildren.ClearHighlight();
			componentInChildren.EnemyHighlight();
		}
	}

	public void OnMouseEnter()
	{
		// Input-blocked hovers and tiles under a dying character get no hover handling at all.
		if (InputBlocker.inst.blockEnable)
		{
			return;
		}
		if (this.entityAbove != null && this.entityAbove is Character && ((Character)this.entityAbove).isDying)
		{
			return;
		}
		this.floorHighlighted = true;
		// While the mouse button is held, only the hovered tile follows the cursor; the selected
		// tile stays where the press began.
		if (!Global.dungeonController.combatDirectionController.isMouseButtonDown)
		{
			Global.dungeonController.combatDirectionController.selectedTile = this;
			Global.dungeonController.combatDirectionController.overedTile = this;
		}
		else
		{
			Global.dungeonController.combatDirectionController.overedTile = this;
		}
		if (Global.canUseEnemyRangeHihglight)
		{
			this.HighlightMonstersAttackRangeMouseEnter();
		}
		int num = 0;
		// A consistency check: when the per-room character counts add up to something other than
		// the dungeon's total, for example 5 against 6, every room list is cleared and each
		// character is added back to its own room.
		for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
		{
			num += Global.dungeonController.rooms[i].characters.Count;
		}
		if (num != Global.dungeonController.characters.Count)
		{
			Character[] array = Global.dungeonController.characters.ToArray();
			for (int j = 0; j < array.Length; j++)
			{
				array[j].room.AddCharacterToRoom(array[j]);
			}
			Room[] array2 = Global.dungeonController.rooms.ToArray();
			for (int k = 0; k < array2.Length; k++)
			{
				array2[k].characters.Clear();
			}
			for (int l = 0; l < array.Length; l++)
			{
				array[l].room.AddCharacterToRoom(array[l]);
			}
		}
		BaseSkill baseSkill = null;
		// Only the first selected skill on the action bar is used for previews.
		for (int m = 0; m < ActionBar.inst.skillButtons.Length; m++)
		{
			if (ActionBar.inst.skillButtons[m].isSelected)
			{
				baseSkill = ActionBar.inst.skillButtons[m].skill;
				break;
			}
		}
		// Previews appear only for revealed tiles, skills of the PreviewSkill type, and tiles not
		// occupied by the player.
		if (!this.entity.isRevealed || InputBlocker.inst.blockEnable || baseSkill == null || this.entityAbove == Global.player || !baseSkill.skillTypes.Contains(SkillType.PreviewSkill))
		{
			return;
		}
		if (baseSkill.name != "Ice Slab" && baseSkill.name != "Bone Wall")
		{
			// An existing preview that belongs to another skill's trap names is destroyed before a
			// new random trap prefab is placed.
			if (this.skillPreview != null && !ExtensionMethods.ContainsOne(baseSkill.skillTrapName, new object[]
			{
				this.skillPreview.name
			}))
			{
				UnityEngine.Object.Destroy(this.skillPreview);
			}
			int num2 = UnityEngine.Random.Range(0, baseSkill.skillTrapName.Length);
			string name = baseSkill.skillTrapName[num2];
			this.skillPreview = ((UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>(name)) as GameObject).GetComponent<SkillPreview>() as SkillPreview);
			this.skillPreview.transform.SetParent(base.gameObject.transform);
			// The preview is named after its prefab so the trap-name check above can recognise it
			// later.
			this.skillPreview.name = name;
			this.skillPreview.PreviewObject(baseSkill.CheckSkillRequerments(Global.player, this.entity, false), this, baseSkill);
			baseSkill.textPrinted = false;
		}
		else
		{
			// flag is false only for a closed door here; flag2 marks a prisoner standing here.
			// Both limit where Ice Slab and Bone Wall can be previewed.
			bool flag;
			if (this.entityAbove is SimpleDoor)
			{
				SimpleDoor simpleDoor = this.entityAbove as SimpleDoor;
				if (simpleDoor.doorState)
				{
					flag = true;
				}
				else
				{
					flag = false;
				}
			}
			else
			{
				flag = true;
			}
			bool flag2;
			if (this.entityAbove is Character)
			{
				Character character = this.entityAbove as Character;
				if (character.behavior is PrisonerBehavior)
				{
					flag2 = true;
				}
				else
				{
					flag2 = false;
				}
			}
			else
			{
				flag2 = false;
			}
			// For these two skills, a leftover preview from another skill is only removed on this
			// enter. Otherwise a preview is shown on tiles that are not under a wall and are
			// empty, hold a non-prisoner character, or hold an open door.
			if (this.skillPreview != null && !ExtensionMethods.ContainsOne(baseSkill.skillTrapName, new object[]
			{
				this.skillPreview.name
			}))
			{
				UnityEngine.Object.Destroy(this.skillPreview);
			}
			else if (this.entity.type != NonInteractableEntityType.FloorUnderWall && (this.entityAbove == null || (this.entityAbove is Character && !flag2) || this.entityAbove is SimpleDoor) && flag)
			{
				string text;
				// Ice Slab uses trap name 1 for entities two or more tiles wide and trap name 0
				// otherwise; Bone Wall picks a random one.
				if (baseSkill.name == "Ice Slab")
				{
					if (this.entityAbove != null && this.entityAbove.gridSize >= 2)
					{
						text = baseSkill.skillTrapName[1];
					}
					else
					{
						text = baseSkill.skillTrapName[0];
					}
				}
				else
				{
					text = baseSkill.skillTrapName[UnityEngine.Random.Range(0, baseSkill.skillTrapName.Length)];
				}
				this.skillPreview = ((UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>(text)) as GameObject).GetComponent<SkillPreview>() as SkillPreview);
				this.skillPreview.transform.SetParent(base.gameObject.transform);
				this.skillPreview.name = text;
				if (this.entityAbove != null && this.entityAbove is Character && this.entityAbove.gridSize >= 2)
				{
					GameObject[] tilesUnderCharacter = ((Character)this.entityAbove).GetTilesUnderCharacter;
					// For a large creature, its tiles are sorted by distance to the player. The
					// preview is anchored on the nearest one and checked against the creature
					// rather than the floor.
					Array.Sort<GameObject>(tilesUnderCharacter, (GameObject x, GameObject y) => Vector3.Distance(x.transform.position, Global.player.position).CompareTo(Vector3.Distance(y.transform.position, Global.player.position)));
					this.skillPreview.PreviewObject(baseSkill.CheckSkillRequerments(Global.player, this.entityAbove, false), tilesUnderCharacter[0].GetComponent<FloorScript>(), baseSkill);
				}
				else
				{
					this.skillPreview.PreviewObject(baseSkill.CheckSkillRequerments(Global.player, this.entity, false), this, baseSkill);
				}
				baseSkill.textPrinted = false;
			}
		}
	}

	/// <summary>
	/// Runs every frame while hovering and picks the cursor texture. The first hover also marks the
	/// dungeon as loaded.
	/// </summary>
	public void OnMouseOver()
	{
		if (InputBlocker.inst.blockEnable)
		{
			return;
		}
		if (!Global.dungeonController.dungeonIsLoaded)
		{
			Global.dungeonController.dungeonIsLoaded = true;
		}
		FloorScript floorScript = this.entity.gameObject.GetComponentInChildren<FloorScript>();
		bool flag = false;
		if (floorScript != null)
		{
			// Detects a prisoner standing on the floor under this entity, so that hovering over a
			// prisoner does not show an attack cursor.
			for (int i = 0; i < floorScript.room.characters.Count; i++)
			{
				if (floorScript.room.characters[i].location == floorScript.entity.location && floorScript.room.characters[i].behavior is PrisonerBehavior)
				{
					flag = true;
					break;
				}
			}
		}
		// Walkable hover: an empty tile, an open door or a spike trap.
		if (this.skillPreview == null && this.entity.isRevealed && !InputBlocker.inst.blockEnable && (this.entityAbove == null || (this.entityAbove is SimpleDoor && ((SimpleDoor)this.entityAbove).doorState) || (this.entityAbove is InteractableEntity && ((InteractableEntity)this.entityAbove).entityType == InteractableEntityType.SpikeTrap)))
		{
			if (Global.player.inCombat)
			{
				// In combat the move cursor needs movement left and a path no longer than it. For
				// example, with 3 steps left, a 4-step path shows the disabled cursor.
				if (Global.player.distanceLeft > 0)
				{
					List<Vector2> list = PathController.CreatePath(Global.player.position, base.transform.position, Global.player);
					if (list != null && list.Count <= Global.player.distanceLeft)
					{
						CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.enableMove;
					}
					else
					{
						CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.disableMove;
					}
				}
				else
				{
					CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.disableMove;
				}
			}
			else
			{
				CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.enableMove;
			}
		}
		else if (this.skillPreview == null && this.entity.isRevealed && !InputBlocker.inst.blockEnable && this.entityAbove is Monster && !flag)
		{
			// Hostile monsters, meaning those that are not the player's own summon, get an attack
			// cursor; the player's own summon gets the default cursor.
			if (!(((Character)this.entityAbove).behavior is SummonBehaviour) || (((Character)this.entityAbove).behavior is SummonBehaviour && ((Character)this.entityAbove).behavior.master != Global.player))
			{
				Direction directionEnum = MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, ((Character)this.entityAbove).gameObject.transform.position, 1);
				// When the direction from the player to the monster equals the monster's facing,
				// the player is behind it, and a melee player within 1.2 of its cells gets the
				// behind-attack cursor.
				if (directionEnum == ((Character)this.entityAbove).faceDirection && Global.player.weaponDamageType == WeaponDamageType.Melee && MathHelper.GetNearestDistance(Global.player.GetCharacterGridCoordinates.ToArray(), ((Character)this.entityAbove).GetCharacterGridCoordinates.ToArray()) <= 1.2f)
				{
					CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorBehind;
				}
				else if (Global.player.weaponDamageType == WeaponDamageType.Melee && MathHelper.GetNearestDistance(Global.player.GetCharacterGridCoordinates.ToArray(), ((Character)this.entityAbove).GetCharacterGridCoordinates.ToArray()) <= 1.2f)
				{
					// A melee approach at a right angle to the monster's facing shows the
					// side-attack cursor; other approaches show the plain attack cursor.
					switch (((Character)this.entityAbove).faceDirection)
					{
					case Direction.top:
						if (directionEnum == Direction.right || directionEnum == Direction.left)
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
						}
						else
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
						}
						break;
					case Direction.left:
						if (directionEnum == Direction.top || directionEnum == Direction.bot)
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
						}
						else
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
						}
						break;
					case Direction.right:
						if (directionEnum == Direction.top || directionEnum == Direction.bot)
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
						}
						else
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
						}
						break;
					case Direction.bot:
						if (directionEnum == Direction.right || directionEnum == Direction.left)
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
						}
						else
						{
							CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
						}
						break;
					default:
						CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
						break;
					}
				}
				else
				{
					CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
				}
			}
			else
			{
				CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
			}
		}
		else if (this.entityAbove != null && this.entityAbove.isRevealed && this.entityAbove is QuestInteractableEntity && ((QuestInteractableEntity)this.entityAbove).isHitable)
		{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
		}
		else
		{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
		}
		// The hovered target and tile are published every frame for other systems to read.
		if (Global.currentMouseOveredTile != this.target)
		{
			Global.currentMouseOveredTile = this.target;
		}
		Global.currentMouseOveredFloorTile = this;
	}

	public void OnMouseExit()
	{
		if (InputBlocker.inst.blockEnable)
		{
			return;
		}
		this.floorHighlighted = false;
		this.HighlightMonstersAttackRangeMouseExit();
		// The range tint is restored before the cursor and preview are reset.
		if (!this.cursor)
		{
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
		}
		// Globals are cleared only while they still point at this tile's target, so a value
		// already set by another tile is kept.
		if (Global.currentMouseOveredTile == this.target)
		{
			Global.currentMouseOveredTile = null;
			PathController.paintedTiles = null;
		}
		if (this.skillPreview != null)
		{
			UnityEngine.Object.Destroy(this.skillPreview);
			this.skillPreview = null;
		}
		Global.currentMouseOveredFloorTile = null;
	}

	/// <summary>
	/// Applies only to characters that are revealed, seen and not dying. The damage is a health
	/// effect of 10% of maximum health, truncated to an integer, that ignores dodge. For example, a
	/// maximum of 85 gives (int)8.5 = 8.
	/// </summary>
	public void AddDrainFloorDamage(Character character, ElementType element = ElementType.Air)
	{
		if (character.isRevealed && character.isBeingSeen && !character.isDying)
		{
			DamageData damageData = new DamageData(element, string.Empty, true, false, false, false);
			damageData.ignoreDodge = true;
			damageData.effects.Add(new BuffEffect(string.Empty, 1f, BuffEffectType.Health, element, BuffEffectSource.Attack, string.Empty, 0, true, false, null, null, null));
			damageData.effects[damageData.effects.Count - 1].effectValue = (int)((float)character.health.max * 0.1f);
			damageData.effects[damageData.effects.Count - 1].message = "DrainFloor";
			character.AddDamage(damageData);
			// Records a death caused by the floor, and the player's death also counts toward the
			// traps achievement.
			if (character.health.current <= 0)
			{
				character.diedFromFloor = true;
				if (character == Global.player)
				{
					AchievementsController.inst.DiedFromTraps();
				}
			}
			List<CombatLogText> list = new List<CombatLogText>();
			if (character == Global.player)
			{
				// The amount is written as an absolute value and coloured by its element in the
				// player's combat-log line.
				string str = ExtensionMethods.SetColor(Mathf.Abs(damageData.effects[damageData.effects.Count - 1].effectValue).ToString(), CombatLog.inst.GetElementColor(element), false);
				string arg = string.Format(ScriptLocalization.Get(damageData.elementType.ToString()), new object[0]).ToLower();
				list.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Environmental damage"), str)));
			}
			else
			{
				string str2 = ExtensionMethods.SetColor(Mathf.Abs(damageData.effects[damageData.effects.Count - 1].effectValue).ToString(), CombatLog.inst.GetElementColor(element), false);
				string arg2 = string.Format(ScriptLocalization.Get(damageData.elementType.ToString()), new object[0]).ToLower();
				string str3 = ScriptLocalization.Get(character.name);
				list.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Environmental damage monsters"), str3, str2)));
			}
			CombatLog.inst.AddText(list);
			// A non-player killed by the floor gets a DyingAction that runs at once and is also
			// queued on the character.
			if (!(character is Player) && character.health.current <= 0)
			{
				DyingAction action = new DyingAction(character, null, new object[0]);
				action.Execute();
				character.AddAction(action);
			}
		}
	}

	/// <summary>
	/// After the delay, the drain effect is switched on only when effects exist and either the
	/// reveal flag or the floor entity reports the tile as revealed.
	/// </summary>
	private IEnumerator WaitCoroutine(float time, GameObject gameobject)
	{
		yield return new WaitForSeconds(time);
		if (this.effects != null && this.effects.Length > 0 && (this.entityIsReviealed || this.entity.isRevealed))
		{
			this.ChangeDrainFloorState();
		}
		yield break;
	}
}
