/*
 * Offers parameterless methods for three fixed languages, all going through SetLanguage.
 */
using UnityEngine;

namespace I2.Loc
{
	public class tk2dChangeLanguage : MonoBehaviour 
	{
		public void SetLanguage_English()	{	SetLanguage ("English");	}
		public void SetLanguage_French()	{	SetLanguage ("French");		}
		public void SetLanguage_Spanish()	{	SetLanguage ("Spanish");	}

		/// <summary>
		/// Changes the current language only if the manager has one with that name. Otherwise the
		/// call does nothing.
		/// </summary>
		public void SetLanguage(string LangName)
		{
			if (LocalizationManager.HasLanguage (LangName))
				LocalizationManager.CurrentLanguage = LangName;
		}
	}
}
