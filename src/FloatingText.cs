using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queue of floating messages for one actor. Only the first is shown; the next starts after it is
/// removed.
/// </summary>
public class FloatingText
{
	//This bassic script handles the allocation of floating text messages

	private List<FloatingTextMessage> messages = new List<FloatingTextMessage>();

	public FloatingTextMessage currentMessage
	{
		get
		{
			if (messages == null || messages.Count == 0)
			{
				return null;
			}
			return messages[0];
		}
	}

	public FloatingText()
	{
	}

	public void AddMessage(DynamicEntity actor, string message, Color color, bool textSizeNormal = true)
	{
		messages.Add(new FloatingTextMessage(actor, message, color, textSizeNormal));
	}

	public void AddMessage(DynamicEntity actor, string message, Color color, bool textSizeNormal, string iconName)
	{
		messages.Add(new FloatingTextMessage(actor, message, color, textSizeNormal, iconName));
	}

	public void AddMessage(DynamicEntity actor, string message, Color color, bool textSizeNormal, Sprite iconSprite, float delay = 0)
	{
		messages.Add(new FloatingTextMessage(actor, message, color, textSizeNormal, iconSprite, delay));
	}

	//actionUpdate updates for the message so even at the end of the message we update because the text must exist some time before destroyed	
	public void Update()
	{
		if (currentMessage != null)
		{
			// Each call advances the head message by one step. Initialized spawns it, InProgress
			// keeps it facing the camera, and Finished dequeues it so the next message spawns on
			// the following Update.
			switch (currentMessage.status)
			{
				case ActionStatus.Initialized:
					{
						currentMessage.DoUpdate();
						break;
					}
				case ActionStatus.InProgress:
					{
						Vector3 vector3 = CameraMovement.inst.gameObject.transform.parent.localEulerAngles;
						currentMessage.DoRotate(vector3);
						break;
					}
				case ActionStatus.Finished:
					{
						messages.RemoveAt(0);
						break;
					}
			}
		}
	}
}
