/*
 * Copies content's anchored position onto additionalContent after each drag step, so both move
 * together.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultiContentScrollRect : ScrollRect
{
 
	[HideInInspector]
	public RectTransform additionalContent;
 
	public override void OnDrag (PointerEventData eventData)
	{
		base.OnDrag (eventData);
		if (additionalContent != null)
			additionalContent.anchoredPosition = content.anchoredPosition;
	}
}
