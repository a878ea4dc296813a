/*
 * A base action with a public duration and a helper that builds a fixed three-part combat log
 * phrase for consumables.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BuffAction : BaseAction
{
	public int duration;

	public BuffAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
		: base(source, target, actionParameters)
	{

	}

	protected List<CombatLogText> ConsumableLog()
	{
		List<CombatLogText> temp = new List<CombatLogText>();
		temp.Add(new CombatLogText("Your"));
		temp.Add(new CombatLogText("restored"));
		temp.Add(new CombatLogText("to you"));
		return temp;
	}
}
