/*
 * MonoBehaviour with an empty constructor and an Awake that does nothing.
 */
using UnityEngine;

public class ResourceManagerLoading : MonoBehaviour
{
	public ResourceManagerLoading() {}

	#region OnAwake
	public void Awake()
	{
	}
	#endregion
}
