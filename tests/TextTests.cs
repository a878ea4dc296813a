using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The texts the jobs' screens show (I2 terms), read where the user reads them.</summary>
public class TextTests : DungeonTest
{
    // The message board clicked: the dialog names the word to type; typed and confirmed, it disbands the party.
    [Fact]
    public void TheDisbandDialogNamesTheWordItTakes()
    {
        EnterTavern(0);
        Click(Object.FindObjectOfType<MessageBoardController>().gameObject);
        var dialog = Global.messageBoxWithInput;
        var word = Regex.Match(dialog.GetComponentInChildren<Text>().text, "\"([^\"]+)\"");
        Assert.True(word.Success, dialog.GetComponentInChildren<Text>().text);
        dialog.GetComponentInChildren<InputField>().text = word.Groups[1].Value;
        dialog.buttons[0].onClick.Invoke();
        Assert.Equal(CharactersEnums.Empty, SaveManager.inst.initialSave.selectedPlayer);
        Assert.Empty(errors);
    }

    // A skill learned at a shrine: the new skill panel the game then shows holds its description, with its damage in percent.
    [Fact]
    public void ALearnedSkillsTooltipGivesItsDamage()
    {
        EnterDungeon(2);
        var shrine = DungeonItemTests.PropBesideHero("SkillShrine");
        shrine.items.Add(new SkillItem(SkillBook.inst.GetSkill("Fire Ball").Clone()));   // a shrine's single item, as a saved one is restored
        Run(0.1f);
        Click(shrine.gameObject);
        Run(3f, () => shrine.chestIsEmpty);
        var skill = SkillBook.inst.GetSkill("Fire Ball");
        Assert.True(skill.isLearned);
        var panel = Tooltip.inst.transform;   // the host's slots: Part3 the new skill panel, Text6 its description
        Run(2f, () => panel.Find("Part3").gameObject.activeSelf);
        Assert.Contains(Mathf.RoundToInt(skill.effect[0].modifier * 100) + "%", panel.Find("Text6").GetComponent<Text>().text);
        Assert.Empty(DungeonErrors());
    }

    // In the tutorial, the prison door clicked while its guard lives: the hero's bubble says so in words, not the term's name.
    [Fact]
    public void ThePrisonDoorClickedBeforeItsGuardDiesIsAnsweredInWords()
    {
        var cell = ReachTheTrader().room.interactableEntities.OfType<SimpleDoor>().Single(d => d.entityType == InteractableEntityType.PrisonDoor);
        Run(10f, () => !SpeechBubble.inst.GetComponent<Canvas>().enabled);   // a bubble the walk there drew, gone
        Click(cell.gameObject.GetComponentInChildren<PrisonDoorScript>().gameObject);
        Assert.True(SpeechBubble.inst.GetComponent<Canvas>().enabled);
        Assert.NotEqual("TutorialEnemy", SpeechBubble.inst.GetComponentInChildren<Text>().text);
        Assert.Empty(errors);
    }
}
