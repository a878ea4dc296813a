/*
 * Names a serializable map from integer keys to float kerning amounts.
 */
using System;

[Serializable]
public class KerningDictionary : SerializedDictionary<int, float>
{
}
