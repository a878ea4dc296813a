/*
 * Moves a button's child graphic between preset anchored positions as the pointer presses,
 * releases, enters or starts a drag. The disabled position is used whenever the parent Button is
 * not interactable. Start finds the Button among its parents, then reuses or adds an EventTrigger
 * on it. It replaces that trigger's whole entry list, so entries set up earlier on the same
 * trigger are dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 1. WHAT? - Script that moves a gameobject on click
/// </summary>
public class ComponentShift : MonoBehaviour {
    public Vector3 normalPosition;
    public Vector3 mouseoverPosition;
    public Vector3 pressedPosition;
    public Vector3 disabledPosition;
    Button button;
    RectTransform rect;
    public bool debug;
    void Start() {
        button = gameObject.GetComponentInParent<Button>();
        rect = gameObject.GetComponent<RectTransform>();

        EventTrigger trigger = button.gameObject.GetComponent<EventTrigger>() ?? button.gameObject.AddComponent<EventTrigger>();
        trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();


        // Mouse Down
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((eventData) => {
            // Checked when the event fires, so a button that was made non-interactable shows the
            // disabled position at once.
            rect.anchoredPosition3D = button.interactable ? pressedPosition : disabledPosition;

        });
        trigger.triggers.Add(entry);

        // Mouse Up
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener((eventData) => {
            rect.anchoredPosition3D = button.interactable ? normalPosition : disabledPosition;
        });
        trigger.triggers.Add(entry);
        

        // Mouse Enter
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((eventData) => {
            // Entering restores the normal position, for example after a press that was released
            // outside the button.
            rect.anchoredPosition3D = button.interactable ? normalPosition : disabledPosition;

        });
        trigger.triggers.Add(entry);

        // Begin Drag
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.BeginDrag;
        entry.callback.AddListener((eventData) => {
            // A press that turns into a drag returns to the normal position, not staying in the
            // pressed one.
            rect.anchoredPosition3D = button.interactable ? normalPosition : disabledPosition;

        });
        trigger.triggers.Add(entry);
    }

    public void FixedUpdate() {
        // Logs the position on every physics step while debug is set.
        if (debug) Debug.Log(rect.anchoredPosition3D);
    }
}
