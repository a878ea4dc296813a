// The Tavern's hub objects that the title menu's Play and the tavern's own jobs reach: the main camera's effects (and
// the map's camera controller when none is made yet), the world map's regions (MapBase), the TavernUI with its
// MoveToTavern button (joined to the map's MoveToTavern), the tutorial overlay and the objects it points at (where no
// other builder made them), the two message boxes (found by tag), the message board, the exit door, the old options
// window, the hero chips' click handlers and the map table's tavern object.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Host
{
    public static partial class SceneSetup
    {
        static void Hub(GameObject camera, Transform map, Transform ui)
        {
            MainCamera(camera);
            MapBase(map);
            var tavernUI = Make("TavernUI", ui, typeof(Canvas)).transform;   // a view of the kept interface, as the kept map keeps its button
            var moveToTavern = Make("MoveToTavern", Make("WorldMapButtons", tavernUI).transform, typeof(Image), typeof(Button), typeof(MoveToTavernUIController));
            moveToTavern.GetComponent<Button>().onClick.AddListener(() => map.GetComponent<WorldMap>().MoveToTavern(false));
            moveToTavern.SetActive(false);
            Tutorial();
            MessageBoxes();
            var menu = UnityEngine.Object.FindObjectOfType<TavernController>().tavernMainMenu;
            Make("MessageBoard", null, typeof(BoxCollider), typeof(MessageBoardController));
            var exit = new GameObject("ExitDoor");
            exit.SetActive(false);
            exit.AddComponent<BoxCollider>();
            exit.AddComponent<TavernExit>().tavernMenu = menu;
            exit.SetActive(true);
            OldOptions();
            var characters = UnityEngine.Object.FindObjectOfType<TavernCharacters>();
            for (int i = 0; i < characters.chip.Length; i++)
            {
                var chip = characters.chip[i].AddComponent<HighlightScriptTavern>();
                chip.chipIndex = i;
                chip.screenType = ActiveScreenType.Players;   // a hero: the tutorial's first step (choose a hero) takes it
            }
            OpensScreen("WorldMapTable", ActiveScreenType.Map);
        }

        /// <summary>Each clicked tavern object gets a collider, without which OnMouseDown never reaches it.</summary>
        static void TavernColliders()
        {
            foreach (var h in UnityEngine.Object.FindObjectsOfType<HighlightScriptTavern>())
                if (h.GetComponent<Collider>() == null) h.gameObject.AddComponent<BoxCollider>();
        }

        /// <summary>The tavern camera (Camera.main): its image effects, which the map and the options switch, and the
        /// world map's camera controller.</summary>
        static void MainCamera(GameObject cam)
        {
            cam.tag = "MainCamera";
            foreach (var type in new[] { typeof(TiltShift), typeof(BloomOptimized), typeof(ScreenSpaceAmbientOcclusion), typeof(Tonemapping) })
                cam.AddComponent(type);
            if (None<WorldMapCameraController>()) cam.AddComponent<WorldMapCameraController>();
        }

        /// <summary>
        /// The world map's ten regions under "MapBase", as WorldMapLocation reads them: "Roads" (one road into each entrance
        /// but the map's first: "Start" into the second, "fromPrevios" into a region's first; "toNext" out, but in the last), "Dungeons"
        /// (ten entrance buttons, each with two ribbons holding a count text two levels down; the code gives each ribbon
        /// its EventTrigger), "Clouds" (one cloud rect).
        /// </summary>
        public static void MapBase(Transform map)
        {
            var mapBase = Make("MapBase", map).transform;
            for (int k = 0; k < 10; k++)
            {
                var location = Make("Location" + (k + 1), mapBase).transform;
                var roads = Make("Roads", location).transform;
                Make(k == 0 ? "Start" : "fromPrevios", roads, Img);
                for (int e = k == 0 ? 2 : 1; e < 10; e++) Make("Road" + e, roads, Img);
                if (k < 9) Make("toNext", roads, Img);
                var dungeons = Make("Dungeons", location).transform;
                for (int e = 0; e < 10; e++)
                {
                    var ribbons = Make("Ribbons", Make("Dungeon" + (e + 1), dungeons, Btn).transform).transform;
                    foreach (var ribbon in new[] { "Players", "Captured" })
                        Make("Count", Make("Banner", Make(ribbon, ribbons).transform, Img).transform, Txt);
                }
                Make("Cloud", Make("Clouds", location).transform, Img);
            }
        }

        // The tutorial overlay (when no other builder made one): the tooltip parts its Awake binds by name, a canvas seen by
        // the UserInterfaceCamera (set on whichever overlay there is), and the objects its steps point at, where missing.
        static void Tutorial()
        {
            if (None<TutorialUI>())
            {
                var go = Make("TutorialUI", null, typeof(Canvas), typeof(CanvasScaler));
                var tip = Make("Tooltip", go.transform, typeof(RectTransform)).transform;
                Kids(tip, Img, "GameToolTipBorder", "DynamicDividerMask", "Arrow", "Info", "TextureMask");
                Kids(tip, new[] { typeof(Text), typeof(ContentSizeFitter) }, "GameToolTipTitelText", "GameToolTipText");
                Make("TooltipPositionHolder", go.transform);
                go.AddComponent<TutorialUI>();
            }
            UnityEngine.Object.FindObjectOfType<TutorialUI>().GetComponent<Canvas>().worldCamera = GameObject.Find("UserInterfaceCamera").GetComponent<Camera>();
            foreach (var name in new[] { "CharactersTutorial", "WorldMapTable", "TutorialDungeon", "InventoryBag", "SkillsBook", "Anvil", "LootItemBottom", "TraderTutorial", "Gemstone" })
                if (GameObject.Find(name) == null) Make(name, null);
        }

        // The two dialogs, found by tag: a Canvas, for the input box a Base (child 0, whose scale it keeps) before the window
        // (child 1, which it opens), the message text first (the box's first Text), a BoxCollider, the yes/no/ok buttons (each with its label as child 0, hidden until called)
        // and, for the input box, its title and InputField.
        static void MessageBoxes()
        {
            foreach (var withInput in new[] { false, true })
            {
                var go = new GameObject(withInput ? "MessageBoxWithInput" : "MessageBox");
                go.SetActive(false);
                go.tag = go.name;
                go.AddComponent<Canvas>().enabled = false;
                if (withInput) Make("Base", go.transform);
                var window = Make("Window", go.transform).transform;
                Make("Message", window, Txt);
                Make("Collider", window, typeof(BoxCollider));
                var buttons = new Button[3];
                for (int i = 0; i < 3; i++)
                {
                    buttons[i] = Make(new[] { "YesButton", "NoButton", "OkButton" }[i], window, Btn).GetComponent<Button>();
                    Make("Label", buttons[i].transform, Txt);
                    buttons[i].gameObject.SetActive(false);
                }
                if (withInput)
                {
                    Make("TitelText", window, Txt);
                    Make("InputField", window, typeof(Text), typeof(InputField));
                    go.AddComponent<MessageBoxWithInput>().buttons = buttons;
                }
                else go.AddComponent<MessageBox>().buttons = buttons;
                go.SetActive(true);
            }
        }

        // The old options window (found by FindObjectOfType<Options>): its Canvas, the game speed toggle button (a rect it
        // slides, whose pointer enter, exit and click the scene joins to the window's handlers), the two slider handles it
        // sizes and its exit button.
        static void OldOptions()
        {
            var go = new GameObject("Options");
            go.SetActive(false);
            go.AddComponent<Canvas>().enabled = false;
            var options = go.AddComponent<Options>();
            options.button = Make("GameSpeedToggle", go.transform, Btn).GetComponent<Button>();
            var trigger = options.button.gameObject.AddComponent<EventTrigger>();
            foreach (var (id, call) in new (EventTriggerType, Action)[] { (EventTriggerType.PointerEnter, options.OnPointerEnter),
                (EventTriggerType.PointerExit, options.OnPointerExit), (EventTriggerType.PointerClick, options.OnPointerClick) })
            {
                var entry = new EventTrigger.Entry { eventID = id };
                entry.callback.AddListener(_ => call());
                trigger.triggers.Add(entry);
            }
            Make("ExitButton", go.transform, Btn).GetComponent<Button>().onClick.AddListener(options.Exit);
            options.sliderHandle1 = Make("Handle1", go.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            options.sliderHandle2 = Make("Handle2", go.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            go.SetActive(true);
        }
    }
}
