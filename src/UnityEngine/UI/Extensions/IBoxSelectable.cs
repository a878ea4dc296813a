namespace UnityEngine.UI.Extensions
{
	using UnityEngine;
	/// <summary>
	/// Implement and add to your selectable ui gameobject
	/// </summary>
	public interface IBoxSelectable
	{
		/// <summary>
		/// States whether or not the cell has been selected
		/// </summary>
		bool selected { get; set; }

		/// <summary>
		/// State if the cell is preselected, use or not
		/// </summary>
		bool preSelected { get; set; }
		
		/// <summary>
		/// The transform of the RECT component
		/// </summary>
		Transform transform { get; }
	}
}
