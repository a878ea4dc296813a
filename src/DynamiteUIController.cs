/*
 * Fills a dynamite countdown image on each turn change. It subscribes while enabled, reads the
 * starting duration once, and tweens the fill toward the share of turns already gone, reaching
 * full once the remaining duration is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamiteUIController : MonoBehaviour {
    Image bombFill;
    DynamiteStackHandler dynamite;
    int duration;

    // Use this for initialization
    void Start() {
        dynamite = GetComponentInParent<DynamiteStackHandler>();
        // Only the starting duration is cached; dynamite.duration is read live as it counts down.
        duration = dynamite.duration;
        bombFill = GetComponent<Image>();
        bombFill.fillAmount = 0f;
    }

    public void OnDisable() {
        Global.dungeonController.onTurnChange -= FillUpdate;
    }

    public void OnEnable() {
        Global.dungeonController.onTurnChange += FillUpdate;
    }

    public void FillUpdate() {
        // OnEnable can subscribe before Start runs, so the first turn change may have to set up
        // the references itself.
        if (bombFill == null) Start();
        float start = bombFill.fillAmount;
        if (dynamite.duration > 0) {
            // For example, duration 4 with 1 turn left gives 1 - 0.25 = 0.75.
            float end = 1f - ((1f / duration) * dynamite.duration);

        
            LeanTween.value(bombFill.gameObject, val => {
                bombFill.fillAmount = val;
            }, start, end, .25f);
        }
        else {
            float end = 1;
            LeanTween.value(bombFill.gameObject, val => {
                bombFill.fillAmount = val;
            }, start, end, .25f);
        }
    }
}
