/*
 * Moves the object along its own up axis at 1.5 units per second.
 */
using UnityEngine;

public class StarWarsIntro : MonoBehaviour
{
	private void Update()
	{
		base.transform.position += base.transform.up * Time.deltaTime * 1.5f;
	}
}
