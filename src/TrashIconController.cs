/*
 * Enlarges a UI image while a newly added child of a watched parent comes near this object, and
 * restores its normal size once that child is gone.
 */
using UnityEngine;

public class TrashIconController : MonoBehaviour
{
    [SerializeField]
    RectTransform image;

    RectTransform rect;

    RectTransform selfRect;
    

    Vector2 normalSize;
    Vector2 largeSize;

    [SerializeField]
    Transform parentObject;

    int childCount;

    // Use this for initialization
    void Start()
    {
        // Baseline child count taken at start; any child added after it becomes the tracked item.
        childCount = parentObject.childCount;

        selfRect = transform.GetComponent<RectTransform>();

        normalSize = image.sizeDelta;
        // Example: a 100x100 image becomes 130x130 when enlarged.
        largeSize = normalSize * 1.3f;

    }

    void FixedUpdate()
    {
        if (parentObject.childCount > childCount)
        {
            // Index childCount is the first child added after Start.
            rect = parentObject.GetChild(childCount).gameObject.GetComponent<RectTransform>();
        }
        else if(rect != null && parentObject.childCount == childCount)
        {
            // Runs only when the count is back at the baseline, so the image size is reset once
            // the extra child is removed.
            rect = null;

            image.sizeDelta = normalSize;
        }

        if(rect != null)
        {

            // Closer than 45 units in anchored position shows the large size; otherwise the normal
            // size.
            if (Vector3.Distance(selfRect.anchoredPosition3D, rect.anchoredPosition3D) < 45)
            {
                image.sizeDelta = largeSize;
            }
            else
            {
                image.sizeDelta = normalSize;
            }
        }

    }
}
