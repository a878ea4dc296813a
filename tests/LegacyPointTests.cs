/*
 * Checks that a legacy point spent in the tavern hero screen raises the hero's strength and
 * reaches the save file. The test gives the initial save two available points, opens the screen
 * through the inventory bag, and presses StrengthUp. It then presses ExitButton and watches the
 * save file's write time change before reading the current save.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Legacy points (the forge adds them to the save) are spent on stats in the hero screen opened in the tavern.</summary>
public class LegacyPointTests : GameTest
{
    static Button Part(string path) => GameObject.Find("Inventory").transform.Find(path).GetComponent<Button>();

    [Fact]
    public void HeroScreenSpendsALegacyPointOnStrengthAndSavesOnExit()
    {
        EnterTavern(0);
        // The points object is the one inside initialSave, so the asserts after the click see the
        // screen's changes on it directly.
        var points = SaveManager.inst.initialSave.legacyStats;
        points.availableLegacyPoints = 2;
        // Baselines taken before the click, so the asserts compare by one step rather than against
        // fixed numbers.
        int used = points.usedLegacyPoints, strength = Global.player.strength.initial;

        GameObject.Find("InventoryBag").GetComponent<HighlightScriptTavern>().OnMouseDown();
        Assert.Equal(ActiveScreenType.Inventory, Global.activeScreen);
        var up = GameObject.Find("Inventory").GetComponentsInChildren<Button>().First(b => b.name == "StrengthUp");
        Assert.True(up.interactable);
        up.onClick.Invoke();
        Assert.Equal(strength + 1, Global.player.strength.initial);
        Assert.Equal(1, points.availableLegacyPoints);
        Assert.Equal(used + 1, points.usedLegacyPoints);

        var saveFile = Path.Combine(dataPath, "Save", "game save.json");
        // A missing file gives default, so any later write time counts as a change.
        var saved = File.Exists(saveFile) ? File.GetLastWriteTimeUtc(saveFile) : default;
        GameObject.Find("Inventory").GetComponentsInChildren<Button>().First(b => b.name == "ExitButton").onClick.Invoke();
        // The condition turns true once the file exists with a new write time, and the assert
        // below fails if that never happened within the second.
        Run(1f, () => File.Exists(saveFile) && File.GetLastWriteTimeUtc(saveFile) != saved);
        Assert.NotEqual(saved, File.GetLastWriteTimeUtc(saveFile));
        System.Threading.Thread.Sleep(300);   // the game writes the file
        // The saved hero is the entry whose characterEnum matches the active player's type.
        var hero = SaveManager.inst.currentSave.players.First(p => p.characterEnum == Global.player.type);
        Assert.Equal(strength + 1, hero.strength.initial);
        Assert.Equal(1, SaveManager.inst.currentSave.legacyStats.availableLegacyPoints);
        // Only up to three distinct errors go into the failure message.
        Assert.True(errors.Count == 0, string.Join("\n", errors.Distinct().Take(3)));
    }
}
