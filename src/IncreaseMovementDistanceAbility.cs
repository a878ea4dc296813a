/*
 * Adds one to the player's movement distance on enable and takes it away on disable, never letting
 * the distance drop below 1.
 */
using UnityEngine;

public class IncreaseMovementDistanceAbility : BaseAbility {
		
	public IncreaseMovementDistanceAbility(){
		description = "provides 1 extra movement distance.";
	}
	public override void EnableAbility(Character actor)
    {
	    Global.player.maxDistance++;
    }
    
    public override void DisableAbility(Character actor)
    {
        Global.player.maxDistance--;
        if(Global.player.maxDistance<=0){
        	Global.player.maxDistance = 1;
        }
    }
}
