/*
 * Shows the results window for a won level and applies its rewards. Awake opens the window, and
 * Start does the one-time bookkeeping: it stops the dungeon clock, grants gold and experience,
 * levels the player up, strips dungeon-only buffs and cooldowns, marks the level complete, reports
 * achievement statistics and saves with the dungeon data cleared. The counters and bars then tween
 * up from zero. Picking one of three loot buttons runs ChoseLoot, which animates the choice and
 * starts RollReward to create and store a sealed item. The continue button unlocks only when that
 * spin ends, and CloseWindow loads the tavern scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelComplete : MonoBehaviour
{
	[SerializeField] Button armorItemBtn;
	[SerializeField] Button weaponItemBtn;
	[SerializeField] Button gemItemBtn;
	[SerializeField] SqueezeButton continueBtn;

	[SerializeField] Text moneyText;
	[SerializeField] Text expText;
	[SerializeField] Text monsterCounter;
	[SerializeField] Text treasuresCounter;

	[SerializeField] Image monsterBar;
	[SerializeField] Image treasuresBar;

	[SerializeField] ParticleSystemRenderer[] particleRenderer;
	
	/// <summary>
	/// Number of full turns the chosen loot button spins: ChoseLoot rotates it by -360 * 4 = -1440
	/// degrees around Y.
	/// </summary>
	int turnOver = 4;
	
	/// <summary>
	/// Seconds for the loot slide and the spin; RollReward waits 0.7 of this, 1.4 seconds, so the
	/// reward sprite appears while the button is still turning.
	/// </summary>
	float animationTime = 2f;
	/// <summary>
	/// Scale of the first child, read in Awake before the open animation is given it.
	/// </summary>
	Vector3 defaultSize;
	Vector2 slidePosition;
	
	void Awake () 
	{
		ActionBar.inst.levelCompleteScreen = true;
		InputBlocker.inst.blockEnable = true;
		GetComponent<Canvas> ().worldCamera = Global.uiCamera;

		// Defsult size (if needed)
		defaultSize = gameObject.transform.GetChild(0).gameObject.transform.localScale;

		// Open level complete window
		gameObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);
	}

	/// <summary>
	/// Runs once when the screen appears, and its steps depend on order. timeEnded is set before
	/// SetAchievementsStatistics reads it, experience is added before the level-up loop, and the
	/// save comes last so it holds all changes.
	/// </summary>
	public void Start()
	{
		// Set new active status
		ActionBar.inst.levelCompleteScreen = true;

		// End clock from dungeon on level complete
		Global.dungeonController.timeEnded = Time.time;

		// Block game input during won session
		InputBlocker.inst.blockEnable = true;
		Global.player.ClearActions ();

		// Client buttons setup
		continueBtn.interactable = false;

		// Play win sound from UI sources
		Global.uiSound.LevelComplete ();
		
		// Setup slide items position
		slidePosition = weaponItemBtn.gameObject.GetComponent<RectTransform> ().anchoredPosition;

		// Counters setup
		int mobsCount = Global.player.overallEnemiesCount;
		int treasuresCount = Global.player.overallTreasureCount;

		int defeatedMobsCount = Global.player.enemiesDefeated;
		int defeatedCrystals = Global.player.crystalDefeated;
		int lootedTreasures = Global.player.treasureLooted;

		// Gold and Exp calculating on Win
		int currentLevel = Global.GetCurrentLevelIndex;

		// Crystals count inside defeatedMobsCount but pay 6 instead of 3. Level 3, 10 defeated
		// including 2 crystals, 4 treasures: 3 * (50 + 8*3 + 2*6 + 4) = 3 * 90 = 270 gold.
		int goldValue = currentLevel * (50 + (defeatedMobsCount - defeatedCrystals) * 3 + defeatedCrystals * 6 + lootedTreasures);
		// currentLevel / 0.5f is float division. Level 3 with 4 treasures gives (6 + 0.8) * 0.45 =
		// 3.06, which rounds to 3, plus 5 = 8 experience.
		int totalExp = Mathf.RoundToInt((currentLevel / 0.5f + lootedTreasures * 0.2f) * (0.15f * currentLevel)) + 5;

		// Change counters values
		Global.player.goldValue += goldValue;
		Global.player.experience += totalExp;

		AchievementsController.inst.GoldGainedFromObjectives(goldValue);
		AchievementsController.inst.ExpGainedFromObjectives(totalExp);
		AchievementsController.inst.ChestsOpened(lootedTreasures);

		// Save learned skills experience
		for (int i = 0; i < SkillBook.inst.allSkills.Count; i++)
		{
			// Null slots and unlearned skills are skipped. Experience gained in the dungeon moves
			// into the permanent total and is zeroed so it cannot be added again.
			if(SkillBook.inst.allSkills[i] != null && SkillBook.inst.allSkills[i].isLearned)
			{
				SkillBook.inst.allSkills[i].experience += SkillBook.inst.allSkills[i].experienceGainInDungeon;
				SkillBook.inst.allSkills[i].experienceGainInDungeon = 0;
			}
		}

		// Levels up repeatedly while experience is at or above 100 percent, so one large gain can
		// raise several levels. The level 100 check also bounds the loop.
		while (Global.player.GetExperiencePercent() >= 100 && Global.player.level < 100) 
		{
			new LevelUpAction (Global.player).Execute ();
		}

		// Change counter values
		ChangeText (moneyText, goldValue, 3f);
		ChangeText (expText, totalExp, 3f);
		// Only the defeated count tweens; the total is appended as fixed text, giving for example
		// 6/8.
		ChangeText (monsterCounter, defeatedMobsCount, "/" + mobsCount, 3f);
		ChangeText (treasuresCounter, lootedTreasures, "/" + treasuresCount, 3f);
		// Bars fill to the ratio done / total, for example 6 of 8 gives 0.75. The float casts keep
		// the division from truncating to 0.
		ChangeImage (monsterBar, (float) defeatedMobsCount / (float) mobsCount, 3f);
		ChangeImage (treasuresBar, (float) lootedTreasures / (float) treasuresCount, 3f);

		// Item buttons setup
		for (int i = 0; i < particleRenderer.Length; i++) 
		{
			// Shifts each renderer's texture horizontally by 0.1 per index, so the third renderer
			// (i = 2) is offset by 0.2 and the effects do not look identical.
			particleRenderer [i].material.SetTextureOffset ("_MainTex", new Vector2 (i * 0.1f, 0));
		}

		// Each loot button passes itself to ChoseLoot, which identifies the reward type by that
		// reference.
		armorItemBtn.onClick.AddListener(() => {
			ChoseLoot(armorItemBtn);
			Global.uiSound.ButtonClick ();
		});
		weaponItemBtn.onClick.AddListener (() => {
			ChoseLoot (weaponItemBtn);
			Global.uiSound.ButtonClick ();
		});
		gemItemBtn.onClick.AddListener (() => {
			ChoseLoot (gemItemBtn);
			Global.uiSound.ButtonClick ();
		});

		// Add listener to continue button
		continueBtn.onClick.AddListener(() => {
			CloseWindow ();
			Global.uiSound.ButtonClick ();
		});

		// Removes only the first Roulette buff found; the break ends the scan right after RemoveAt
		// shifts the list.
		for (int i = 0; i < Global.player.buffs.Count; i++) 
		{
			if (Global.player.buffs [i].effectSource == BuffEffectSource.Roulette) 
			{
				Global.player.buffs [i].OnEffectRemove (Global.player);
				Global.player.buffs.RemoveAt (i);
				break;
			}
		}

		// Destroy temporary potion buff on player level complete
		for (int i = 0; i < Global.player.buffs.Count; i++) 
		{
			// Removes only the first buff whose name contains the potion prefix, in the same way.
			if (Global.player.buffs [i].skillName.Contains("Potion of")) 
			{
				Global.player.buffs [i].OnEffectRemove (Global.player);
				Global.player.buffs.RemoveAt (i);
				break;
			}
		}

		// Walks backwards so RemoveAt never shifts an entry not yet visited. Every buff whose
		// source is not Gem gets OnEffectRemove and is then dropped.
		for (int i = Global.player.buffs.Count - 1; i >= 0; i--) 
		{
			if (Global.player.buffs [i].effectSource != BuffEffectSource.Gem)
			{
				Global.player.buffs [i].OnEffectRemove (Global.player);
				Global.player.buffs.RemoveAt (i);
			}
		}

		for (int i = 0; i < Global.player.skills.Length; i++)
		{
			// Clears every nonzero skill cooldown and refreshes its action bar slot.
			if (Global.player.skills[i] != null && Global.player.skills[i].currentCooldown != 0) 
			{
				Global.player.skills[i].currentCooldown = 0;
				ActionBar.inst.UpdateCooldown(Global.player.skills [i], false);
			}
		}

		// Remove button selection
		if(ActionBar.inst.currentButton != null)
		{
			ActionBar.inst.currentButton.isSelected = false;
		}
		CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;

		// Remove movement arrow from the board
		MovementArrow.RemoveLines();

		// Change Monstropedia mobs status on level complete
		Monstropedia.inst.DungeonComplete();

		// Set level status for map ;-)
		int levelIndex = Global.GetCurrentLevelIndex - 1;
		// The level index counts from 1 while gameLevels counts from 0, so finishing level 3 marks
		// entry 2.
		Global.gameLevels[levelIndex].isCompleted = true;

		SetAchievementsStatistics();
		
		Global.player.MainResourcesReset ();
		Global.player.inCombat = false;
		Global.dungeonEvent.status = EventStatus.Finished;
		TavernMainMenu.currentLevelStatus = true;

		ActionBar.inst.UpdateEffects ();
		ActionBar.inst.UpdateActionCount ();

		// Remove dunegon data on complete
		SaveManager.inst.initialSave.dungeonData = null;
		// Clearing dungeonData before saving keeps the finished dungeon out of the save.
		SaveManager.inst.SaveGame();
	}


	/// <summary>
	/// Tweens the shown number from 0 to maxValue over time seconds with easeOutCirc. The callback
	/// truncates each float with an int cast, and "##,##0" groups thousands, so 12345 shows as
	/// 12,345 with the culture's separator.
	/// </summary>
	void ChangeText(Text textComponent, int maxValue, float time = 3f)
	{
		float minValue = 0f;

		System.Action<float> valueCallback = (val) => 
		{
			textComponent.text = ((int)val).ToString("##,##0");
		};
		LeanTween.value (textComponent.gameObject, valueCallback, minValue, (float)maxValue, time).setEase(LeanTweenType.easeOutCirc);
	}

	/// <summary>
	/// Tweens an image's fillAmount from 0 to maxValue, a ratio from Start, using the same easing
	/// as the counters.
	/// </summary>
	void ChangeImage(Image imageComponent, float maxValue, float time = 3f)
	{
		float minValue = 0f;

		System.Action<float> valueCallback = (val) => 
		{
			imageComponent.fillAmount = val;
		};
		LeanTween.value (imageComponent.gameObject, valueCallback, minValue, maxValue, time).setEase(LeanTweenType.easeOutCirc);
	}

	/// <summary>
	/// Variant of ChangeText without thousands grouping that appends additionalText after each
	/// tweened value.
	/// </summary>
	void ChangeText(Text textComponent, int maxValue, string additionalText, float time = 3f)
	{
		float minValue = 0f;

		System.Action<float> valueCallback = (val) => 
		{
			textComponent.text = ((int)val).ToString() + additionalText;
		};
		LeanTween.value (textComponent.gameObject, valueCallback, minValue, (float)maxValue, time).setEase(LeanTweenType.easeOutCirc);
	}

	/// <summary>
	/// Animates the chosen loot button and hands off to RollReward; it can effectively run once,
	/// since all three buttons are disabled at once.
	/// </summary>
	void ChoseLoot(Button button)
	{
		// Makes the chosen button the last sibling so it draws above the other two as they slide
		// together.
		button.gameObject.transform.SetAsLastSibling ();

		armorItemBtn.interactable = false;
		weaponItemBtn.interactable = false;
		gemItemBtn.interactable = false;

		LeanTween.moveLocal (armorItemBtn.gameObject, weaponItemBtn.gameObject.transform.localPosition, animationTime).setEase(LeanTweenType.easeOutCirc);
		// Armor and gem slide onto the weapon button's position. Only the gem tween's completion
		// drives the next step; both tweens share one duration.
		LeanTween.moveLocal (gemItemBtn.gameObject, weaponItemBtn.gameObject.transform.localPosition, animationTime).setEase(LeanTweenType.easeOutCirc).onComplete = () => 
		{
			armorItemBtn.gameObject.SetActive(false);
			weaponItemBtn.gameObject.SetActive(false);
			gemItemBtn.gameObject.SetActive(false);

			// All three are hidden and then only the chosen one is re-shown, whichever it was.
			button.gameObject.SetActive(true);

			StartCoroutine(RollReward(button, animationTime * 0.7f));
			// Continue is enabled only when the spin finishes, after the reward has been rolled at
			// 1.4 seconds.
			LeanTween.rotateY (button.gameObject, (float)-360 * turnOver, animationTime).setEase(LeanTweenType.easeOutBack).onComplete = () => 
			{
				continueBtn.interactable = true;
			};
		};
	}

	/// <summary>
	/// After delay, builds a sealed item whose type matches the clicked button, shows a sprite for
	/// its quality and type, reports epic or legendary rewards, adds the item to the inventory and
	/// saves.
	/// </summary>
	IEnumerator RollReward(Button button, float delay)
	{
		yield return new WaitForSeconds(delay);

		float rnd = Random.Range(0f, 101f);
		SealedItem sealeditem = new SealedItem();

		sealeditem.quality = Global.itemGenerator.GetRandomQuality;
		sealeditem.level = Global.itemGenerator.GetRandomItemLevel;
		// Value depends on the current level index and the quality rolled just above, so quality
		// must be set first.
		sealeditem.itemValue = Global.itemGenerator.GenerateSealedItemValue (Global.GetCurrentLevelIndex, sealeditem.quality);

		if (button.Equals (armorItemBtn)) 
		{
			sealeditem.isArmor = true;
		}
		else if (button.Equals (weaponItemBtn)) 
		{
			sealeditem.isWeapon = true;
		}
		else 
		{
			sealeditem.isGem = true;
		}

		// Sprite path is the quality enum name plus " weapon", " armor" or " gem" under the button
		// images folder.
		string path = "Sprites/LevelCompleteScreen/ButtonImages/" + sealeditem.qualityEnum.ToString () + (sealeditem.isWeapon == true ? " weapon" : (sealeditem.isArmor == true ? " armor" : " gem"));
		button.image.sprite = Resources.Load<Sprite> (path);
		// Disabling the Button component stops further clicks while keeping the new sprite
		// visible.
		button.enabled = false;

		// Quality 4 counts as an epic reward and quality 5 as legendary for achievements.
		if(sealeditem.quality == 4)
		{
			AchievementsController.inst.GotEpicReward();
		}
		else if(sealeditem.quality == 5)
		{
			AchievementsController.inst.GotLegendaryReward();
		}

		Global.player.AddItemToInventory (sealeditem, true, true);
		SaveManager.inst.SaveGame();
	}
	
	/// <summary>
	/// Leaves the results screen. The continue button is disabled first so a second click cannot
	/// start another transition.
	/// </summary>
	void CloseWindow()
	{
		// Finishing level 100 sets the flag for showing credits.
		if (Global.GetCurrentLevelIndex == 100) 
		{
			Global.showCredits = true;
		}

		InputBlocker.inst.blockEnable = false;
		ActionBar.inst.levelCompleteScreen = false;
		continueBtn.interactable = false;

		WorldMap.inst.ChangeState (true);

		TradeScreen.inst.generate = true;
		// Loads the tavern through an instantiated transition prefab.
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/TavernTransition")) as GameObject;
		obj.GetComponent<SceneTransitionManager>().LoadScene("Tavern");
	}
	/// <summary>
	/// Sends this run's totals and flags to the achievements controller. Start calls it after
	/// timeEnded is set so the play time is final.
	/// </summary>
	private void SetAchievementsStatistics ()
	{
		AchievementsController.inst.TimePlayed(Global.dungeonController.timeEnded - Global.dungeonController.timeStarted, Global.player);
		AchievementsController.inst.GoldCollected (Global.player.goldLooted);
		AchievementsController.inst.LegendaryItemLooted (Global.player.legendaryItemsLooted);
		if (Global.player.epicSetEquiped)
		{
			AchievementsController.inst.EpicEquipment ();
		}
		if (Global.player.legendarySetEquiped)
		{
			AchievementsController.inst.LegendaryEquipment ();
		}
		AchievementsController.inst.PotionsDrunk (Global.player.potionsDrunk, Global.player);
		AchievementsController.inst.GemsLooted (Global.player, Global.player.gemsLooted);
		AchievementsController.inst.StepsTaken (Global.player.stepsTaken, Global.player);
		AchievementsController.inst.BossDefeated (Global.player.bossDefeated);
		AchievementsController.inst.EnemiesDefeated (Global.player.totalEnemiesDefeated);
		AchievementsController.inst.DefeatedEnemyBySpellReflection (Global.player.defeatedEnemyBySpellReflection);
		AchievementsController.inst.DefeatedEnemyByMinion (Global.player.defetedEnemyByMinion);
		if (Global.player.wonFightWith1HP)
		{
			AchievementsController.inst.WonFightWith1HP ();
		}
		if (Global.player.defeatedEnemyWithoutTakingDamage)
		{
			AchievementsController.inst.DefeatedEnemyWithoutTakingDamage ();
		}
		if (!Global.player.receivedDamageInDungen)
		{
			AchievementsController.inst.CompletedDungeonWithoutTakingDamage();
		}
		// Level 1 counts as the tutorial.
		if (Global.GetCurrentLevelIndex == 1)
		{
			AchievementsController.inst.CompletedTutorial ();
		}
		AchievementsController.inst.DefeatedWithAirDamage (Global.player.enemiesDefetedWithAirDamage);
		AchievementsController.inst.DefeatedWithEarthDamage (Global.player.enemiesDefetedWithEarthDamage);
		AchievementsController.inst.DefeatedWithFireDamage (Global.player.enemiesDefetedWithFireDamage);
		AchievementsController.inst.DefeatedWithWaterDamage (Global.player.enemiesDefetedWithWaterDamage);
		AchievementsController.inst.DefeatedWithVoidDamage (Global.player.enemiesDefetedWithVoidDamage);
		AchievementsController.inst.DefeatedWithPhysicalDamage (Global.player.enemiesDefetedWithPhysicalDamage);
		// Each multiple of ten from 10 to 100 reports its own boss achievement; any other level
		// reports none here.
		if (Global.GetCurrentLevelIndex == 10)
		{
			AchievementsController.inst.WerewolfDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 20)
		{
			AchievementsController.inst.IceGiantfDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 30)
		{
			AchievementsController.inst.FireDragonDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 40)
		{
			AchievementsController.inst.GiantMaulerDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 50)
		{
			AchievementsController.inst.KeeperOfEntsDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 60)
		{
			AchievementsController.inst.FrogKingDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 70)
		{
			AchievementsController.inst.CrazedMinerDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 80)
		{
			AchievementsController.inst.ElderTrollShamanDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 90)
		{
			AchievementsController.inst.MagicalHorrorDefeated ();
		}
		else if (Global.GetCurrentLevelIndex == 100)
		{
			AchievementsController.inst.WizardOfGemsDefeated ();
		}
		AchievementsController.inst.DungeonObjectivesCompleted ();
		AchievementsController.inst.HighestExpLevel (Global.player.level);
	}
}
