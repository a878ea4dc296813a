/*
 * Base asset for sound containers: a transition length and attenuation volume, each 0–1.
 */
using UnityEngine;

public abstract class BaseSoundContainer : ScriptableObject {

	[Range(0f, 1f)]
	public float transitionLenght;

	[Range(0f, 1f)]
	public float attenuationVolume;
}
