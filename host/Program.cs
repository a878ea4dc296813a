// The start of Program: does the Unity player's part. It runs the engine stand-in's player loop on
// simulated time, sets up each scene's root objects when the game loads a scene, and stops when the
// game calls Application.Quit or after the number of simulated seconds given as the argument.
using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public const float FrameTime = 1f / 60f;

        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 300f;
            EngineLoop.SceneSetup = SceneSetup.Build;
            EngineLoop.BuildScenes.AddRange(SceneSetup.BuildOrder);
            EngineLoop.LoadSceneNow(SceneSetup.BuildOrder[0]);
            float elapsed = 0f;
            while (!EngineLoop.QuitRequested && elapsed < seconds)
            {
                EngineLoop.Step(FrameTime);
                elapsed += FrameTime;
            }
            Console.WriteLine(EngineLoop.QuitRequested ? "Host: the game quit." : $"Host: stopped after {seconds} simulated seconds.");
            return 0;
        }
    }
}
