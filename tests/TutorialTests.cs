/*
 * Plays a new game through the tutorial, then checks the save on disk and clicks through the
 * tavern. It first switches heroes with the character chips and then opens and leaves each tavern
 * screen in turn.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A new game played by clicks from the title menu's Play: the tutorial, level 1, the hero choice.</summary>
public class TutorialTests : GameTest
{
    [Fact]
    public void ANewGameGoesThroughTheTutorialAndLevelOneThenHeroesAndScreensAnswerClicks()
    {
        PlayTutorial();
        Run(1f);
        // The tutorial flag is read from the save file on disk, one second after the tutorial
        // ends.
        Assert.True(SaveManager.inst.Deserialize<GameDataContainer>(dataPath + "/Save/", "game save.json").tutorial);
        var chips = Object.FindObjectOfType<TavernCharacters>().chip;
        foreach (var hero in new[] { CharactersEnums.Mage, CharactersEnums.Warrior })
        {
            // Each chip is matched by the hero enum's name, and clicking it must make that hero
            // the active player.
            Click(chips.First(c => c.name == hero.ToString()));
            Run(1f);
            Assert.Equal(hero, Global.player.type);
        }
        Visit("TraderTutorial", ActiveScreenType.Trade, "TradeScreen", "ExitBtn");
        Visit("LootItemBottom", ActiveScreenType.SharedStash, "SharedStash", "Exit");
        Visit("SkillsBook", ActiveScreenType.SkillsBook, "SkillBook", "Exit");
        Visit("Gemstone", ActiveScreenType.LegacyForge, "LegacyForge", "Exit");
        // Covers errors logged across the whole run, tutorial included.
        Assert.Empty(errors);
    }
}
