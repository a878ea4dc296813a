using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DungeonTests : GameTest
{
    readonly ITestOutputHelper output;
    public DungeonTests(ITestOutputHelper output) { this.output = output; }

    void NewGameAt(int level, CharactersEnums hero = CharactersEnums.Warrior)
    {
        Host.SceneSetup.PersistentObjects();
        SaveManager.inst.initialSave.selectedPlayer = hero;
        Global.player = new Player(SaveManager.inst.initialSave.GetPlayerData);
        Global.GetCurrentLevelIndex = level;
        Global.gameLevels = SaveManager.inst.initialSave.gameLevels;   // as the world map's MapItems does
        Global.gameLevels[level - 1].dungeonEvent = Global.dungeonEvent = new EventGenerator().dungeonEvent;
        Global.gameLevels[level - 1].players.Add(hero);
    }

    [Fact]
    public void Explore()
    {
        NewGameAt(1);
        EngineLoop.LoadSceneNow("DungeonScene");
        Run(3f);
        foreach (var e in errors.Distinct().Take(8)) output.WriteLine("ERR " + e);
        output.WriteLine("errors " + errors.Count + " rooms " + Global.dungeonController?.rooms.Count + " chars " + Global.dungeonController?.characters.Count);
    }
}
