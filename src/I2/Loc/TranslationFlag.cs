/*
 * Byte flags for auto-translation; All is 255, every bit set, so it covers Normal (1) and Touch
 * (2).
 */
namespace I2.Loc {
	public enum TranslationFlag : byte
	{
		AutoTranslated_Normal = 1,
		AutoTranslated_Touch = 2,
		AutoTranslated_All = 255
	}
}
