/*
 * Plain data for a translation: term, text, a language code, target language codes and results.
 */
namespace I2.Loc {
	public struct TranslationRequest
	{
		public string Term;
		public string Text;
		public string LanguageCode;
		public string[] TargetLanguagesCode;
		public string[] Results;
	}
}
