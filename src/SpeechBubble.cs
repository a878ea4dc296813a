/*
 * Shows one shared speech bubble on a canvas and keeps it pinned over a chosen world object. Awake
 * finds the child objects named "Bubble" and "Text", caches every child Image and Text, and wires
 * a click on the bubble to HideSpeechBubble. ShowBubble fills in the message, sizes the bubble to
 * the text, and places it at once. LateUpdate then moves it every frame after the target.
 * HideBubble turns the canvas off, which stops that tracking.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class SpeechBubble : MonoBehaviour {
    // Singleton
    private static SpeechBubble _instance;

    private Image[] images;
    private Text[] textComponent;
    private Canvas canvas;
    private GameObject calledObject;
    private Vector3 positionObject;
    private Text text;
    private RectTransform bubble;
    private GameObject bubbleGameObject;
    private RectTransform textRect;

    // Singleton
    public static SpeechBubble inst {
        // Finds an instance in the scene the first time it is read and marks it to persist across
        // scene loads.
        get {
            if(_instance == null) {
                _instance = FindObjectOfType<SpeechBubble>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }


    /// <summary>
    /// The first instance to wake becomes the singleton. Any later copy destroys its own game
    /// object.
    /// </summary>
    public void Awake() {
        // Singleton
        if(_instance == null) {
            _instance = this;
            DontDestroyOnLoad(this);
        } else {
            if(this != _instance) {
                Destroy(gameObject);
            }
        }

        canvas = transform.gameObject.GetComponent<Canvas>();
        Transform[] childTransforms = transform.gameObject.GetComponentsInChildren<Transform>();

        // Children are matched by exact name. If several share a name, the last one visited wins.
        foreach(Transform transform in childTransforms) {
            if(transform.name == "Bubble") {
                bubble = transform.GetComponent<RectTransform>();
                bubbleGameObject = transform.gameObject;
            } else if (transform.name == "Text") {
                text = transform.GetComponent<Text>();
                textRect = transform.GetComponent<RectTransform>();
            }
        }

        // Set callback for when it's clicked
        EventTrigger eventTrigger = bubbleGameObject.GetComponent<EventTrigger>();
        if(eventTrigger == null) eventTrigger = bubbleGameObject.AddComponent<EventTrigger>();
        // Replaces any existing trigger list, so the click entry added below is the only trigger.
        eventTrigger.triggers = new List<EventTrigger.Entry>();
        EventTrigger.Entry entry = new EventTrigger.Entry();

        // Click event for bubble
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener((eventData) => {
            if(text.color.a > 0) {
                // Using text b/c image a may not be active
                GetComponentInChildren<HideSpeechBubble>().OnEnable(0);
            }
        });
        eventTrigger.triggers.Add(entry);

        // Image and Text arrays are filled once and then reused by ShowBubble to restore opacity.
        if (images == null) {
            images = GetComponentsInChildren<Image>();
            textComponent = GetComponentsInChildren<Text>();
        }
    }


    public void LateUpdate() {
        if(canvas.isActiveAndEnabled && calledObject != null) {
            // Uses the bubble's depth in front of the canvas camera so that ScreenToWorldPoint
            // lands on the bubble's own plane. For example, a bubble at z 10 with the camera at z
            // -10 gives a distance of 20.
            float distance = bubble.transform.position.z - canvas.worldCamera.transform.position.z;
            // The target is projected through Camera.main but converted back through the canvas
            // camera, so the two cameras can differ.
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, calledObject.transform.position);
            positionObject = new Vector3(screenPoint.x, screenPoint.y, distance);
            positionObject = canvas.worldCamera.ScreenToWorldPoint(positionObject);
            bubble.transform.position = positionObject;
        }
    }


    public void ShowBubble(string message, GameObject gameObject) {
        // Asking again for the same object while the bubble is visible does nothing. Nothing is
        // shown while another screen is active.
        if(gameObject == calledObject && canvas.enabled == true) return;
        if(Global.activeScreen != ActiveScreenType.None) return;

        canvas.enabled = true;
        bubbleGameObject.SetActive(true);
        // Sets alpha back to 1 on every cached image and keeps each image's RGB.
        for(int i = 0; i < images.Length; i++) {
            images[i].color = new Vector4(images[i].color.r, images[i].color.g, images[i].color.b, 1);
        }

        calledObject = gameObject;
        text.text = message;

        // Multi-lined text bubbles
        textRect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        if(textRect.sizeDelta.x >= 280) {
            textRect.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            textRect.sizeDelta = new Vector2(280, textRect.sizeDelta.y);
            text.text = message;
            textRect.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            textRect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        }
        // The bubble takes the text's final size so the background wraps the message.
        bubble.sizeDelta = new Vector2(textRect.sizeDelta.x, textRect.sizeDelta.y);

        float distance = bubble.transform.position.z - canvas.worldCamera.transform.position.z;
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, gameObject.transform.position);
        positionObject = new Vector3(screenPoint.x, screenPoint.y, distance);
        positionObject = canvas.worldCamera.ScreenToWorldPoint(positionObject);
        bubble.transform.position = positionObject;
    }


    public void HideBubble() {
        bubbleGameObject.SetActive(false);
        canvas.enabled = false;
    }
}
