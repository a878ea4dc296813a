/*
 * Plays the first animation clip on this object whose name contains "AlienLightsource", then stops
 * looking.
 */
using UnityEngine;

public class AlienLightsource1Handler : MonoBehaviour {

	void Start () 
	{

		Animation anim = GetComponent< Animation >();

		foreach ( AnimationState state in anim )
		{
			if ( state.name.Contains( "AlienLightsource" ) )
			{
				anim.Play( state.name );
				break;
			}
		}
		
	}
}
