/*
 * Once at start, rotates this UI element on its Z axis to the camera's Y rotation plus a fixed 225
 * degrees.
 */
using UnityEngine;

public class DynamiteUIRotaterScript : MonoBehaviour {

    // Use this for initialization
    void Start() {
        Vector3 angle = CameraMovement.inst.GetRotationAngle();
        gameObject.transform.localEulerAngles = new Vector3(0f, 0f, angle.y + 225);
    }
}
