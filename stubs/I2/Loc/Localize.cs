// Stand-in for I2 Localization (I2.Loc): not the package; a component that shows its term's translation in the Text beside it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        /// <summary>The translation being applied, set just before it goes to the Text.</summary>
        public static string MainTranslation;

        public string Term;

        static readonly List<Localize> enabledComponents = new List<Localize>();
        string localizedTerm, localizedLanguage;

        void OnEnable()
        {
            if (!enabledComponents.Contains(this)) enabledComponents.Add(this);
            OnLocalize();
        }

        void OnDisable()
        {
            enabledComponents.Remove(this);
        }

        /// <summary>
        /// Puts the translation of Term into this object's Text, if it has one. Without force, does
        /// nothing when the same term was already applied in the current language.
        /// </summary>
        public void OnLocalize(bool Force = false)
        {
            if (string.IsNullOrEmpty(Term)) return;
            string language = LocalizationManager.CurrentLanguage;
            if (!Force && Term == localizedTerm && language == localizedLanguage) return;
            localizedTerm = Term;
            localizedLanguage = language;
            MainTranslation = ScriptLocalization.Get(Term);
            Text text = GetComponent<Text>();
            if (text != null) text.text = MainTranslation;
        }

        internal static void LocalizeEnabled(bool force)
        {
            foreach (Localize localize in enabledComponents.ToArray())
            {
                if (localize == null) enabledComponents.Remove(localize);
                else localize.OnLocalize(force);
            }
        }
    }
}
