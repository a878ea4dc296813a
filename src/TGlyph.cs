/*
 * Holds one glyph's rectangle, offsets, advance and kerning table, which is keyed by the preceding
 * character and read through GetKerning.
 */
using System;
using UnityEngine;

[Serializable]
public class TGlyph
{
	public Rect rect;

	public float xOffset;

	public float yOffset;

	public float xAdvance;

	public KerningDictionary kerning;

	public TGlyph(Rect rect, float xOffset, float yOffset, float xAdvance)
	{
		this.rect = rect;
		this.xOffset = xOffset;
		this.yOffset = yOffset;
		this.xAdvance = xAdvance;
	}

	public float GetKerning(int previousChar)
	{
		// Stays 0 when there is no kerning table or when the previous character has no entry.
		float value = 0f;
		if (kerning == null)
		{
			return value;
		}
		kerning.TryGetValue(previousChar, out value);
		return value;
	}
}
