/*
 * Runs a dungeon-entry roulette. OpenWindow shows the panel and calls Shuffle, which fills the
 * "Buff" text slots with a mix of real roulette buffs and joke lines; the real buff drawn for the
 * second slot is kept as the prize. StartShuffle rocks the arrows and slides the spinner for five
 * seconds, then GiveBuff hands the prize to the player or to dungeon characters, and the button
 * becomes Continue. Pressing the button earlier (Skip) goes through CloseWindowAndAddBuffs
 * instead, which stops the coroutine and tweens, grants the prize at once and resets the spinner.
 * Both close paths hide the panel and start the player's enter animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonEventScreen : MonoBehaviour
{


	/// <summary>
	/// Set in Awake so that inst still resolves after Awake deactivates the object, because
	/// FindObjectOfType only returns active objects.
	/// </summary>
	private static DungeonEventScreen _instance;
	private Canvas mainCanvas;

	/// <summary>
	/// Last indexes drawn into buffs (0 to 6) and falseBuffs (0 to 20).
	/// </summary>
	private int randbuff, randtext;
	/// <summary>
	/// Text components of every child whose name contains "Buff", in hierarchy order; slot 1 always
	/// shows the prize.
	/// </summary>
	private List<UnityEngine.UI.Text> text = new List<UnityEngine.UI.Text>();
	/// <summary>
	/// Parallel to elementTypes: the same index pairs a resist type with its element, e.g. index 1
	/// pairs EarthResist with Nature.
	/// </summary>
	private BuffEffectType[] buffEffectTypes = { BuffEffectType.AirResist, BuffEffectType.EarthResist, BuffEffectType.FireResist, BuffEffectType.VoidResist, BuffEffectType.WaterResist };
	private ElementType[] elementTypes = { ElementType.Air, ElementType.Nature, ElementType.Fire, ElementType.Void, ElementType.Water };
	private List<BuffEffect> _buffs;
	private List<string> _falseBuffs;

	/// <summary>
	/// Prize picked for slot 1 by Shuffle and granted by GiveBuff; it is never cleared, so if text
	/// has fewer than two entries it keeps its previous value.
	/// </summary>
	private BuffEffect buff;
	/// <summary>
	/// Most recent real buff shown; it persists across spins, so the first real slot of a new spin
	/// also avoids repeating the last one.
	/// </summary>
	private BuffEffect checkBuff;
	private string checkText = string.Empty;
	/// <summary>
	/// Local scale of child 1, captured in Awake and handed to OpenWindowAnimation on every open.
	/// </summary>
	private Vector3 defaultSize;
	public static DungeonEventScreen inst
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<DungeonEventScreen>();
			}
			return _instance;
		}
	}
	/// <summary>
	/// Looked up by name on every access; GameObject.Find only finds active objects and returns
	/// null otherwise, which CloseWindow checks for.
	/// </summary>
	private GameObject Spiner
	{
		get
		{
			return GameObject.Find("MovableSpinner");
		}
	}

	private GameObject RightArrow
	{
		get
		{
			return GameObject.Find("LeftMove");
		}
	}

	private GameObject LeftArrow
	{
		get
		{
			return GameObject.Find("RightMove");
		}
	}
	/// <summary>
	/// First Button found in the children; the same button serves as Skip during the spin and as
	/// Continue afterwards.
	/// </summary>
	private UnityEngine.UI.Button Button
	{
		get
		{
			return gameObject.GetComponentInChildren<UnityEngine.UI.Button>();
		}
	}
	private UnityEngine.UI.Text buttonText
	{
		get
		{
			if(Button != null)
			{
				return Button.GetComponentInChildren<UnityEngine.UI.Text>();
			}
			return null;
		}
	}

	/// <summary>
	/// Builds seven new BuffEffect objects on every read and overwrites _buffs, so changes Shuffle
	/// makes to a drawn entry never reach later draws. Modifiers are fractions shown as
	/// percentages, e.g. 0.25 is formatted as 25; the movement entry uses 2 and shows (int)2.
	/// </summary>
	private List<BuffEffect> buffs
	{
		get
		{
			List<BuffEffect> tempBuffs = new List<BuffEffect>();
			BuffEffect buff = new BuffEffect("Roulette", 0.25f, BuffEffectType.Experience, ElementType.Air, BuffEffectSource.Roulette, "Buff gained from Roulette", 2147483646, false, false, null, null, "XP");

			buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Roulette Exp gain"), 25);
			buff.applyEffectName = BuffEffectType.Experience.ToString();
			buff.removeEffectName = "Remove" + BuffEffectType.Experience.ToString();
			tempBuffs.Add(buff);

			buff = new BuffEffect("Roulette", 0.1f, BuffEffectType.DamageModifier, ElementType.Air, BuffEffectSource.Roulette, "Buff gained from Roulette", 2147483646, false, false, null, null, "Power");
			buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Roulette Stronger Monsters"), 10);
			buff.applyEffectName = "AddModifier";
			buff.removeEffectName = "RemoveModifier";
			tempBuffs.Add(buff);

			buff = new BuffEffect("Roulette", 0.2f, BuffEffectType.IncreasedDmgTaken, ElementType.Air, BuffEffectSource.Roulette, "Buff gained from Roulette", 2147483646, false, false, null, null, "Damage");
			buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Roulette Damage Taken"), 20);
			buff.applyEffectName = "AddIncreasedDmgTaken";
			buff.removeEffectName = "RemoveIncreasedDmgTaken";
			tempBuffs.Add(buff);

			buff = new BuffEffect("Roulette", 0.25f, BuffEffectType.Gold, ElementType.Air, BuffEffectSource.Roulette, "Buff gained from Roulette", 2147483646, false, false, null, null, "BuffGold");
			buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Gold"), 25);
			buff.applyEffectName = BuffEffectType.Gold.ToString();
			buff.removeEffectName = "Remove" + BuffEffectType.Gold.ToString();
			tempBuffs.Add(buff);

			buff = new BuffEffect("Roulette", 0.25f, BuffEffectType.RestrictConsume, ElementType.Air, BuffEffectSource.Roulette, "Buff gained from Roulette", 2147483646, false, false, null, null, "Potions");
			buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Increase Consume"), 25);
			buff.applyEffectName = BuffEffectType.RestrictConsume.ToString();
			buff.removeEffectName = "Remove" + BuffEffectType.RestrictConsume.ToString();
			tempBuffs.Add(buff);

			buff = new BuffEffect("Roulette", 2f, BuffEffectType.MovementIncrease, ElementType.Air, BuffEffectSource.Roulette, "Buff gained from Roulette", 2147483646, false, false, null, null, "Foot");
			buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Move"), (int)buff.modifier);
			buff.applyEffectName = BuffEffectType.MovementIncrease.ToString();
			buff.removeEffectName = "Remove" + BuffEffectType.MovementIncrease.ToString();
			tempBuffs.Add(buff);

			// Only this entry's type is in buffEffectTypes, so Shuffle replaces its type, element
			// and message with a random element pair.
			buff = new BuffEffect("Roulette", 0.25f, BuffEffectType.AirResist, ElementType.Air, BuffEffectSource.Roulette, "Buff gained from Roulette", 2147483646, false, false, null, null, "Element");
			buff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Increase Damage Ability"), I2.Loc.ScriptLocalization.Get(buff.elementType.ToString()), 25);
			buff.applyEffectName = "RemoveStats";
			buff.removeEffectName = "AddStats";
			tempBuffs.Add(buff);

			_buffs = tempBuffs;
			return _buffs;
		}

		set
		{
			_buffs = value;
		}
	}

	/// <summary>
	/// Built once on first read and cached; the 21 localized joke lines match the Range(0, 21) draw
	/// in Shuffle.
	/// </summary>
	private List<string> falseBuffs
	{
		get
		{
			if(_falseBuffs == null)
			{
				List<string> falseBuffs = new List<string>();
				string s = I2.Loc.ScriptLocalization.Get("Zero gravity");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Dungeon is pitch black");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Weapons break twice as fast");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("All monsters replaced with bosses");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Immortal monsters");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("X-ray vision");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Character can't move");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Each chest has million gold in it");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Can't walk to the left");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Skills don't work");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Monsters don't attack");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Free for all");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Character has God mode");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Characters have big heads");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Monsters have small heads");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Drunk camera");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("ASCII graphics");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Fire skills burn the dungeon");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Zombie mode");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Pixel art mode");
				falseBuffs.Add(s);

				s = I2.Loc.ScriptLocalization.Get("Invisible monsters");
				falseBuffs.Add(s);

				_falseBuffs = falseBuffs;
			}
			return _falseBuffs;
		}

		set
		{
			_falseBuffs = value;
		}
	}

	/// <summary>
	/// Keeps the first instance across scene loads; a later copy destroys its GameObject, but the
	/// rest of this method still runs on it because Destroy takes effect at the end of the frame.
	/// </summary>
	public void Awake()
	{
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad (this);
		} 
		else {
			if (this != _instance)
				Destroy(gameObject);	
		}

		// GetComponentsInChildren includes this object itself and walks depth-first, which fixes
		// which Text ends up at index 1.
		var parentobjects = gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < parentobjects.Length; i++)
		{
			if (parentobjects[i].name.Contains("Buff"))
			{
				text.Add(parentobjects[i].GetComponent<UnityEngine.UI.Text>());
			}
		}

		mainCanvas = gameObject.GetComponent<Canvas>();
		mainCanvas.enabled = true;
		mainCanvas.worldCamera = Global.uiCamera;

		// Child 1 is the panel that the open and close animations act on.
		defaultSize = transform.GetChild(1).gameObject.transform.localScale;

		// Starts hidden; OpenWindow reactivates it.
		gameObject.SetActive(false);	
	}

	[ContextMenu("Shuffle")]
	public void Shuffle()
	{
		Global.uiSound.PlayWheelOfFortuneSound();
		// Clearing first keeps repeated opens from stacking handlers; until the spin ends, a click
		// skips straight to granting the prize.
		Button.onClick.RemoveAllListeners();
		Button.onClick.AddListener(() =>
		{
			CloseWindowAndAddBuffs();
			Global.uiSound.ButtonClick();
		});
		buttonText.text = string.Format(I2.Loc.ScriptLocalization.Get("Skip")).ToUpper();

		BuffEffect tempBuff = null;
		string tempText = string.Empty;
		for (int i = 0; i < text.Count; i++)
		{
			// Range(0, 2) yields 0 or 1, so each slot other than 1 has an even chance of showing a
			// real buff or a joke line.
			int tempChoice = UnityEngine.Random.Range (0,2);

			if (i == 1 || tempChoice == 1) 
			{
				// Redraws while the message equals the last real buff shown; only that one buff is
				// compared, so real buffs two slots apart can still repeat.
				do
				{
					// The upper bound is exclusive, so 0 to 6 covers all seven buffs.
					randbuff = UnityEngine.Random.Range(0, 7);
					tempBuff = buffs[randbuff];

					if (!tempBuff.type.EqualsArrayElement(buffEffectTypes))
					{
						text[i].text = tempBuff.message;
					}
					else
					{
						// e.g. randElement 3 turns the entry into VoidResist with Void, and the
						// message is rebuilt with that element's localized name.
						int randElement = UnityEngine.Random.Range(0, buffEffectTypes.Length);

						tempBuff = buffs[randbuff];
						tempBuff.type = buffEffectTypes[randElement];
						tempBuff.elementType = elementTypes[randElement];
						tempBuff.message = string.Format(I2.Loc.ScriptLocalization.Get("Gem Increase Damage Ability"), I2.Loc.ScriptLocalization.Get(tempBuff.elementType.ToString()), 25);
						text[i].text = tempBuff.message;
					}

				} while (checkBuff != null && checkBuff.message == tempBuff.message);

				checkBuff = tempBuff;

				// Slot 1 is always a real buff, so this assignment runs on every spin that reaches
				// it.
				if (i == 1)//activ bonus
					buff = tempBuff;
			}
			else 
			{
				do
				{
					// Same rule for jokes: redraw while the line equals the previous joke,
					// including one from an earlier spin.
					randtext = UnityEngine.Random.Range (0,21);
					tempText = falseBuffs [randtext];
					text[i].text = tempText;
				} while (checkText != string.Empty && checkText == tempText);
				checkText = tempText;
			}
		}
			
		// Needs an active GameObject, which OpenWindow guarantees by activating before calling
		// Shuffle.
		StartCoroutine(StartShuffle());
	}

	public IEnumerator StartShuffle()
	{
		// Arrows rock 10 degrees each way in opposite directions while the spinner moves.
		LeanTween.rotateZ(LeftArrow, 10f, 0.1f).setLoopType(LeanTweenType.pingPong).setLoopCount(34);
		LeanTween.rotateZ(RightArrow, -10f, 0.1f).setLoopType(LeanTweenType.pingPong).setLoopCount(34);
		// Slides from local Y 445, where both close methods put it back, down to -532.5 over 5
		// seconds, the same length as the wait below.
		LeanTween.moveLocalY(Spiner, -532.5f, 5f).setEase(LeanTweenType.easeOutCirc);
		yield return new WaitForSeconds (5);

		GiveBuff();
		
		// From here the button only closes, so the prize granted above cannot be granted again
		// through Skip.
		InputBlocker.inst.blockEnable = false;
		Button.onClick.RemoveAllListeners();
		buttonText.text = string.Format(I2.Loc.ScriptLocalization.Get("Continue")).ToUpper();
		Button.onClick.AddListener(() =>
		{
			CloseWindow();
			Global.uiSound.ButtonClick();
		});
	}

	/// <summary>
	/// Routes the prize by type: Experience, Gold and RestrictConsume go to the player; the resist
	/// types, MovementIncrease and IncreasedDmgTaken go to every dungeon character that is not
	/// Captured.
	/// </summary>
	private void GiveBuff()
	{
		if (buff != null)
		{
			switch (buff.type)
			{
				case BuffEffectType.Experience:
					Global.player.AddBuff(buff);
					break;
				case BuffEffectType.AirResist:
					for (int i = 0; i < Global.dungeonController.characters.Count; i++)
					{
						if (!Global.dungeonController.characters[i].characterStatus.Contains(CharacterStatus.Captured))
							Global.dungeonController.characters[i].AddBuff(buff);
					}
					break;
				case BuffEffectType.EarthResist:
					for (int i = 0; i < Global.dungeonController.characters.Count; i++)
					{
						if (!Global.dungeonController.characters[i].characterStatus.Contains(CharacterStatus.Captured))
							Global.dungeonController.characters[i].AddBuff(buff);
					}
					break;
				case BuffEffectType.VoidResist:
					for (int i = 0; i < Global.dungeonController.characters.Count; i++)
					{
						if (!Global.dungeonController.characters[i].characterStatus.Contains(CharacterStatus.Captured))
							Global.dungeonController.characters[i].AddBuff(buff);
					}
					break;
				case BuffEffectType.FireResist:
					for (int i = 0; i < Global.dungeonController.characters.Count; i++)
					{
						if (!Global.dungeonController.characters[i].characterStatus.Contains(CharacterStatus.Captured))
							Global.dungeonController.characters[i].AddBuff(buff);
					}
					break;
				case BuffEffectType.WaterResist:
					for (int i = 0; i < Global.dungeonController.characters.Count; i++)
					{
						if (!Global.dungeonController.characters[i].characterStatus.Contains(CharacterStatus.Captured))
							Global.dungeonController.characters[i].AddBuff(buff);
					}
					break;
				case BuffEffectType.MovementIncrease:
					for (int i = 0; i < Global.dungeonController.characters.Count; i++)
					{
						if (!Global.dungeonController.characters[i].characterStatus.Contains(CharacterStatus.Captured))
							Global.dungeonController.characters[i].AddBuff(buff);
					}
					break;
				case BuffEffectType.DamageModifier:
					// Monsters receive the buff itself. Each non-monster character, captured or
					// not, adds to the player a clone whose applyEffectName is " ", so the player
					// gets one clone per such character.
					for (int i = 0; i < Global.dungeonController.characters.Count; i++)
					{
						if (Global.dungeonController.characters[i] is Monster)
							Global.dungeonController.characters[i].AddBuff(buff);
						else
						{
							BuffEffect buff2 = (BuffEffect)buff.Clone();
							buff2.applyEffectName = " ";
							Global.player.AddBuff(buff2);
						}
					}
					break;
				case BuffEffectType.IncreasedDmgTaken:
					for (int i = 0; i < Global.dungeonController.characters.Count; i++)
					{
						if (!Global.dungeonController.characters[i].characterStatus.Contains(CharacterStatus.Captured))
							Global.dungeonController.characters[i].AddBuff(buff);
					}
					break;
				case BuffEffectType.Gold:
					Global.player.AddBuff(buff);
					break;
				case BuffEffectType.RestrictConsume:
					Global.player.AddBuff(buff);
					break;
			}
			// Refreshes the action bar so the new effect shows at once.
			ActionBar.inst.UpdateEffects();
		}
	}

	/// <summary>
	/// Normal close after the spin; the prize was already granted by StartShuffle.
	/// </summary>
	public void CloseWindow()
	{
		Global.uiSound.StopWheelOfFortuneSound();
		// Both close paths set this to true, while OpenWindow and the end of the spin set it to
		// false.
		InputBlocker.inst.blockEnable = true;
		Global.player.pathRecreateAllowed = false;
		transform.GetChild(1).gameObject.CloseWindowAnimation();
		Global.player.lootinAllowed = false;
		// Checked because Find returns null if the spinner is missing or inactive.
		if(Spiner != null)
			Spiner.transform.localPosition = new Vector3(Spiner.transform.localPosition.x, 445f, Spiner.transform.localPosition.z);
		gameObject.SetActive(false);
		FindObjectOfType<PlayerEnterExitScript>().PlayEnterAnimation();
	}

	/// <summary>
	/// Skip path, used while the spin is still running.
	/// </summary>
	public void CloseWindowAndAddBuffs()
	{
		Global.uiSound.StopWheelOfFortuneSound();
		// Stopping StartShuffle here keeps its GiveBuff call from running a second time after the
		// one below.
		StopAllCoroutines();
		// Cancelling the tweens before resetting position and rotation keeps them from moving the
		// objects again afterwards.
		LeanTween.cancel(Spiner);
		LeanTween.cancel(LeftArrow);
		LeanTween.cancel(RightArrow);
		InputBlocker.inst.blockEnable = true;
		GiveBuff();
		transform.GetChild(1).gameObject.CloseWindowAnimation();
		Global.player.lootinAllowed = false;
		Spiner.transform.localPosition = new Vector3(Spiner.transform.localPosition.x, 445f, Spiner.transform.localPosition.z);
		LeftArrow.transform.localRotation = Quaternion.identity;
		RightArrow.transform.localRotation = Quaternion.identity;
		gameObject.SetActive(false);
		FindObjectOfType<PlayerEnterExitScript>().PlayEnterAnimation();
	}

	/// <summary>
	/// Activation has to come first, since the open animation and the coroutine started by Shuffle
	/// need an active GameObject.
	/// </summary>
	public void OpenWindow()
	{
		gameObject.SetActive(true);
		InputBlocker.inst.blockEnable = false;
		transform.GetChild(1).gameObject.OpenWindowAnimation(defaultSize);
		Shuffle();
	}
}
