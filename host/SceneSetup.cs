// The scenes' root objects, as the Unity player would load them: only the game's own components that
// each scene's code starts from or finds, and the children that code looks up. No layout, no art.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        /// <summary>The scenes in build order: the first is the one the player starts with.</summary>
        public static readonly string[] BuildOrder = { "Splash", "GameEnter", "Tavern", "DungeonScene" };

        public static void Build(string scene)
        {
            switch (scene)
            {
                case "Splash": Splash(); break;
                case "GameEnter": GameEnter(); break;
                case "Tavern": Tavern(); break;
                case "DungeonScene": DungeonScene(); break;
                default: Debug.LogWarning("Host: no root objects for scene " + scene); break;
            }
        }

        /// <summary>Makes a GameObject under parent with the given components, in order.</summary>
        public static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var type in components) go.AddComponent(type);
            if (go.GetComponent<Selectable>() is Selectable s) s.targetGraphic = go.GetComponent<Graphic>();   // as the editor saves it
            return go;
        }

        static void Splash()
        {
            var splash = Make("SplashScreen", null, typeof(RawImage), typeof(AudioSource));
            Make("SplashText", splash.transform, typeof(Text), typeof(Outline));
            splash.AddComponent<SplashScreenLoader>();
            Make("AnalyticController", null, typeof(AnalyticController));
            ErrorReporter();
        }

        /// <summary>
        /// The error reporter, kept for the whole game: it reports errors and exceptions, to a server and a mail server
        /// only where the environment names them (ERROR_REPORT_URL, ERROR_REPORT_SMTP_HOST and ERROR_REPORT_SMTP_PORT).
        /// </summary>
        static void ErrorReporter()
        {
            var reporter = Make("ErrorReporter", null).AddComponent<ErrorReporter.ErrorReporter>();
            foreach (var type in new[] { LogType.Error, LogType.Exception, LogType.Assert })
                reporter.EnabledLogTypes[Array.IndexOf(Enum.GetValues(typeof(LogType)), type)] = true;
            reporter.ServerURL = Environment.GetEnvironmentVariable("ERROR_REPORT_URL");
            reporter.EnableSendToServer = !string.IsNullOrEmpty(reporter.ServerURL);
            reporter.EmailSMTPClient = Environment.GetEnvironmentVariable("ERROR_REPORT_SMTP_HOST");
            reporter.EnableSendEmail = int.TryParse(Environment.GetEnvironmentVariable("ERROR_REPORT_SMTP_PORT"), out reporter.EmailPort);
            reporter.FromEmailAddress = reporter.ToEmailAddress = "errors@localhost";
            reporter.EmailSubject = "Error in {an} {version}";
            reporter.EmailBody = "{log} ({type})\n{stack}";
        }

        static void GameEnter()
        {
            var transition = Make("SceneTransition", null, typeof(CanvasGroup));
            Make("ProgressBar", transition.transform, typeof(Image));
            Make("ProgressText", transition.transform, typeof(Text));
            transition.AddComponent<SceneTransitionManager>();
        }

        static readonly Type[] Img = { typeof(Image) }, Btn = { typeof(Image), typeof(Button) }, Txt = { typeof(Text) };

        /// <summary>One child of parent per name, each with the given components.</summary>
        static void Kids(Transform parent, Type[] components, params string[] names)
        {
            foreach (var name in names) Make(name, parent, components);
        }

        // The tavern, in the order its Awakes need: the SaveManager first (its Awake makes the SoundManager that Player
        // and the action bar reach, and loads options and achievements), then the persistent singletons the boot reaches
        // through FindObjectOfType (action bar, screens, input blocker, toggle controller, developer object), the objects
        // found by name (FireSource, Main Camera, UserInterfaceCamera with its views, SpectateCamera), the world map,
        // the hero chips, the title menu and the loader; TavernController's Start switches the last two on.
        static void Tavern()
        {
            Make("SaveManager", null, typeof(SaveManager));
            ActionBar();
            Make("FireSource", null, typeof(AudioSource));
            Make("CursorHandler", null, typeof(CursorHandler));
            var camera = Make("Main Camera", null, typeof(Camera));
            var ui = Make("UserInterfaceCamera", null, typeof(Camera), typeof(DoNotDestroyObject)).transform;
            OptionsScreen(ui);
            PauseMenu(ui);
            DungeonEventScreen();
            Monstropedia();
            var developer = Make("DeveloperObject", null);
            developer.AddComponent<DeveloperScript>().fpsCounter = Make("FPSCounter", developer.transform, typeof(Text), typeof(FPSCount)).GetComponent<FPSCount>();
            Make("SpectateCamera", developer.transform, typeof(Camera), typeof(SpectateCameraController));   // kept with it
            Make("ToggleController", null, typeof(ToggleController));
            Make("InputBlocker", null, typeof(Image), typeof(InputBlocker));
            Inventory(ui);
            SkillBook();
            SharedStash();
            CharacterInformation();
            // the map table before the world map: its controller's Start switches on the loader, which loads the saved game
            // that the map's Start then shows; the table's tavern object answers a click (the tutorial's map step) first
            var table = Make("WorldMapTable", null, typeof(BoxCollider), typeof(HighlightScriptTavern), typeof(TavernController));
            var map = Make("WorldMap", null, typeof(Canvas), typeof(Animation), typeof(WorldMap)).transform;
            WorldMapEntry(map);
            var trader = Make("TraderModel", null);   // the world map's Awake finds it and shows it once level 1 is done

            var characters = TavernCharacters(trader);
            var menu = TavernMainMenu(characters);
            var loading = TavernLoading(menu);
            var controller = table.GetComponent<TavernController>();
            controller.tavernLoading = loading;
            controller.tavernMainMenu = menu;
            TavernScreenJobs(ui, trader);
            Hub(camera, map, ui);
            BookParts();
            Credits();   // host/LeaveScene.cs
            HeroObjects();   // host/HeroScene.cs
            TavernColliders();
        }

        // The loader: its bar (an Image and the marker it moves), the lightning images and panels it flashes, the audio
        // object it switches on, and the menu it hands over to.
        static GameObject TavernLoading(GameObject menu)
        {
            var go = Make("TavernLoading", null, typeof(CanvasGroup));
            go.SetActive(false);
            var t = go.transform;
            var audio = Make("AudioSystem", t, typeof(AudioSource));
            audio.SetActive(false);
            var tl = go.AddComponent<TavernLoading>();
            tl.mainMenu = menu;
            tl.audioSystem = audio;
            tl.lighting1 = Make("Lighting1", t, Img).GetComponent<Image>();
            tl.lighting2 = Make("Lighting2", t, Img).GetComponent<Image>();
            tl.panel1 = Make("Panel1", t, Img).GetComponent<Image>();
            tl.panel2 = Make("Panel2", t, Img).GetComponent<Image>();
            tl.slider1 = Make("Slider", t, Img).GetComponent<Image>();
            tl.slider2 = Make("SliderMarker", t, typeof(RectTransform)).GetComponent<RectTransform>();
            return go;
        }

        // The title menu: the children its Awake looks up by name, an Animator below it, its three buttons, the three
        // links the scene joins to its link handlers, and its Achievements button with the window it opens.
        static GameObject TavernMainMenu(TavernCharacters characters)
        {
            var go = Make("TavernMainMenu", null, typeof(Canvas), typeof(CanvasGroup));
            go.SetActive(false);
            Clips(go, "TitleScreen1");
            var t = go.transform;
            Make("Castle", t, typeof(RectTransform));
            Kids(t, Img, "TopLine", "BottomLine");
            Make("Logo", t, typeof(Animator));
            Kids(t, Txt, "Version");
            var menu = go.AddComponent<TavernMainMenu>();
            menu.characters = characters;
            menu.playButton = Make("PlayButton", t, Btn).GetComponent<Button>();
            menu.optionBtn = Make("OptionsButton", t, Btn).GetComponent<Button>();
            menu.exitBtn = Make("ExitButton", t, Btn).GetComponent<Button>();
            Make("FacebookButton", t, Btn).GetComponent<Button>().onClick.AddListener(menu.FacebookLink);
            Make("TwitterButton", t, Btn).GetComponent<Button>().onClick.AddListener(menu.TwitterLink);
            Make("GoogleButton", t, Btn).GetComponent<Button>().onClick.AddListener(menu.GoogleLink);
            Make("AchievementsButton", t, Btn).GetComponent<Button>().onClick.AddListener(menu.achievementsButton);
            menu.achievements = AchievementsWindow();   // host/BarScene.cs
            return go;
        }

        // The seven hero chips, each named after its hero, holding a model (named after the hero) and a banner; the spotlight.
        static TavernCharacters TavernCharacters(GameObject trader)
        {
            var root = Make("TavernCharacters", null);
            var names = new[] { "Mage", "Archer", "Paladin", "Warlock", "Rogue", "Warrior", "Summoner" };
            var chips = new GameObject[names.Length];
            var home = new Vector3[names.Length];
            var front = new Vector3[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                home[i] = new Vector3(i, 0, 0);
                front[i] = new Vector3(i, 0, -1);
                chips[i] = Make(names[i], root.transform);
                chips[i].transform.position = home[i];
                var stand = Make("Stand", chips[i].transform).transform;
                Make(names[i], stand);
                Make("banner", stand).SetActive(false);
            }
            var spotlight = Make("CharacterSpotlight", root.transform, typeof(Light));
            spotlight.SetActive(false);
            var tc = root.AddComponent<TavernCharacters>();
            tc.chip = chips;
            tc.initialPosition = home;
            tc.selectedPosition = front;
            tc.characterSpotlight = spotlight;
            tc.trader = trader;
            return tc;
        }

        /// <summary>An Animation holding an (empty) clip for each name.</summary>
        static Animation Clips(GameObject go, params string[] names)
        {
            var anim = go.AddComponent<Animation>();
            foreach (var name in names) anim.AddClip(new AnimationClip { name = name }, name);
            return anim;
        }

        // The settings screen (a view of UserInterfaceCamera): the controls its Awake finds by name.
        static void OptionsScreen(Transform ui)
        {
            var go = Make("OptionsScreen", ui, typeof(OptionsScreenView), typeof(Canvas));
            var t = go.transform;
            foreach (var name in new[] { "RunInBackgroundToggle", "VsyncToggle", "AnisotropicFilteringToggle", "AmbientOcclusionToggle", "TonemappingToggle", "FullscreenBackgroundToggle", "TiltshiftToggle" })
            {
                var toggle = Make(name, t, typeof(Image), typeof(ToogleWithSlide)).GetComponent<ToogleWithSlide>();
                toggle.obj = Make("Slide", toggle.transform, typeof(RectTransform)).GetComponent<RectTransform>();
                toggle.OnPosition = 20; toggle.OffPosition = -20;
            }
            Kids(t, new[] { typeof(Slider) }, "Master volume slider", "Sound volume slider", "Ambient volume slider", "Music volume slider");
            foreach (var name in new[] { "MonitorSelectableButton", "ResolutionSelectableButton", "TargetFrameSelectableButton", "QualitySelectableButton", "AnialiasingSelectableButton", "ShadowsButton" })
            {
                var sb = Make(name, t, typeof(SelectableButton)).transform;
                Kids(sb, Btn, "Previous", "Next");
                Kids(sb, Txt, "Value");
            }
            Kids(t, Btn, "OKButton", "CancelButton", "DefaultButton", "Exit");
            Kids(t, Txt, "General Header", "Sound Header", "Graphics Header", "RunInBackground header");
            Kids(t, new[] { typeof(Scrollbar) }, "Scrollbar");
            Make("Base", t);
        }

        // The pause menu (a view of UserInterfaceCamera): its five buttons by name and the Background it scales.
        static void PauseMenu(Transform ui)
        {
            var t = Make("PauseMenu", ui, typeof(global::PauseMenu), typeof(Canvas)).transform;
            Make("Background", t);
            Kids(t, Btn, "Options", "ExitButton", "ExitToMap", "Resume", "Monstropedia");
        }

        // The dungeon event screen: its Buff texts and the panel (child 1) whose scale it keeps.
        static void DungeonEventScreen()
        {
            var t = Make("DungeonEventScreen", null, typeof(Canvas)).transform;
            Make("Title", t, Txt);
            Make("Panel", t);
            Kids(t, Txt, "Buff1", "Buff2", "Buff3");
            t.gameObject.AddComponent<global::DungeonEventScreen>();
        }

        // The hero's bar: five canvases (the side one first), the bars and buttons it finds by name, seven skill and two
        // potion buttons with their images; its End Turn button calls the bar's EndTurn.
        static void ActionBar()
        {
            var bar = Make("ActionBar", null, typeof(Canvas)).transform;
            var side = Make("SideButtons", bar, typeof(Canvas)).transform;
            Kids(side, Btn, "CharacterInfo", "DungeonMap", "Achivements", "Pause", "Options");
            SideButtonCalls(side);   // host/BarScene.cs
            var main = Make("Bar", bar, typeof(Canvas)).transform;
            Kids(main, Img, "HPValue", "MPValue", "AvatarImage", "ExpBar", "LevelUp", "GreenCircle", "OrangeCircle");
            main.Find("LevelUp").gameObject.AddComponent<Animator>();   // LevelUpAction plays its free-point animation
            Kids(main, Txt, "LevelText");
            Kids(main, Btn, "OpenInventory", "EndTurn", "SandClock");
            Kids(Make("Array", main).transform, Img, "Line1", "Line2", "Line3", "Line4");
            var skills = Make("Skills", bar, typeof(Canvas)).transform;
            foreach (var name in new[] { "SkillButton1", "SkillButton2", "SkillButton3", "SkillButton4", "SkillButton5", "SkillButton6", "SkillButton7", "PotionButton1", "PotionButton2" })
                Kids(Make(name, skills, typeof(Image)).transform, Img, "SkillImage", "SkillImageCover", "SkillImageCoverBase", "SkillImageCoverTop");
            var effects = Make("Effects", bar, typeof(Canvas)).transform;
            Make("AdditionalEffects", effects);
            Kids(effects, Img, "BuffSlot1", "BuffSlot2", "BuffSlot3", "BuffSlot4", "BuffSlot5", "BuffSlot6");
            ActionBarSlots(bar);
            var actionBar = bar.gameObject.AddComponent<global::ActionBar>();
            main.Find("EndTurn").GetComponent<Button>().onClick.AddListener(actionBar.EndTurn);   // as Space ends the turn
        }

        // The bar's effect slots and its badge of further effects, and the seven skill slots and two potion slots: the cover
        // sprite each starts with, and the slots' places 100 units apart, the potion slots after the skill slots (a skill dropped from the book goes to the nearest slot within 1.3 spacings).
        static void ActionBarSlots(Transform bar)
        {
            var more = bar.Find("Effects/AdditionalEffects");   // the "+n" badge: its icon and count
            Make("Icon", more, Img);
            Make("Count", more, Txt);
            for (int i = 1; i <= 6; i++)   // each effect slot: its turn counter (an image and a text), and its frame
            {
                var slot = bar.Find("Effects/BuffSlot" + i);
                Make("CounterBase", slot, Img);
                Make("Counter", slot, Txt);
                Make("BuffMask" + i, slot.parent, Img);
            }
            var skills = bar.Find("Skills");
            var cover = Resources.Load<Sprite>("Sprites/ActionBar/Card hover");
            for (int i = 1; i <= 7; i++)
            {
                var slot = skills.Find("SkillButton" + i);
                slot.GetComponent<Image>().sprite = cover;
                slot.localPosition = new Vector3(100 * (i - 1), 0, 0);
            }
            for (int i = 1; i <= 2; i++)
            {
                var slot = skills.Find("PotionButton" + i);
                slot.GetComponent<Image>().sprite = cover;
                slot.localPosition = new Vector3(100 * (6 + i), 0, 0);
            }
        }

        static readonly Type[] Masked = { typeof(Image), typeof(Mask) }, MaskedBtn = { typeof(Image), typeof(Button), typeof(Mask) };

        /// <summary>Children named prefix0, prefix1, ... each with the given components; returns them.</summary>
        static Transform[] Row(Transform parent, string prefix, int count, params Type[] components)
        {
            var row = new Transform[count];
            for (int i = 0; i < count; i++) row[i] = Make(prefix + i, parent, components).transform;
            return row;
        }

        // The monster book: the panel (child 0) with the parts its Awake finds by name, laid out by index as its
        // helper classes read them (10 tilesets, 9 monster frames, 3 pages, 3 skills, 2 monster types).
        static void Monstropedia()
        {
            var t = Make("Monstropedia", null, typeof(Canvas)).transform;
            var panel = Make("Panel", t).transform;
            foreach (var icon in Row(Make("TilesetsFrontPart", panel).transform, "Tileset", WorldDesignManager.TILESET_COUNT, Masked))
                Make("Icon", icon, Masked);
            Row(Make("TilesetsBackPart", panel).transform, "Tileset", WorldDesignManager.TILESET_COUNT, MaskedBtn);
            var left = Make("LeftPanel", panel).transform;
            foreach (var frame in Row(Make("Monsters", left).transform, "Frame", WorldDesignManager.MAX_MONSTER_TYPE_COUNT_ON_ROOM, typeof(Image), typeof(Button), typeof(EventTrigger)))
            {
                var back = Make("Background", frame, Img).transform;
                Kids(back, Img, "Selected", "Portrait", "Border");
                Kids(Make("Ribbon", back).transform, Img, "Normal", "Lieutenant");
                Kids(back, Img, "Glow");
            }
            var paging = Make("Paging", left).transform;
            foreach (var name in new[] { "Back", "Next" }) Make("Label", Make(name, paging, typeof(Image), typeof(SqueezeButton)).transform, Txt);
            Row(Make("Pages", paging).transform, "Page", 3, Masked);
            var right = Make("RightPanel", panel).transform;
            Make("MonsterName", right, Txt);
            Make("MonsterImage", right, Img);
            foreach (var name in new[] { "Health", "Damage", "Defense", "Crit", "Dodge", "Moves" })
                Kids(Make(name, right).transform, Txt, "Icon", "Label", "Value");
            foreach (var name in new[] { "FireResist", "AirResist", "WaterResist", "EarthResist", "VoidResist" })
                Kids(Make(name, right).transform, Txt, "Icon", "Value");
            Kids(right, Img, "BarGold", "BarSilver", "BarBronze");
            Kids(right, Txt, "BuffText");
            Make("GameInfo", right);
            Make("Illustration", right);
            Row(Make("MonsterTypeBackPart", panel).transform, "Type", 2, MaskedBtn);
            foreach (var type in Row(Make("MonsterTypeFrontPart", panel).transform, "Type", 2, Masked))
                Make("Icon", type, Masked);
            var skills = Make("SkillPosition", panel).transform;
            foreach (var skill in Row(Make("Skills", skills).transform, "Skill", 3))
                Make("Icon", skill, typeof(Image), typeof(EventTrigger));
            Kids(skills, Btn, "Back", "Next");
            foreach (var name in new[] { "Back", "Next" }) skills.Find(name).gameObject.SetActive(false);   // shown for a monster of more than three skills
            Kids(panel, Btn, "Close", "OpenMonstropediaDevToolButton");
            t.gameObject.AddComponent<global::Monstropedia>();
        }

        // The hero screen, a view of the kept UserInterfaceCamera (one window for the Tavern and the dungeons): the window
        // (child 0) with the cells, slots, stat texts and buttons its Awake wires by name, a doll per hero under PlayerImage
        // holding the item images PlayerView finds by name, and its item outlines' colours by quality (1 common .. 5 legendary).
        static void Inventory(Transform ui)
        {
            var t = Make("Inventory", ui, typeof(Canvas)).transform;
            var window = Make("Window", t).transform;
            Row(Make("Grid", window).transform, "Cell", 24, Img);
            var slots = Make("EquipableSlots", window).transform;
            // a lock icon per slot: UpdateInventory shows one for each; equipping checks the slot's group by name
            foreach (var name in new[] { "Helmet", "Armor", "MainHand", "Ring1", "Gem", "Amulet", "OffHand", "Ring2" })
            {
                var group = Make(name, slots).transform;
                Row(group, "Slot", 1, Img);
                Make("Lock icon", group, Img);
            }
            Make("Bookmark", window);
            var tabs = Make("InventoryTabs", window).transform;
            Kids(tabs, new[] { typeof(Image), typeof(Toggle), typeof(MyToggleButton) }, "ItemTab", "GemTab");
            var dolls = Make("PlayerImage", window).transform;
            foreach (var hero in new[] { "Mage", "Archer", "Paladin", "Warlock", "Rogue", "Warrior", "Summoner" })
                Kids(Make(hero, dolls).transform, Img, "BodyOutline", "HeadOutline", "MainHandOutline", "OffHandOutline", "BodyItem", "HeadItem",
                    "MainHandItem", "OffHandItem", "ShieldItemOutline", "ShieldItem", "BowItemOutline", "BowItem", "HairItem", "HairOutline", "StaffItem", "StaffItemOutline");
            foreach (var stat in new[] { "Fire", "Air", "Water", "Earth", "Void", "Armor", "Damage", "Critical", "Dodge", "Strenght", "Intelect", "Agility", "Endurance", "Luck" })
            {
                Make(stat + "TextTooltip", window);
                Make(stat + "Text", window, Txt);
            }
            Kids(window, Txt, "Level Text", "Exp Text", "HP Text", "MP Text", "CoinText", "statCount");
            Kids(window, Img, "ExpBarImage", "HPProgressBar", "MPProgressBar", "Melee", "Ranged", "Magical");
            Kids(window, Btn, "ExitButton", "SortingButton");
            Make("StatTab", window);
            Kids(Make("VirtualItemTab", window).transform, Txt, "Count");
            foreach (var stat in new[] { "Strength", "Intelect", "Agility", "Endurance", "Luck" })
                Kids(Make("Buttons", window).transform, Btn, stat + "Up", stat + "Down");
            t.gameObject.AddComponent<global::Inventory>().qualityColors = new[] { Color.white, Color.green, new Color(0.2f, 0.4f, 1f), new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.5f, 0f) };
        }

        static readonly Type[] Toggle = { typeof(Image), typeof(Toggle), typeof(MyToggleButton) };
        static readonly string[] Ribbons = { "Mage ribbon", "Archer ribbon", "Paladin ribbon", "Warlock ribbon", "Rogue ribbon", "Warrior ribbon", "Summoner ribbon" };

        /// <summary>A SqueezeButton with the Text label it recolours.</summary>
        static GameObject Squeeze(string name, Transform parent)
        {
            var go = Make(name, parent, typeof(Image), typeof(SqueezeButton));
            Make("Label", go.transform, Txt);
            return go;
        }

        /// <summary>A skill's six rows of figures (a SkillDescription each: a Title, whose text is its term, and a Value).</summary>
        static void SkillRows(Transform rows)
        {
            foreach (var row in new[] { "Damage", "Cost", "Cooldown", "Duration", "Radius", "Range" })
            {
                var r = Make(row, rows).transform;
                Make("Title", r, Txt).GetComponent<Text>().text = row;
                Make("Value", r, Txt);
            }
        }

        // The skill book: the window (child 0) holding the Title, the SkillInfo parts, six list items (an unlearned part
        // with its name, a learned part with its images and texts), the pages, the tabs by element and the hero ribbons.
        static void SkillBook()
        {
            var t = Make("SkillBook", null, typeof(Canvas)).transform;
            var book = Make("SkillBookImage", t).transform;
            Make("Title", book, Txt);
            var info = Make("SkillInfo", book).transform;
            Kids(info, Img, "SmallGemImage", "BigGemImage", "Selected SKill Image", "Selected Skill Exp Bar", "Melee", "Ranged", "Magical");
            Kids(info, Txt, "UnactiveSkillName", "Skill Description", "Selected Skill Exp Text", "Skill Name", "SmallGemCount", "BigGemCount",
                "Scroll of GoldCount", "SmallGemCountText", "BigGemCountText", "Selected Skill Level Text");
            Kids(info, new Type[0], "Small Gem Frame", "Gem Frame", "Scroll of Gold", "Left Gem Decor", "Right Gem Decor", "ActivePart", "UnActivePart");
            Squeeze("UpgradeButton", info.Find("ActivePart"));   // shown with a learned skill, which refreshes it
            Make("UpgradeSkillTooltip", info, Img);
            Make("RequirementsIcons", info);
            SkillRows(Make("Skill Info", info, typeof(VerticalLayoutGroup)).transform);
            var list = Make("ListOfSkills", book).transform;
            foreach (var item in Row(Make("Skills", list).transform, "Skill", 6, Toggle))
            {
                Make("Name", Make("UnActive", item).transform, Txt);
                var active = Make("Active", item).transform;
                Kids(active, Img, "SkillImage", "PossibleUpgradeImage", "LockImage", "SkillExpProgressBar");
                Kids(active, Txt, "SkillLevelText", "SkillName");
            }
            foreach (var page in Row(Make("Pages", list).transform, "Page", 3, Img)) Make("Number", page, Txt);
            Squeeze("NextButton", list);
            Squeeze("BackButton", list);
            Make("Exit", book, Btn);
            Kids(book, Toggle, "Physical Tab", "Air Tab", "Nature Tab", "Fire Tab", "Void Tab", "Water Tab");
            Kids(book, Toggle, Ribbons);
            t.gameObject.AddComponent<global::SkillBook>();
        }

        // The shared stash: the window (child 1) with the hero's 24 cells, the 24 stash slots (each holding its cell),
        // the money text, the hero ribbons, six tabs (each with its lock/coin icon), the purchase panel and buttons.
        static void SharedStash()
        {
            var t = Make("SharedStash", null, typeof(Canvas)).transform;
            Make("Background", t);
            var window = Make("Window", t).transform;
            Row(Make("PlayersGrid", window).transform, "Cell", 24, Img);
            foreach (var slot in Row(Make("StashGrid", window).transform, "Slot", 24)) Make("Cell", slot, Img);
            Make("Value", Make("Money", window).transform, Txt);
            Kids(Make("SharedStashRibbonGroup", window).transform, Toggle, Ribbons);
            var tabs = Make("Tab group", window).transform;
            foreach (var name in new[] { "Tab1", "Tab2", "Tab3", "Tab4", "Tab5", "Tab6" }) Make("Icon", Make(name, tabs, Toggle).transform, Img);
            var buy = Make("Purchaseable", window, typeof(Canvas)).transform;
            Make("CoinText", buy, Txt);
            Squeeze("PurchaseButton", buy);
            Kids(window, Btn, "Exit", "InventorySortingButton", "StashSortingButton");
            t.gameObject.AddComponent<global::SharedStash>();
        }

        // The hero card shown in the tavern: its panel (child 0) with the parts its Awake binds by name.
        static void CharacterInformation()
        {
            var t = Make("CharacterInformation", null, typeof(Canvas)).transform;
            var panel = Make("Background", t, Img).transform;
            var edit = Make("CharacterInformationEditUIButton", panel, typeof(Image), typeof(EventTrigger)).transform;
            Make("CharacterInformationUIEditButtonImage", edit, Img);
            Kids(panel, new[] { typeof(Image), typeof(EventTrigger) }, "CharacterInformationCheckmarkUIButton", "DetectOutOfButtonClick");
            Kids(panel, Txt, "CharacterName", "AboutCharacter", "CharacterInformationUILevelText");
            Make("InputField", Make("InputAndNameBase", panel, typeof(Canvas)).transform, typeof(Text), typeof(InputField));
            Kids(panel, Img, "CharacterInformationUIAvatar", "CharacterInformationUIXPCircle");
            t.gameObject.AddComponent<CharacterInformationUIController>();
        }
    }
}
