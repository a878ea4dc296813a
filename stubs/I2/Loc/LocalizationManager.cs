// Stand-in for I2 Localization (I2.Loc): not the package; one language source, read once from Resources "I2Languages" (CSV), and the current language.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// The source is the CSV TextAsset Resources/I2Languages (see LanguageSource for the layout),
    /// loaded on first use. The current language starts as the source's first language.
    /// A term the source does not hold translates to the term name itself (see GetTermTranslation).
    /// </summary>
    public static class LocalizationManager
    {
        public const string SourceAssetName = "I2Languages";

        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        static LanguageSource source;
        static string currentLanguage;

        static LanguageSource Source
        {
            get
            {
                if (source == null)
                {
                    source = new LanguageSource();
                    TextAsset asset = Resources.Load<TextAsset>(SourceAssetName);
                    if (asset != null) source.Import_CSV(asset.text, eSpreadsheetUpdateMode.Replace);
                    else Debug.LogWarning("I2 Localization: no language source at Resources/" + SourceAssetName);
                }
                return source;
            }
        }

        /// <summary>
        /// Setting a language the source has (matched as in HasLanguage) switches to the source's name
        /// for it and, if that is a change, runs LocalizeAll. An unknown name leaves it unchanged.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                    currentLanguage = Source.mLanguages.Count > 0 ? Source.mLanguages[0] : string.Empty;
                return currentLanguage;
            }
            set
            {
                int index = Source.GetLanguageIndex(value, true);
                if (index < 0) return;
                string name = Source.mLanguages[index];
                if (name == CurrentLanguage) return;
                currentLanguage = name;
                LocalizeAll();
            }
        }

        /// <summary>
        /// With allowDiscardingRegion "English" also matches "English (United States)". Without
        /// initialize, a source not loaded yet is not loaded and the answer is false.
        /// </summary>
        public static bool HasLanguage(string language, bool allowDiscardingRegion = true, bool initialize = true)
        {
            if (!initialize && source == null) return false;
            return Source.GetLanguageIndex(language, allowDiscardingRegion) >= 0;
        }

        /// <summary>The language names in source order (the index order of TermData.Languages).</summary>
        public static List<string> GetAllLanguages()
        {
            return new List<string>(Source.mLanguages);
        }

        /// <summary>The term's data, or null when the source does not hold the term.</summary>
        public static TermData GetTermData(string term)
        {
            return Source.GetTermData(term);
        }

        /// <summary>
        /// The term's text in the current language; an empty cell falls back to the first language's
        /// text. A term not in the source (or null) returns the term itself: about 300 callers pass the
        /// result straight to string.Format or ToLower, which throw on null, and ItemGenerator takes
        /// Substring of it, which throws on an empty string; the key keeps the text readable instead.
        /// </summary>
        public static string GetTermTranslation(string term)
        {
            TermData data = GetTermData(term);
            if (data == null) return term;
            int index = Source.GetLanguageIndex(CurrentLanguage, false);
            string text = index >= 0 && index < data.Languages.Length ? data.Languages[index] : null;
            if (string.IsNullOrEmpty(text) && data.Languages.Length > 0) text = data.Languages[0];
            return text ?? string.Empty;
        }

        /// <summary>
        /// Re-applies the translations of every enabled Localize component (those already showing the
        /// current language are skipped unless force), then raises OnLocalizeEvent.
        /// </summary>
        public static void LocalizeAll(bool force = false)
        {
            Localize.LocalizeEnabled(force);
            OnLocalizeEvent?.Invoke();
        }
    }
}
