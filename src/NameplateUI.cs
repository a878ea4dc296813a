/*
 * Drives a world-space nameplate for one character. GetReferences must run first: it finds child
 * objects by name, captures the expanded bar's alpha and binds the canvas to a camera. SetUp
 * applies the rank sprites, parent, bar fills, level and effect icons. UpdateNameplate animates
 * later HP and MP changes over half a second. Hovering swaps the normal bar for a fading expanded
 * one and raises MouseEntered or MouseExited. The summon icon is shown only for summons whose
 * master is the player.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NameplateUI : MonoBehaviour, INameplateUI {

	private Image normalBar;
	private Image expandedBar;
	public Image summonNormal;
	public Image summonExpanded;
	private Image normalHPBar;
	private Image expandedHPBar;
	private Image expandednMPBar;
	/// <summary>
	/// Holds the four status icon slots that SetImages fills.
	/// </summary>
	private Image[] effects;
	public Sprite[] normalNameplateTemplates;
	public Sprite[] expandedNameplateTemplates;
	private Text level;
	public INameplateController controller;
	/// <summary>
	/// Holds the expanded bar's starting alpha, captured in GetReferences and restored on mouse
	/// exit.
	/// </summary>
	private float alpha;
	public bool mouseIsOver = false;

	public delegate void MouseEnteredHandler();
	public event MouseEnteredHandler MouseEntered;

	public delegate void MouseExitedHandler();
	public event MouseExitedHandler MouseExited;

	/// <summary>
	/// Must run before SetUp or the other methods, since it fills every private Image and Text
	/// field.
	/// </summary>
	public void GetReferences (INameplateController controller) {
		this.controller = controller;
		Transform[] components = gameObject.GetComponentsInChildren<Transform>();
		Dictionary<string, Transform> keyValuePairs = new Dictionary<string, Transform>();
		// The list includes this object's own Transform. Each name must be unique, because
		// Dictionary.Add throws on a repeated key, and every name looked up below must exist.
		for (int i = 0; i < components.Length; i++) {
			keyValuePairs.Add(components[i].name, components[i]);
		}
		normalBar = keyValuePairs["NormalBar"].GetComponent<Image>();
		expandedBar = keyValuePairs["ExpandedBar"].GetComponent<Image>();
		alpha = expandedBar.color.a;
		summonNormal = keyValuePairs["NormalSummon"].GetComponent<Image>();
		summonExpanded = keyValuePairs["ExpandedSummon"].GetComponent<Image>();
		normalHPBar = keyValuePairs["NormalHpBar"].GetComponent<Image>();
		expandedHPBar = keyValuePairs["ExpandedHpBar"].GetComponent<Image>();
		expandednMPBar = keyValuePairs["ExpandedMpBar"].GetComponent<Image>();
		effects = new Image[4];
		for (int i = 0; i < effects.Length; i++) {
			// The slots are found by the names Effect (0) through Effect (3).
			effects[i] = keyValuePairs["Effect (" + i + ")"].GetComponent<Image>();
		}
		level = keyValuePairs["Level"].GetComponent<Text>();
		Camera[] cameras = FindObjectsOfType<Camera>();
		// The first camera named WorldUiCamera becomes the canvas's world camera; if none exists,
		// the canvas is left unchanged.
		for (int i = 0; i < cameras.Length; i++) {
			if (cameras[i].name == "WorldUiCamera") {
				GetComponent<Canvas>().worldCamera = cameras[i];
				break;
			}
		}
		// Both bars start hidden; SetUp or UpdateNameplate later shows the normal one.
		normalBar.gameObject.SetActive(false);
		expandedBar.gameObject.SetActive(false);
	}

	/// <summary>
	/// Acts only on a summon owned by the player that is not already desumoning: it queues a
	/// DesumonAction and runs the last queued action at once.
	/// </summary>
	public void Desumon() {
		if (controller.character is Character && ((Character)controller.character).behavior is SummonBehaviour && ((Character)controller.character).behavior.master == Global.player && !((Character)controller.character).desumoning) {
			((Character)controller.character).AddAction(new DesumonAction((Character)controller.character, null, new object[]{}));
			((Character)controller.character).GetAction(((Character)controller.character).GetActionCount - 1).Execute();
		}
	}

	public void SetUp (int rank, Transform parent, float health, float mana, int level, Sprite[] sprites, bool enable, Vector3 cameraAngle, Character character) {
		// rank indexes both template arrays, so it must be valid for each.
		normalBar.sprite = normalNameplateTemplates[rank];
		expandedBar.sprite = expandedNameplateTemplates[rank];

		transform.SetParent(parent);
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

		// Here health and mana are set directly as fill amounts; UpdateNameplate animates later
		// changes.
		normalHPBar.fillAmount = expandedHPBar.fillAmount = health;
		expandednMPBar.fillAmount = mana;
		this.level.text = level.ToString();
		if (character != null && character.behavior is SummonBehaviour && character.behavior.master == Global.player) {
			summonExpanded.enabled = true;
		} else {
			summonExpanded.gameObject.SetActive(false);
			summonNormal.gameObject.SetActive(false);
		}
		SetImages(sprites);
		normalBar.gameObject.SetActive(enable);
		transform.localEulerAngles = new Vector3(transform.rotation.x, 90f, transform.rotation.z);
		// The plate's own Y rotation is fixed at 90 degrees, while its parent takes cameraAngle.
		transform.parent.localEulerAngles = cameraAngle;
	}

	public void UpdateNameplate (float health, float mana, int level, Sprite[] sprites, bool enable, Vector3 cameraAngle) {
		if (health != normalHPBar.fillAmount) {
			// Any running bar tween is cancelled and a new one starts from the current fill, so
			// rapid updates continue from what is shown. For example, a fill of 0.8 and a health
			// of 0.5 animate from 0.8 to 0.5 over 0.5 s.
			LeanTween.cancel(normalHPBar.gameObject);
			LeanTween.value(normalHPBar.gameObject, 
				(val) => {
					normalHPBar.fillAmount = val;
				}, normalHPBar.fillAmount, health, 0.5f).setEase(LeanTweenType.easeOutCirc);
			LeanTween.cancel(expandedHPBar.gameObject);
			LeanTween.value(expandedHPBar.gameObject, 
				(val) => {
					expandedHPBar.fillAmount = val;
				}, expandedHPBar.fillAmount, health, 0.5f).setEase(LeanTweenType.easeOutCirc);
		}
		if (mana != expandednMPBar.fillAmount) {
			LeanTween.cancel(expandednMPBar.gameObject);
			LeanTween.value(expandednMPBar.gameObject, 
				(val) => {
					expandednMPBar.fillAmount = val;
				}, expandednMPBar.fillAmount, mana, 0.5f).setEase(LeanTweenType.easeOutCirc);
		}
		// The normal bar is toggled only while the expanded bar is hidden and health is above
		// zero, so while hovering, or when health is zero, it keeps its current state.
		if (!expandedBar.gameObject.activeSelf && health > 0f) {
			normalBar.gameObject.SetActive(enable);
		}
		SetImages(sprites);
		transform.parent.localEulerAngles = cameraAngle;
	}

	void SetImages (Sprite[] sprites) {
		for (int i = 0; i < effects.Length; i++) {
			// Sprites fill the slots in order, and leftover slots are hidden. A null array hides
			// every slot, and sprites past the fourth are ignored. For example, two sprites show
			// slots 0 and 1 and hide 2 and 3.
			if (sprites != null && i < sprites.Length) {
				effects[i].enabled = true;
				effects[i].sprite = sprites[i];
			} else {
				effects[i].enabled = false;
			}
		}
	}
	public void SetState (bool value) {
		gameObject.SetActive(value);
	}

	public void OnMouseEnter() {
		// Hover is ignored for unrevealed characters.
		if (!controller.character.isRevealed) {
			return;
		}
		mouseIsOver = true;
		if (controller.character is Character && ((Character)controller.character).behavior is SummonBehaviour && ((Character)controller.character).behavior.master == Global.player) {
			summonExpanded.enabled = true;
			summonNormal.enabled = false;
		}
		expandedBar.gameObject.SetActive(true);
		normalBar.gameObject.SetActive(false);
		// Cancelling first stops an earlier fade from competing with the new 0.1 s fade to full
		// opacity.
		LeanTween.cancel(expandedBar.gameObject);
		LeanTween.alpha(expandedBar.gameObject.GetComponent<RectTransform>(),1f,0.1f).setEase(LeanTweenType.easeOutCirc);
		OnMouseEntered();
	}
	public void OnMouseExit() {
		if (!controller.character.isRevealed) {
			return;
		}
		mouseIsOver = false;
		if (controller.character is Character && ((Character)controller.character).behavior is SummonBehaviour && ((Character)controller.character).behavior.master == Global.player) {
			summonExpanded.enabled = false;
			summonNormal.enabled = true;
		}
		// The alpha is reset to the value captured in GetReferences, so the next hover fades from
		// it again.
		expandedBar.color = expandedBar.color.SetAlpha(alpha);
		normalBar.gameObject.SetActive(true);
		expandedBar.gameObject.SetActive(false);
		OnMouseExited();
	}

	void OnMouseExited(){
		// An event with no subscribers is null, hence the check before raising it.
		if (MouseExited != null){
			MouseExited();
		}
	}

	void OnMouseEntered(){
		if (MouseEntered != null){
			MouseEntered();
		}
	}
}
