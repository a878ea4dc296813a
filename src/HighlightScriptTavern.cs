using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HighlightingSystem;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Классы для подсветки объектов.
/// </summary>

// Основной класс.
public class HighlightScriptTavern : MonoBehaviour {
  /// <summary>
  /// Models never get a Highlighter (see Awake), so highlight is null on them. The model branches
  /// of the mouse handlers always forward to the parent's script instead.
  /// </summary>
  protected Highlighter highlight; // Компонент, отвечающий за подсветку.
  public bool isHighlighted; // Была ли произведена подсветка.
  private TavernCharacters characters; // Компонент, отвечающий за смену персонажей.
  public int chipIndex; // Индекс объекта (структура chip).
  public TavernScreens screens; // Механизм всплывающих окон.
  public bool isInteractableScreen; // Является ли объект интерактивным экраном
  public ActiveScreenType screenType; // Тип всплывающего окна объекта.

  // Инициализация объектов и компонентов.
  void Awake() {
    // Фильтрация GameObjects по типу персонажа, так как объекты находятся на разных сценах.
    TavernCharacters[] tavernCharacters = FindObjectsOfType<TavernCharacters>();
    // With several TavernCharacters loaded from different scenes, the last one whose wasLoaded is
    // false is used. If all have wasLoaded set, or none exist, characters stays null.
    if (tavernCharacters.Length > 1) {
      for (int i = 0; i < tavernCharacters.Length; i++) {
        if (!tavernCharacters[i].wasLoaded) {
          characters = tavernCharacters[i];
        }
      }
    } else if (tavernCharacters.Length > 0) {
      characters = tavernCharacters[0];
    }

    // Если текущий объект - модель персонажа, у него нет компонента типа Highlighter.
    if (gameObject.tag == "Model") {
      return;
    }
    highlight = gameObject.AddComponent<Highlighter>();
  }

  // Установить активный класс в нажатом объекте.
  public void OnMouseDown() {
    if (!InputBlocker.inst.blockEnable) {
      // Блокировка на раздачу кликов.
      if (SceneManager.GetActiveScene().name != "Tavern" || WorldMap.inst.movingToMap) {
        return;
      }

      // Во время обучения доступен только объект текущего шага.
      if (screenType != TutorialUI.inst.screenType && TutorialUI.inst.screenType != ActiveScreenType.None) {
        // While a tutorial step is active, another object's click passes only when switchCharacter
        // equals its screenType. && binds before ||, so an object with type None is blocked when
        // switchCharacter is None too.
        if (TutorialUI.inst.switchCharacter != screenType ||
            TutorialUI.inst.switchCharacter == ActiveScreenType.None && screenType == ActiveScreenType.None) {
          return;
        }
      }
      // The click sound plays before the captured check, so clicking a captured hero still sounds.
      Global.uiSound.ButtonClick(); // Звук клика.

      // Если пользователь пытается выбрать персонажа в плену
      for (int i = 0; i < characters.chip.Length; i++) {
        for (int j = 0; j < SaveManager.inst.initialSave.players.Count; j++) {
          // Only hero objects (screenType None) are stopped here. Heroes are matched to save
          // players by the chip's name.
          if (characters.chip[chipIndex].name == SaveManager.inst.initialSave.players[j].name &&
              SaveManager.inst.initialSave.players[j].characterStatus.Contains(CharacterStatus.Captured) &&
              screenType == ActiveScreenType.None) {
            return;
          }
        }
      }

      // Выбор персонажа (не всплывающие окна).
      if (!isInteractableScreen) {
        characters.SelectCharacter(chipIndex);

        // Продолжение обучения.
        if (!SaveManager.inst.initialSave.tutorial && SaveManager.inst.initialSave.selectedPlayer ==
            CharactersEnums.Rogue) {
          // While the save's tutorial flag is false, selecting the Rogue restarts the tutorial text
          // from count 0.
          TutorialUI.inst.count = 0;
          TutorialUI.inst.StartTutorial(ScriptLocalization.Get("Tutorial Characters"), 0);
        } else if (!SaveManager.inst.initialSave.tutorial && SaveManager.inst.initialSave.selectedPlayer !=
                   CharactersEnums.Rogue && TutorialUI.inst.count != 1 && TutorialUI.inst.count != 3) {
          // The captured check is repeated without the screenType condition, so NextTutorial never
          // advances when the selected chip is a captured hero. Counts 1 and 3 never advance here
          // either.
          for (int i = 0; i < characters.chip.Length; i++) {
            for (int j = 0; j < SaveManager.inst.initialSave.players.Count; j++) {
              if (characters.chip[chipIndex].name == SaveManager.inst.initialSave.players[j].name &&
                  SaveManager.inst.initialSave.players[j].characterStatus.Contains(CharacterStatus.Captured)) {
                return;
              }
            }
          }
          TutorialUI.inst.NextTutorial();
        }
      } else if (screenType == ActiveScreenType.Achievements) { // Достижения включены всегда.
        screens.ShowInteractableScreen(screenType);
      } else if (SaveManager.inst.initialSave.GetPlayerData != null &&
          !SaveManager.inst.initialSave.GetPlayerData.characterStatus.Contains(CharacterStatus.Captured) &&
          Player.playerEnums.Contains(SaveManager.inst.initialSave.selectedPlayer)) {
        // Блокировка на появление окон, если выбранный персонаж попал в плен.
        screens.ShowInteractableScreen(screenType);
        // Every other screen needs selected player data that is not captured and is listed in
        // Player.playerEnums.
        CharacterInformationUIController.inst.HideInformationWindow();

        // Скрыть информацию о персонаже при открытии карты мира.
        if (transform.gameObject.name == "WorldMapTable") {
          // This matches the scene object's name, so renaming WorldMapTable drops this behaviour.
          CharacterInformationUIController.inst.canShowCharacterInformationUI = false;
        }
      }

    }
  }

  // Эффект наведения: подсветка и показ всплывающей подсказки.
  public void OnMouseEnter() {
    if (!InputBlocker.inst.blockEnable) {
      if (SceneManager.GetActiveScene().name != "Tavern") {
        return;
      }

      // Появление всплывающих подсказок обучения.
      if (screenType != TutorialUI.inst.screenType && TutorialUI.inst.screenType != ActiveScreenType.None &&
          TutorialUI.inst.switchCharacter != screenType) {
        return;
      }

      // A hero model lights its parent furniture through the parent's own script. The model is
      // never lit itself.
      if (gameObject != null && gameObject.tag == "Model") {
        bool isTrader = false;
        if (gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>() != null) {
          // Подсветка объекта-родителя (таким образом активируется
          // подсветка объекта окружения, объекта-родителя с текущим объектом-персонажем).
          gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>().OnMouseEnter();
          // Heroes placed under Trader get no captured tooltip.
          if (gameObject.transform.parent.name == "Trader") {
            isTrader = true;
          }
        }
        if (SaveManager.inst.initialSave.players != null && !isTrader && TutorialUI.inst.screenType == ActiveScreenType.None) {
          // tooltip пленного персонажа (номер локации).
          for (int i = 0; i < Global.gameLevels.Length; i++) {
            // Enum.Parse throws ArgumentException if the chip's name is not a CharactersEnums
            // member. The first level holding the hero wins, and the shown number is index + 1,
            // e.g. index 2 shows 3.
            if (Global.gameLevels[i].capturedPlayers.Length > 0 && Global.gameLevels[i].capturedPlayers
              .ContainsOne((CharactersEnums)System.Enum.Parse(typeof(CharactersEnums),
                characters.chip[chipIndex].transform.name))) {
              ToolTip.inst.ShowToolTip(
                string.Format(ScriptLocalization.Get(characters.chip[chipIndex].transform.name)) + string.Format(
                  ScriptLocalization.Get("Imprisoned Tooltip"), i + 1), gameObject,
                isTooltipTypeRight: false);
              break;
            }
          }
        }
      } else {
        // tooltip декорации.
        switch (screenType) {
          case ActiveScreenType.Inventory:
            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Inventory")),
              gameObject, isTooltipTypeRight: false);
            break;
          case ActiveScreenType.SkillsBook:
            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("SkillBook")),
              gameObject, isTooltipTypeRight: false);
            break;
          case ActiveScreenType.Achievements:
            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Achievements")),
              gameObject, isTooltipTypeRight: false); break;
          case ActiveScreenType.Trade:
            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Bartender")),
              gameObject, isTooltipTypeRight: false);
            break;
          case ActiveScreenType.SharedStash:
            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Shared stash")),
              gameObject, isTooltipTypeRight: false);
            break;
          case ActiveScreenType.RepairScreen:
            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Item Repair")),
              gameObject, isTooltipTypeRight: false);
            break;
          case ActiveScreenType.LegacyForge:
            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Legacy forge")),
              gameObject, isTooltipTypeRight: false);
            break;
          case ActiveScreenType.Monstropedia:
            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Monstropedia")),
              gameObject, isTooltipTypeRight: false);
            break;
          default: break;
        }
        // Выключение мигания, если объект является подсказкой в обучении.
        if (screenType == TutorialUI.inst.screenType) {
          // Flashing is turned off so the constant highlight shows on the current tutorial object.
          highlight.FlashingOff();
        }
        // Если персонаж в плену - не подсвечиваем его.
        if (!SaveManager.inst.initialSave.tutorial && screenType == ActiveScreenType.Players) {
          for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
            if (SaveManager.inst.initialSave.players[i].name == characters.chip[chipIndex].transform.name &&
                SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured)) {
              return;
            }
          }
        }

        highlight.ConstantOn(Color.yellow);
        isHighlighted = true;
      }
    }
  }

  // Эффект курсора покоя: прекращение подсветки и скрытие всплывающей подсказки.
  public void OnMouseExit() {
    // Блокировка на раздачу кликов.
    if (!InputBlocker.inst.blockEnable) {
      if (SceneManager.GetActiveScene().name != "Tavern") {
        return;
      }

      // Если декорация - объект-родитель, иначе - модель.
      if (gameObject != null && gameObject.tag == "Model") {
        if (gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>() != null) {
          // Пометить объект-родитель, как неподсвеченный.
          gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>().isHighlighted = false;
        }
        // Если объект-родитель не подсвечен, прекратить его подсветку.
        if (gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>() != null &&
            !gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>().isHighlighted) {
          gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>().OnMouseExit();
        }

        // Models never hide a tooltip themselves; the parent's exit does it.
        return;
      }


      ToolTip.inst.HideToolTip(gameObject);
      isHighlighted = false;

      // Если персонаж в плену - не убирать подсветку.
      if (!SaveManager.inst.initialSave.tutorial && screenType == ActiveScreenType.Players) {
        for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
          if (SaveManager.inst.initialSave.players[i].name == characters.chip[chipIndex].transform.name &&
              SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured)) {
            return;
          }
        }
      }

      // Turning off is deferred, so an OnMouseEnter that sets isHighlighted again before the wait
      // ends keeps the highlight on.
      StartCoroutine(HideCurrentObjectHighlight());
    }
  }

  private IEnumerator HideCurrentObjectHighlight() {
    yield return new WaitForSeconds(0.001f);
    if (!isHighlighted) {
      highlight.ConstantOffImmediate();
      // Если обучение: после отключения подсветки вернуть мигание
      // объекту текущего шага обучения.
      if (!SaveManager.inst.initialSave.tutorial &&
          screenType == TutorialUI.inst.screenType && TutorialUI.inst.screenType != ActiveScreenType.None) {
        // The current tutorial object flashes again once the constant highlight is off.
        highlight.FlashingOn(Color.yellow, Color.clear, 0.5f);
      }
    }
    yield return null;
  }

  private IEnumerator HideHighlight() {
    yield return new WaitForSeconds(0.001f);
    if (gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>() != null &&
        !gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>().isHighlighted) {
      gameObject.transform.parent.gameObject.GetComponentInParent<HighlightScriptTavern>().OnMouseExit();
    }
    yield return null;
  }
}
