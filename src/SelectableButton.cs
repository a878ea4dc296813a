/*
 * A prev/next option picker: two child Buttons step an index through displayedOptions and show the
 * chosen string in a child Text. The index property clamps the value and, while isDisabled is
 * true, also refreshes both buttons and raises onValueChanged; SetButtonState toggles that flag,
 * and Start wires the click handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectableButton : MonoBehaviour {

	private Button _prevButton;
	private Button prevButton
	{
		get{
			// The first Button found among the children (including this object) is "previous"; the
			// second, below, is "next", so at least two are needed.
			return this._prevButton ?? (_prevButton = GetComponentsInChildren<Button>()[0]);
		}
	}
	private Button _nextButton;
	private Button nextButton
	{
		get{
			return _nextButton ?? (_nextButton = GetComponentsInChildren<Button>()[1]);
		}
	}
	public string[] displayedOptions = null;

	public SelectableButtonEvent onValueChanged = new SelectableButtonEvent();

	public string text
	{
		get{ return valueText.text; }
		set{ 
			valueText.text = value;
			// Only syncs index when the string matches an option; unmatched text leaves index
			// unchanged.
			for(int i = 0; i < displayedOptions.Length; i++)
			{
				if(displayedOptions[i]==value)
				{
					index = i;
					break;
				}
			}
		}
	}

	private Text _valueText;
	public Text valueText
	{
		get{
			return _valueText ?? (_valueText = GetComponentInChildren<Text>());
		}
	}

	private int _index = 0;
	public int index
	{
		get{ return this._index; }
		set { 
			// Clamps into range, e.g. with three options, 5 becomes 2 and -1 becomes 0.
			if (value < 0) {
				this._index = 0;
			} else if (value >= this.displayedOptions.Length) {
				this._index = displayedOptions.Length - 1;
			} else {
				this._index = value;
			}
			if(this.isDisabled) {
				prevButton.interactable = (this._index > 0);
				nextButton.interactable = (this._index < this.displayedOptions.Length - 1);
				onValueChanged.Invoke(this.displayedOptions[this._index]);
			}
		}
	}

	private bool isDisabled = true;

	void Start()
	{
		if (this.isDisabled) {
			this.prevButton.interactable = (this._index > 0);
			this.nextButton.interactable = (this._index < this.displayedOptions.Length - 1);
		}
		// The getter reads valueText, so an empty label falls back to the option at the current
		// index.
		this.valueText.text = (this.text != string.Empty) ? this.text : displayedOptions[index];

		this.prevButton.onClick.AddListener(()=>{ this.Previous(); Global.uiSound.ButtonClick(); });
		this.nextButton.onClick.AddListener(()=>{ this.Next(); Global.uiSound.ButtonClick(); });
	}

	private void Previous()
	{
		// The decrement goes through the clamping setter, so the array read uses the
		// already-clamped index.
		this.valueText.text = displayedOptions[--this.index];
		this.prevButton.interactable = (this._index > 0);
		this.nextButton.interactable = (this._index < this.displayedOptions.Length - 1);
	}

	private void Next()
	{
		this.valueText.text = displayedOptions[++this.index];
		this.prevButton.interactable = (this._index > 0);
		this.nextButton.interactable = (this._index < this.displayedOptions.Length - 1);
	}

	public void SetButtonState(bool value)
	{
		if(value == true)
		{
			this.isDisabled = true;
			// Re-assigning through the setter refreshes button states and fires onValueChanged.
			this.index = this._index;
			this.valueText.text = this.displayedOptions[this.index];
		}
		else
		{
			this.isDisabled = false;
			this.prevButton.interactable = this.nextButton.interactable = false;
		}
	}

	public class SelectableButtonEvent : UnityEvent<string> {}
}
