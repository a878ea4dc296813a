using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Entering a level from the world map, as the host builds the Tavern.</summary>
public class WorldMapTests : GameTest
{
    /// <summary>The tavern's map is clicked; runs until the map takes input.</summary>
    void ClickMap(TavernController tavern)
    {
        tavern.gameObject.SendMessage("OnMouseDown", SendMessageOptions.RequireReceiver);
        Run(5f, () => WorldMap.inst.isInteractable && WorldMapCameraController.inst.canMove);
        Assert.True(WorldMap.inst.isInteractable);
    }

    [Fact]
    public void ALevelChosenOnTheMapPlaysItsIntroPicksItsObjectiveAndLoadsTheDungeonWithTheHero()
    {
        EngineLoop.LoadSceneNow("Tavern");
        var tavern = Object.FindObjectOfType<TavernController>();
        var menu = tavern.tavernMainMenu.GetComponent<TavernMainMenu>();
        Run(20f, () => menu.enableMainMenu);
        var save = SaveManager.inst.initialSave;
        save.tutorial = true;
        menu.playButton.onClick.Invoke();
        Run(2f);
        var characters = Object.FindObjectOfType<TavernCharacters>();
        characters.SelectCharacter(Array.FindIndex(characters.chip, c => c.name == "Warrior"));
        Assert.Equal(CharactersEnums.Warrior, Global.player.type);

        // The first visit reveals level 1; Escape goes back to the tavern.
        ClickMap(tavern);
        Assert.True(Global.gameLevels[0].isRevealed);
        Input.PressKey(KeyCode.Escape);
        Run(2f);
        Assert.False(WorldMap.inst.isInteractable);
        Assert.Equal(new Vector3(0f, 2.35f, 13.07f), Camera.main.transform.position);
        ClickMap(tavern);

        var loaded = new List<string>();
        Action<Scene, LoadSceneMode> onLoad = (scene, mode) => loaded.Add(scene.name);
        SceneManager.sceneLoaded += onLoad;
        try
        {
            WorldMap.inst.locations[0].enterances[0].dungeon.onClick.Invoke();
            Run(1f, () => TilesetIntroLoader.inst.movieIsPlaying);
            Assert.True(TilesetIntroLoader.inst.gameObject.activeSelf);   // the region's intro, on the first visit
            Assert.False(save.dungeonIntro);
            Run(20f, () => loaded.Contains("DungeonScene"));
        }
        finally { SceneManager.sceneLoaded -= onLoad; }

        Assert.Equal(new[] { "DungeonScene" }, loaded);
        Assert.True(save.dungeonIntro);
        Assert.Equal(1, Global.GetCurrentLevelIndex);
        var level = Global.gameLevels[0];
        Assert.IsType<DefeatCondition>(level.dungeonEvent.currentCondition);
        Assert.Same(level.dungeonEvent, Global.dungeonEvent);
        var title = Object.FindObjectOfType<DungeonTransition>().transform.Find("ObjectiveTitle").GetComponent<Text>();
        Assert.Equal(ScriptLocalization.Get("Defeat all enemies"), title.text);
        Assert.Equal(new[] { CharactersEnums.Warrior }, level.players);
        Assert.Same(level, WorldMap.inst.characterLocation[CharactersEnums.Warrior]);
        Assert.False(WorldMap.inst.gameObject.activeSelf);
        var saved = SaveManager.inst.Deserialize<GameDataContainer>(dataPath + "/Save/", "game save.json");
        Assert.Equal(new[] { CharactersEnums.Warrior }, saved.gameLevels[0].players);
        Assert.Equal(ConditionType.DefeatAllEnemies, saved.gameLevels[0].dungeonEvent.conditions[0].conditionType);
        Assert.Empty(errors);

        // The dungeon is generated with the hero inside.
        Run(10f, () => Global.dungeonController != null && Global.dungeonController.dungeonIsLoaded);
        Assert.Equal("DungeonScene", SceneManager.GetActiveScene().name);
        Assert.NotEmpty(Global.dungeonController.rooms);
        Assert.Contains(Global.player, Global.dungeonController.characters);
        Assert.Contains(Global.player, Global.player.room.characters);

        // Every level the map offers has an objective.
        for (Global.GetCurrentLevelIndex = 1; Global.GetCurrentLevelIndex <= Global.gameLevels.Length; Global.GetCurrentLevelIndex++)
            Assert.NotEmpty(new EventGenerator().dungeonEvent.conditions);
    }
}
