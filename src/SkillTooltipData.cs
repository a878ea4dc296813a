/*
 * Keeps raw tooltip text together with property names. GetValue reads the property named at index
 * from a given object, so index must be within propertyNames.
 */
using UnityEngine;

[FullSerializer.fsObject("1")]
public class SkillTooltipData
{
	[FullSerializer.fsProperty("Tooltip raw text")]
	public string text;
	[FullSerializer.fsProperty("PropertyName")]
	public string[] propertyNames;

	public SkillTooltipData(string text, string[] propertyNames)
	{
		this.text = text;
		this.propertyNames = propertyNames;
	}

	public object GetValue(object obj, int index)
	{
		return ExtensionMethods.GetPropertyValue(obj, propertyNames[index]);
	}
}
