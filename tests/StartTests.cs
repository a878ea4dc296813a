/*
 * Loads the Splash scene and checks that the language is English (United States), that the "No"
 * term reads as itself, and that GameEnter is loaded later.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashFallsBackToEnglishAndGoesOnToGameEnter()
    {
        var loaded = new List<string>();
        System.Action<Scene, LoadSceneMode> record = (scene, mode) => loaded.Add(scene.name);
        // Scene names are recorded through sceneLoaded, and the finally block unsubscribes so the
        // handler does not outlive the test.
        SceneManager.sceneLoaded += record;
        try
        {
            EngineLoop.LoadSceneNow("Splash");
            Assert.Equal("English (United States)", LocalizationManager.CurrentLanguage);
            Assert.Equal("No", ScriptLocalization.Get("No"));

            // Allows up to 120 seconds for the GameEnter scene to be loaded.
            Run(120f, () => loaded.Contains("GameEnter"));
            Assert.Contains("GameEnter", loaded);
            Assert.Empty(errors);
        }
        finally { SceneManager.sceneLoaded -= record; }
    }
}
