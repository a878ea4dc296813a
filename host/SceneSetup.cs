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
        }

        static void GameEnter()
        {
            var transition = Make("SceneTransition", null, typeof(CanvasGroup));
            Make("ProgressBar", transition.transform, typeof(Image));
            Make("ProgressText", transition.transform, typeof(Text));
            transition.AddComponent<SceneTransitionManager>();
        }
    }
}
