/*
 * Controls a summoned or mind-controlled creature that fights for a master and is dismissed when
 * the bond ends. Both constructors subscribe TimerCounter to the dungeon's turn-change event, copy
 * the master's enter range and tint the chip red or green. Decide first handles a one-time
 * wolf-to-werewolf transformation. It then dismisses the summon when its master or former master
 * is dying, or, unless mind-controlled, when the master leaves combat or no target is found.
 * Otherwise it counts its duration down, attacks an adjacent target, steps toward a distant one,
 * or follows the master.
 */
using UnityEngine;

public class SummonBehaviour : BaseBehavior
{
	/// <summary>
	/// Distance beyond which a summon without a target walks back toward its master; both
	/// constructors set it to 1.5.
	/// </summary>
	private float followDistance;
	private int _duration;
	public bool mindControl;
	private bool transformed;
	/// <summary>
	/// Former master of a mind-controlled summon; its dying also dismisses the summon.
	/// </summary>
	private Character exMasterName;

	public SummonBehaviour(Character master, Character summon, int duration, bool mindControl = false, Character exMaster = null) : base(summon)
	{
		if (mindControl && exMaster != null)
		{
			exMasterName = exMaster;
		}
		// This constructor stores one more turn than requested, while the ID-based constructor
		// stores the duration unchanged.
		this.duration = duration + 1;
		Global.dungeonController.onTurnChange += TimerCounter;
		this.master = master;
		this.mindControl = mindControl;
		enterCombatRange = master.behavior.enterCombatRange;
		character = summon;
		followDistance = 1.5f;
		// Red chip when the master is not the player or under mind control, green otherwise; the
		// ID-based constructor checks only the master.
		if (!(this.master is Player) || mindControl)
			character.chip.GetComponent<MeshRenderer>().material.mainTexture = (Texture)Resources.Load("Textures/Characters other/ArrowedChipUVRed");
		else
			character.chip.GetComponent<MeshRenderer>().material.mainTexture = (Texture)Resources.Load("Textures/Characters other/ArrowedChipUVGreen");
	}

	public SummonBehaviour(int masterID, int summonID, int duration, bool mindControl = false, Character exMaster = null) : base(summonID)
	{
		if (mindControl && exMaster != null)
		{ 
			exMasterName = exMaster;
		}
		this.duration = duration;
		Global.dungeonController.onTurnChange += TimerCounter;
		master = Global.dungeonController.GetCharacterByID(masterID);
		character = Global.dungeonController.GetCharacterByID(summonID);
		enterCombatRange = master.behavior.enterCombatRange;
		followDistance = 1.5f;
		this.mindControl = mindControl;
		if (!(master is Player))
			character.chip.GetComponent<MeshRenderer>().material.mainTexture = (Texture)Resources.Load("Textures/Characters other/ArrowedChipUVRed");
		else
			character.chip.GetComponent<MeshRenderer>().material.mainTexture = (Texture)Resources.Load("Textures/Characters other/ArrowedChipUVGreen");
	}
	public int duration
	{
		get
		{
			return _duration;
		}
		set
		{
			_duration = value;
			// Only a value of exactly zero clears queued actions and queues a DesumonAction;
			// values skipping past zero do not.
			if (_duration == 0)
			{
				character.ClearActions();
				character.AddAction(new DesumonAction(character, null));
			}
		}
	}
	public override void Decide()
	{
		// On level index 10 a wolf transforms when exactly five turn changes have been counted:
		// the timer is unsubscribed, the action is executed and queued, and transformed blocks any
		// repeat.
		if (Global.GetCurrentLevelIndex == 10 && character.name == "Wolf" && !character.isDying && !character.desumoning && transformationTimer == 5 && !transformed)
		{
			Global.dungeonController.onTurnChange -= TimerCounter;
			var trans = new TransformationToWerewolfAction(character, null);
			character.AddAction(trans);
			trans.Execute();
			transformed = true;
			return;
		}
		if (character.desumoning)
			return;
		if (master != null && master.isDying)
		{
			(new DesumonAction(character, null)).Execute();
			return;
		}
		if (exMasterName != null && mindControl && exMasterName.isDying)
		{
			(new DesumonAction(character, null)).Execute();
			return;
		}
		if (master == null && duration == 0 && !character.desumoning && !mindControl)
		{
			(new DesumonAction(character, null)).Execute();
		}
		if (master.inCombat)
		{
			character.inCombat = true;
			// Reacquires only when there is no target or its game object is gone, preferring the
			// master's target and then the summon's own.
			if (target == null || (target.gameObject == null))
			{
				target = GetTarget(master);
				if (target == null)
				{
					target = GetTarget(character);
				}
				if (target == null || (target.gameObject == null))
				{
					character.inCombat = false;
					master.inCombat = false;
					// When neither lookup finds a target, both leave combat; an ordinary summon is
					// dismissed while a mind-controlled one carries on.
					if (!mindControl && !character.desumoning)
					{
						(new DesumonAction(character, null)).Execute();
						return;
					}
				}
			}
		}
		else if(!mindControl)
		{
			(new DesumonAction(character, null)).Execute();
			return;
		}
		if(!master.inCombat && !mindControl && !character.desumoning)
		{
			(new DesumonAction(character, null)).Execute();
			return;
		}
		if (target == null)
		{
			target = GetTarget(master);
		}
		// Duration drops by one per Decide only when oncePerEntityTurn is set; reaching zero
		// queues the dismissal through the setter.
		if (character.oncePerEntityTurn)
		{
			duration--;
		}
		// Actions already queued are left to run and no new decision is made.
		if (character.GetActionCount > 0)
			return;
		distance = PathController.GetDistance(character, master);
		if(target != null)
		{
			character.ClearActions();
			path = PathController.GetPathToCharacter(character, target);
			// If the target is unreachable or the summon is immobilized, it falls back to a target
			// chosen by GetTarget for itself.
			if (path == null || !CanMove())
			{
				target = GetTarget(character);
			}
		}
		if (target != null)
		{
			character.ClearActions();
			distance = PathController.GetDistance(character, target);
			// Beyond 1.1 counts as not adjacent, so at distance 1 it attacks and at 2 it moves one
			// step.
			if (distance > 1.1f)
			{
				path = PathController.GetPathToCharacter(character, target);
				if (path != null && CanMove())
				{
					character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
				}
				else
				{
					target = null;
					character.AddAction(new IdleAction(character, null));
				}
			}
			else
			{
				character.autoAttack.CreateAction(character, target);
				if (character.currentAction == null)
				{
					character.AddAction(new IdleAction(character, null));
				}
			}
		}
		else if (distance > followDistance && character.currentAction == null)
		{
			path = PathController.GetPathToCharacter(character.location, master.location, character, master.gridSize);
            Debug.Log(Global.player.location);
            if (path != null && CanMove())
			{
				character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
			}
			else
			{
				character.AddAction(new IdleAction(character, null));
			}
		}
		else
		{
			character.AddAction(new IdleAction(character, null));
		}
	}
	private bool CanMove()
	{
		return !character.characterStatus.Contains(CharacterStatus.Immobilized);
	}
	/// <summary>
	/// Counts turn changes for the werewolf transformation check in Decide.
	/// </summary>
	private void TimerCounter()
	{
		transformationTimer++;
	}
}
