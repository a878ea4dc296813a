/*
 * Gradient scope: Global (0, the default) or Local.
 */
namespace UnityEngine.UI.Extensions
{
	public enum GradientMode
	{
		Global,
		Local
	}
}
