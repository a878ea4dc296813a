/*
 * Drives the Tavern scene the way a player would, by invoking buttons, pointer events and
 * OnMouseDown handlers directly, then checks the shared state in SaveManager, Global and the
 * singletons. Title starts from a clean process and waits for the title menu. Play enters the
 * Tavern with a party already past the tutorial. Tests that change the save wait for the file to
 * be written. Tests that restart call EngineLoop.Reset before loading a scene again, so all that
 * carries over between starts is the files under dataPath.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The Tavern's hub jobs, from the title menu on, in the scene the host builds.</summary>
public class HubTests : GameTest
{
    string SavePath => Path.Combine(dataPath, "Save", "game save.json");
    /// <summary>
    /// These properties read the singletons on every access, so after a reset they return the newly
    /// built objects, not ones seen earlier.
    /// </summary>
    static GameDataContainer Save => SaveManager.inst.initialSave;
    static TavernMainMenu Menu => Object.FindObjectOfType<TavernController>().tavernMainMenu.GetComponent<TavernMainMenu>();

    /// <summary>A fresh start of the Tavern (no game data in memory), run until the title menu takes input.</summary>
    TavernMainMenu Title()
    {
        FreshProcess();
        TavernMainMenu.currentLevelStatus = false;
        EngineLoop.LoadSceneNow("Tavern");
        // Gives up to ten seconds of game time for the menu to accept input.
        Run(10f, () => Menu.enableMainMenu);
        return Menu;
    }

    /// <summary>Play on a party past the tutorial (the save the tutorial path left), run until a hero can be chosen.</summary>
    TavernCharacters Play()
    {
        EnterTavern(0);
        return Object.FindObjectOfType<TavernCharacters>();
    }

    /// <summary>
    /// A chip is found by its object name, which must equal the hero's enum name. First throws if
    /// no chip matches.
    /// </summary>
    static void Click(TavernCharacters characters, CharactersEnums hero) => Click(characters.chip.First(c => c.name == hero.ToString()));

    /// <summary>
    /// GameObject.Find only finds active objects, so the named button must be showing. The event is
    /// blank apart from the current EventSystem.
    /// </summary>
    static void PointerUp(string name) => ExecuteEvents.Execute<IPointerUpHandler>(GameObject.Find(name),
        new PointerEventData(EventSystem.current), (h, d) => h.OnPointerUp((PointerEventData)d));

    /// <summary>Runs until the save is complete.</summary>
    void WaitForSave()
    {
        // One second of game time lets the save start before the file is polled.
        Run(1f);
        Assert.True(System.Threading.SpinWait.SpinUntil(() =>
        {
            // FileShare.None fails with IOException while another handle is open, and a non-zero
            // length rules out a file just created. Polling goes on for up to five seconds.
            try { using (File.Open(SavePath, FileMode.Open, FileAccess.Read, FileShare.None)) return new FileInfo(SavePath).Length > 0; }
            catch (IOException) { return false; }
        }, 5000));
    }

    [Fact]
    public void NewGameBuildsThePartyAndPlayGoesToHeroSelection()
    {
        var menu = Title();
        // Seven distinct hero types make up a new party.
        Assert.Equal(7, Save.players.Select(p => p.characterEnum).Distinct().Count());
        // Global and the save share one level array, so changes made through Global reach the
        // save.
        Assert.Same(Save.gameLevels, Global.gameLevels);
        Assert.Equal((100, 0), (Global.gameLevels.Length, Global.player.goldValue));
        Assert.NotEmpty(SkillBook.inst.allSkills);
        Assert.All(SharedStash.inst.tabState, Assert.False);
        Assert.All(new object[] { Global.trader, SaveManager.inst.gameOptions, SaveManager.inst.gameAchievements }, Assert.NotNull);
        Assert.False(Object.FindObjectOfType<TavernController>().tavernLoading.activeSelf);

        // Play hides the menu and hands over to hero selection, which may take up to three seconds
        // to enable.
        menu.playButton.onClick.Invoke();
        var characters = Object.FindObjectOfType<TavernCharacters>();
        Run(3f, () => characters.selectionEnabled);
        Assert.True(characters.selectionEnabled);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void ChoosingAHeroKeepsThePreviousOneAndACapturedOneShowsTheMap()
    {
        var characters = Play();
        Click(characters, CharactersEnums.Mage);
        Assert.Equal(CharactersEnums.Mage, Global.player.type);
        // The name is set before switching heroes, so the next step can show that the Mage's data
        // was written back.
        Global.player.selectedName = "Merlin";

        Click(characters, CharactersEnums.Archer);
        // Switching heroes records the new type as the selected player and keeps the previous
        // hero's data, name included.
        Assert.Equal((CharactersEnums.Archer, CharactersEnums.Archer), (Global.player.type, Save.selectedPlayer));
        Assert.Equal("Merlin", Save.GetPlayerDataByType(CharactersEnums.Mage).selectedName);

        // a captured hero's chip takes the camera to the map, to the level that holds him
        Save.GetPlayerDataByType(CharactersEnums.Warrior).characterStatus.Add(CharacterStatus.Captured);
        Click(characters, CharactersEnums.Warrior);
        // The camera move starts at once; after two seconds the map accepts input.
        Assert.True(WorldMap.inst.movingToMap);
        Run(2f);
        Assert.True(WorldMap.inst.isInteractable);
        Assert.Empty(errors);
    }

    [Fact]
    public void RenamingAHeroSavesTheNameAndAnEmptyNameChangesNothing()
    {
        Click(Play(), CharactersEnums.Paladin);
        // The true argument includes inactive children, since the input field stays hidden until
        // the edit button is pressed.
        var input = Object.FindObjectOfType<CharacterInformationUIController>().GetComponentInChildren<InputField>(true);
        PointerUp("CharacterInformationEditUIButton");
        input.text = "Roland";
        PointerUp("CharacterInformationCheckmarkUIButton");
        Assert.Equal("Roland", Global.player.selectedName);
        Assert.Equal("Roland", Save.GetPlayerDataByType(CharactersEnums.Paladin).selectedName);
        // The heading is built as "name, THE type".
        Assert.Equal("Roland, THE Paladin", GameObject.Find("CharacterName").GetComponent<Text>().text);
        WaitForSave();

        PointerUp("CharacterInformationEditUIButton");
        // Reopening the editor shows the current name.
        Assert.Equal("Roland", input.text);
        // An empty name is committed but ignored; the previous name stays.
        input.text = "";
        PointerUp("CharacterInformationCheckmarkUIButton");
        Assert.Equal("Roland", Global.player.selectedName);
        Assert.Empty(errors);
    }

    [Fact]
    public void SaveIsReadBackOnTheNextStartAndABrokenOneIsKeptAside()
    {
        Click(Play(), CharactersEnums.Rogue);
        Global.player.goldValue = 321;
        Global.player.selectedName = "Vexilla Ravenhart";
        // SavePlayerData copies the gold and name from Global.player into the save. SaveGame then
        // writes that together with the levels, stash and skills.
        Save.SavePlayerData();
        Global.gameLevels[0].isRevealed = true;
        SharedStash.inst.savedItems[0, 3] = new ScrollOfReturn(2);
        SkillBook.inst.allSkills[1].isLearned = true;
        SaveManager.inst.SaveGame();
        WaitForSave();
        Assert.DoesNotContain("Vexilla Ravenhart", File.ReadAllText(SavePath));   // encrypted

        // Reset drops all engine state, so the next Title has to rebuild everything from the file.
        EngineLoop.Reset();
        Title();
        Assert.Equal((CharactersEnums.Rogue, 321, 7), (Global.player.type, Global.player.goldValue, Save.players.Count));
        Assert.Equal("Vexilla Ravenhart", Save.GetPlayerDataByType(CharactersEnums.Rogue).selectedName);
        Assert.True(Global.gameLevels[0].isRevealed);
        Assert.IsType<ScrollOfReturn>(SharedStash.inst.savedItems[0, 3]);
        Assert.True(SkillBook.inst.allSkills[1].isLearned);

        EngineLoop.Reset();
        // Text that cannot be read as a save.
        File.WriteAllText(SavePath, "not a save");
        Title();
        // The unreadable file is kept beside the save under a "_broken" suffix, and the game
        // starts fresh: no selected hero, zero gold, level 0 hidden.
        Assert.True(File.Exists(SavePath + "_broken"));
        Assert.Equal((CharactersEnums.Empty, 0), (Save.selectedPlayer, Global.player.goldValue));
        Assert.False(Global.gameLevels[0].isRevealed);
        Assert.Empty(errors);
    }

    [Fact]
    public void OptionsAcceptCancelAndDefaultAndTheSplashReadsThem()
    {
        var menu = Title();
        // The options screen lives in the views table of the DoNotDestroyObject on
        // UserInterfaceCamera.
        var view = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>().views["OptionsScreen"].GetComponent<OptionsScreenView>();
        System.Action<string> press = path => view.transform.Find(path).GetComponent<Button>().onClick.Invoke();
        // Reads options.json straight from disk, so the checks below see what was written, not
        // what is in memory.
        System.Func<OptionsContainer> file = () => SaveManager.inst.Deserialize<OptionsContainer>(dataPath + "/Options/", "options.json", false);
        menu.optionBtn.onClick.Invoke();
        Run(0.1f);
        press("ResolutionSelectableButton/Previous");
        press("QualitySelectableButton/Previous");
        // Setting isOn raises onValueChanged, so the screen picks up vsync off as if the toggle
        // had been clicked.
        view.transform.Find("VsyncToggle").GetComponent<Toggle>().isOn = false;
        press("TargetFrameSelectableButton/Next");
        view.musicVolume.value = 0.2f;
        press("OKButton");
        Global.messageBox.buttons[0].onClick.Invoke();   // keep the changes
        Run(0.1f);
        // After the 0.1 second run, the changes have reached the screen size, the quality level,
        // vSyncCount and the frame rate.
        Assert.Equal((1600, 900, 1, 0, 120), (Screen.width, Screen.height, QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount, Application.targetFrameRate));
        Assert.Equal(0.2f, SaveManager.inst.volumeController.musicVolume);
        Assert.Equal(1600, file().resolution.width);

        menu.optionBtn.onClick.Invoke();
        view.musicVolume.value = 0.9f;
        // Cancel returns the slider to the last accepted value, 0.2, and leaves the stored option
        // at 0.2.
        press("CancelButton");
        Assert.Equal((0.2f, 0.2f), (view.musicVolume.value, SaveManager.inst.gameOptions.musicVol));

        menu.optionBtn.onClick.Invoke();
        // Default resets the options both in memory and in the file, with music at 0.5.
        press("DefaultButton");
        Assert.Equal((0.5f, 0.5f), (SaveManager.inst.gameOptions.musicVol, file().musicVol));
        Assert.Empty(errors);

        EngineLoop.Reset();
        // The Splash scene reads options.json when it loads and applies its resolution, so
        // 1600×900 comes back after the reset.
        EngineLoop.LoadSceneNow("Splash");
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
    }

    [Fact]
    public void AResolutionRefusedOrCancelledLeavesTheOldOne()
    {
        var menu = Title();
        var view = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>().views["OptionsScreen"].GetComponent<OptionsScreenView>();
        System.Action<string> press = path => view.transform.Find(path).GetComponent<Button>().onClick.Invoke();
        System.Func<int> saved = () => SaveManager.inst.Deserialize<OptionsContainer>(dataPath + "/Options/", "options.json", false).resolution.width;
        // The width before any change, against which both the refused path and the cancelled path
        // are checked.
        var width = Screen.width;
        menu.optionBtn.onClick.Invoke();
        Run(0.1f);
        // Opening and cancelling once without changes must leave nothing behind before the real
        // attempt.
        press("CancelButton");
        menu.optionBtn.onClick.Invoke();
        press("ResolutionSelectableButton/Previous");
        press("OKButton");
        Global.messageBox.buttons[1].onClick.Invoke();   // "No" to keeping the changes
        Run(0.1f);
        // Answering "No" puts the old width back on screen and in the file.
        Assert.Equal((width, width), (Screen.width, saved()));

        // Second path: change the resolution, then cancel without pressing OK.
        press("ResolutionSelectableButton/Previous");
        press("CancelButton");
        Run(0.1f);
        Assert.Equal((width, width, width), (Screen.width, saved(), SaveManager.inst.gameOptions.resolution.width));
        Assert.Empty(errors);
    }

    [Fact]
    public void DisbandingTakesOnlyTheWordAndResetsTheParty()
    {
        Click(Play(), CharactersEnums.Mage);
        // Kept as a reference, so the final checks read changes made to this same object.
        var legacy = Save.legacyStats;
        legacy.availableLegacyPoints = 3;
        legacy.usedLegacyPoints = 2;
        Global.player.goldValue = 50;
        Global.player.selectedName = "Merlin";
        Save.SavePlayerData();
        Global.gameLevels[0].isRevealed = true;
        SharedStash.inst.savedItems[0, 3] = new ScrollOfReturn(2);
        SkillBook.inst.allSkills[1].isLearned = true;
        var input = Global.messageBoxWithInput.GetComponentInChildren<InputField>();
        // "Disperse" is not accepted and leaves the gold at 50. Lowercase "disband" is accepted.
        // Either word brings up an outcome box whose third button is OK. Input stays blocked until
        // OK is pressed.
        foreach (var word in new[] { "Disperse", "disband" })
        {
            // Clicking the message board opens the input box.
            Object.FindObjectOfType<MessageBoardController>().OnMouseDown();
            input.text = word;
            Global.messageBoxWithInput.buttons[0].onClick.Invoke();
            Assert.True(InputBlocker.inst.blockEnable);
            Global.messageBox.buttons[2].onClick.Invoke();   // OK on the outcome
            Assert.False(InputBlocker.inst.blockEnable);
            Run(0.1f);
            if (word == "Disperse") Assert.Equal(50, Global.player.goldValue);
        }
        // After the disband: zero gold, no selected hero, the Mage's name back to its type, level
        // 0 hidden again under its clouds, the stash slot and the skill cleared, no trader, legacy
        // points reset to 5 and 0, one new party counted, and the save still on disk.
        Assert.Equal((0, CharactersEnums.Empty), (Global.player.goldValue, Save.selectedPlayer));
        Assert.Equal("Mage", Save.GetPlayerDataByType(CharactersEnums.Mage).selectedName);
        Assert.False(Save.gameLevels[0].isRevealed);
        Assert.True(WorldMap.inst.locations[0].clouds.activeSelf);
        Assert.Null(SharedStash.inst.savedItems[0, 3]);
        Assert.False(SkillBook.inst.allSkills[1].isLearned);
        Assert.Null(Save.trader);
        Assert.Equal((5, 0), (legacy.availableLegacyPoints, legacy.usedLegacyPoints));
        Assert.Equal(1, SaveManager.inst.gameAchievements.timesStartedNewParty);
        Assert.True(File.Exists(SavePath));
        Assert.Empty(errors);
    }

    [Fact]
    public void PlayAfterADisbandStartsTheNewPartysGame()
    {
        Click(Play(), CharactersEnums.Mage);
        // Marked complete before the disband, so the new party can be shown to start without it.
        Global.gameLevels[0].isCompleted = true;
        Object.FindObjectOfType<MessageBoardController>().OnMouseDown();
        Global.messageBoxWithInput.GetComponentInChildren<InputField>().text = "disband";
        Global.messageBoxWithInput.buttons[0].onClick.Invoke();
        Global.messageBox.buttons[2].onClick.Invoke();
        // The exit door leads back to the title menu, where Play starts the new party.
        Object.FindObjectOfType<TavernExit>().OnMouseDown();
        Run(1f);
        Menu.playButton.onClick.Invoke();
        var characters = Object.FindObjectOfType<TavernCharacters>();
        // Selection is enabled before the input blocker lifts, so the wait is for both.
        Run(3f, () => characters.selectionEnabled && !InputBlocker.inst.blockEnable);
        Click(characters, CharactersEnums.Paladin);
        // RequireReceiver makes SendMessage log an error if nothing on the TavernController's
        // object handles OnMouseDown, and that error would end up in errors.
        Object.FindObjectOfType<TavernController>().gameObject.SendMessage("OnMouseDown", SendMessageOptions.RequireReceiver);
        // Up to five seconds for the world map to take input and its camera to move.
        Run(5f, () => WorldMap.inst.isInteractable && WorldMapCameraController.inst.canMove);
        Assert.Equal((CharactersEnums.Paladin, false), (Save.selectedPlayer, Global.gameLevels[0].isCompleted));
        // The new party's first level is revealed, and the completion from before the disband is
        // gone.
        Assert.True(Save.gameLevels[0].isRevealed);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheExitDoorBringsBackTheMenuWhoseExitQuitsAndLinksOpen()
    {
        Play();
        Object.FindObjectOfType<TavernExit>().OnMouseDown();
        Run(1f);
        var menu = Menu;
        // The menu is back fully visible, with its exit button enabled.
        Assert.Equal((true, 1f, true), (menu.gameObject.activeSelf, menu.GetComponent<CanvasGroup>().alpha, menu.exitBtn.interactable));
        menu.exitBtn.onClick.Invoke();
        // The exit button's quit request is recorded by EngineLoop.
        Assert.True(EngineLoop.QuitRequested);
        foreach (var link in new[] { "FacebookButton", "TwitterButton", "GoogleButton" })
            menu.transform.Find(link).GetComponent<Button>().onClick.Invoke();
        // Each of the three link buttons opens a different URL.
        Assert.Equal(3, Application.OpenedURLs.Distinct().Count());
        Assert.Empty(errors);
    }
}
