/*
 * Fills a lootable prop with generated items when it starts, lets the player click it to queue an
 * open action, and marks it empty once its contents are gone. Start runs GenerateLoot only for an
 * object that is neither marked empty nor already holding items. It then hooks LootUpdate onto the
 * dungeon controller's end-of-action list, so emptiness is rechecked after every action.
 * Generation temporarily reseeds Unity's global random generator, draws from per-type candidate
 * pools through AddItems, sorts and merges the result, ensures at least one item, and restores the
 * previous seed. The chestIsEmpty setter keeps the highlight, the EntityId state and the entity's
 * doorState in step, and the save and load pair stores emptiness, items and opened state by list
 * position.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;


/// <summary>
/// Implements IClickable through CheckClick and ISaveableData through GetObjectsSaveData and
/// SetObjectsLoadeData. items holds the actual contents, while availableItems collects the
/// candidate pools handed to AddItems so CheckItemsCount can fall back on them.
/// </summary>
public class LootObjectScript : MonoBehaviour , IClickable, ISaveableData {

	/// <summary>
	/// Position & Distance
	/// </summary>
	private Vector3 position;
	/// <summary>
	/// Straight-line distance from the player to position, recomputed on each click to choose
	/// between opening in place and walking there first.
	/// </summary>
	private float distance;
	public Loot interactableEntity;

	public List<BaseItem> items = new List<BaseItem> ();
	public List<BaseItem> availableItems = new List<BaseItem> ();
	private bool _chestOpened = false;
	/// <summary>
	/// Every assignment of true adds one to the player's treasureLooted counter, whether it comes
	/// from opening, from loading a save whose opened flag is true, or from the tutorial shrine
	/// path; assigning false only stores the flag.
	/// </summary>
	public bool chestOpened{
		set{ 
			_chestOpened = value;
			if(value == true){
				Global.player.treasureLooted++;
			}
		}
		get{ 
			return _chestOpened; 
		}
	}

	private int[] validPositions = new int[4];
	public Props type;
	public Room room;
	public HighlightScriptInteractable highlighter;
	private NoninteractableEntity noninteractableEntity;

	/// <summary>
	/// Treasure prefab
	/// </summary>
	private GameObject _treasure;
	/// <summary>
	/// Looks up a child named "Treasure" lazily and caches it; if several children match, the last
	/// one wins, and when none exists the children are scanned again on every access.
	/// </summary>
	public GameObject treasure{
		get{ 
			if(_treasure == null)
				for (int i = 0; i < transform.childCount; i++) {
					if (transform.GetChild (i).transform.name == "Treasure")
						_treasure = transform.GetChild (i).gameObject;
				}
			return _treasure;
		}
		set{ 
			_treasure = value; 
		}
	}

	public bool chestIsOpenning;
	/// <summary>
	/// While this monster is set and its current health is above zero, clicks cannot open the
	/// object.
	/// </summary>
	public Monster master;
	private bool _chestIsEmpty;

	/// <summary>
	/// The side effects run on every assignment, even when the value does not change. True makes
	/// the EntityId non-interactable and hides the highlight and stops its flashing, while false
	/// re-enables and shows the highlight. interactableEntity is used without a null check, so it
	/// must be set before any assignment.
	/// </summary>
	public bool chestIsEmpty{
		set { 
			_chestIsEmpty = value;
			if (_chestIsEmpty && highlighter != null && Global.GetCurrentLevelIndex == 1) {
				highlighter.Stopflashing ();
			} 
			if (gameObject.GetComponent<EntityId> () != null) {
				gameObject.GetComponent<EntityId> ().state = _chestIsEmpty ? EntityState.NotInteractable : EntityState.IsInteractable;
			}
			if(highlighter != null){
				if (_chestIsEmpty) {
					highlighter.HideHighlight ();
					highlighter.Stopflashing ();
				} else {
					highlighter.highlight.enabled = true;
					highlighter.ShowHighlight ();
				}
			}
			interactableEntity.doorState = _chestIsEmpty;
		}
		get{ return _chestIsEmpty; }			
	}

	private int itemsInChest;


	void Start ()
	{
		// The highlighter is fetched before generation because GenerateLoot can assign
		// chestIsEmpty, whose setter reads it.
		highlighter = gameObject.GetComponent<HighlightScriptInteractable> ();	
		position = gameObject.transform.position;

		// Objects that already hold items or are marked empty keep their state, so loot is only
		// generated for a fresh, unfilled object.
		if (!chestIsEmpty && items.Count == 0) {
			GenerateLoot ();	
		}

		// Registered here and removed in OnDestroy, so the check runs after each dungeon action
		// for as long as this object exists.
		Global.dungeonController.onActionEnd.Add(LootUpdate);
	}

	public void OnDestroy(){
		// When the scene goes, the controller may have gone first, and its list with it.
		if (Global.dungeonController != null) Global.dungeonController.onActionEnd.Remove(LootUpdate);
	}

	private bool chestIsAtWall;
	/// <summary>
	/// Only runs for a revealed object that is not yet empty. An items list that is empty, or holds
	/// only null entries, marks the object empty and hides the treasure model.
	/// </summary>
	public void LootUpdate ()
	{
		if (!chestIsEmpty && interactableEntity.isRevealed) {
			// Counts the non-null slots into itemsInChest.
			itemsInChest = 0;
			for (int i = 0; i < items.Count; i++) {
				if (items [i] != null) {
					itemsInChest++;
				}
			}
			// A list of only null entries is cleared so it counts as empty below; for example
			// [null, null] becomes [] and the object is then marked empty.
			if (items.Count > 0) {
				bool isEmpty = true;
				for (int i = 0; i < items.Count; i++) {
					if (items [i] != null) {
						isEmpty = false;
						break;
					}
				}
				if (isEmpty) {
					items.Clear ();
				}
			}
			if (items.Count == 0) {
				chestIsEmpty = true;
				if (treasure != null) {
					treasure.SetActive (false);
					// If the player is in combat when the treasure disappears, the player's
					// current act is stopped.
					if (Global.player.inCombat) {
						Global.player.StopAct ();
					}
				}
			}
		}
	}

	public void OnMouseDown ()
	{
		// Clicks matter only when looting is allowed, the object is revealed, and the level is
		// neither completed nor being left by teleport.
		if (Global.player.lootinAllowed && interactableEntity.isRevealed) {
			if (!Global.player.dungeonLevelCompleted && !Global.player.teleportingToExit) {
				// Opening requires no living master, no opening under way, a non-empty object and
				// no open-loot action already queued; any other click falls through to the anvil
				// message below.
				if ((master == null || master.health.current <= 0)
				    && !chestIsOpenning && !chestIsEmpty && !Global.player.CheckOpenLootAction ()) {
					// The treasure model is shown before the range check, so it appears even when
					// no path is found.
					if (treasure != null) {
						treasure.SetActive (true);
					}
					distance = Vector3.Distance (Global.player.gameObject.transform.position, position);

					// Within 1.1 units the open action is queued at once. For example, a player
					// 1.0 away opens in place, while one 3.2 away is routed first.
					if (distance <= 1.1f) {
						Global.player.AddAction (new OpenLootAction (Global.player, null, interactableEntity));
						LootContainer.inst.lootObj = this;
					} else {
						// Without a path the click does nothing further. With one, the route is
						// requested before the open action is added, the path arrow is drawn, and
						// this object becomes the loot container's target.
						if (PathController.CheckPathToDestination (Global.player.position, interactableEntity.position, Global.player) != null) {
							PathController.PathToLootObject (interactableEntity, position, Global.player, room, chestIsAtWall);
							Global.player.AddAction (new OpenLootAction (Global.player, null, interactableEntity));
							MovementArrow.DrawLinesPath (gameObject.transform.position, false);
							LootContainer.inst.lootObj = this;
						}
					}
				} else {
					// An anvil whose dungeon event condition is unmet shows a localized hint in
					// both the combat log and floating text.
					if (type == Props.Anvil && !Global.dungeonEvent.currentCondition.isSatisfied) {
						List<CombatLogText> text = new List<CombatLogText> ();
						text.Add (new CombatLogText (I2.Loc.ScriptLocalization.Get ("Find all weapon") ));
						CombatLog.inst.AddText (text);
						CombatLog.inst.AddFloatingText (text);
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds items according to type, using the tutorial branch when the dungeon event condition
	/// is Tutorial. Each branch fills randomItems as a candidate pool, hands it to AddItems and
	/// clears it before building the next pool.
	/// </summary>
	private void GenerateLoot ()
	{		

		List<BaseItem> randomItems = new List<BaseItem> ();
		// The current global seed is kept and replaced with the clock ticks plus this object's
		// instance ID, so objects generated in the same frame get different seeds. It is restored
		// at the end and on the early return.
		int seed = UnityEngine.Random.seed;
		UnityEngine.Random.seed = (int)DateTime.Now.Ticks + gameObject.GetInstanceID();
		
		// Item random Generation
		if (type == Props.Chest) {
			
			// The tutorial chest gives one starting armor, cloth or leather depending on the
			// player's class; an unlisted class gets none.
			if (Global.dungeonEvent.currentCondition.condition.condition == ConditionType.Tutorial) {
				switch (Global.player.type) {
				case CharactersEnums.Mage:
					items.Add (Global.itemGenerator.GenerateArmor (1, 2, ItemMaterialType.Cloth));
					break;
				case CharactersEnums.Archer:
					items.Add (Global.itemGenerator.GenerateArmor (1, 2, ItemMaterialType.Leather));				
					break;
				case CharactersEnums.Paladin:
					items.Add (Global.itemGenerator.GenerateArmor (1, 2, ItemMaterialType.Leather));					
					break;
				case CharactersEnums.Warlock:
					items.Add (Global.itemGenerator.GenerateArmor (1, 2, ItemMaterialType.Cloth));						
					break;
				case CharactersEnums.Rogue:
					items.Add (Global.itemGenerator.GenerateArmor (1, 2, ItemMaterialType.Leather));
					break;
				case CharactersEnums.Warrior:
					items.Add (Global.itemGenerator.GenerateArmor (1, 2, ItemMaterialType.Leather));					
					break;
				case CharactersEnums.Summoner:
					items.Add (Global.itemGenerator.GenerateArmor (1, 2, ItemMaterialType.Cloth));					
					break;
				default:
					break;
				}

				// Until the first level is completed, the tutorial chest also holds a legacy gem
				// and between 995 and 1009 gold, since the integer Random.Range excludes its upper
				// bound.
				if (!Global.gameLevels[0].isCompleted) {
					items.Add (new LegacyGem (1));
					items.Add (new Gold (UnityEngine.Random.Range (995, 1010)));
				}
			} else {
				int talentAdd;
				// Luck adds up to 20 percentage points. For example, a drop chance of 0.37 gives
				// 7.4, rounded to 7, so the pool chance is 57; anything above 1.0 is capped at 20.
				float valueA = Mathf.Round (Global.player.luck.GetDropChance () * 20);
				if (valueA > 20f) {
					talentAdd = 20;
				} else {
					talentAdd = (int)valueA;
				}
				//1 level simple gems
				randomItems.Add (Global.itemGenerator.GenerateConsumableGem (Global.itemGenerator.GetConsumableElements));
				randomItems.Add (Global.itemGenerator.GenerateConsumableGem (Global.itemGenerator.GetConsumableElements));
				// On every tenth level (index 10, 20 and so on) the legacy gem stack is 2 to 4,
				// otherwise 1 to 2, from rounding a float in the range.
				randomItems.Add (new LegacyGem (Global.GetCurrentLevelIndex != 0 && Global.GetCurrentLevelIndex % 10 == 0
					? Mathf.RoundToInt (UnityEngine.Random.Range (2f, 4f))
					: Mathf.RoundToInt (UnityEngine.Random.Range (1f, 2f))));
				
				// from 1 to 3
				if (Global.GetCurrentLevelIndex != 0 && Global.GetCurrentLevelIndex % 10 == 0) {
					// The same three-item pool, with one to three draws, gets a base chance of 75
					// on every tenth level instead of 50.
					AddItems (randomItems, 1, 3, 75 + talentAdd);
				} else {
					AddItems (randomItems, 1, 3, 50 + talentAdd);
				}
				
				randomItems.Clear ();
				
				// weapon
				if (Global.GetCurrentLevelIndex != 0 && Global.GetCurrentLevelIndex % 10 == 0) {
					// Every tenth level adds one guaranteed equipment pick and one guaranteed
					// weapon pick, each at chance 100. Clearing availableItems before each pool
					// leaves only the weapon pool for the empty-object fallback.
					availableItems.Clear ();
					randomItems.Add (Global.itemGenerator.GenerateHemlet (0, 0, ItemMaterialType.None));
					randomItems.Add (Global.itemGenerator.GenerateArmor (0, 0, ItemMaterialType.None));
					randomItems.Add (Global.itemGenerator.GenerateAmulet (0, 0, ItemMaterialType.None));
					randomItems.Add (Global.itemGenerator.GenerateRing (0, 0, ItemMaterialType.None));
					randomItems.Add (Global.itemGenerator.GenerateRing (0, 0, ItemMaterialType.None));
					AddItems (randomItems, 1, 1, 100);
					randomItems.Clear ();

					availableItems.Clear ();
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.sword, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.sword2, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.axe, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.bow, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.dagger, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.dagger, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.hammer, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.staff, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.shuriken, ItemMaterialType.None, 0, -1));
					randomItems.Add (Global.itemGenerator.GenerateShield (0, 0, ItemMaterialType.None));
					AddItems (randomItems, 1, 1, 100);
					randomItems.Clear ();
				}
			}
		}
		else if (type == Props.Barrel || type == Props.Urn) {
			
			if (Global.dungeonEvent.currentCondition.condition.condition == ConditionType.Tutorial) {
				// Scans the LootContainer-tagged objects until it finds a barrel. The potion kind
				// then depends only on this object's room blueprint (2 gives mana, 1 gives
				// health), so an urn also gets one whenever any barrel exists.
				GameObject[] lootObjects = GameObject.FindGameObjectsWithTag ("LootContainer");
				List<SkillItem> skills = new List<SkillItem> ();
				for (int i = 0; i < lootObjects.Length; i++) {
					
					LootObjectScript otherComponent = lootObjects [i].GetComponentInChildren<LootObjectScript> ();
					if (otherComponent != null) {
						if (otherComponent.type == Props.Barrel) {
							if (room.blueprint.id == 2) {
								items.Add (Global.itemGenerator.GeneratePotion (BuffEffectType.Mana, 5, 1));					
							} else if (room.blueprint.id == 1) {
								items.Add (Global.itemGenerator.GeneratePotion (BuffEffectType.Health, 5, 1));					
							}
							break;
						}
					}
				}
				
			} else {
				int talentAdd;
				float valueA = Mathf.Round (Global.player.luck.GetDropChance () * 20);
				if (valueA > 20f) {
					talentAdd = 20;
				} else {
					talentAdd = (int)valueA;
				}
				//1 lvl simple gems
				randomItems.Add (Global.itemGenerator.GenerateConsumableGem (Global.itemGenerator.GetConsumableElements));
				randomItems.Add (Global.itemGenerator.GenerateConsumableGem (Global.itemGenerator.GetConsumableElements));
				randomItems.Add (Global.itemGenerator.GenerateConsumableGem (Global.itemGenerator.GetConsumableElements));
				// from 1 to 3
				AddItems (randomItems, 1, 3, 50 + talentAdd);
				randomItems.Clear ();
				
				//USABLE STUFF .... 
				randomItems.Add (Global.itemGenerator.GenerateFood ());
				randomItems.Add (Global.itemGenerator.GenerateFood ());
				
				// from 1 to 2
				AddItems (randomItems, 1, 2, 50 + talentAdd);
				randomItems.Clear ();
				
				// potions
				randomItems.Add (Global.itemGenerator.GeneratePotion ());
				randomItems.Add (Global.itemGenerator.GeneratePotion ());
				
				// from 1 to 2
				AddItems (randomItems, 1, 2, 50 + talentAdd);
				randomItems.Clear ();
			}
		}
		else if (type == Props.WeaponRack) {
			if (Global.dungeonEvent.currentCondition.condition.condition == ConditionType.Tutorial) {

				// The tutorial rack gives the selected class its starting weapon or weapons, plus
				// a wooden shield for the warrior, each identified as soon as it is added.
				switch (SaveManager.inst.initialSave.selectedPlayer) {
				case CharactersEnums.Mage:
					items.Add (Global.itemGenerator.GenerateWeapon (1, 1, 2, ElementType.Water, ItemType.staff));	
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					break;
				case CharactersEnums.Archer:
					items.Add (Global.itemGenerator.GenerateWeapon (1, 1, 2, ElementType.Physical, ItemType.bow));	
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					break;
				case CharactersEnums.Paladin:
					items.Add (Global.itemGenerator.GenerateWeapon (1, 1, 2, ElementType.Physical, ItemType.sword2));	
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					break;
				case CharactersEnums.Warlock:
					items.Add (Global.itemGenerator.GenerateWeapon (1, 1, 2, ElementType.Void, ItemType.staff));	
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					break;
				case CharactersEnums.Rogue:
					items.Add (Global.itemGenerator.GenerateWeapon (1, 1, 1, ElementType.Physical, ItemType.dagger));
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					items.Add (Global.itemGenerator.GenerateWeapon (1, 1, 1, ElementType.Physical, ItemType.dagger));
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					break;
				case CharactersEnums.Warrior:
					items.Add (Global.itemGenerator.GenerateWeapon (1, 1, 1, ElementType.Physical, ItemType.sword));	
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					items.Add (Global.itemGenerator.GenerateShield (1, 1, ItemMaterialType.Wooden));	
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					break;
				case CharactersEnums.Summoner:
					items.Add (Global.itemGenerator.GenerateWeapon (1, 1, 2, ElementType.Nature, ItemType.staff));	
					((EquipableItem)items [items.Count - 1]).IdentifyItem (false);
					break;
				default:
					break;
				}

			}else{
				// add preCreated items
				randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.empty, ItemMaterialType.None, 0, -1));
				randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.empty, ItemMaterialType.None, 0, -1));
				randomItems.Add (Global.itemGenerator.GenerateWeapon (ItemType.empty, ItemMaterialType.None, 0, -1));
				
				randomItems.Add (Global.itemGenerator.GenerateShield ());
				randomItems.Add (Global.itemGenerator.GenerateShield ());
				randomItems.Add (Global.itemGenerator.GenerateShield ());
				int talentAdd;
				// Racks use a smaller luck bonus, capped at 10 points; for example a drop chance
				// of 0.37 gives 3.7, rounded to 4, so the chance is 54.
				float valueA = Mathf.Round (Global.player.luck.GetDropChance () * 10);
				if (valueA > 10f) {
					talentAdd = 10;
				} else {
					talentAdd = (int)valueA;
				}
				AddItems (randomItems, 1, 3, 50 + talentAdd);
				randomItems.Clear ();
			}
		}
		else if (type == Props.ArmorRack) {
			// Twelve candidates, three of each kind of equipment, from which one to three are
			// drawn at 50 plus luck.
			randomItems.Add (Global.itemGenerator.GenerateAmulet (0, 0, ItemMaterialType.None));
			randomItems.Add (Global.itemGenerator.GenerateAmulet (0, 0, ItemMaterialType.None));
			randomItems.Add (Global.itemGenerator.GenerateAmulet (0, 0, ItemMaterialType.None));
			
			randomItems.Add (Global.itemGenerator.GenerateArmor (0, 0, ItemMaterialType.None));
			randomItems.Add (Global.itemGenerator.GenerateArmor (0, 0, ItemMaterialType.None));
			randomItems.Add (Global.itemGenerator.GenerateArmor (0, 0, ItemMaterialType.None));
			
			randomItems.Add (Global.itemGenerator.GenerateHemlet (0, 0, ItemMaterialType.None));
			randomItems.Add (Global.itemGenerator.GenerateHemlet (0, 0, ItemMaterialType.None));
			randomItems.Add (Global.itemGenerator.GenerateHemlet (0, 0, ItemMaterialType.None));
			
			randomItems.Add (Global.itemGenerator.GenerateRing (0, 0, ItemMaterialType.None));
			randomItems.Add (Global.itemGenerator.GenerateRing (0, 0, ItemMaterialType.None));
			randomItems.Add (Global.itemGenerator.GenerateRing (0, 0, ItemMaterialType.None));
			int talentAdd;
			float valueA = Mathf.Round (Global.player.luck.GetDropChance () * 10);
			if (valueA > 10f) {
				talentAdd = 10;
			} else {
				talentAdd = (int)valueA;
			}
			AddItems (randomItems, 1, 3, 50 + talentAdd);
			randomItems.Clear ();
		}

		// Gold and Skill preservation
		if (type == Props.Chest && Global.gameLevels [0].isCompleted) {
			Gold gold = new Gold (Global.itemGenerator.GetRandomGoldCount);
			items.Insert (UnityEngine.Random.Range (0, items.Count), gold);
			
			BaseItem sItem = SkillBook.inst.GenerateSkillItem (0);
			if (sItem != null) {
				items.Insert (UnityEngine.Random.Range (0, items.Count), sItem);
			}
		} else if (type == Props.Barrel) {
			Gold gold = new Gold (Global.itemGenerator.GetRandomGoldCount);
			// Values 51 to 99 pass, so a barrel gets its gold in 49 of 100 rolls.
			if (UnityEngine.Random.Range (0, 100) > 50) {
				items.Insert (UnityEngine.Random.Range (0, items.Count), gold);
			}
		} else if (type == Props.SkillShrine) {
			// In the tutorial, the first shrine found with an empty items list takes the class
			// skill for room 2 or room 3.
			if (Global.dungeonEvent.currentCondition.condition.condition == ConditionType.Tutorial) {
				
				GameObject[] lootObjects = GameObject.FindGameObjectsWithTag ("LootContainer");
				List<SkillItem> skills = new List<SkillItem> ();
				for (int i = 0; i < lootObjects.Length; i++) {
					
					LootObjectScript otherComponent = lootObjects [i].GetComponentInChildren<LootObjectScript> ();
					if (otherComponent == null)
						continue;
					
					if (otherComponent.type == Props.SkillShrine && otherComponent.items != null && otherComponent.items.Count == 0) {
						
						BaseSkill selectedSkill = null;
						
						// skill that this player should use throgh all the game
						if (room.blueprint.id == 2) {
							switch (SaveManager.inst.initialSave.selectedPlayer) {
							case CharactersEnums.Mage:
								selectedSkill = SkillBook.inst.defaultSkills ["Fire Ball"];
								break;
							case CharactersEnums.Archer:
								selectedSkill = SkillBook.inst.defaultSkills ["Power Shot"];
								break;
							case CharactersEnums.Paladin:
								selectedSkill = SkillBook.inst.defaultSkills ["Piercing Attack"];
								break;
							case CharactersEnums.Warlock:
								selectedSkill = SkillBook.inst.defaultSkills ["Arcane Missiles"];
								break;
							case CharactersEnums.Rogue:
								selectedSkill = SkillBook.inst.defaultSkills ["Bleeding Strike"];
								break;
							case CharactersEnums.Warrior:
								selectedSkill = SkillBook.inst.defaultSkills ["Weapon strike"];
								break;
							case CharactersEnums.Summoner:
								selectedSkill = SkillBook.inst.defaultSkills ["Frost Bolt"];
								break;
							default:
								break;
							}
						} else if (room.blueprint.id == 3) {
							// aditional skill for the tank and other players
							switch (SaveManager.inst.initialSave.selectedPlayer) {
							case CharactersEnums.Mage:
								selectedSkill = SkillBook.inst.defaultSkills ["Ice Slab"];
								break;
							case CharactersEnums.Archer:
								selectedSkill = SkillBook.inst.defaultSkills ["Multishot"];
								break;
							case CharactersEnums.Paladin:
								selectedSkill = SkillBook.inst.defaultSkills ["Fortitude"];
								break;
							case CharactersEnums.Warlock:
								selectedSkill = SkillBook.inst.defaultSkills ["Ice Nova"];
								break;
							case CharactersEnums.Rogue:
								selectedSkill = SkillBook.inst.defaultSkills ["Bear Trap"];
								break;
							case CharactersEnums.Warrior:
								selectedSkill = SkillBook.inst.defaultSkills ["Shield Bash"];
								break;
							case CharactersEnums.Summoner:
								selectedSkill = SkillBook.inst.defaultSkills ["Summon Imp"];
								break;
							default:
								break;
							}
						}
						
						BaseSkill skillcheck = SkillBook.inst.GetSkill (selectedSkill.name);
						// A skill the player has already learned is not offered again; the shrine
						// is marked empty and opened instead.
						if (skillcheck != null && skillcheck.isLearned) {
							chestIsEmpty = true;
							chestOpened = true;
						}else{
							items.Add (new SkillItem (selectedSkill.Clone ()));
						}
						break;
					}
				}
			} else if (UnityEngine.Random.Range (0f, 100f) < 80f) {
				// Candidates are clones of the skills whose minimum drop level allows the current
				// level, so edits to them leave the skill book untouched.
				BaseSkill[] skls = SkillBook.inst.GetSkillsByMinDropLevel (Global.GetCurrentLevelIndex);
				List<BaseSkill> skillc = new List<BaseSkill> ();
				for (int i = 0; i < skls.Length; i++) {
					skillc.Add (skls [i].Clone ());
				}
				
				// removing skills that already exists on the dungeon
				//	idea here: to make sure that the skills offered at this not the skills 
				//	that the player will get at this level
				//	or prevent skills duplication in the dungeon - which is bad
				
				GameObject[] lootObjects = GameObject.FindGameObjectsWithTag ("LootContainer");
				
				List<SkillItem> skills = new List<SkillItem> ();
				// Collects the first item of every other shrine that has already been filled, so
				// its skill can be excluded here.
				for (int i = 0; i < lootObjects.Length; i++) {
					
					LootObjectScript otherComponent = lootObjects [i].GetComponentInChildren<LootObjectScript> ();
					if (otherComponent != null) {
						if (otherComponent.type == Props.SkillShrine && otherComponent.items != null && otherComponent.items.Count > 0) {
							skills.Add (otherComponent.items [0] as SkillItem);
						}
					}
				}
				// Gold skills, skills the player cannot use and skills already offered on another
				// shrine are removed. Stepping i back after RemoveAt keeps the next element from
				// being skipped.
				for (int i = 0; i < skillc.Count; i++) {
					if (skillc [i].isGoldSkill || !skillc [i].isPlayerUsable) {
						skillc.RemoveAt (i);
						i--;
					} else {
						for (int j = 0; j < skills.Count; j++) {
							if (skills [j] != null && skills [j].skill.name == skillc [i].name) {
								skillc.RemoveAt (i);
								i--;
								break;
							}
						}
					}
				}
				
				SkillItem skillItem = null;
				bool isbook = false;
				// With no candidate left, a Book is offered and the method returns early, skipping
				// sorting and the item-count check.
				if (skillc.Count == 0) {
					items.Insert (0, new Book ());
					UnityEngine.Random.seed = seed;
					return;
				} else if (skillc.Count == 1) {
					BaseSkill skl = skillc [0];
					// A learned, non-gold skill at max level that cannot yet be upgraded gets
					// canUpgradeToGold set on the skill book's own instance, and a clone of it is
					// offered.
					if (SkillBook.inst.GetSkill (skl.name) != null
					    && SkillBook.inst.GetSkill (skl.name).isLearned
					    && !SkillBook.inst.GetSkill (skl.name).isGoldSkill
					    && SkillBook.inst.GetSkill (skl.name).maxLevel
					    && !SkillBook.inst.GetSkill (skl.name).canUpgradeToGold) {
						BaseSkill skillUp = null;
						skillUp = SkillBook.inst.GetSkill (skl.name);
						skillUp.canUpgradeToGold = true;
						skillItem = new SkillItem (skillUp.Clone ());
					} else if (SkillBook.inst.GetSkill (skl.name) != null
					    && SkillBook.inst.GetSkill (skl.name).isLearned) {
						isbook = true;
					} else {
						skillItem = new SkillItem (skl);
					}
				} else {
					// With several candidates, one is chosen uniformly at random and then goes
					// through the same three-way decision as the single-candidate case.
					BaseSkill skl = skillc [UnityEngine.Random.Range (0, skillc.Count)];
					if (SkillBook.inst.GetSkill (skl.name) != null
					    && SkillBook.inst.GetSkill (skl.name).isLearned
					    && !SkillBook.inst.GetSkill (skl.name).isGoldSkill
					    && SkillBook.inst.GetSkill (skl.name).maxLevel
					    && !SkillBook.inst.GetSkill (skl.name).canUpgradeToGold) {
						BaseSkill skillUp = null;
						skillUp = SkillBook.inst.GetSkill (skl.name);
						skillUp.canUpgradeToGold = true;
						skillItem = new SkillItem (skillUp.Clone ());
					} else if (SkillBook.inst.GetSkill (skl.name) != null
					    && SkillBook.inst.GetSkill (skl.name).isLearned) {
						isbook = true;
					} else {
						skillItem = new SkillItem (skl);
					}
				}
				// The skill or the Book always goes to index 0, ahead of any other items.
				if (isbook) {
					items.Insert (0, new Book ());
				} else {
					items.Insert (0, skillItem);
				}
			} else {
				items.Insert (0, new Book ());
			}
		}
		// Items are sorted by itemType so equal consumables sit next to each other. Each
		// consumable equal to its predecessor is combined into the predecessor through
		// Inventory.Combineitems, and it is removed when nothing of it remains.
		if (items.Count > 1) {
			items.Sort (delegate(BaseItem x, BaseItem y) {
				return x.itemType.CompareTo (y.itemType);
			});

			for (int i = 1; i < items.Count; i++) {
				if (items [i] is ConsumableItem) {
					if (items [i].Equals (items [i - 1])) {
						BaseItem bItem1 = items [i - 1];
						BaseItem bItem2 = items [i];
						BaseItem swap = bItem1 as BaseItem;
						Inventory.inst.Combineitems (ref bItem2, ref swap);
						bItem1 = swap;
						items [i - 1] = bItem1;

						if (bItem2 == null) {
							items.RemoveAt (i);
						} else {
							items [i] = bItem2;
						}
					}
				}
			}
		}
		// check if there is any items
		CheckItemsCount ();
		
		// Puts back the global seed saved at the start, so other random rolls are unaffected by
		// this object's reseeding.
		UnityEngine.Random.seed = seed;
	}

	/// <summary>
	/// Adds items to the collection randomly
	/// </summary>
	/// <param name="randomItems">Available items collection.</param>
	/// <param name="minCount">Minimum count of the chosen item to add.</param>
	/// <param name="maxCount">MAximum count of the chosen item from the collection to add.</param>
	/// <param name="chance">Chance for a single item to be added.</param>
	private void AddItems(List<BaseItem> randomItems, int minCount, int maxCount, int chance){
		// Draws a random count of attempts, then adds each candidate with chance percent. Picks
		// are removed from randomItems, so no candidate is added twice in one call, and
		// randomItems is left holding the unpicked ones.
		int rangeNum = 0;
		// The count is between minCount and maxCount inclusive, capped at the pool size. For
		// example, with min 1, max 3 and chance 57, a count of 2 with rolls 40 and 80 adds exactly
		// one item.
		int rangeAmount = UnityEngine.Random.Range (minCount, maxCount + 1);
		if (rangeAmount > randomItems.Count) {
			rangeAmount = randomItems.Count;
		}
		// The whole pool is recorded before any draw, so CheckItemsCount can still pick from it
		// even if every roll fails.
		availableItems.AddRange (randomItems);
		for (int i = 0; i < rangeAmount; i++) {
			rangeNum = UnityEngine.Random.Range (0, 100);
			if (rangeNum < chance) {
				rangeNum = UnityEngine.Random.Range (0, randomItems.Count);
				items.Add (randomItems [rangeNum]);
				randomItems.RemoveAt (rangeNum);
			}
		}
	}

	/// <summary>
	/// Checks if there is at least 1 item or skillshrine in the object
	/// </summary>
	private void CheckItemsCount(){
		// A non-shrine object that got nothing from its rolls receives one random item from
		// availableItems. It stays empty only if no pool was ever offered, as in the tutorial
		// branches.
		if (items.Count == 0 && type != Props.SkillShrine) {
			if (availableItems.Count != 0) {
				items.Add (availableItems [UnityEngine.Random.Range (0, availableItems.Count)]);
			}
		}
	}

	/// <summary>
	/// Stores three properties whose positions must match the reads in SetObjectsLoadeData:
	/// emptiness at 0, the items list at 1 and the opened flag at 2.
	/// </summary>
	public DungeonObjectsContainer GetObjectsSaveData ()
	{
		DungeonObjectsContainer save = new DungeonObjectsContainer ();
		// Saved under the prefab of its kind (a boss chest under Chest).
		save.prefabName = type.ToString ();
		save.prefabPath = "Prefabs/InteractableEntyties/";
		save.propertyList.Add (chestIsEmpty);
		save.propertyList.Add (items);
		save.propertyList.Add (chestOpened);

		return save;
	}

	/// <summary>
	/// Reads the properties back by the positions GetObjectsSaveData wrote. The setters run, so
	/// loading an opened object adds to treasureLooted again, and interactableEntity must already
	/// be set.
	/// </summary>
	public void SetObjectsLoadeData (DungeonObjectsContainer data)
	{
		transform.name = data.prefabName;
		chestIsEmpty = (bool)data.propertyList [0];
		// The fresh list is replaced at once by the saved list, so items refers to the saved list
		// itself.
		items = new List<BaseItem> ();
		items = (List<BaseItem>)data.propertyList [1];
		chestOpened = (bool)data.propertyList [2];

		// An empty object is shown open: its items are cleared and its lid is rotated almost
		// instantly over 0.01 seconds.
		if (chestIsEmpty) {
			items.Clear ();

		
			if (transform.name == "Barrel(Clone)") {
				
				// The barrel lid tilts 60 degrees according to which side of the barrel the player
				// stands on, testing x before z.
				if (Global.player.gameObject.transform.position.x < interactableEntity.gameObject.transform.position.x) {
					LeanTween.rotateLocal (interactableEntity.chestItemTop, new Vector3 (0, interactableEntity.chestItemTop.transform.localEulerAngles.y, -60), 0.01f);
				} else if (Global.player.gameObject.transform.position.x > interactableEntity.chestItem.gameObject.transform.position.x) {
					LeanTween.rotateLocal (interactableEntity.chestItemTop, new Vector3 (0, interactableEntity.chestItemTop.transform.localEulerAngles.y, 60), 0.01f);
				} else if (Global.player.gameObject.transform.position.z < interactableEntity.chestItem.gameObject.transform.position.z) {
					LeanTween.rotateLocal (interactableEntity.chestItemTop, new Vector3 (60, interactableEntity.chestItemTop.transform.localEulerAngles.y, 0), 0.01f);
				} else if (Global.player.gameObject.transform.position.z > interactableEntity.chestItem.gameObject.transform.position.z) {
					LeanTween.rotateLocal (interactableEntity.chestItemTop, new Vector3 (-60, interactableEntity.chestItemTop.transform.localEulerAngles.y, 0), 0.01f);
				}
			} else if (interactableEntity.chestItemTop != null) {
				// Any other object with a lid has it swung 90 degrees on z.
				LeanTween.rotateLocal (interactableEntity.chestItemTop, new Vector3 (0, interactableEntity.chestItemTop.transform.localEulerAngles.y, -90), 0.01f);
			}
			if (treasure != null) {
				treasure.SetActive (false);
			}
		}
	}

	/// <summary>
	/// An object accepts clicks exactly when chestIsEmpty is false.
	/// </summary>
	public bool CheckClick () {
		if (chestIsEmpty) {
			return false;
		}
		return true; 
	}
}
