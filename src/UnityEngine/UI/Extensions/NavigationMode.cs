/*
 * Navigation modes for the UI extensions: Auto, which is 0 and so the default, or Manual.
 */
namespace UnityEngine.UI.Extensions {
	public enum NavigationMode {
		    Auto,
			Manual
		}
}
