/*
 * Runs the world map screen. Public methods open the trade, inventory, achievements, monstropedia
 * and skills book panels, and Update turns Escape into closing whichever panel Global.activeScreen
 * names. With no panel open, Escape runs Back, which drops the loaded levels and player and
 * returns to the main menu with character selection shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Map : MonoBehaviour
{
	public GameObject mainMenu;
	public GameObject characterSelection;
	public GameObject mapItems;
	public GameObject trade;
	public GameObject inventory;
	public GameObject achievements;
	public GameObject monstropedia;
	public GameObject skillsBook;
	public GameObject dungeonObjective;
	
	private void Update()
	{
		// Escape is ignored while the left mouse button is held, and each branch returns, so one
		// press closes at most one panel.
		if (Input.GetKeyDown(KeyCode.Escape) && !Input.GetKey(KeyCode.Mouse0))
		{
			// Trade screen activation test
			if (Global.activeScreen == ActiveScreenType.Trade)
			{
				trade.GetComponent<Trade>().exit();
				return;
			}
			// Inventory activation test
			if (Global.activeScreen == ActiveScreenType.Inventory)
			{
				global::Inventory.inst.CloseWindow();
				return;
			}
			// Achievement activation test
			if (Global.activeScreen == ActiveScreenType.Achievements)
			{
				achievements.GetComponent<Achievements>().Exit();
				return;
			}
			// Monstropedia activation test
			if (Global.activeScreen == ActiveScreenType.Monstropedia)
			{
				// Monstropedia and SkillsBook screens are not closed by Escape here.
				return;
			}
			else if (Global.activeScreen == ActiveScreenType.SkillsBook)
			{
				return;
			}
			else if (Global.activeScreen == ActiveScreenType.DungeonObjective)
			{
				dungeonObjective.GetComponent<DungeonObjective>().Exit();
				return;
			}
			else if (Global.activeScreen == ActiveScreenType.ItemTooltip)
			{
				// The open tooltip is found by the name Unity gives its instantiated clone.
				GameObject.Find("ItemTooltip(Clone)").GetComponent<ItemTooltip>().CloseTooltip();
				return;
			}
			else if (Global.activeScreen == ActiveScreenType.None)
			{
				Back();
				return;
			}
		}
	}
	
	public void Back()
	{
		// Clearing gameLevels and player discards the loaded game; Loading.Start then no longer
		// sees level data and does not skip to the map.
		Global.gameLevels = null;
		Global.player = null;
		mainMenu.SetActive(true);
		characterSelection.SetActive(true);
		mapItems.SetActive(false);
		gameObject.SetActive(false);
	}
	
	public void Trade()
	{
		trade.SetActive(true);
	}
	
	public void Inventory()
	{
		inventory.SetActive(true);
	}
	
	public void Achievements()
	{
		achievements.SetActive(true);
	}
	
	public void Monstropedia()
	{
		monstropedia.SetActive(true);
	}

	public void SkillsBook()
	{
		skillsBook.SetActive(true);
	}
}
