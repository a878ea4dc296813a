/*
 * Runs the tavern message board, where the whole party can be disbanded. Hovering highlights the
 * board and shows its tooltip. Clicking blocks input and opens an input box that asks for a
 * localized keyword. On confirm, DisbandParty checks the typed text against that keyword: a match
 * wipes the save data and resets the party, and any other text only shows an error box. While
 * every saved player is captured, the board flashes to draw attention, and the hover handlers
 * pause and restore that flashing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HighlightingSystem;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MessageBoardController : MonoBehaviour {
  public bool isHighlighted; // Была ли произведена подсветка.
  [HideInInspector] public Highlighter highlight; // Механизм подсветки.
  private string keyWord; // Кодовое слово для роспуска отряда.
  private TavernCharacters _tavernCharacters;

  /// <summary>
  /// Starts true and is cleared in Awake by any player without the Captured status, so an empty
  /// player list also counts as all captured.
  /// </summary>
  private bool allCaptured = true;

  public TavernCharacters tavernCharacters {
    // Looks up the scene's TavernCharacters on first use and caches it in the backing field.
    get { return _tavernCharacters ?? (_tavernCharacters = FindObjectOfType<TavernCharacters>()); }
    set { _tavernCharacters = value; }
  }

  private void Awake() {
    highlight = gameObject.AddComponent<Highlighter>();
    for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
      if (!SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured)) {
        allCaptured = false;
      }
    }
  }

  private void Start() {
    // Подсветка доски объявлений, если все персонажи в плену.
    if (allCaptured) {
      // Awake runs first, so allCaptured is final here; the flash alternates yellow and clear with
      // 0.5f passed as its timing.
      highlight.FlashingOn(Color.yellow, Color.clear, 0.5f);
    }
  }

  // Указать объект действия в событии щелчка.
  public void OnMouseDown() {
    if (!InputBlocker.inst.blockEnable) {
      // Блокировка на раздачу кликов.
      if (WorldMap.inst.movingToMap) {
        return;
      }

      // Роспуск отряда.
      if (TutorialUI.inst.screenType != ActiveScreenType.None) {
        return;
      }
      Global.activeScreen = ActiveScreenType.DisbandParty;
      Global.uiSound.ButtonClick(); // Звук клика.
      // Called before input is blocked, because OnMouseExit does nothing while blockEnable is
      // true; this clears the hover tooltip and highlight under the dialog.
      OnMouseExit();
      InputBlocker.inst.blockEnable = true;
      keyWord = ScriptLocalization.Get("Disband");
      // Ограничить длину ввода длиной кодового слова.
      Global.messageBoxWithInput.GetComponentInChildren<InputField>().characterLimit = keyWord.Length;
      Global.messageBoxWithInput.CallMessageBox(
        ScriptLocalization.Get("Party disband"),
        ScriptLocalization.Get("Disband party message"),
        2, ScriptLocalization.Get("Yes").ToUpper(),
        ScriptLocalization.Get("No").ToUpper(), () => {
          DisbandParty();
          OnMouseExit();
          // The typed text is cleared on both buttons, so the next dialog opens empty.
          Global.messageBoxWithInput.GetComponentInChildren<InputField>().text = string.Empty;
        }, () => {
          OnMouseExit();
          Global.messageBoxWithInput.GetComponentInChildren<InputField>().text = string.Empty;
          InputBlocker.inst.blockEnable = false;
          // The Cancel path unblocks input itself and resets the active screen only after a short
          // wait.
          StartCoroutine(ExitMessage());
        });
    }
  }

  /// <summary>
  /// Эффект наведения: подсветка и показ подсказки.
  /// </summary>

  // При наведении курсора по объекту.
  public void OnMouseEnter() {
    if (!InputBlocker.inst.blockEnable) {
      if (SceneManager.GetActiveScene().name != "Tavern") {
        return;
      }

      if (TutorialUI.inst.screenType != ActiveScreenType.None) {
        return;
      }

      if (allCaptured) {
        // Flashing is paused while hovered so the constant highlight shows instead.
        highlight.FlashingOff();
      }

      ToolTip.inst.ShowToolTip(string.Format(
          ScriptLocalization.Get("Message board")), gameObject, isTooltipTypeRight: false);

      highlight.ConstantOn(Color.yellow); // Подсветка объекта.
      isHighlighted = true;
    }
  }

  // Курсор в состоянии покоя.
  public void OnMouseExit() {
    // Блокировка на раздачу кликов.
    if (!InputBlocker.inst.blockEnable) {
      if (SceneManager.GetActiveScene().name != "Tavern") {
        return;
      }

      if (TutorialUI.inst.screenType != ActiveScreenType.None) {
        return;
      }

      if (allCaptured) {
        // Restores the flashing that OnMouseEnter paused, this time using the default arguments.
        highlight.FlashingOn();
      }

      ToolTip.inst.HideToolTip(gameObject);
      isHighlighted = false;
      // The coroutine clears the highlight only if isHighlighted is still false after its wait, so
      // re-entering in that gap keeps the board lit.
      StartCoroutine(HideCurrentObjectHighlight());
    }
  }

  // Прекращение подсветки.
  private IEnumerator HideCurrentObjectHighlight() {
    yield return new WaitForSeconds(0.001f);
    if (!isHighlighted) {
      highlight.ConstantOffImmediate();
    }
    yield return null;
  }

  // Закрыть всплывающее окно.
  private IEnumerator ExitMessage() {
    yield return new WaitForSeconds(0.005f);
    Global.activeScreen = ActiveScreenType.None;
    yield return null;
  }

  // Распустить отряд.
  public void DisbandParty() {
    // Если кодовое слово введено корректно.
    if (Global.messageBoxWithInput.GetComponentInChildren<InputField>().text.Equals(keyWord,
        System.StringComparison.OrdinalIgnoreCase)) {
      // Index 10 is selected before the save is deleted and the characters are prepared again.
      if (tavernCharacters.selectedCharacterIndex != 10) {
        tavernCharacters.selectedCharacterIndex = 10;
        tavernCharacters.SelectCharacter(tavernCharacters.selectedCharacterIndex);
      }

      // Обнулить сохранения пользователя.
      SaveManager.inst.DeleteAllSaveData();
      // Обновить инвентарь.
      Inventory.inst.UpdateItems();
      AchievementsController.inst.NewParty();

      // Переместить персонажей к бармену.
      tavernCharacters.CharacterPreparation();

      // Сообщение об успешном роспуске отряда.
      Global.messageBox.isActiveCompleteOrWrongMessage = true;
      // Both buttons carry the same callback, which releases the input block that OnMouseDown set
      // and clears the active screen.
      Global.messageBox.CallMessageBox(ScriptLocalization.Get("Disband party complete message"), 1,
          ScriptLocalization.Get("OK"), ScriptLocalization.Get("OK"), () => {
        InputBlocker.inst.blockEnable = false;
        Global.messageBox.isActiveCompleteOrWrongMessage = false;
        Global.activeScreen = ActiveScreenType.None;
      }, () => {
        InputBlocker.inst.blockEnable = false;
        Global.messageBox.isActiveCompleteOrWrongMessage = false;
        Global.activeScreen = ActiveScreenType.None;
      });

      Debug.Log("Party Disbaned");
    } else {
      // Сообщение о некорректном роспуске отряда.
      Global.messageBox.isActiveCompleteOrWrongMessage = true;
      // A wrong keyword leaves all data untouched and only unblocks input once the box is closed.
      Global.messageBox.CallMessageBox(ScriptLocalization.Get("Disband party wrong message"),
          1, ScriptLocalization.Get("OK"), ScriptLocalization.Get("OK"), () => {
        InputBlocker.inst.blockEnable = false;
        Global.messageBox.isActiveCompleteOrWrongMessage = false;
        Global.activeScreen = ActiveScreenType.None;
      }, () => {
        InputBlocker.inst.blockEnable = false;
        Global.messageBox.isActiveCompleteOrWrongMessage = false;
        Global.activeScreen = ActiveScreenType.None;
      });
    }
  }
}
