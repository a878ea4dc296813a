/*
 * Doubles the value of each Gold item in loot containers in the scene that are not yet opened, and
 * halves it again on disable. It adds no buff and does not use the actor.
 */
using UnityEngine;

public class DoubleGoldAbility : BaseAbility {

	public DoubleGoldAbility()
	{
		description = "doubles the gold looted from containers.";
	}
	
	public override void EnableAbility(Character actor)
    {
	    // Only containers present in the scene at call time are affected.
	    LootObjectScript[] loot = GameObject.FindObjectsOfType<LootObjectScript>();
	    for(int i=0;i<loot.Length;i++){
	        if(!loot[i].chestOpened){
	            for(int b=0;b<loot[i].items.Count;b++){
	                if(loot[i].items[b] is Gold){
	                    loot[i].items[b].itemValue*=2;
	                }
	            }
	        }
	    }
    }
    
    public override void DisableAbility(Character actor)
    {
		LootObjectScript[] loot = GameObject.FindObjectsOfType<LootObjectScript>();
	    for(int i=0;i<loot.Length;i++){
	        if(!loot[i].chestOpened){
	            for(int b=0;b<loot[i].items.Count;b++){
	                if(loot[i].items[b] is Gold){
	                    loot[i].items[b].itemValue/=2;
	                }
	            }
	        }
	    }
    }
}
