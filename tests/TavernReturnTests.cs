using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Back in the Tavern by clicks and keys: the title menu after a level, the map's way back, the title menu's achievements.</summary>
public class TavernReturnTests : DungeonTest
{
    static TavernMainMenu TitleMenu => Object.FindObjectOfType<TavernController>().tavernMainMenu.GetComponent<TavernMainMenu>();

    [Fact]
    public void InALevelTheEntranceDoorSpeaksEscapeOpensThePauseMenuEachTimeAndBackInTheTavernTheTitleMenuPlays()
    {
        Enter(2, ConditionType.DefeatAllEnemies);   // no crystals, whose OnDestroy throws as the level unloads (LevelBuildTests)
        // the entrance door, shut behind the hero: a click shows his speech bubble
        var entrance = Global.dungeonController.rooms.SelectMany(r => r.interactableEntities).OfType<SimpleDoor>()
            .First(d => d.entityType == InteractableEntityType.FakeDoor && d.gameObject.GetComponentInChildren<DungeonEnteranceDoor>().enteranceRoom);
        Click(entrance.gameObject.GetComponentInChildren<HighlightScriptDoors>().gameObject);
        Run(0.5f);
        Assert.True(SpeechBubble.inst.GetComponent<Canvas>().enabled);
        Assert.Empty(DungeonErrors());

        // Escape opens the pause menu; after its Resume, Escape opens it again
        var menu = PauseMenu.inst.gameObject;
        foreach (var resume in new[] { true, false })
        {
            Input.PressKey(KeyCode.Escape);
            Run(0.2f);
            Assert.True(menu.activeSelf);
            if (resume) { Press(Button(PauseMenu.inst, "Resume")); Assert.False(menu.activeSelf); }
        }

        // left by its exit to the map; in the Tavern the exit door shows the title menu: Play, and a hero chosen
        Press(Button(PauseMenu.inst, "ExitToMap"));
        Run(0.5f);
        Press(Button(Global.messageBox, "YesButton"));
        Run(20f, () => SceneManager.GetActiveScene().name == "Tavern" && !InputBlocker.inst.blockEnable);
        Run(3f);
        Click(GameObject.Find("ExitDoor"));
        Run(1f);
        var title = TitleMenu;
        Assert.True(title.playButton.interactable && title.optionBtn.interactable && title.exitBtn.interactable);
        Press(title.playButton);
        var characters = Object.FindObjectOfType<TavernCharacters>();
        Run(3f, () => !title.gameObject.activeSelf && !InputBlocker.inst.blockEnable);
        Assert.False(title.gameObject.activeSelf);
        Click(characters.chip.First(c => c.name == "Mage"));
        Run(1f);
        Assert.Equal(CharactersEnums.Mage, Global.player.type);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheMapIsLeftByItsButtonAndTheTitleMenuOpensAndClosesTheAchievements()
    {
        EnterTavern(0);
        Click(Object.FindObjectOfType<TavernController>().gameObject);
        Run(10f, () => WorldMap.inst.isInteractable);
        Press(WorldMap.inst.moveToTavernButton);
        Run(3f);
        Assert.False(WorldMap.inst.isInteractable);
        Assert.False(InputBlocker.inst.blockEnable);

        // the exit door's title menu: its Achievements opened, closed by Escape, opened again and closed by the window's exit
        Click(GameObject.Find("ExitDoor"));
        Run(1f);
        var menu = TitleMenu;
        var window = menu.achievements.GetComponent<Canvas>();
        foreach (var byEscape in new[] { true, false })
        {
            Press(Button(menu, "AchievementsButton"));
            Run(0.2f);
            Assert.True(window.enabled);
            Assert.Equal(ActiveScreenType.Achievements, Global.activeScreen);
            if (byEscape) Input.PressKey(KeyCode.Escape); else Press(Button(window, "ExitButton"));
            Run(0.2f);
            Assert.False(window.enabled);
            Assert.Equal(ActiveScreenType.None, Global.activeScreen);
        }
        Assert.Empty(errors);
    }
}
