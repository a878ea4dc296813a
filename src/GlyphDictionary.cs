/*
 * Names a serializable map from integer keys to glyph records.
 */
using System;

[Serializable]
public class GlyphDictionary : SerializedDictionary<int, TGlyph>
{
}
