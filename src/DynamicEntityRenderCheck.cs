/*
 * Mirrors the renderer's visibility to any camera into the linked entity's isBeingSeen flag.
 */
using UnityEngine;

public class DynamicEntityRenderCheck : MonoBehaviour
{
    public DynamicEntity dynamicEntity;

    void OnBecameVisible()
    {
        dynamicEntity.isBeingSeen = true;
    }

    void OnBecameInvisible()
    {
        dynamicEntity.isBeingSeen = false;
    }
}
