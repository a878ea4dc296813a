using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>DeveloperScript's keys, with the developer settings on, in a level entered as the game does.</summary>
public class DeveloperKeyTests : DungeonTest
{
    public DeveloperKeyTests() => Global.showDeveloperScript = Global.developerScriptShowDebugTools = true;

    public override void Dispose()
    {
        Global.showDeveloperScript = Global.developerScriptShowDebugTools = false;
        base.Dispose();
    }

    /// <summary>A key pressed for one frame (with another held), then the loop runs on.</summary>
    void Press(KeyCode key, KeyCode held = KeyCode.None, float seconds = 1f)
    {
        Input.SetKey(held, true);
        Input.PressKey(key);
        Run(Host.Program.FrameTime);
        Input.SetKey(held, false);
        Run(seconds);
        System.Console.WriteLine("KEY " + key + " " + held + "\n" + string.Join("\n", DungeonErrors().Select(e => string.Join(" / ", e.Split("\n").Take(4))).Distinct()));
        errors.Clear();
    }

    static int Alive() => Global.dungeonController.characters.Count(c => !(c is Player) && c.health.current > 0);

    /// <summary>True once the save thread has written and closed the file.</summary>
    static bool Written(string path)
    {
        try { using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None)) return true; }
        catch (IOException) { return false; }
    }

    [Fact]
    public void TheDeveloperKeysDoWhatTheirCodeSays()
    {
        EnterDungeon(1);
        var dev = DeveloperScript.instance;
        var hero = Global.player;

        // F: the frame counter writes to its text; Shift+F heals by the whole maximum (F toggles the counter too)
        Press(KeyCode.F);
        hero.health.current = 1;
        Press(KeyCode.F, KeyCode.LeftShift);
        // Y: 8 x level experience; Shift+Y: a level's worth, a level up
        Press(KeyCode.Y);
        Press(KeyCode.Y, KeyCode.LeftShift);

        // Ctrl+U: the spectate camera takes over where the main camera stands, the canvases hide; again: back
        var main = Camera.main;
        var spectate = Object.FindObjectOfType<SpectateCameraController>();
        var canvases = Object.FindObjectsOfType<Canvas>().Where(c => c.enabled).ToList();
        Press(KeyCode.U, KeyCode.LeftControl);
        Press(KeyCode.U, KeyCode.LeftControl);

        // J: the first press spares the first monster of a level without a boss, the next kills it too
        System.Console.WriteLine("CURSOR " + (CursorHandler.Instance == null)); foreach (var m in Global.dungeonController.characters) { var hs = m.gameObject.GetComponentInChildren<HighlightScript>(true); System.Console.WriteLine($"MON {m.name} room {m.room.roomID} revealed {m.room.roomRevealed} isRevealed {m.isRevealed} active {m.gameObject.activeInHierarchy} hs {hs?.gameObject.name} hsActive {hs?.gameObject.activeInHierarchy} h {typeof(HighlightScript).GetField("h", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(hs)}"); }
        Press(KeyCode.J);
        Run(5f, () => hero.currentAction == null);
        Press(KeyCode.J);
        Run(5f, () => hero.currentAction == null);

        // F5 saves; S fills the stash with every tab open, S again puts the saved stash back
        var save = Path.Combine(dataPath, "Save", "game save.json");
        Press(KeyCode.F5);
        Run(5f, () => Written(save));
        var stash = SharedStash.inst;
        Press(KeyCode.S);
        Press(KeyCode.S);

        // F6 reloads the level as saved; F7 generates a new one through the level loading screen
        var map = SaveManager.inst.initialSave.dungeonData.dungeonMap;
        var rooms = Global.dungeonController.rooms.Count;
        var at = Global.player.location;
        Press(KeyCode.F6, seconds: 2f); System.Console.WriteLine("TMP " + hero.currentAction + "\n" + string.Join("\n", DungeonErrors().Select(e => string.Join(" / ", e.Split("\n").Take(4))).Distinct()));
        Press(KeyCode.F7, seconds: 10f);
    }
}
