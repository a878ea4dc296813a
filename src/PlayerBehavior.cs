/*
 * Gives the player character a behavior that only turns a pending attack request into an
 * auto-attack on the current target, clearing the request once it has been issued.
 */
using UnityEngine;

public class PlayerBehavior : BaseBehavior
{
	public PlayerBehavior(Character character) : base(character)
	{
		actions = new System.Collections.Generic.List<BaseAction>();
	}

	public PlayerBehavior(int characterID) : base(characterID)
	{
		actions = new System.Collections.Generic.List<BaseAction>();
	}

	public override void Decide()
	{
		if (tryToAttack && target != null)
		{
			character.autoAttack.CreateAction(character, target);
			tryToAttack = false;
		}
	}
}
