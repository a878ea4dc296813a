/*
 * Door entity whose open state drives shooting: setting doorState keeps canShootThrough equal to
 * it and imposibleShootThrough its opposite. Assigning master replaces the list and hands it on to
 * a DoorScript child when one exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleDoor : InteractableEntity
{
	private bool _doorState;	//Przechowuje rozwartość drzwi
	private List<Character> _master = new List<Character>();
	
	public SimpleDoor(GameObject gameObject, InteractableEntityType entityType, Animator entityAnimator, Animator interactableAnimator, bool doorState) : base(gameObject, entityType, entityAnimator, interactableAnimator)
	{
		
		this.entityType = entityType;
		this.interactableAnimator = interactableAnimator;
		// Set through the property so the shooting flags match the initial state.
		this.doorState = doorState;
	}

	/// <summary>
	/// Stan drzwi; przy zapisie ustawia możliwość strzelania przez drzwi
	/// </summary>
	/// <value><c>true</c> jeśli drzwi są otwarte</value>
	public bool doorState
	{
		get
		{
			return _doorState;
		}
		set
		{
			_doorState = value;
			canShootThrough = value;
			imposibleShootThrough = !value;
		}
	}

	public List<Character> master
	{
		get 
		{
			return _master;
		}
		set
		{
			_master = value;
			// Without a DoorScript child, only the entity's own list changes.
			DoorScript door = gameObject.GetComponentInChildren<DoorScript>() ;
			if(door != null)
			{
				door.master = value;
			}
		}
	}
	
	public override void UpdateResources()
	{
		
	}

}
