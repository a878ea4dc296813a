/*
 * Switches to the configured Language when it receives OnClick, for example from SimpleButton on
 * the same GameObject.
 */
using UnityEngine;

namespace I2.Loc
{
	public class dfSetLanguage : MonoBehaviour
	{
		public string Language;

		void OnClick()
		{
			// Unknown language names are ignored.
			if (LocalizationManager.HasLanguage (Language))
				LocalizationManager.CurrentLanguage = Language;
		}
	} 
}
