/*
 * Extension that maps one RectTransform's position into another RectTransform's anchored-position
 * space by passing through screen coordinates.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public static class RectTransformExtension {
		//Converting Coordinates from rect to rextTransform
		public static Vector2 switchToRectTransform(this RectTransform from, RectTransform to){
			Vector2 localPoint;
			Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
			
			// A null camera makes the world position count directly as a screen position, as on a
			// Screen Space Overlay canvas.
			Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);
			screenP += fromPivotDerivedOffset;
			
			RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPoint);
			
			Vector2 pivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
			// Adding to.anchoredPosition and removing to's pivot-derived offset turns the local
			// point into an anchored position.
			return to.anchoredPosition + localPoint - pivotDerivedOffset;
		}
	}
}
