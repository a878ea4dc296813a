/*
 * Extends Character with the state of the player-controlled hero: progress flags, stat modifiers
 * and counters of loot, steps and kills by damage type. Defense and crit add the selected
 * monster's kill bonus when one is selected. Experience gains are scaled and shown as floating
 * text, and kills are forwarded to a kill listener. Both constructors subscribe to combat state
 * changes so that the music switches between normal, combat and boss tracks.
 */
using UnityEngine;
using System.Collections.Generic;



public class Player : Character {

	public Monster selectedMonster;
	public bool finishedAction;
	public bool enteredDungeon;
	public bool enteredCombat;
	public bool doorIsOpening;
	public bool movingTowardsExit;
	public bool dungeonLevelCompleted;
	public bool teleportingToExit;
	public float regeneratesHealthWhenDefeatingEnemyByValue;
	public float regeneratesManaWhenDefeatingEnemyByValue;
	public float chanceNotConsumeSkillManaAbilityValue;
	private MusicManager musicManager;
	public int goldLooted;
	public int legendaryItemsLooted;
	public bool epicSetEquiped;
	public bool legendarySetEquiped;
	public int potionsDrunk;
	public int gemsLooted;
	public int stepsTaken;
	public int bossDefeated;
	public int totalEnemiesDefeated;
	public int defeatedEnemyBySpellReflection;
	public int defetedEnemyByMinion;
	public bool wonFightWith1HP;
	public bool defeatedEnemyWithoutTakingDamage;
	public int enemiesDefetedWithAirDamage;
	public int enemiesDefetedWithEarthDamage;
	public int enemiesDefetedWithFireDamage;
	public int enemiesDefetedWithWaterDamage;
	public int enemiesDefetedWithVoidDamage;
	public int enemiesDefetedWithPhysicalDamage;
	public bool receivedDamageFromMonster;
	public bool receivedDamageInDungen;

	/// <summary>
	/// EnemyKilled forwards every kill here, and no other assignment appears in this class.
	/// </summary>
	private IKillListener killListener = new DummyKillListener();

	/// <summary>
	/// The seven playable classes.
	/// </summary>
	public static List<CharactersEnums> playerEnums = new List<CharactersEnums>(new CharactersEnums[] { CharactersEnums.Warrior, CharactersEnums.Paladin, CharactersEnums.Warlock, CharactersEnums.Summoner, CharactersEnums.Archer, CharactersEnums.Rogue, CharactersEnums.Mage });

	private MonsterKillCounter _counter ;
	/// <summary>
	/// The counter is created on first read, so this property never returns null unless null is
	/// assigned.
	/// </summary>
	public MonsterKillCounter counter
	{
		get 
		{ 
				if(_counter == null)
				{
					_counter = new MonsterKillCounter();
				}
				return _counter; 
		}
		set 
		{ 
			_counter = value; 
		}
	}


	public float experienceMultiplayer = 1;
	public bool pathRecreateAllowed = true;
	public bool lootinAllowed = true;
	public float consumableReduce = 1;
	

	private Sprite _EXP;
	
	private Sprite EXP
	{
		get{
			if(_EXP == null)
			{
				_EXP = Resources.Load<Sprite>("Sprites/FloatingText/XPFloatingText");
			}
			
			return _EXP;
		}
	}
	
	public void IncreaseExperience(int experienceValue)
	{
		// Example: 15 experience with multiplier 1.5 gives 22.5, which Mathf.RoundToInt rounds to
		// the even value 22.
		int multipliedExperience = Mathf.RoundToInt(experienceValue*experienceMultiplayer);
		
		// The gain is credited to Global.player, not to this instance.
		Global.player.experience += multipliedExperience;
		Global.player.floatingText.AddMessage(Global.player,multipliedExperience.ToString ()+" XP",new Color(1.0f,0.6f,0.0f), true);
	}

	public override float GetDefense()
	{
		if (selectedMonster == null)
			return defense.GetResist((Character)this);

		// The bonus applies only while a monster is selected.
		return defense.GetResist((Character)this) + selectedMonster.GetKillBonus(StatsType.defense);
	}

	public override float GetCrit()
	{
		if (selectedMonster == null)
			return crit.GetCrit(this);

		return crit.GetCrit(this) + selectedMonster.GetKillBonus(StatsType.critical);
	}

	public void EnemyKilled (Character target)
	{
		killListener.Kill(this, target);
	}

	public Player ()
	{
		entityType = DynamicEntityType.PC;
		// The class type comes from the selected player in the initial save, and the constructor
		// needs an object named SoundManager carrying a MusicManager.
		type = SaveManager.inst.initialSave.selectedPlayer;
		musicManager = GameObject.Find("SoundManager").GetComponent<MusicManager>();
		OnCombatStateChange += CombatMusicChange;
	}

	public Player (CharacterContainer container)
	{
		// A null container skips loading, and the music hookup still happens.
		if (container != null)
			container.LoadCharacter(this, false);

		musicManager = GameObject.Find("SoundManager").GetComponent<MusicManager>();
		OnCombatStateChange += CombatMusicChange;
	}

	~Player ()
	{
		// Runs only when the garbage collector finalizes this object, so the handler can stay
		// attached until then.
		OnCombatStateChange -= CombatMusicChange;
	}


	public void MainResourcesReset()
	{
		health.current = health.max;
		mana.current = mana.max;
	}
	
	public override void UpdateResources ()
	{
		ActionBar.inst.HealthUpdate ();
		ActionBar.inst.ManaUpdate ();
	}

	public int GetLegacyGemCount()
	{
		var count = 0;
		// Sums stack sizes, so three stacks of 2 count as 6; only inventory[1] is scanned.
		for (int i = 0; i < inventory[1].items.Length; i++) {
			if(inventory[1].items[i].item != null && inventory[1].items[i].item is LegacyGem)
				count += (inventory[1].items[i].item as LegacyGem).itemsInStack;
		}
		return count;
	}

	protected void CombatMusicChange ()
	{
		if (!inCombat)
		{
			musicManager.PlayCombatMusic(inCombat, false);
		}
		else
		{
			bool bossInCombat = false;
			// Checks a copy of the character list, looking for any Boss that is in combat to pick
			// the boss track.
			Character[] characters = Global.dungeonController.characters.ToArray();
			for (int i = 0; i < characters.Length; i++)
			{
				if (characters[i] is Boss && characters[i].inCombat)
				{
					bossInCombat = true;
					break;
				}
			}
			musicManager.PlayCombatMusic(inCombat, bossInCombat);
		}
	}
}
