/*
 * Rolls a bonus of 5 to 50 percent, since Range excludes 51. Enabling adds it to the player's
 * experience multiplier and disabling subtracts the same amount, e.g. a roll of 20 adds 0.2.
 */
using UnityEngine;
using System;

public class IncreaseExperienceAbility : BaseAbility {
		
	private int bonusPercent;
	
	public IncreaseExperienceAbility(){
		bonusPercent= UnityEngine.Random.Range(5, 51);
		description = "increases the experience gained from defeating enemies by " + bonusPercent + "%.";
	}
	public override void EnableAbility(Character actor)
    {
	    Global.player.experienceMultiplayer+=bonusPercent/100f;
    }
    
    public override void DisableAbility(Character actor)
    {
        Global.player.experienceMultiplayer-=bonusPercent/100f;
    }
}
