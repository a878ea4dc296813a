// The tavern's trade, repair, legacy forge and shared stash screens: each screen with the children its Awake finds by
// name, the parts InventoryCell binds in each cell, the tavern objects the hero clicks to open them (a
// HighlightScriptTavern each, answering through a TavernScreens), and the singletons these screens reach (item tooltip,
// drag icon, achievements), each of those made only when the scene has none yet. The tutorial overlay is HubScene.cs's.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        static void TavernScreenJobs(Transform ui, GameObject trader)
        {
            var camera = ui.GetComponent<Camera>();
            camera.orthographic = true;   // the screens' drags map the mouse through it at their own depth
            TradeWindow(camera);
            RepairWindow(camera);
            LegacyForgeWindow(ui);
            StashCellParts(camera);
            ScreenSingletons();
            var screens = UnityEngine.Object.FindObjectOfType<global::TavernScreens>() ?? Make("TavernScreens", null).AddComponent<global::TavernScreens>();
            // Named as the tutorial finds them: the trader's counter under TraderModel, the anvil, the stash chest, the gem.
            Counter("TraderTutorial", trader.transform, ActiveScreenType.Trade, screens);
            Counter("Anvil", null, ActiveScreenType.RepairScreen, screens);
            Counter("LootItemBottom", null, ActiveScreenType.SharedStash, screens);
            Counter("Gemstone", null, ActiveScreenType.LegacyForge, screens);
        }

        static void Counter(string name, Transform parent, ActiveScreenType type, global::TavernScreens screens)
        {
            var h = Make(name, parent).AddComponent<HighlightScriptTavern>();
            h.screens = screens;
            h.screenType = type;
            h.isInteractableScreen = true;
        }

        /// <summary>A bag or stash cell: the images InventoryCell finds by name (the item picture first, as the drag
        /// copies child 0) and its stack counter.</summary>
        static Transform ItemCell(string name, Transform parent)
        {
            var cell = Make(name, parent, Img).transform;
            AddCellParts(cell);
            return cell;
        }

        static void AddCellParts(Transform cell)
        {
            Kids(cell, Img, "Item", "Shadow", "Outline", "counterBackground", "IdentifierMark", "LevelToBig");
            Make("Count", cell, Txt);
        }

        static void Cells(Transform grid, string prefix, int count, float left)
        {
            for (int i = 0; i < count; i++) ItemCell(prefix + i, grid);
            Place(grid, left);
        }

        /// <summary>The drag code tells cells apart by their places: a grid's children one unit apart, six to a row, from
        /// x = left on. The hero ribbons, which take drops too, stand in a column at x = -3.</summary>
        static void Place(Transform grid, float left)
        {
            for (int i = 0; i < grid.childCount; i++) grid.GetChild(i).localPosition = new Vector3(left + i % 6, -(i / 6), 0);
        }

        static void HeroRibbons(Transform window, string groupName)
        {
            var group = Make(groupName, window).transform;
            Kids(group, Toggle, Ribbons);
            for (int i = 0; i < group.childCount; i++) group.GetChild(i).localPosition = new Vector3(-3, -i, 0);
        }

        // The shop: the window (child 0) with the two grids, the hero ribbons (the group named with a trailing space, as
        // TradeScreen looks it up), the five shop tabs in their toggle group, the gold and refresh price texts and the buttons.
        static void TradeWindow(Camera camera)
        {
            var go = Make("TradeScreen", null, typeof(Canvas));
            go.GetComponent<Canvas>().worldCamera = camera;
            var window = Make("Window", go.transform).transform;
            Cells(Make("PlayersGrid", window).transform, "Cell", 24, 0);
            Cells(Make("TradeGrid", window).transform, "Cell", 24, 10);
            HeroRibbons(window, "SharedStashRibbonGroup ");
            var tabs = Make("Trade Tabs", window, typeof(ToggleGroup)).transform;   // one tab on at a time
            Kids(tabs, Toggle, "WeaponTab", "ArmorTab", "GemTab", "ConsumableTab", "JewelryTab");
            foreach (Transform tab in tabs) tab.GetComponent<Toggle>().group = tabs.GetComponent<ToggleGroup>();
            Kids(window, Txt, "CoinText", "RefreshCoinText");
            Kids(window, Btn, "ExitBtn", "RefreshButton", "SortingButton");
            go.AddComponent<global::TradeScreen>();
        }

        static readonly string[] HeroNames = { "Mage", "Archer", "Paladin", "Warlock", "Rogue", "Warrior", "Summoner" };

        // The anvil: the window (child 0) with the hero's texts and bar, the repair buttons and prices, the ribbons, a doll
        // per hero, the bag grid and the eight equipment slots in RepairScreen's order, each holding its cell.
        static void RepairWindow(Camera camera)
        {
            var go = Make("RepairScreen", null, typeof(Canvas));
            go.GetComponent<Canvas>().worldCamera = camera;
            var window = Make("Window", go.transform).transform;
            Kids(window, Txt, "Level Text", "Exp Text", "CoinText", "RepairAllCoins", "RepairItemCoins");
            Make("ExpBarImage", window, Img);
            Squeeze("RepairItem", window);
            Squeeze("RepairAll", window);
            Kids(window, Btn, "ExitBtn", "SortingButton");
            HeroRibbons(window, "SharedStashRibbonGroup");
            var dolls = Make("PlayerImage", window).transform;
            foreach (var hero in HeroNames)
                Kids(Make(hero, dolls).transform, Img, "BodyOutline", "HeadOutline", "MainHandOutline", "OffHandOutline", "BodyItem", "HeadItem",
                    "MainHandItem", "OffHandItem", "ShieldItemOutline", "ShieldItem", "BowItemOutline", "BowItem", "HairItem", "HairOutline", "StaffItem", "StaffItemOutline");
            Cells(Make("PlayersGrid", window).transform, "Cell", 24, 0);
            var slots = Make("EquipableSlots", window).transform;
            foreach (var slot in new[] { "Helmet", "Armor", "MainHand", "RingLeft", "Gem", "Amulet", "OffHand", "RingRight" })
                ItemCell("Cell", Make(slot, slots, Img).transform);
            Place(slots, 10);
            go.AddComponent<global::RepairScreen>();
        }

        // The legacy forge, a view of UserInterfaceCamera found there by name: the parts LegacyForgeUI takes by name, and
        // a button per hero holding its point count and its lock and selection marks.
        static void LegacyForgeWindow(Transform ui)
        {
            var go = Make("LegacyForge", ui, typeof(Canvas));
            var t = go.transform;
            Make("Background", t);
            Kids(t, new[] { typeof(RectTransform) }, "LegacyGemImage", "CointImage", "MiddlePoint");
            Kids(t, Txt, "MoneyText", "itemCounter", "UpgradeCount", "CostText");
            Make("counterBackground", t, Img);
            Make("Exit", t, Btn);
            Squeeze("ForgeButton", t);
            Kids(t, new Type[0], "PossibleForgeCountImage", "BlockPanel", "CFX_ElectricGround", "CFX_ElectricityBall", "CFX_ElectricityBolt (0)", "CFX_ElectricityBolt (1)");
            foreach (var hero in new[] { "Archer", "Mage", "Paladin", "Rogue", "Summoner", "Warlock", "Warrior" })
            {
                var button = Make(hero, t, Toggle).transform;
                Make("Points", button, Txt);
                Kids(button, Img, "Locked", "Selected");
            }
            go.AddComponent<LegacyForgeUI>();
        }

        // The stash (built with the tavern) gets what its drags and cells use: the camera its canvas maps the mouse
        // through, the parts InventoryCell binds in each cell, the places of its cells and ribbons; the hero screen's
        // cells get their parts too, when they have none.
        static void StashCellParts(Camera camera)
        {
            var stash = UnityEngine.Object.FindObjectOfType<global::SharedStash>().transform;
            stash.GetComponent<Canvas>().worldCamera = camera;
            foreach (var grid in new[] { "PlayersGrid", "StashGrid" })
            {
                var cells = stash.FindDeepChildByName(grid);
                foreach (Transform cell in cells)
                    AddCellParts(grid == "StashGrid" ? cell.GetChild(0) : cell);
                Place(cells, grid == "StashGrid" ? 10 : 0);
            }
            var ribbons = stash.FindDeepChildByName("SharedStashRibbonGroup");
            for (int i = 0; i < ribbons.childCount; i++) ribbons.GetChild(i).localPosition = new Vector3(-3, -i, 0);
            // The hero screen, which these screens refresh, binds its bag and equipment cells the same way.
            var window = UnityEngine.Object.FindObjectOfType<global::Inventory>().transform.GetChild(0);
            foreach (Transform cell in window.Find("Grid"))
                if (cell.Find("Item") == null) AddCellParts(cell);
            foreach (Transform group in window.Find("EquipableSlots"))
                foreach (Transform cell in group)
                    if (cell.name != "Lock icon" && cell.Find("Item") == null) AddCellParts(cell);
        }

        static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        static void ScreenSingletons()
        {
            if (None<global::Tooltip>()) Tooltip();
            if (None<DragableObject>()) Make("DragableObject", null, typeof(Image), typeof(Canvas), typeof(DragableObject));
            if (None<GalaxySDK>()) Make("GalaxySDK", null, typeof(GalaxySDK));
            // The cells colour an item's outline by its quality (1 common .. 5 legendary) from the hero screen's colours.
            var inventory = UnityEngine.Object.FindObjectOfType<global::Inventory>();
            if (inventory.qualityColors == null)
                inventory.qualityColors = new[] { Color.white, Color.green, new Color(0.2f, 0.4f, 1f), new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.5f, 0f) };
            if (None<AchievementsController>()) Make("AchievementsController", null, typeof(AchievementsController));
        }

        // The hover panels: 25 panels and parts, 29 texts and 18 images in the slots Tooltip's Awake reads by index. Each
        // panel has a body (child 0; the new skill panel's body holds its frame as child 4) and starts hidden; the item
        // panels' cells (slots 5, 8, 12, 16, 19, 22) have cell parts, the skill panel's row list (2) six rows, the item
        // panels' row lists (7, 10, 14, 21) four rows and the comparers (11, 15) a title, a value and an arrow.
        static void Tooltip()
        {
            var root = Make("Tooltip", null, typeof(Canvas)).transform;
            var trans = new Transform[25];
            for (int i = 0; i < trans.Length; i++)
            {
                trans[i] = Make("Part" + i, root, typeof(RectTransform)).transform;
                if (Array.IndexOf(new[] { 2, 7, 10, 14, 21, 24 }, i) < 0) Make("Body", trans[i], Img);   // not the lists of rows
            }
            for (int i = 0; i < 5; i++) Make("Frame", trans[3].GetChild(0), Img);
            trans[3].GetChild(0).GetChild(4).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Tooltips/1/Skill base");   // a plain skill's frame
            foreach (var i in new[] { 5, 8, 12, 16, 19, 22 }) AddCellParts(trans[i]);
            SkillRows(trans[2]);   // the skill panel's rows, as the skill book's
            foreach (var i in new[] { 7, 10, 14, 21 })   // the item panels' stat rows, the last one for durability
                for (int row = 0; row < 4; row++)
                {
                    var r = Make("Row" + row, trans[i]).transform;
                    Kids(r, Txt, "Title", "Value");
                    Make("Arrow", r, Img);
                }
            foreach (var i in new[] { 11, 15 })
            {
                trans[i].gameObject.AddComponent<GridLayoutGroup>();
                Kids(trans[i], Txt, "Title", "Value");
                Make("ArrowImage", Make("Arrow", trans[i]).transform, Img);
            }
            var texts = new Text[29];
            for (int i = 0; i < texts.Length; i++) texts[i] = Make("Text" + i, root, Txt).GetComponent<Text>();
            var images = new Image[18];
            for (int i = 0; i < images.Length; i++) images[i] = Make("Image" + i, root, Img).GetComponent<Image>();
            var tip = root.gameObject.AddComponent<global::Tooltip>();
            SetField(tip, "trans", trans);
            SetField(tip, "txts", texts);
            SetField(tip, "imgs", images);
            foreach (var i in new[] { 0, 1, 3, 4, 6, 9, 13, 17, 18, 20, 23 }) trans[i].gameObject.SetActive(false);   // shown on hover
            trans[18].gameObject.AddComponent<HideObjectWithDelay>();   // the quest item's panel, shown on pick-up, hides itself
        }
    }
}
