using System.Text.RegularExpressions;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The texts the jobs' screens show (I2 terms), read where the user reads them.</summary>
public class TextTests : GameTest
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
}
