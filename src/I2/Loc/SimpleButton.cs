/*
 * On mouse release, sends "OnClick" to every component on the same GameObject, and missing
 * receivers are ignored.
 */
using UnityEngine;

namespace I2.Loc
{
	public class SimpleButton : MonoBehaviour 
	{
		#region Unity Functions
		
        public void OnMouseUp()
        {
            gameObject.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
        }
		#endregion
	}
}
