// Stand-in for Unity (UnityEngine): not the engine; stub-only player loop that host/ and the tests drive (Step, SceneSetup, QuitRequested, Reset).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // ---- host-facing API ----
        /// <summary>Called when a scene load takes effect (after the old scene's objects are gone); creates that scene's root objects.
        /// Awake/OnEnable of what it creates run when it returns, as for a scene Unity loads.</summary>
        public static Action<string> SceneSetup;
        /// <summary>Scene names in build order: Scene.buildIndex is the index here (-1 if absent).</summary>
        public static List<string> BuildScenes = new List<string>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float due)> pendingDestroy = new List<(Object, float)>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Component> deferred = new List<Component>();
        static int deferDepth;
        static bool quitSent;
        internal static long passTick;

        internal class Invocation { public MonoBehaviour owner; public string method; public float due; }

        /// <summary>The thread that drives the loop (Unity's main thread).</summary>
        internal static int mainThread = Environment.CurrentManagedThreadId;

        // as the player does, an exception that ends one of the game's own threads is logged and the game goes on
        static EngineLoop() => ExceptionHandling.SetUnhandledExceptionHandler(e =>
        {
            if (Environment.CurrentManagedThreadId == mainThread) return false;
            Debug.LogException(e);
            return true;
        });

        /// <summary>One frame: time advances, Start, FixedUpdate (per fixed step), Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines,
        /// deferred Destroy, then a pending scene load.</summary>
        public static void Step(float deltaTime)
        {
            mainThread = Environment.CurrentManagedThreadId;
            Time.Advance(deltaTime);
            RunStarts();
            // fixed steps of Time.fixedDeltaTime in scaled time, as many as fit since the last one (0.02 s: 5 for a 0.1 s frame)
            while (Time.NextFixedStep())
            {
                Broadcast("FixedUpdate");
                Physics.SimulateTriggers();
                RunStarts();
            }
            Time.inFixedStep = false;
            Broadcast("Update");
            ResumeCoroutines(Coroutine.Wait.NextFrame);
            RunInvokes();
            RunStarts();
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            ProcessDestroys();
            SceneManager.ProcessPendingLoads();
            if (QuitRequested && !quitSent) { quitSent = true; Broadcast("OnApplicationQuit", false); }
            Input.EndFrame();
            gameObjects.RemoveAll(g => g.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs a scene load at once (as LoadScene would at the end of the frame), as the player loads its first scene.</summary>
        public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single) => SceneManager.DoLoad(name, mode, null, true);

        /// <summary>Destroys every object and clears all engine state (time, input, scenes, Resources cache, PlayerPrefs cache, URLs).</summary>
        public static void Reset()
        {
            mainThread = Environment.CurrentManagedThreadId;
            foreach (var go in gameObjects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); pendingStart.Clear(); deferred.Clear();
            deferDepth = 0; QuitRequested = false; quitSent = false; passTick = 0;
            Time.ResetState(); Physics.ResetState(); Input.ResetState(); SceneManager.ResetState(); Resources.ResetState();
            Application.ResetState(); Screen.ResetState(); QualitySettings.ResetState(); Cursor.ResetState(); PlayerPrefs.ResetState(); GUI.pressedButtons.Clear();
        }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            go.MoveToScene(SceneManager.SceneForNewObjects);
            foreach (var g in GameObject.Descendants(go)) gameObjects.Add(g);
        }
        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                var g = gameObjects[i];
                if (!g.destroyed && !g.isAsset && g.sceneData != null) yield return g;
            }
        }

        // ---- lifecycle: brings every component of the subtree in line with its active state ----
        internal static void Reconcile(GameObject go)
        {
            foreach (var g in GameObject.Descendants(go).ToArray())
                foreach (var c in g.components.ToArray()) Reconcile(c);
            if (!go.activeInHierarchy)
                foreach (var c in coroutines.ToArray()) if (!c.done && !(c.owner.go?.activeInHierarchy ?? false)) c.Stop();
        }

        internal static void Reconcile(Component c)
        {
            var go = c.go;
            if (c.destroyed || go == null || go.isAsset) return;
            if (deferDepth > 0 && go.activeInHierarchy && !c.live) { deferred.Add(c); return; }
            if (go.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Messages.Send(c, "Awake");
            }
            bool should = !c.destroyed && !c.dying && go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
            if (should && !c.live)
            {
                c.live = true;
                if (!c.started && c is MonoBehaviour mb) pendingStart.Add(mb);
                Messages.Send(c, "OnEnable");
            }
            else if (!should && c.live)
            {
                c.live = false;
                Messages.Send(c, "OnDisable");
            }
        }

        // Scene loading: objects created inside get Awake/OnEnable only when the whole scene is built.
        internal static void BeginDefer() => deferDepth++;
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = deferred.ToArray();
            deferred.Clear();
            foreach (var c in list) Reconcile(c);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                // one destroyed now, itself or an object above it (as one destroyed in its own Awake), Unity starts no more
                var dying = new HashSet<Object>(pendingDestroy.Where(p => p.due <= Time.time).Select(p => p.obj));
                foreach (var mb in list)
                    if (mb.live && !mb.started && !mb.destroyed && !Dying(mb, dying)) { mb.started = true; Messages.Send(mb, "Start"); }
            }
        }

        static bool Dying(MonoBehaviour mb, HashSet<Object> dying)
        {
            if (dying.Contains(mb)) return true;
            for (var t = mb.transform; t != null; t = t.parent) if (dying.Contains(t.gameObject)) return true;
            return false;
        }

        // a message with one argument to every active MonoBehaviour that has it (OnLevelWasLoaded after a scene load)
        internal static void SendToAll(string message, object arg)
        {
            foreach (var go in gameObjects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour mb && c.live && !c.destroyed && Messages.FindMethod(c.GetType(), message, 1) is System.Reflection.MethodInfo m)
                            Messages.Invoke(mb, m, new[] { arg });
        }

        // the pass's scripts are taken before it, as Unity does: one enabled during the pass is called first in the next one
        static void Broadcast(string message, bool onlyStarted = true)
        {
            passTick++;
            var pass = gameObjects.Where(go => !go.destroyed && go.activeInHierarchy).SelectMany(go => go.components)
                .Where(c => c is MonoBehaviour && c.live && (c.started || !onlyStarted) && Messages.Has(c, message)).ToList();
            foreach (var c in pass)
                if (c.live && !c.destroyed) Messages.Send(c, message);
        }

        static void ResumeCoroutines(Coroutine.Wait pass)
        {
            passTick++;
            foreach (var c in coroutines.ToArray())
                if (c.Ready(pass)) c.Advance();
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.time || !invokes.Contains(inv)) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                invokes.Remove(inv);
                var m = Messages.FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m == null) Debug.LogError($"Trying to Invoke method: {inv.owner.GetType().Name}.{inv.method} couldn't be called.");
                else Messages.Invoke(inv.owner, m, null);
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.time + delay));

        static void ProcessDestroys()
        {
            for (int round = 0; round < 8; round++)
            {
                var due = pendingDestroy.Where(p => p.due <= Time.time).ToList();
                if (due.Count == 0) return;
                pendingDestroy.RemoveAll(p => p.due <= Time.time);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                default: o.destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go) => DestroyGameObjects(new[] { go });

        /// <summary>Destroys these objects as Unity unloads a scene: every one is disabled (OnDisable) before any is destroyed (OnDestroy).</summary>
        internal static void DestroyGameObjects(GameObject[] roots)
        {
            roots = roots.Where(go => !go.beingDestroyed).ToArray();
            var alls = roots.Select(go => GameObject.Descendants(go).ToList()).ToArray();
            foreach (var go in roots) go.beingDestroyed = true;
            foreach (var go in roots) Reconcile(go);        // OnDisable, coroutines stop
            for (int i = 0; i < roots.Length; i++)
            {
                foreach (var g in alls[i])
                    foreach (var c in g.components.ToArray())
                        if (c.awoken && !c.destroyed) Messages.Send(c, "OnDestroy");
                foreach (var g in alls[i])
                {
                    foreach (var c in g.components) Forget(c);
                    g.destroyed = true;
                }
                roots[i].transform.DetachFromParent();
            }
        }

        static void DestroyComponent(Component c)
        {
            c.dying = true;
            Reconcile(c);
            if (c.awoken) Messages.Send(c, "OnDestroy");
            Forget(c);
            c.go.components.Remove(c);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            c.live = false;
            if (c is MonoBehaviour mb)
            {
                invokes.RemoveAll(i => i.owner == mb);
                foreach (var co in coroutines) if (co.owner == mb) co.Stop();
            }
        }
    }
}
