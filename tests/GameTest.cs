using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine with its own persistentDataPath, and the host's scene setup, so
/// that the game's code runs as the start in host/ runs it.
/// </summary>
public abstract partial class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
    protected readonly List<string> errors = new List<string>();
    readonly Application.LogCallback onLog;

    protected GameTest()
    {
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        EngineLoop.Reset();
        EngineLoop.SceneSetup = Host.SceneSetup.Build;
        if (EngineLoop.BuildScenes.Count == 0) EngineLoop.BuildScenes.AddRange(Host.SceneSetup.BuildOrder);
        FreshProcess();
        onLog = (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text + "\n" + stack); };
        Application.logMessageReceived += onLog;
    }

    /// <summary>
    /// The game's static state as a new process has it: one process runs every test, and the engine's reset destroys the
    /// objects that the game's static caches still hold.
    /// </summary>
    protected static void FreshProcess()
    {
        const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
        ((IDictionary)typeof(ResourceManager).GetField("dictionary", statics).GetValue(null)).Clear();
        foreach (var field in new[] { "_uiSound", "_musicManager", "_inviromentalSound", "_characterSoundController" })
            typeof(Global).GetField(field, statics).SetValue(null, null);
        Global.gameLevels = null;
        Global.player = null;
        Global.GetCurrentLevelIndex = 1;
    }

    /// <summary>Runs the loop for the given simulated seconds, or until the condition holds.</summary>
    protected void Run(float seconds, Func<bool> until = null)
    {
        for (float t = 0; t < seconds && !(until?.Invoke() ?? false); t += Host.Program.FrameTime)
            EngineLoop.Step(Host.Program.FrameTime);
    }

    /// <summary>A click as the engine gives it to a world object: only one with a collider, the mouse over it, its OnMouseDown handlers in order.</summary>
    protected static void Click(GameObject go)
    {
        Assert.NotNull(go.GetComponent<Collider>());
        if (Camera.main != null) Input.SetMousePosition(Camera.main.WorldToScreenPoint(go.transform.position));
        foreach (var b in go.GetComponents<MonoBehaviour>())
            b.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
    }

    /// <summary>The window's button of this name, shown or not.</summary>
    protected static Button Button(Component window, string name) => window.GetComponentsInChildren<Button>(true).First(b => b.name == name);

    /// <summary>A click on a button through the event system: it reaches only an active, interactable one.</summary>
    protected static void Press(Button button) => button.OnPointerClick(new PointerEventData(EventSystem.current));

    public virtual void Dispose()
    {
        Application.logMessageReceived -= onLog;
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }

    /// <summary>The save the game wrote once a new game had gone through the tutorial by clicks (made by the first test that needs it).</summary>
    static string tutorialSave;

    /// <summary>
    /// The tavern as a game past the tutorial starts it: its save (where the test has none yet, a copy of the one the tutorial
    /// path left: the Warrior chosen, level 1 done) loaded, Play pressed; the gold given.
    /// </summary>
    protected void EnterTavern(int gold)
    {
        if (tutorialSave == null)
        {
            PlayTutorial();
            Run(1f);
            var copy = Path.Combine(Path.GetTempPath(), "program-tests", "tutorial-save-" + Guid.NewGuid().ToString("N"));
            System.Threading.SpinWait.SpinUntil(() => CopySave(Path.Combine(dataPath, "Save"), copy), 5000);
            tutorialSave = copy;
            EngineLoop.Reset();
        }
        if (!File.Exists(Path.Combine(dataPath, "Save", "game save.json"))) CopySave(tutorialSave, Path.Combine(dataPath, "Save"));
        FreshProcess();
        TavernMainMenu.currentLevelStatus = false;
        EngineLoop.LoadSceneNow("Tavern");
        var menu = UnityEngine.Object.FindObjectOfType<TavernController>().tavernMainMenu.GetComponent<TavernMainMenu>();
        Run(60f, () => menu.enableMainMenu && menu.playButton.interactable);
        menu.playButton.onClick.Invoke();
        Run(3f, () => UnityEngine.Object.FindObjectOfType<TavernCharacters>().selectionEnabled && !InputBlocker.inst.blockEnable);
        Assert.Equal((CharactersEnums.Warrior, true), (Global.player.type, SaveManager.inst.initialSave.tutorial));
        SaveManager.inst.initialSave.goldValue = gold;
        Run(0.5f);
        errors.Clear();   // the boot's own are the hub's tests'
    }

    static bool CopySave(string from, string to)
    {
        try
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            return true;
        }
        catch (IOException) { return false; }
    }
}
