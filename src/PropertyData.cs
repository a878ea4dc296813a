/*
 * A property name and float value pair, saved through FullSerializer under "Property name" and
 * "Value".
 */
using UnityEngine;

[FullSerializer.fsObject("1")]
public struct PropertyData
{
	[FullSerializer.fsProperty("Property name")]
	public string name;
	[FullSerializer.fsProperty("Value")]
	public float value;

	public PropertyData(string name, float value)
	{
		this.name = name;
		this.value = value;
	}
}
