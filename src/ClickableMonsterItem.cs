/*
 * Caches a scene object found by path at start and holds a monster reference assigned from the
 * inspector.
 */
#region Using Directives
using UnityEngine;
using UnityEngine.UI;
#endregion

public class ClickableMonsterItem : MonoBehaviour
{
	private GameObject monstropediaItem;
	public Character monster;
	
    private void Start ()
    {
		monstropediaItem = GameObject.Find("InterfaceScreens/Monstropedia");
    }
	
	// -- called from inspector
	public void MouseClick()
	{
		
	}
}
