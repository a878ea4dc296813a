/*
 * Shows one character's health bar and level. SetValues snaps the bar to the current health and
 * enables tracking. From then on LateUpdate tweens the slider over half a second whenever the
 * health percentage changes, refreshes the level text, and destroys the bar once health reaches 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharactersBars : MonoBehaviour {
    public Character actor;
    bool updateBar;
    RectTransform _handle;
    Slider _health;
    Text _level;
    /// <summary>
    /// The last health percentage seen, from 0 to 100, while the slider itself runs from 0 to 1.
    /// </summary>
    float characterHP = 100;

    public RectTransform handle {
        get {
            if (_handle == null) {
                RectTransform[] handles = gameObject.GetComponentsInChildren<RectTransform>();
                for (int i = 0; i < handles.Length; ++i) {
                    if (handles[i].name == "Handle") {
                        _handle = handles[i];
                        return _handle;
                    }
                }
                // Returns null when no child is named "Handle"; the search repeats on the next
                // access.
                return null;
            }
            return _handle;
        }
    }

    public Slider health {
        get {
            if (_health == null) {
                _health = gameObject.GetComponentInChildren<Slider>();
            }
            return _health;
        }
    }

    public Text level {
        get {
            if (_level == null) {
                _level = gameObject.GetComponentInChildren<Text>();
            }
            return _level;
        }
    }

    void LateUpdate() {
		if(updateBar){
            // The tween starts from the slider's current value, so a change during a running tween
            // starts a new one from wherever the bar is.
            if (characterHP != actor.health.GetPercent())
            {
                
                LeanTween.value(gameObject, updateValue, this.health.value, (float)actor.health.GetPercent()/100, 0.5f).setEase(LeanTweenType.easeInOutQuad);
                this.characterHP = (float)actor.health.GetPercent();
              
            }
            
            level.text = actor.level.ToString();
            // The bar is destroyed once the cached percentage is 0 or less.
            if (this.characterHP <=0){
                Destroy(gameObject);
            }
		}
	}
    private void updateValue(float val)
    {
        health.value = val; 
        // The handle's x follows the slider: full gives -59.3, 0.75 gives -84.3 and empty gives
        // -159.3.
        handle.anchoredPosition = new Vector2(-59.3f - 100f * (1f - health.value), -3.63f);
    }

    public void SetValues(){
 
        // The cached percentage is seeded so LateUpdate tweens only on later changes.
        characterHP = (float)actor.health.GetPercent();
        updateValue((float)actor.health.GetPercent() / 100);
        updateBar = true;
    }
}
