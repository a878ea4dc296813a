/*
 * Fits the required BoxCollider to this element's rect, scaled by sizeModifier, and centres it on
 * the rect whatever the pivot.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform), typeof(BoxCollider))]
public class UICollider : MonoBehaviour
{
    public Vector2 sizeModifier = Vector2.one;

    public void OnEnable()
    {
        RectTransform rectT = gameObject.GetComponent<RectTransform>();
        BoxCollider boxCollider = null;

        float newSizeX =  rectT.rect.width * sizeModifier.x;
        float newSizeY = rectT.rect.height * sizeModifier.y;
        // With a collapsed rect, retries after 0.2 seconds.
        if(newSizeX <= 1 && newSizeY <= 1)
        {
            Invoke("OnEnable", 0.2f);
            return;
        }

        boxCollider = gameObject.GetComponent<BoxCollider>();

        boxCollider.size = new Vector2(newSizeX, newSizeY);

        // Moves the center from the pivot to the rect's middle: pivot x 0 and width 200 give x =
        // 100.
        newSizeX = -(rectT.pivot.x - 0.5f) * rectT.rect.width;
        newSizeY = -(rectT.pivot.y - 0.5f) * rectT.rect.height;


        boxCollider.center = new Vector3(newSizeX, newSizeY);
    }

}
