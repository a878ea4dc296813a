/*
 * Node kinds for SimpleJSON numbered 1 to 7: array, class, plain value and four typed values.
 */
using System;
using UnityEngine;
using I2.Loc.SimpleJSON;

namespace I2.Loc.SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}
}
