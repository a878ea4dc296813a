using UnityEngine;

public class ChangeCharacterRotation : MonoBehaviour {

	private GameObject camera1;
	private float rotation1;
	private float rotation2;
	// Use this for initialization
	void Start () {
		// Found by name once; without an object named Main Camera the rotation never updates.
		camera1 = GameObject.Find("Main Camera");
	}
	
	// Update is called once per frame
	void Update () {
		if(camera1)
		{
			rotation1=camera1.transform.rotation.eulerAngles.x;
			rotation2=camera1.transform.rotation.eulerAngles.y;
			// Copies the camera's pitch and yaw each frame, with zero roll.
			transform.localEulerAngles= new Vector3(rotation1,rotation2,0);
		}
	}
}
