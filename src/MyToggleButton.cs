/*
 * Turns a Toggle into a draggable button. Awake replaces the EventTrigger entries with
 * pointer-down, drag and click handlers that forward this component to ToggleController or to the
 * public Action fields. It also registers the button in ToggleController.inst.toggleButtons, so
 * that controller must exist before Awake runs. The Actions start as empty lambdas, so they can be
 * invoked with no subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

//Own class that provides drag and drop abilities for toggle buttons
//Holds references to buttons
[RequireComponent(typeof(Toggle), typeof(Image))]
public class MyToggleButton : MonoBehaviour
{			
	public Action<MyToggleButton> StartDragAction = (MyToggleButton a) => {};
	public Action<MyToggleButton> DragAction = (MyToggleButton a) => {};
	public Action<MyToggleButton> EndDragAction = (MyToggleButton a) => {};
	public Action<MyToggleButton> OnClick = (MyToggleButton a) => {};
	
	private EventTrigger trigger;
	public Sprite sprite { get; private set; }
	private Toggle _button;     //Reference to a toggle button
	public Toggle button
	{
		get
		{
			return _button ?? (_button = gameObject.GetComponent<Toggle>());
		}
	}

	//Switches button on
	public bool isOn
	{
		get
		{
			return button.isOn;
		}
		set
		{
			// A group that forbids switching off would keep the toggle on, so switching off is
			// allowed for the assignment and the group's own flag is restored afterwards.
			bool allowSwitchOffCopy = button.group != null && button.group.allowSwitchOff;
			if(button.group != null && !allowSwitchOffCopy)
				button.group.allowSwitchOff = true;
			// The toggle turns on only when value is true and it is interactable; the pressed
			// sprite shows while it is on, otherwise the sprite captured in Awake.
			button.image.sprite = (button.isOn = value && button.interactable) ? button.spriteState.pressedSprite : sprite;
			if(button.group != null)
				button.group.allowSwitchOff = allowSwitchOffCopy;
		}
	}
	public ToggleGroup childGroup;


	
	
	//Set up callbacks and register itself in toggleButtons list(ToggleController class)
	public void Awake()
	{
		sprite = gameObject.GetComponent<Image>().sprite;
		trigger = gameObject.GetComponent<EventTrigger>() ?? gameObject.AddComponent<EventTrigger>();
		// Replaces any entries already present on an existing EventTrigger.
		trigger.triggers = new List<EventTrigger.Entry>();
		
		EventTrigger.Entry temp = new EventTrigger.Entry();
		temp.eventID = EventTriggerType.PointerDown;
		temp.callback.AddListener((eventData) => 
		       {
				if(button.enabled)
					ToggleController.inst.OnMouseDown(this);
			   });
		trigger.triggers.Add(temp);
		
		temp = new EventTrigger.Entry();
		temp.eventID = EventTriggerType.BeginDrag;
		temp.callback.AddListener((eventData) => 
		       {
					if(button.enabled)
						StartDragAction(this);
			   });
		trigger.triggers.Add(temp);
		
		temp = new EventTrigger.Entry();
		temp.eventID = EventTriggerType.Drag;
		temp.callback.AddListener((eventData) => 
		       {
					if(button.enabled)
						DragAction(this);
			   });
		trigger.triggers.Add(temp);
		
		temp = new EventTrigger.Entry();
		temp.eventID = EventTriggerType.EndDrag;
		temp.callback.AddListener((eventData) => 
		       {
					if(button.enabled)
						EndDragAction(this);
					
			   });
		trigger.triggers.Add(temp);
		
		temp = new EventTrigger.Entry();
		temp.eventID = EventTriggerType.PointerClick;
		temp.callback.AddListener((eventData) => 
		       {
					if(button.enabled)
				       OnClick(this);
					// The click sound plays even when the toggle is disabled; only OnClick is
					// gated.
					Global.uiSound.ButtonClick();
			   });
		trigger.triggers.Add(temp);

		
		ToggleController.inst.toggleButtons.Add(this);

	}
}
