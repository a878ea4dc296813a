/*
 * Checks the side buttons on the dungeon action bar, each opening a window and setting
 * Global.activeScreen and Global.gamePaused. Buttons are pressed by invoking their onClick
 * directly, found by hierarchy path under ActionBar.inst or the open window. After each test,
 * DungeonErrors must be empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The action bar's side buttons in a level: the pause menu, the achievements and the old options window.</summary>
public class SideButtonTests : DungeonTest
{
    /// <summary>
    /// Finds the button by its child path under the window's transform and fires its onClick
    /// without any pointer input.
    /// </summary>
    static void Press(Component window, string path) => window.transform.Find(path).GetComponent<Button>().onClick.Invoke();

    static void Side(string name) => Press(ActionBar.inst, "SideButtons/" + name);

    [Fact]
    public void PauseOpensAndClosesThePauseMenu()
    {
        EnterDungeon(2);
        Side("Pause");
        Assert.True(PauseMenu.inst.gameObject.activeSelf);
        Assert.Equal((ActiveScreenType.Pause, true), (Global.activeScreen, Global.gamePaused));
        // The same button pressed a second time closes the menu.
        Side("Pause");
        Assert.False(PauseMenu.inst.gameObject.activeSelf);
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void ThePauseMenusExitToMapAsksInWords()
    {
        EnterDungeon(2);
        Side("Pause");
        Press(PauseMenu.inst, "ExitToMap");
        // The confirmation's texts are read from children of the message box's Window object.
        var box = Global.messageBox.transform.Find("Window");
        // Expected message, yes label and no label, in the same order as the paths mapped below.
        Assert.Equal(new[] { "Leave the dungeon? Your progress on this level will be lost.", "Leave", "Stay" },
            new[] { "Message", "YesButton/Label", "NoButton/Label" }.Select(p => box.Find(p).GetComponent<Text>().text));
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void AchievementsOpenFromTheBarAndClose()
    {
        EnterDungeon(2);
        var window = Object.FindObjectOfType<Achievements>();
        Side("Achivements");
        // The Achievements window shows and hides through its Canvas being enabled, not through
        // the object's active state.
        Assert.True(window.GetComponent<Canvas>().enabled);
        Assert.Equal((ActiveScreenType.Achievements, true), (Global.activeScreen, Global.gamePaused));
        Press(window, "ExitButton");
        Assert.Equal((false, ActiveScreenType.None, false), (window.GetComponent<Canvas>().enabled, Global.activeScreen, Global.gamePaused));
        Assert.Empty(DungeonErrors());
    }

    [Fact]
    public void TheOptionsGameSpeedToggleDividesTheActionTimes()
    {
        EnterDungeon(2);
        var options = Object.FindObjectOfType<Options>();
        Side("Options");
        Assert.Equal((true, ActiveScreenType.Options), (options.GetComponent<Canvas>().enabled, Global.activeScreen));
        var toggle = options.button.gameObject;
        // The speed toggle gets a pointer enter and then a click, sent through the event system as
        // a pointer would.
        ExecuteEvents.Execute<IPointerEnterHandler>(toggle, new PointerEventData(EventSystem.current), (h, d) => h.OnPointerEnter((PointerEventData)d));
        ExecuteEvents.Execute<IPointerClickHandler>(toggle, new PointerEventData(EventSystem.current), (h, d) => h.OnPointerClick((PointerEventData)d));
        // Lets half a second of game time run after the click before the speed is read.
        Run(0.5f);
        // The ShootBowAction is built after the toggle, so its animationTime of 0.125 reflects the
        // Fast speed.
        Assert.Equal((GameSpeedType.Fast, 0.125f), (Global.gameSpeed, new ShootBowAction(Global.player).animationTime));
        Press(options, "ExitButton");
        // Leaving the options window also clears the pause.
        Assert.Equal((false, false), (options.GetComponent<Canvas>().enabled, Global.gamePaused));
        Assert.Empty(DungeonErrors());
    }
}
