/*
 * Once at start, sets a child Text's height from its preferred height and keeps the child
 * ScrollRect's vertical scroll position.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateTextContentSize : MonoBehaviour
{

	private Text _text;

	private ScrollRect _scrollRect;

	/// <summary>
	/// Looked up in children on first use and cached while non-null.
	/// </summary>
	private Text textComponent
	{
		get
		{
			if (_text == null)
			{
				_text = gameObject.GetComponentInChildren<Text>();
			}
			return _text;
		}
	}
	private ScrollRect scrollRect
	{
		get
		{
			if(_scrollRect == null)
			{
				_scrollRect = gameObject.GetComponentInChildren<ScrollRect>();
			}
			return _scrollRect;
		}
	}


	public void Start()
	{
		// Saved before resizing and restored after, keeping the scroll position unchanged.
		float vertPos = scrollRect.verticalNormalizedPosition;
		// Width kept; height 95% of preferred, so 200 gives 190.
		textComponent.rectTransform.sizeDelta = new Vector2(textComponent.rectTransform.sizeDelta.x, textComponent.preferredHeight * 0.95f);
		scrollRect.verticalNormalizedPosition = vertPos;
	}

}
