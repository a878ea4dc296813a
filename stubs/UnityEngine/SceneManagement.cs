// Stand-in for Unity (UnityEngine.SceneManagement): not the engine; scenes are named groups of objects whose content EngineLoop.SceneSetup builds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        public readonly string name;
        public readonly int buildIndex;
        public SceneData(string name) { this.name = name; buildIndex = EngineLoop.BuildScenes.IndexOf(name); }
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        internal GameObject[] Roots() { var d = data; return EngineLoop.SceneObjects().Where(g => g.sceneData == d && g.transform.parent == null).ToArray(); }
    }

    public static class SceneManager
    {
        static SceneData active;
        static SceneData loading;
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() => ResetState();
        internal static void ResetState()
        {
            loaded.Clear(); pending.Clear(); loading = null;
            active = new SceneData("");   // the untitled scene objects go to before any load
            loaded.Add(active);
        }

        internal static SceneData SceneForNewObjects => loading ?? active;

        public static Scene GetActiveScene() => new Scene(active);

        // Unity loads at the end of the frame: the scene is there for the next Update.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => pending.Add((sceneName, mode, null));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        // the old synchronous unload: the scene's objects go at once; another loaded scene becomes the active one
        [Obsolete("Use SceneManager.UnloadSceneAsync.")] public static bool UnloadScene(string sceneName)
        {
            var s = loaded.FirstOrDefault(x => x.name == sceneName);
            if (s == null) { Debug.LogError("Scene to unload is invalid"); return false; }
            if (loaded.Count == 1) { Debug.LogWarning("Unloading the last loaded scene is not supported."); return false; }
            // another scene is the active one before the objects go, so their OnDestroy already sees it
            loaded.Remove(s);
            if (active == s) active = loaded[0];
            EngineLoop.DestroyGameObjects(new Scene(s).Roots());
            return true;
        }

        // End of frame: runs the queued loads in order; an async load held by allowSceneActivation = false sits at 0.9 and holds those behind it.
        internal static void ProcessPendingLoads()
        {
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
            {
                var (name, mode, op) = pending[0];
                if (op != null)
                {
                    op.progressValue = 0.9f;
                    if (!op.allowSceneActivation) return;
                }
                pending.RemoveAt(0);
                DoLoad(name, mode, op);
            }
        }

        internal static void DoLoad(string name, LoadSceneMode mode, AsyncOperation op, bool first = false)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.DestroyGameObjects(loaded.SelectMany(s => new Scene(s).Roots()).ToArray());
                loaded.Clear();
            }
            var scene = new SceneData(name);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) active = scene;
            loading = scene;
            EngineLoop.BeginDefer();
            try { EngineLoop.SceneSetup?.Invoke(name); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { loading = null; EngineLoop.EndDefer(); }
            op?.Finish();
            // each handler on its own: an exception in one is logged and the rest still run, as in Unity
            if (sceneLoaded != null)
                foreach (Action<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                {
                    try { h(new Scene(scene), mode); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            // the old message goes out after a whole-scene load only, not after an additive one nor for the first scene
            if (mode == LoadSceneMode.Single && !first) EngineLoop.SendToAll("OnLevelWasLoaded", new Scene(scene).buildIndex);
        }
    }
}
