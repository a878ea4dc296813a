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
        Click(tavern.gameObject);
        Run(5f, () => WorldMap.inst.isInteractable && WorldMapCameraController.inst.canMove);
        Assert.True(WorldMap.inst.isInteractable);
    }

    [Fact]
    public void ALevelChosenOnTheMapPicksItsObjectiveAndLoadsTheDungeonWithTheHero()
    {
        EnterTavern(0);
        var tavern = Object.FindObjectOfType<TavernController>();

        // Escape goes back to the tavern.
        ClickMap(tavern);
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
            var entrance = WorldMap.inst.locations[0].enterances[1].dungeon;   // level 2, revealed once the tutorial's level 1 is done, as the save read again at this start keeps it
            Assert.True(entrance.gameObject.activeInHierarchy && entrance.interactable);
            entrance.onClick.Invoke();
            Run(20f, () => loaded.Contains("DungeonScene"));
        }
        finally { SceneManager.sceneLoaded -= onLoad; }

        Assert.Equal(new[] { "DungeonScene" }, loaded);
        Assert.Equal(2, Global.GetCurrentLevelIndex);
        var level = WorldMap.inst.characterLocation[CharactersEnums.Warrior];   // the map's level, as the save held it before the scene's load read it again
        Assert.Equal(1, level.levelIndex);
        Assert.Same(level.dungeonEvent, Global.dungeonEvent);
        var title = Object.FindObjectOfType<DungeonTransition>().transform.Find("ObjectiveTitle").GetComponent<Text>();
        Assert.Equal(ScriptLocalization.Get(level.dungeonEvent.currentCondition.condition.conditionTitle), title.text);
        Assert.Equal(new[] { CharactersEnums.Warrior }, level.players);
        Assert.False(WorldMap.inst.gameObject.activeSelf);
        var saved = SaveManager.inst.Deserialize<GameDataContainer>(dataPath + "/Save/", "game save.json");
        Assert.Equal(new[] { CharactersEnums.Warrior }, saved.gameLevels[1].players);
        Assert.Equal(level.dungeonEvent.currentCondition.conditionType, saved.gameLevels[1].dungeonEvent.conditions[0].conditionType);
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
