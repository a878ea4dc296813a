using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Monster : Character
{
	private string[] _skillName;

	/// <summary>
	/// Base Constructor of Monster Class
	/// </summary>
	public Monster()
	{
		if (skillName != null)
		{
			skills = new BaseSkill[skillName.Length];
			for (int i = 0; i < skillName.Length; i++)
			{
				skills[i] = SaveManager.inst.Deserialize<BaseSkill>(Resources.Load<TextAsset>("Skills/" + skillName[i]));
			}
		}
	}

	public string[] skillName
	{
		get
		{
			return _skillName;
		}
		set
		{
			// rank is read below, so it must be set before this; assigning null keeps the previous
			// skills.
			_skillName = value;

			if (_skillName != null)
			{
				skills = new BaseSkill[_skillName.Length];
				for (int i = 0; i < _skillName.Length; i++)
				{
					// Each name is loaded from the Resources path Skills/<name>; a missing asset
					// reaches Deserialize as null.
					skills[i] = SaveManager.inst.Deserialize<BaseSkill>(Resources.Load<TextAsset>("Skills/" + skillName[i]));
					// Silniejsze tylko skille Kapitanów
					if (rank == CharacterRank.Lieutenant) skills[i].UpdateEnemySkill();

					// Ties each skill to this monster as its source.
					skills[i].sourceCharacter = this;
				}
			}
		}
	}

	/// <summary>
	/// Calculating Dodge for this monster
	/// </summary>
	/// <returns></returns>
	public override float GetDodge()
	{
		return dodge.GetDodge(this) + GetKillBonus(StatsType.dodge);
	}
	
	/// <summary>
	/// Initializing Monster Inventory
	/// </summary>
	protected void InitializeInventory()
	{
		// inventory[0] must already hold its items array; every slot gets a fresh empty BagItem.
		for (int i = 0; i < inventory[0].items.Length; i++)
		{
			inventory[0].items[i] = new BagItem();
		}
	}
	
	/// <summary>
	/// Updating Monster nameplate
	/// </summary>
	public override void UpdateResources()
	{
		// The nameplate is refreshed only in combat and only while the monster still has a
		// GameObject.
		if (inCombat && gameObject != null) nameplateController.UpdateNameplate(this);
	}
}
