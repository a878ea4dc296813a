using System;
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
        onLog = (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text + "\n" + stack); };
        Application.logMessageReceived += onLog;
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
}
