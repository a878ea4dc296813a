// The DungeonScene's root objects: the builder and the controller the dungeon's code starts from, and the objects it
// finds by name. The persistent objects the Tavern leaves (DontDestroyOnLoad) are made by PersistentObjects only when
// none is there, so the scene also starts on its own.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneSetup
    {
        static void DungeonScene()
        {
            PersistentObjects();
            Make("DungeonController", null, typeof(DungeonController), typeof(CombatDirectionController));
            var builder = Make("DungeonBuilder", null);
            Make("GeometryLevel", builder.transform);
            builder.AddComponent<DungeonBuilder>();
            Make("TableBackground", null);
            Make("SceneProps", null);
        }

        static bool None<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>() == null;

        /// <summary>A root object made inactive, so that its components wake (when PersistentObjects activates it) with
        /// their children and fields in place, as in a loaded scene.</summary>
        static GameObject Kept(List<GameObject> made, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components) go.AddComponent(type);
            made.Add(go);
            return go;
        }

        /// <summary>The objects a game keeps from the Tavern on (they mark themselves DontDestroyOnLoad), each made
        /// here only when there is none yet.</summary>
        public static void PersistentObjects()
        {
            var made = new List<GameObject>();
            if (None<SaveManager>())
            {
                Kept(made, "FireSource", typeof(AudioSource));
                Kept(made, "SaveManager", typeof(SaveManager));
            }
            if (None<InputBlocker>()) Kept(made, "InputBlocker", typeof(Image), typeof(InputBlocker));
            if (None<DeveloperScript>())
            {
                var dev = Kept(made, "DeveloperObject", typeof(FPSCount));
                Make("SpectateCamera", dev.transform, typeof(Camera), typeof(SpectateCameraController));
                dev.AddComponent<DeveloperScript>().fpsCounter = dev.GetComponent<FPSCount>();
            }
            foreach (var go in made) go.SetActive(true);
            if (None<global::ActionBar>()) ActionBar();
            if (global::DungeonEventScreen.inst == null) DungeonEventScreen();
        }
    }
}
