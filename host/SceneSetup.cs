// The scenes' root objects, as the Unity player would load them: only the game's own components that
// each scene's code starts from or finds, and the children that code looks up. No layout, no art.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class SceneSetup
    {
        public static void Build(string scene)
        {
            switch (scene)
            {
                case "Splash": Splash(); break;
                case "GameEnter": GameEnter(); break;
                case "Tavern": Tavern(); break;
                default: Debug.LogWarning("Host: no root objects for scene " + scene); break;
            }
        }

        /// <summary>Makes a GameObject under parent with the given components, in order.</summary>
        public static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var type in components) go.AddComponent(type);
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

        static void Tavern()
        {
            Make("SaveManager", null, typeof(SaveManager));
            ActionBar();
            Make("FireSource", null, typeof(AudioSource));
            Make("CursorHandler", null, typeof(CursorHandler));
            Make("Main Camera", null, typeof(Camera));
            var ui = Make("UserInterfaceCamera", null, typeof(Camera), typeof(DoNotDestroyObject)).transform;
            OptionsScreen(ui);
            PauseMenu(ui);
            DungeonEventScreen();
            Make("WorldMap", null, typeof(Animation), typeof(WorldMap));
            var trader = Make("TraderModel", null);
            trader.SetActive(false);

            var characters = TavernCharacters(trader);
            var menu = TavernMainMenu(characters);
            var loading = TavernLoading(menu);
            var controller = Make("TavernController", null).AddComponent<TavernController>();
            controller.tavernLoading = loading;
            controller.tavernMainMenu = menu;
        }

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

        // The title menu: the children its Awake looks up by name, an Animator below it, its three buttons.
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
        // potion buttons with their images.
        static void ActionBar()
        {
            var bar = Make("ActionBar", null, typeof(Canvas)).transform;
            var side = Make("SideButtons", bar, typeof(Canvas)).transform;
            Kids(side, Btn, "CharacterInfo", "DungeonMap", "Achivements", "Pause");
            var main = Make("Bar", bar, typeof(Canvas)).transform;
            Kids(main, Img, "HPValue", "MPValue", "AvatarImage", "ExpBar", "LevelUp", "GreenCircle", "OrangeCircle");
            Kids(main, Txt, "LevelText");
            Kids(main, Btn, "OpenInventory", "EndTurn", "SandClock");
            Kids(Make("Array", main).transform, Img, "Line1", "Line2", "Line3", "Line4");
            var skills = Make("Skills", bar, typeof(Canvas)).transform;
            foreach (var name in new[] { "SkillButton1", "SkillButton2", "SkillButton3", "SkillButton4", "SkillButton5", "SkillButton6", "SkillButton7", "PotionButton1", "PotionButton2" })
                Kids(Make(name, skills, typeof(Image)).transform, Img, "SkillImage", "SkillImageCover", "SkillImageCoverBase", "SkillImageCoverTop");
            var effects = Make("Effects", bar, typeof(Canvas)).transform;
            Make("AdditionalEffects", effects);
            Kids(effects, Img, "BuffSlot1", "BuffSlot2", "BuffSlot3", "BuffSlot4", "BuffSlot5", "BuffSlot6");
            bar.gameObject.AddComponent<global::ActionBar>();
        }
    }
}
