/*
 * One floating text shown above a character, driven by the queue in FloatingText through status. A
 * constructor stores message, color, size and an optional icon or delay, and leaves status at
 * Initialized. DoUpdate then spawns the "Prefabs/UI/FloatingText" prefab, positions it, fills text
 * and icon, and starts a fade animation plus a rise of one unit. While status is InProgress the
 * queue calls DoRotate so the text turns with the camera. When the rise ends, the object is
 * destroyed and status becomes Finished, which lets the queue remove it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FloatingTextMessage
{
	//The basic script handling the text message above the character, the text is in 3D space and the messages are greated from this cs script
	public ActionStatus status;

	private DynamicEntity entity;

	private string message;

	private GameObject canvas1;

	private Color color;

	private float speed;

	/// <summary>
	/// textSize is normaSize (2.8) for normal text or largeSize (5.6) otherwise; later code
	/// compares it with largeSize to choose scale and offsets.
	/// </summary>
	private float textSize;

	private float normaSize;

	private float largeSize;

	private Sprite icon;

    private GameObject child;

    private float timeDelay;

    private Animator canvasAnimator;

	public FloatingTextMessage(DynamicEntity actor, string message, Color color, bool normalTextSize)
	{		
		entity = actor;
		this.message = message;
		this.color = color;		
		speed = 0.7f;
		normaSize = 2.8f;
		largeSize = normaSize * 2f;
		if (normalTextSize)
		{
			textSize = normaSize;
		}
		else
		{
			textSize = largeSize;
		}
		status = ActionStatus.Initialized;
	}

	public FloatingTextMessage(DynamicEntity actor, string message, Color color, bool normalTextSize, string IconName)
	{
		entity = actor;
		this.message = message;
		this.color = color;
		speed = 0.7f;
		normaSize = 2.8f;
		largeSize = normaSize * 2f;
		if (normalTextSize)
		{
			textSize = normaSize;
		}
		else
		{
			textSize = largeSize;
		}
		status = ActionStatus.Initialized;

		// The icon is looked up by name through ResourceManager; the other constructors leave it
		// null or take the sprite directly.
		icon = ResourceManager.GetObject<Sprite>(IconName);
	}

    public FloatingTextMessage(DynamicEntity actor, string message, Color color, bool normalTextSize, Sprite iconSprite,
    float delay = 0)
    {
        entity = actor;
        this.message = message;
        this.color = color;
        
        speed = 0.7f;
        normaSize = 2.8f;
        largeSize = normaSize * 2f;
        if (normalTextSize)
        {
            textSize = normaSize;
        }
        else
        {
            textSize = largeSize;
        }
        status = ActionStatus.Initialized;

        icon = iconSprite;
        timeDelay = delay;
    }

    public void DoUpdate()
    {
        Vector3 angles = CameraMovement.inst.gameObject.transform.parent.localEulerAngles;
        // The text's yaw is the camera parent's yaw minus 135 degrees, the same offset DoRotate
        // applies.
        angles.y -= 135;
        // Status becomes InProgress at once, so the queue calls only DoRotate on later updates and
        // never runs DoUpdate twice.
        status = ActionStatus.InProgress;

        // A non-zero delay schedules a callback that marks the message Finished and runs the
        // owner's queue update, which removes it from the queue after that many seconds.
        if (timeDelay != 0)
        {           
            Global.dungeonController.DelayedAction(timeDelay, x =>
            {
                status = ActionStatus.Finished;
                entity.floatingText.Update();
            });
        }

        canvas1 = UnityEngine.Object.Instantiate((UnityEngine.Object)UnityEngine.Resources.Load("Prefabs/UI/FloatingText")) as GameObject;

        child = canvas1.gameObject.transform.GetChild(0).gameObject;

        // The entity is used as a Character: the text starts 0.75 above its nameplate anchor, or
        // at its speech bubble when there is no anchor.
        if (((Character)entity).nameplateAnchor != null)
            canvas1.transform.position = ((Character)entity).nameplateAnchor.position + new Vector3(0, 0.75f, 0);
        else if (((Character)entity).speechBubble != null)
            canvas1.transform.position = ((Character)entity).speechBubble.transform.position;
        canvas1.transform.localEulerAngles = new Vector3(canvas1.transform.rotation.x, angles.y, canvas1.transform.rotation.z);

        TypogenicText text2 = canvas1.GetComponent<TypogenicText>();
        text2.Text = message;

        // Normal-size text halves the first child's scale.
        if (textSize != largeSize)
        {
            child.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        }

        if (icon != null)
        {
            for (int i = 0; i < canvas1.gameObject.transform.childCount; i++)
            {
                if (child.transform.name == "Element")
                {

                    SpriteRenderer spriteRenderer = child.transform.GetComponent<SpriteRenderer>();
                    spriteRenderer.sprite = icon;
                    // Element icons (Air, Fire, Nature, Physical, Water, Void) get half scale,
                    // other icons a tenth, and HP, MP and XP icons full scale; the element is then
                    // nudged down for large text, or left and up for normal text.
                    spriteRenderer.transform.localScale =
                        icon.name.EqualsOne(new object[]
                            {
                                ElementType.Air.ToString(),
                                ElementType.Fire.ToString(),
                                ElementType.Nature.ToString(),
                                ElementType.Physical.ToString(),
                                ElementType.Water.ToString(),
                                ElementType.Void.ToString()
                            })
                            ? new Vector3(0.5f, 0.5f, 1)
                            : new Vector3(0.1f, 0.1f, 1);
                    if (icon.name.EqualsOne(new object[] { "HPFloatingText", "MPFloatingText", "XPFloatingText" }))
                    {
                        spriteRenderer.transform.localScale = Vector3.one;
                    }
                    if (textSize == largeSize)
                    {
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y - 0.057f, child.transform.localPosition.z);
                    }
                    else
                    {
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x - 0.1f, child.transform.localPosition.y + 0.1f, child.transform.localPosition.z);
                    }
                }
            }
        }
        else
        {
            // With no icon, the renderer on the "Element" child is switched off.
            for (int i = 0; i < canvas1.gameObject.transform.childCount; i++)
            {
                if (child.transform.name == "Element")
                {
                    //icon is disable
                    child.transform.GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }

        text2.ColorTopLeft = color;
        text2.Size = textSize;

        canvasAnimator = canvas1.GetComponent<Animator>();
        canvasAnimator.Play("FloatingTextOpacity");

        // The canvas rises one unit over speed seconds (0.7); on completion it is destroyed and
        // the message becomes Finished.
        LTDescr descr = LeanTween.moveLocal(canvas1, (canvas1.transform.position + new Vector3(0f, 1f, 0f)), speed);
        descr.onComplete = delegate ()
        {
            UnityEngine.Object.Destroy(canvas1);
            status = ActionStatus.Finished;
        };
    }

    public void DoRotate(Vector3 cameraAngle)
    {
        cameraAngle.y -= 135;
        canvas1.transform.localEulerAngles = new Vector3(canvas1.transform.rotation.x, cameraAngle.y, canvas1.transform.rotation.z);
    }
}
