/*
 * Lets the player drag a potion slot with the mouse and discard the potion by releasing it far
 * enough from where it started. MouseDown, MouseDrag and MouseUp must run in that order: MouseDown
 * lifts the dragged element (this object's parent) out of its container and records where it was,
 * and MouseUp puts it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PotionDragControl : MonoBehaviour {
    /// <summary>
    /// Index into Global.player.potions for the slot this control drags.
    /// </summary>
    public int potionIndex;
    Vector3 initialPosition;
    Vector3 initialAnchoredPosition;
    bool allowDrag;
    bool unsetPotion;
    Transform parentObject;

    public void MouseDown() {
        initialPosition = gameObject.transform.parent.gameObject.transform.position;
        parentObject = gameObject.transform.parent.gameObject.transform.parent.gameObject.transform;
        // The dragged element is reparented to the container's own parent. Its anchored position
        // is read after the move, so all distances below are measured in that new parent's space.
        gameObject.transform.parent.gameObject.transform.SetParent(parentObject.gameObject.transform.parent.gameObject.transform);
        initialAnchoredPosition = gameObject.transform.parent.gameObject.GetComponent<RectTransform>().anchoredPosition3D;
        // An empty slot can still be picked up and returned, but it never moves or discards
        // anything.
        if (Global.player.potions[potionIndex] != null) {
            allowDrag = true;
        }
    }

    public void MouseDrag() {
        if (allowDrag) {
            // Past 55 units from the start the icon is greyed to show that a release there
            // discards the potion.
            if (Vector3.Distance(initialAnchoredPosition, gameObject.transform.parent.gameObject.GetComponent<RectTransform>().anchoredPosition3D) > 55f) {
                gameObject.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
            }
            else {
                gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f);
            }
            Vector3 newPos;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(gameObject.transform.parent.gameObject.GetComponent<RectTransform>(), Input.mousePosition, Camera.main, out newPos); ;
            gameObject.transform.parent.gameObject.transform.position = newPos;
        }
    }

    public void MouseUp() {
        // Uses the same 55-unit test as MouseDrag, so the potion is nulled exactly when the icon
        // was shown greyed.
        if (Vector3.Distance(initialAnchoredPosition, gameObject.transform.parent.gameObject.GetComponent<RectTransform>().anchoredPosition3D) > 55f && allowDrag) {
            Global.player.potions[potionIndex] = null;
        }

        gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f);
        // The element always returns to its recorded spot and original container, whether or not
        // the potion was discarded.
        gameObject.transform.parent.gameObject.transform.position = initialPosition;
        gameObject.transform.parent.gameObject.transform.SetParent(parentObject.gameObject.transform);
        allowDrag = false;
    }
}
