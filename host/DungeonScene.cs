// The DungeonScene's root objects: the builder and the controller the dungeon's code starts from, the windows it finds
// (map, outro) and the camera and UI controller it looks up, each with the children the code
// finds by name or index. The persistent objects the Tavern leaves (DontDestroyOnLoad) are made by PersistentObjects
// only when none is there, so the scene also starts on its own.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Host
{
    public static partial class SceneSetup
    {
        static void DungeonScene()
        {
            PersistentObjects();
            // the scene's own cursor handler: the one that wakes last is the one used, and the Tavern's goes with the Tavern
            Make("CursorHandler", null, typeof(CursorHandler));
            Make("DungeonController", null, typeof(DungeonController), typeof(CombatDirectionController));
            var builder = Make("DungeonBuilder", null);
            Make("GeometryLevel", builder.transform);
            builder.AddComponent<DungeonBuilder>();
            Make("TableBackground", null);
            Make("SceneProps", null);
            // the map window keeps itself from the first dungeon on (a later copy goes); it makes its cells while active
            DungeonMapView(Make("DungeonMap", null, typeof(Canvas)));
            // the camera sits on a rig that CameraMovement hangs under the hero
            var camera = Make("Main Camera", Make("CameraRig", null).transform, typeof(Camera), typeof(BloomOptimized), typeof(ScreenSpaceAmbientOcclusion), typeof(Tonemapping), typeof(TiltShift));
            camera.tag = "MainCamera";
            camera.AddComponent<CameraMovement>();
            var ui = Make("DungeonUI", null);
            var controller = ui.AddComponent<UiController>();
            controller.highlightObject = ui.AddComponent<HighlightObject>();
            controller.iceParticles = Make("IceParticles", ui.transform);
            controller.lavaParticles = Make("LavaParticles", ui.transform);
            controller.iceParticles.SetActive(false);
            controller.lavaParticles.SetActive(false);
            var outro = Make("Outro", null, typeof(Canvas));
            Make("Movie", outro.transform, typeof(RawImage));
            outro.AddComponent<OutroLoader>();
            BarWindows();   // what the action bar's side buttons open (host/BarScene.cs)
        }

        // The event roulette the hero meets at the entrance: its spinner and the two arrows it finds by name and turns, its
        // button (Skip, then Continue) with the label, under the panel (child 1) it scales; added when the screen lacks them.
        static void RouletteParts(Transform screen)
        {
            if (screen.GetComponentInChildren<Button>(true) != null) return;
            var panel = screen.GetChild(1);
            Make("MovableSpinner", panel, typeof(RectTransform));
            Kids(panel, Img, "LeftMove", "RightMove");
            Make("Label", Make("Button", panel, Btn).transform, Txt);
        }

        // The combat log: its log text and floating texts (found by name), the scroll area "CombatLogMain", the book button
        // whose image it tints, the element colours it writes with. It is kept with the interface (the Tavern's
        // TavernTransition hides it, a dungeon's DungeonTransition shows it), so it lives under the kept UI camera.
        static void CombatLogView()
        {
            var t = Make("CombatLog", GameObject.Find("UserInterfaceCamera").transform, typeof(Canvas), typeof(Animation)).transform;
            Kids(Make("CombatLogMain", t).transform, Txt, "LogText");
            Kids(t, Txt, "FloatingText1", "FloatingText2", "FloatingText3");
            Make("Book", t, Btn);
            var log = t.gameObject.AddComponent<CombatLog>();
            log.elementColor = new Color32[] { Color.magenta, Color.white, Color.green, Color.cyan, Color.red, Color.blue };
        }

        /// <summary>True when no active object of this type is in the loaded scenes.</summary>
        static bool None<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>() == null;

        /// <summary>The objects a game brings from the Tavern on (they keep themselves with DontDestroyOnLoad), each made
        /// here only when there is none yet, so that the DungeonScene also starts on its own: the Tavern's views through
        /// its helpers, the rest here. Call it while a scene is being set up (its objects wake when the setup returns).</summary>
        public static void PersistentObjects()
        {
            if (None<SaveManager>())
            {
                Make("FireSource", null, typeof(AudioSource));   // the Tavern's, which SaveManager's Awake reads
                Make("SaveManager", null, typeof(SaveManager));
            }
            if (None<InputBlocker>()) Make("InputBlocker", null, typeof(Image), typeof(InputBlocker));
            if (None<DeveloperScript>())
            {
                var dev = Make("DeveloperObject", null);
                Make("SpectateCamera", dev.transform, typeof(Camera), typeof(SpectateCameraController));
                dev.AddComponent<DeveloperScript>().fpsCounter = Make("FPSCounter", dev.transform, typeof(Text), typeof(FPSCount)).GetComponent<FPSCount>();
            }
            if (None<DoNotDestroyObject>())
            {
                var ui = Make("UserInterfaceCamera", null, typeof(Camera), typeof(DoNotDestroyObject)).transform;
                OptionsScreen(ui);
                PauseMenu(ui);
            }
            if (global::CombatLog.inst == null) CombatLogView();   // (an awake one has hidden itself)
            if (None<global::EventText>())   // the objective panel: its text, the parts its Awake and the conditions find by name
            {
                var ev = Make("EventText", null, typeof(Canvas)).transform;
                Make("Description", ev, Txt);
                var panel = Make("Base", ev, Img).transform;
                Kids(panel, Img, "objectiveImage", "progress_bar", "tooltip");
                ev.gameObject.AddComponent<global::EventText>();
            }
            if (None<CursorHandler>()) Make("CursorHandler", null, typeof(CursorHandler));
            if (None<ToggleController>()) Make("ToggleController", null, typeof(ToggleController));
            if (None<global::ActionBar>()) ActionBar();
            PlayBObjects();   // the skill book and the loot window (host/PlayBScene.cs)
            // (one not awake yet is still active; an awake one has hidden itself and is known by its singleton)
            var screen = UnityEngine.Object.FindObjectOfType<global::DungeonEventScreen>() ?? global::DungeonEventScreen.inst;
            if (screen == null) { DungeonEventScreen(); screen = UnityEngine.Object.FindObjectOfType<global::DungeonEventScreen>(); }
            RouletteParts(screen.transform);
            if (None<DragableObject>()) Make("DragableObject", null, typeof(Image), typeof(Canvas), typeof(DragableObject));
            if (None<global::Monstropedia>()) Monstropedia();
            if (None<CharacterInformationUIController>()) CharacterInformation();
            if (None<global::Tooltip>()) Tooltip();
            LeaveObjects();   // the achievements and their platform, the dialogs (host/LeaveScene.cs)
        }

        // The dungeon map window: the scroll view its cells go into, the two grids (the first the grid, the second the
        // map), its close button.
        static void DungeonMapView(GameObject go)
        {
            var t = go.transform;
            Make("Grid", t, typeof(GridLayoutGroup));
            Make("Cells", Make("Map", t, typeof(MultiContentScrollRect)).transform, typeof(GridLayoutGroup));
            Make("Close", t, Btn);
            go.AddComponent<global::DungeonMap>();
        }
    }
}
