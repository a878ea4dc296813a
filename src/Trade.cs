/*
 * Drives the trade screen between the player and the trader. Start tags each slot under the two
 * panels with its side and index. On the first frame the screen is active while the game is
 * unpaused, Update pauses the game and fills the tabs and slots; exit unpauses, so the next
 * opening refills them. Each tab maps to a bag in an inventory: the select methods move the
 * highlight and show the chosen bag's items slot by slot, and UpdateTabs locks tabs that have no
 * bag. All data comes from Global.player and Global.trader.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class Trade : MonoBehaviour {
	public Transform traderObject;
	public Transform playerObject;
	public GameObject slots;
	public Transform slotHighlight;
	public Text playerName;

	public Text traderGoldCount;
	public Text traderRefreshCost;

	public Text playerGoldCount;
	public Text playerGemsCount;

	public RectTransform highlightedTraderTab;
	public RectTransform[] traderTabs;

	public RectTransform highlightedPlayerTab;
	public RectTransform[] playerTabs;
	public int currentTraderTabIndex = 0;
	public int currentPlayerTabIndex = 0;
	public List<RectTransform> traderItems = new List<RectTransform>();
	public List<RectTransform> playerItems = new List<RectTransform>();

	private void Start() {
		int index = 0;
		// Slot indices follow child order, so the nth child shows the nth item of the selected
		// bag.
		foreach (Transform child in traderObject) {
			child.gameObject.GetComponent<DragTradeItem>().isTraderItem = true;
			child.gameObject.GetComponent<DragTradeItem>().itemIndex = index;
			index++;
			traderItems.Add(child.gameObject.GetComponent<RectTransform>());
		}

		index = 0;
		foreach (Transform child in playerObject) {
			child.gameObject.GetComponent<DragTradeItem>().isTraderItem = false;
			child.gameObject.GetComponent<DragTradeItem>().itemIndex = index;
			index++;
			playerItems.Add(child.gameObject.GetComponent<RectTransform>());
		}

		SetTraderItems(currentTraderTabIndex);
		SetPlayerItems(currentPlayerTabIndex);
	}

	void Update() {
		if (this.gameObject.activeInHierarchy) {
			// Pausing here also limits the refresh to once per opening. If another screen has
			// already paused the game, nothing is refreshed.
			if (!Global.gamePaused) {
				Global.gamePaused = true;
				Global.activeScreen = ActiveScreenType.Trade;
				playerName.text = Global.player.name;
				UpdateTabs();
				SetTraderItems(currentTraderTabIndex);
				SetPlayerItems(currentPlayerTabIndex);
			}
		}
	}

	public void exit() {
		Global.gamePaused = false;
		Global.activeScreen = ActiveScreenType.None;
		this.gameObject.SetActive(false);
	}

	public void RefreshTraderItems() {
		// Check player's gold count against the refresh cost
		if (Global.player.goldValue >= Global.trader.refreshCost) {
			Global.player.goldValue -= Global.trader.refreshCost;
			Global.trader.RandomizeTraderItems();
			UpdateTabs();
			SetTraderItems(currentTraderTabIndex);
			SetPlayerItems(currentPlayerTabIndex);
		}
	}

	void UpdateTabs() {
		// Set Trader bags
		for (int i = 0; i < traderTabs.Length; i++) {
			// Tab i is unlocked only when bag i exists; e.g. with 2 trader bags and 4 tabs, tabs 0
			// and 1 show the bag sprite and tabs 2 and 3 show the lock.
			if (i <= Global.trader.inventory.Count - 1) {
				traderTabs[i].gameObject.GetComponent<Button>().interactable = true;
				traderTabs[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/Trade/Bag");
				traderTabs[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().SetNativeSize();
			} else {
				traderTabs[i].gameObject.GetComponent<Button>().interactable = false;
				traderTabs[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/Trade/Lock");
				traderTabs[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().SetNativeSize();
			}
		}

		// Set Player bags
		for (int i = 0; i < playerTabs.Length; i++) {
			if (i <= Global.player.inventory.Length - 1) {
				playerTabs[i].gameObject.GetComponent<Button>().interactable = true;
				playerTabs[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/Trade/Bag");
				playerTabs[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().SetNativeSize();
			} else {
				playerTabs[i].gameObject.GetComponent<Button>().interactable = false;
				playerTabs[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/Trade/Lock");
				playerTabs[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().SetNativeSize();
			}
		}
	}

	public void SetTraderItems(int index) {
		traderGoldCount.text = Global.trader.goldCount.ToString();
		traderRefreshCost.text = Global.trader.refreshCost.ToString();

		for (int i = 0; i < traderItems.Count; i++) {
			// Requires index to name an existing trader bag holding at least as many entries as
			// there are slots.
			traderItems[i].gameObject.GetComponent<DragTradeItem>().item = Global.trader.inventory[index].items[i].item;
			traderItems[i].gameObject.GetComponent<DragTradeItem>().SetItemImage();
		}
	}

	public void SelectTraderTab(int index) {
		currentTraderTabIndex = index;
		// The highlight keeps its x and takes the selected tab's y. The chosen tab hides its own
		// image and colour component, and every other tab gets them switched back on.
		highlightedTraderTab.anchoredPosition = new Vector2(highlightedTraderTab.anchoredPosition.x, traderTabs[index].anchoredPosition.y);
		traderTabs[index].gameObject.GetComponent<Image>().enabled = false;
		traderTabs[index].gameObject.GetComponent<ChangeTabTypeColor>().enable = false;
		for (int i = 0; i < traderTabs.Length; i++) {
			if (index != i) {
				traderTabs[i].gameObject.GetComponent<Image>().enabled = true;
				traderTabs[i].gameObject.GetComponent<ChangeTabTypeColor>().enable = true;
			}
		}
		// Set the item image
		SetTraderItems(index);
	}

	public void SetPlayerItems(int index) {
		playerGoldCount.text = Global.player.goldValue.ToString();
		playerGemsCount.text = Global.player.gemValue.ToString();
		for (int i = 0; i < playerItems.Count; i++) {
			// Same precondition as the trader side: the player bag at index must exist and have an
			// entry for every slot.
			playerItems[i].gameObject.GetComponent<DragTradeItem>().item = Global.player.inventory[index].items[i].item;
			playerItems[i].gameObject.GetComponent<DragTradeItem>().SetItemImage();
		}
	}

	public void SelectPlayerTab(int index) {
		currentPlayerTabIndex = index;
		highlightedPlayerTab.anchoredPosition = new Vector2(highlightedPlayerTab.anchoredPosition.x, playerTabs[index].anchoredPosition.y);
		playerTabs[index].gameObject.GetComponent<Image>().enabled = false;
		playerTabs[index].gameObject.GetComponent<ChangeTabTypeColor>().enable = false;
		for (int i = 0; i < playerTabs.Length; i++) {
			if (index != i) {
				playerTabs[i].gameObject.GetComponent<Image>().enabled = true;
				playerTabs[i].gameObject.GetComponent<ChangeTabTypeColor>().enable = true;
			}
		}
		// Set the item image
		SetPlayerItems(index);
	}
}
