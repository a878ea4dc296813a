/*
 * Moves this object with the scaled mouse position each frame, publishes it to
 * VRInputModule.cursorPosition, and forwards trigger enter and exit and left clicks on the touched
 * collider to VRInputModule as pointer events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour
    {
        public float xSens;
        public float ySens;

        private Collider currentCollider;

        void Update()
        {
            Vector3 tempVec;
            tempVec.x = Input.mousePosition.x * xSens;
            // After scaling, y is shifted down by one unit, while z keeps the object's current
            // depth.
            tempVec.y = Input.mousePosition.y * ySens - 1;
            tempVec.z = transform.position.z;
            transform.position = tempVec;

            VRInputModule.cursorPosition = transform.position;

            // If we press down on the Mouse and the cursor is over a collider
            if (Input.GetMouseButtonDown(0) && currentCollider)
            {
                VRInputModule.PointerSubmit(currentCollider.gameObject);
            }

        }
        void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;

        }

        void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            // Only the most recently entered collider is tracked, so leaving any collider clears
            // it.
            currentCollider = null;
        }
    }
}
