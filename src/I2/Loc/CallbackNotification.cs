/*
 * When a localization is modified, replaces {PLAYER_COLOR} in Localize.MainTranslation with the
 * translation of the term "Color/Red".
 */
using UnityEngine;

namespace I2.Loc
{
	public class CallbackNotification : MonoBehaviour
	{
		public void OnModifyLocalization ()
		{ 
			// An empty or null main translation is left as it is.
			if (string.IsNullOrEmpty (Localize.MainTranslation))
				return;

			string PlayerColor = LocalizationManager.GetTermTranslation ("Color/Red");
		                                              
			Localize.MainTranslation = Localize.MainTranslation.Replace ("{PLAYER_COLOR}", PlayerColor);
		}
	}
}
