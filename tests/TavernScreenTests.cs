using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tavern's trade, repair, legacy forge and shared stash screens, each opened by clicking its tavern object
/// in a new game's tavern (the hero past the tutorial) and driven through its cells and buttons.</summary>
public class TavernScreenTests : GameTest
{
    static void Open(string tavernObject) => Click(GameObject.Find(tavernObject));

    static Transform Part(string screen, string path) => GameObject.Find(screen).transform.Find(path);

    static EventTrigger Cell(string screen, string path) => Part(screen, path).GetComponent<EventTrigger>();

    void NoErrors() => Assert.True(errors.Count == 0, string.Join("\n", errors.Distinct().Take(3)));

    static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    static string Text(string screen, string path) => Part(screen, path).GetComponent<Text>().text;

    static void Press(Transform button)
    {
        Assert.True(button.GetComponent<Button>().interactable, button.name);
        button.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>Two left clicks (or presses) on a cell within the double click time, then the time passes.</summary>
    void DoubleClick(EventTrigger cell, bool onDown = false)
    {
        Input.ClickMouse(0);
        for (int i = 0; i < 2; i++)
            if (onDown) cell.OnPointerDown(Pointer()); else cell.OnPointerClick(Pointer());
        Run(0.5f);
    }

    [Fact]
    public void TradeSellsFromGeneratedStockBuysBackAndSaves()
    {
        EnterTavern(5000);
        Open("TraderTutorial");   // the trader is there once level 1 is done
        Assert.Equal(ActiveScreenType.Trade, Global.activeScreen);
        var shop = TradeScreen.inst;
        var bag = Global.player.inventory[0];
        // The stock is generated: each tab has items, the weapon tab its sealed weapons first.
        Assert.True(Enumerable.Range(0, 5).All(tab => shop.savedItems[tab, 0] != null));
        var sealedItem = Assert.IsType<SealedItem>(shop.savedItems[0, 0]);

        // Buying takes the price and puts the item in the bag; a right click there unseals it into a real item.
        DoubleClick(Cell("TradeScreen", "Window/TradeGrid/Cell0"));
        Assert.Equal(5000 - sealedItem.itemValue, Global.player.goldValue);
        int slot = Array.FindIndex(bag.items, b => b.item == sealedItem);
        Input.ClickMouse(1);
        Cell("TradeScreen", "Window/PlayersGrid/Cell" + slot).OnPointerClick(Pointer());
        Run(0.1f);
        var weapon = Assert.IsType<Weapon>(bag.items[slot].item);
        Assert.Equal(sealedItem.quality, weapon.qualitylevel);

        // Selling gives half the value, and the item goes to the shop's weapon tab.
        int gold = Global.player.goldValue;
        DoubleClick(Cell("TradeScreen", "Window/PlayersGrid/Cell" + slot));
        Assert.Null(bag.items[slot].item);
        Assert.Equal(gold + Mathf.RoundToInt(weapon.itemValue * 0.5f), Global.player.goldValue);
        Assert.Contains(Enumerable.Range(0, 24), i => shop.savedItems[0, i] is Weapon w && w.itemName == weapon.itemName);

        // A refresh costs 300, the next 350.
        gold = Global.player.goldValue;
        Press(Part("TradeScreen", "Window/RefreshButton"));
        Press(Part("TradeScreen", "Window/RefreshButton"));
        Assert.Equal(gold - 650, Global.player.goldValue);
        Assert.Equal("400", Text("TradeScreen", "Window/RefreshCoinText"));

        // Without the gold for it nothing is bought.
        SaveManager.inst.initialSave.goldValue = 10;
        var stock = shop.savedItems[0, 0];
        DoubleClick(Cell("TradeScreen", "Window/TradeGrid/Cell0"));
        Assert.Equal(10, Global.player.goldValue);
        Assert.Same(stock, shop.savedItems[0, 0]);

        Press(Part("TradeScreen", "Window/ExitBtn"));
        Run(0.5f);
        Assert.Equal(10, SaveManager.inst.currentSave.goldValue);   // saved
        NoErrors();
    }

    [Fact]
    public void SellingOnAnotherShopTabShowsTheItemsTab()
    {
        EnterTavern(0);
        Object.FindObjectOfType<TavernCharacters>().trader.SetActive(true);
        int slot = WornWeapon(ItemType.sword, 100, 100);
        Open("TraderTutorial");
        Cell("TradeScreen", "Window/Trade Tabs/ArmorTab").OnPointerDown(Pointer());
        Assert.Equal(1, TradeScreen.inst.selectedTabIndex);
        DoubleClick(Cell("TradeScreen", "Window/PlayersGrid/Cell" + slot));
        Assert.Equal(50, Global.player.goldValue);
        Assert.Equal(new[] { true, false, false }, new[] { "WeaponTab", "ArmorTab", "ConsumableTab" }.Select(t => Part("TradeScreen", "Window/Trade Tabs/" + t).GetComponent<Toggle>().isOn));
        Assert.Equal(0, TradeScreen.inst.selectedTabIndex);
        NoErrors();
    }

    /// <summary>A weapon put in the first empty bag slot, worth value gold, worn down to current of 100 points.</summary>
    static int WornWeapon(ItemType type, int value, int current)
    {
        var weapon = Global.itemGenerator.GenerateWeapon(type, ItemMaterialType.Iron, 1, 1);
        weapon.itemValue = value;
        weapon.durability.initial = 100;
        weapon.durability.current = current;
        int slot = Array.FindIndex(Global.player.inventory[0].items, b => b.item == null);
        Global.player.AddItemToInventory(weapon, false, false);
        return slot;
    }

    static int Durability(int slot) => ((EquipableItem)Global.player.inventory[0].items[slot].item).durability.current;

    [Fact]
    public void RepairCostsByWearAtLeastOneAndGoesPointByPointWhenGoldIsShort()
    {
        EnterTavern(50);
        int sword = WornWeapon(ItemType.sword, 800, 30), dagger = WornWeapon(ItemType.dagger, 10, 99);
        Open("Anvil");
        Assert.Equal(ActiveScreenType.RepairScreen, Global.activeScreen);
        // round(800 x 0.25 x 70 / 100) = 140, and round(10 x 0.25 x 1 / 100) = 0 is charged 1: 141, more than the 50 held.
        Assert.Equal("141", Text("RepairScreen", "Window/RepairAllCoins"));
        Assert.False(Part("RepairScreen", "Window/RepairAll").GetComponent<Button>().interactable);

        // One item at a time: the dagger for 1, then the sword point by point at 140 / 70 missing = 2 gold a point.
        Press(Part("RepairScreen", "Window/RepairItem"));
        foreach (var slot in new[] { dagger, sword })
        {
            Input.ClickMouse(0);
            Cell("RepairScreen", "Window/PlayersGrid/Cell" + slot).OnPointerDown(Pointer());
            Run(0.1f);
        }
        Assert.Equal(100, Durability(dagger));
        Assert.Equal(30 + 24, Durability(sword));
        Assert.Equal(1, Global.player.goldValue);

        Press(Part("RepairScreen", "Window/ExitBtn"));
        Run(0.5f);
        Assert.Equal(1, SaveManager.inst.currentSave.goldValue);   // saved

        // With gold enough, Repair All repairs the rest: round(800 x 0.25 x 46 / 100) = 92.
        SaveManager.inst.initialSave.goldValue = 100;
        Open("Anvil");
        Press(Part("RepairScreen", "Window/RepairAll"));
        Assert.Equal(100, Durability(sword));
        Assert.Equal(8, Global.player.goldValue);

        // A drag begun on an empty cell takes nothing out of a slot, so Escape still closes the window.
        var empty = Cell("RepairScreen", "Window/PlayersGrid/Cell" + Array.FindIndex(Global.player.inventory[0].items, c => c.item == null));
        Input.SetMouseButton(0, true);
        empty.OnBeginDrag(Pointer());
        Input.SetMouseButton(0, false);
        empty.OnEndDrag(Pointer());
        Input.PressKey(KeyCode.Escape);
        Run(0.5f);
        Assert.Equal(ActiveScreenType.None, Global.activeScreen);
        NoErrors();
    }

    [Fact]
    public void LegacyForgeTurnsAGemAndGoldIntoALegacyPoint()
    {
        EnterTavern(1000);
        var points = SaveManager.inst.initialSave.legacyStats;
        points.availableLegacyPoints = 3;
        points.usedLegacyPoints = 1;
        Global.player.AddItemToInventory(new LegacyGem(2), false, false);
        int forged = SaveManager.inst.gameAchievements.legacyStatsForged;
        Open("Gemstone");
        Assert.Equal(ActiveScreenType.LegacyForge, Global.activeScreen);
        // With 4 points so far the next costs 4 x 55 + 16 / 2 = 228, the one after 5 x 55 + 25 / 2 = 287: two affordable.
        Assert.Equal("228", Text("LegacyForge", "CostText"));
        Assert.Equal("2", Text("LegacyForge", "UpgradeCount"));

        Press(Part("LegacyForge", "ForgeButton"));
        Run(3f);
        Assert.Equal(1000 - 228, Global.player.goldValue);
        Assert.Equal(1, Global.player.GetLegacyGemCount());
        Assert.Equal(4, points.availableLegacyPoints);
        Assert.Equal(forged + 1, SaveManager.inst.gameAchievements.legacyStatsForged);
        Assert.Equal(1000 - 228, SaveManager.inst.currentSave.goldValue);   // saved
        Assert.Equal("287", Text("LegacyForge", "CostText"));
        NoErrors();
    }

    /// <summary>A left button drag from one cell to another, the mouse mapped through the interface camera.</summary>
    void Drag(string screen, string from, string to)
    {
        var camera = GameObject.Find("UserInterfaceCamera").GetComponent<Camera>();
        var cell = Cell(screen, from);
        Input.SetMousePosition(camera.WorldToScreenPoint(cell.transform.position));
        Input.SetMouseButton(0, true);
        cell.OnBeginDrag(Pointer());
        Input.SetMousePosition(camera.WorldToScreenPoint(Part(screen, to).position));
        cell.OnDrag(Pointer());
        Input.SetMouseButton(0, false);
        cell.OnEndDrag(Pointer());
        Run(0.1f);
    }

    [Fact]
    public void StashTabIsBoughtItemsMoveByDoubleClickAndDragAndComeBackAfterALoad()
    {
        EnterTavern(3000);
        Open("LootItemBottom");
        Assert.Equal(ActiveScreenType.SharedStash, Global.activeScreen);
        var stash = SharedStash.inst;
        Assert.False(stash.tabState[0]);
        Press(Part("SharedStash", "Window/Purchaseable/PurchaseButton"));   // the first tab costs 1000
        Assert.Equal(2000, Global.player.goldValue);
        Assert.True(stash.tabState[0]);

        // The hero's scroll goes to the stash by a double click, comes back by a drag, and goes again by a drag.
        var bag = Global.player.inventory[0];
        Assert.IsType<ScrollOfReturn>(bag.items[0].item);
        DoubleClick(Cell("SharedStash", "Window/PlayersGrid/Cell0"), onDown: true);
        Assert.Null(bag.items[0].item);
        Assert.IsType<ScrollOfReturn>(stash.savedItems[0, 0]);
        Drag("SharedStash", "Window/StashGrid/Slot0/Cell", "Window/PlayersGrid/Cell5");
        Assert.Null(stash.savedItems[0, 0]);
        Assert.IsType<ScrollOfReturn>(bag.items[5].item);
        Drag("SharedStash", "Window/PlayersGrid/Cell5", "Window/StashGrid/Slot3/Cell");
        Assert.Null(bag.items[5].item);
        Assert.IsType<ScrollOfReturn>(stash.savedItems[0, 3]);

        // Exit saves the game; after a load the stash holds the same.
        var saveFile = Path.Combine(dataPath, "Save", "game save.json");
        var saved = File.GetLastWriteTimeUtc(saveFile);
        Press(Part("SharedStash", "Window/Exit"));
        Run(1f, () => File.GetLastWriteTimeUtc(saveFile) != saved);
        System.Threading.Thread.Sleep(300);   // the game writes the file
        NoErrors();
        EngineLoop.Reset();
        EngineLoop.SceneSetup = Host.SceneSetup.Build;
        EnterTavern(0);
        Assert.True(SharedStash.inst.tabState[0]);
        Assert.IsType<ScrollOfReturn>(SharedStash.inst.savedItems[0, 3]);
        NoErrors();
    }
}
