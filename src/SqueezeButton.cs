/*
 * A Button that moves its child label to pressedPosition while it is held and returns it to
 * defaultPosition on release or exit. Its own interactable property also swaps the label's color
 * and position between the default and disabled values. Awake records the label's starting
 * position and color as the defaults, so those take the place of any values set earlier.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SqueezeButton : Button
{

    private Text _textComponent;
    //just give a default position 
    public Vector3 defaultPosition;
    [HideInInspector]
    public Vector3 pressedPosition;
    [HideInInspector]
    public Vector3 disabledPosition;

    [HideInInspector]
    public Color defaultColor;
    [HideInInspector]
    public Color disabledColor;

    //the reference to the label of the button
    private Text textComponent
    {
        get
        {
            // The label is looked up on first use and then cached; the first Text found in the
            // children is used.
            if (_textComponent == null)
            {
                _textComponent = GetComponentInChildren<Text>();
            }
            return _textComponent;
        }
    }

    //wrap the original one to squeeze
    public new bool interactable
    {

        get
        {
            return base.interactable;
        }
        set
        {
            // Because the property is declared with new, only writes made through a SqueezeButton
            // reference change the label. Writes through a Button or Selectable reference only
            // change base.interactable.
            base.interactable = value;
            textComponent.color = value ? defaultColor : disabledColor;
            textComponent.rectTransform.anchoredPosition3D = value ? defaultPosition : disabledPosition;
        }
    }


    protected override void Awake()
    {

        base.Awake();

        // The starting layout becomes the default, and any defaultPosition set in the inspector is
        // replaced.
        defaultPosition = textComponent.rectTransform.anchoredPosition3D;

        //also you may set up a default disabled position for your convenience
        if (disabledPosition == Vector3.zero)
        {
            disabledPosition = defaultPosition;
        }
        defaultColor = textComponent.color;

    }


    //PointerDown/Up was never convenient to deal with the MonoBehaviour manner, so OnPointerDown/Up exists
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (interactable)
        {
            textComponent.rectTransform.anchoredPosition3D = pressedPosition;
        }
    }


    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (interactable)
        {
            textComponent.rectTransform.anchoredPosition3D = defaultPosition;
        }
    }


    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (interactable)
        {
            textComponent.rectTransform.anchoredPosition3D = defaultPosition;
        }
    }


    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // The label is pressed again on re-entry only if this button is still the one holding the
        // press. This restores the squeeze when the pointer is dragged out and back in.
        if (interactable && eventData.pointerPress != null && eventData.pointerPress.Equals(gameObject))
        {
            textComponent.rectTransform.anchoredPosition3D = pressedPosition;
        }
    }

}
