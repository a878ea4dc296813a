using UnityEngine;

public class WeaponRack : Loot
{
    /// <summary>
    /// Stojak na broń zachowuje się jak skrzynia.
    /// </summary>
    /// <param name="gameObject">Gameobject z którego skorzystać.</param>
    public WeaponRack(GameObject gameObject, GameObject chestItem, InteractableEntityType entityType, Animator entityAnimator, Animator interactableAnimator) : base(gameObject, chestItem, entityType, entityAnimator, interactableAnimator)
	{
		this.chestItem = chestItem;
		// Takes the drop chance from the WeaponRack entry of the prop table; with several entries
		// the last one wins, and with none the inherited values stay.
		Global.dungeonBuilder.propsDropData.propData.ForEach((PropData x)=>
		{
		    if (x.propEnum == Props.WeaponRack)
		    {
		        this.propEnum = Props.WeaponRack;
		        this.dropChance = x.dropChance;
		    }
		});
    }
}
