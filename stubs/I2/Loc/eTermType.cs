using System;

namespace I2.Loc {
	public enum eTermType
	{
		/// <summary>
		/// Text is 0, so a default term type is Text.
		/// </summary>
		Text,
		Font,
		Texture,
		AudioClip,
		GameObject,
		Sprite,
		Material,
		Object
	}
}
