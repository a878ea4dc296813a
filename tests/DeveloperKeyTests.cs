using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>DeveloperScript's keys, with the developer settings on, in a level entered as the game does.</summary>
public class DeveloperKeyTests : DungeonTest
{
    public DeveloperKeyTests()
    {
        Global.showDeveloperScript = Global.developerScriptShowDebugTools = true;
    }

    public override void Dispose()
    {
        Global.showDeveloperScript = Global.developerScriptShowDebugTools = false;
        base.Dispose();
    }

    /// <summary>A key pressed for one frame (with another held), then the loop runs on.</summary>
    void Press(KeyCode key, KeyCode held = KeyCode.None, float seconds = 0.6f)
    {
        Input.SetKey(held, true);
        Input.PressKey(key);
        Run(Host.Program.FrameTime);
        Input.SetKey(held, false);
        Run(seconds);
    }

    static int Alive() => Global.dungeonController.characters.Count(c => !(c is Player) && c.health.current > 0);

    /// <summary>True once the game has written and closed the file.</summary>
    static bool Written(string path)
    {
        try { using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None)) return true; }
        catch (IOException) { return false; }
    }

    [Fact]
    public void TheDeveloperKeysDoWhatTheirCodeSays()
    {
        Enter(2, ConditionType.DefeatAllEnemies);
        var dev = DeveloperScript.instance;
        var hero = Global.player;

        // F: the frame counter writes to its text; Shift+F heals by the whole maximum (F toggles the counter too)
        Press(KeyCode.F);
        Assert.Equal((1 / Host.Program.FrameTime).ToString("F1") + " FPS", dev.fpsCounter.GetComponent<Text>().text);
        hero.health.current = 1;
        Press(KeyCode.F, KeyCode.LeftShift);
        Assert.Equal(hero.health.max, hero.health.current);
        Assert.False(dev.fpsCounter.enabled);
        // Y: 8 x level experience; Shift+Y: a level's worth, a level up
        var experience = hero.experience;
        Press(KeyCode.Y);
        Assert.Equal(experience + 8, hero.experience);
        Press(KeyCode.Y, KeyCode.LeftShift);
        Assert.Equal(2, hero.level);

        // Ctrl+U: the spectate camera takes over where the main camera stands, the canvases hide; again: back
        var main = Camera.main;
        var spectate = Object.FindObjectOfType<SpectateCameraController>();
        var canvases = Object.FindObjectsOfType<Canvas>().Where(c => c.enabled).ToList();
        Press(KeyCode.U, KeyCode.LeftControl);
        Assert.True(spectate.GetComponent<Camera>().enabled && !main.enabled && Global.uiController.hideToolIfUseSpectateMode);
        Assert.Equal(main.transform.position, spectate.transform.position);
        Assert.DoesNotContain(canvases, c => c.enabled);
        Press(KeyCode.U, KeyCode.LeftControl);
        Assert.True(main.enabled && !spectate.GetComponent<Camera>().enabled);
        Assert.All(canvases, c => Assert.True(c.enabled));

        // J: the first press spares the first monster of a level without a boss and kills others
        var first = Global.dungeonController.characters.First(c => !(c is Player));
        Press(KeyCode.J);
        Run(5f, () => hero.currentAction == null);
        Assert.True(first.health.current > 0 && Alive() == 1);   // each of the others, not every second one

        // F5 saves; S fills the stash with every tab open, S again puts the saved stash back
        var save = Path.Combine(dataPath, "Save", "game save.json");
        Press(KeyCode.F5);
        Run(5f, () => Written(save));
        Assert.True(Written(save));
        var stash = SharedStash.inst;
        Press(KeyCode.S);
        Assert.True(stash.devTool && stash.tabState.All(t => t) && stash.savedItems[0, 0] is Weapon);
        Press(KeyCode.S);
        Assert.False(stash.devTool || stash.tabState.Any(t => t) || stash.savedItems[0, 0] != null);

        // F6 reloads the level as saved; F7 generates a new one through the level loading screen
        var map = SaveManager.inst.initialSave.dungeonData.dungeonMap;
        var level = Global.dungeonController;
        var at = Global.player.location;
        int alive = Alive();
        Press(KeyCode.F6);
        Assert.NotSame(level, Global.dungeonController);
        Assert.Equal(map, SaveManager.inst.initialSave.dungeonData.dungeonMap);
        Assert.Equal((level.rooms.Count, at, alive), (Global.dungeonController.rooms.Count, Global.player.location, Alive()));
        Assert.True(Global.player.enteredDungeon);
        Press(KeyCode.F7, seconds: 0);
        Run(10f, () => Object.FindObjectOfType<Objective>() == null);
        Assert.NotEqual(map, SaveManager.inst.initialSave.dungeonData.dungeonMap);
        Assert.True(Global.dungeonController.dungeonIsLoaded && !Global.reset);
        Assert.Contains(Global.player, Global.player.room.characters);
        Assert.Empty(DungeonErrors());
    }
}
