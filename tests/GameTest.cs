using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine with its own persistentDataPath, and the host's scene setup, so
/// that the game's code runs as the start in host/ runs it.
/// </summary>
public abstract class GameTest : IDisposable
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

    public virtual void Dispose()
    {
        Application.logMessageReceived -= onLog;
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }

    /// <summary>The tavern once the new game is built, the Warrior chosen as the game chooses him, with the gold given.</summary>
    protected void EnterTavern(int gold)
    {
        EngineLoop.LoadSceneNow("Tavern");
        Run(60f, () => Global.gameLevels != null && GameObject.Find("TavernLoading") == null);
        SaveManager.inst.initialSave.tutorial = true;
        UnityEngine.Object.FindObjectOfType<TavernCharacters>().SelectCharacter(5);
        SaveManager.inst.initialSave.goldValue = gold;
        Run(0.5f);
        errors.Clear();   // the boot's own are the hub's tests'
    }
}
