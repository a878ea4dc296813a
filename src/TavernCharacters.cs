using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using System.Collections.Generic;
using I2.Loc;

public class TavernCharacters : MonoBehaviour {
    #region PUBLIC VARIABLES
    public GameObject[] chip;
    public GameObject trader;
    public Vector3[] initialPosition;
    public Vector3[] selectedPosition;
    public GameObject characterSpotlight;
    public bool selectionEnabled = false;
    public bool noSelectedCharacterCantSelectObjects = false;
    public TavernMainMenu tavernMainMenu;
    #endregion

    #region PRIVATE VARIABLES
    public int _selectedCharacterIndex = 10;
    private int lastSelectedCharacter;
    private float animationMove = 0.5f;
    private float animationMoveDivBy2 = 0.25f;
    private List<PlayersChipModel> chips;
    #endregion

    #region PUBLIC ACCESSORS
    public int selectedCharacterIndex
    {
        get
        {
            return _selectedCharacterIndex;
        }
        set
        {
            _selectedCharacterIndex = value;
        }
    }
    public bool wasLoaded = false;
    public bool selectedCharacter = true;
    public bool canShowCharacterInformationUI = false;
    #endregion

    #region START
    public void Start()
    {
        wasLoaded = true;
        tavernMainMenu = FindObjectOfType<TavernMainMenu>();

        CharacterPreparation();

        CharacterContainer playerData = null;
        if (SaveManager.inst.initialSave.GetPlayerData != null)
        {
            playerData = SaveManager.inst.initialSave.GetPlayerData.Clone();
        }
        if (Inventory.inst.currentView.mainObject != null)
        {
            for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
            {
                SaveManager.inst.initialSave.selectedPlayer = SaveManager.inst.initialSave.players[i].characterEnum;
                Inventory.inst.currentView.UpdateItems(SaveManager.inst.initialSave.players[i].LoadCharacter(new Character(), false));
            }
            if (playerData != null)
            {
                for (int j = 0; j < SaveManager.inst.initialSave.players.Count; j++)
                {
                    if (playerData.characterEnum == SaveManager.inst.initialSave.players[j].characterEnum)
                    {
                        SaveManager.inst.initialSave.selectedPlayer = playerData.characterEnum;
                        SaveManager.inst.initialSave.players[j] = playerData;
                        Inventory.inst.currentView.UpdateItems(playerData.LoadCharacter(new Character(), false));
                        break;
                    }
                }
            }
        }
    }

    public void CharacterPreparation()
    {
        chips = new List<PlayersChipModel>();
        for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
        {
            for (int j = 0; j < chip.Length; j++)
            {
                if (chip[j].gameObject != null)
                {
                    if (chip[j].name == SaveManager.inst.initialSave.players[i].characterEnum.ToString())
                    {
                        GameObject playerModel = chip[j].transform.GetChild(0).gameObject.transform.FindChild(SaveManager.inst.initialSave.players[i].characterEnum.ToString()).gameObject;
                        GameObject banner = chip[j].transform.GetChild(0).gameObject.transform.FindChild("banner").gameObject;
                        chips.Add(new PlayersChipModel(playerModel, banner));
                        if (SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured))
                        {
                            chips[chips.Count - 1].playerModel.SetActive(false);
                            chips[chips.Count - 1].bannerModel.SetActive(true);
                        }
                        else
                        {
                            chips[chips.Count - 1].playerModel.SetActive(true);
                            chips[chips.Count - 1].bannerModel.SetActive(false);
                        }
                    }
                }
            }
        }

        if (Player.playerEnums.Contains(SaveManager.inst.initialSave.selectedPlayer) && !SaveManager.inst.initialSave.GetPlayerData.characterStatus.Contains(CharacterStatus.Captured))
        {
            selectionEnabled = true;
            for (int i = 0; i < chip.Length; i++)
            {
                if (chip[i].name == SaveManager.inst.initialSave.selectedPlayer.ToString())
                {
                    SelectCharacter(i);
                    break;
                }
            }
            selectionEnabled = false;
        }
    }

    public void CharacterModelReset()
    {
        chips = new List<PlayersChipModel>();
        for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
        {
            for (int j = 0; j < chip.Length; j++)
            {
                if (chip[j].name == SaveManager.inst.initialSave.players[i].characterEnum.ToString())
                {
                    GameObject playerModel = chip[j].transform.GetChild(0).gameObject.transform.FindChild(SaveManager.inst.initialSave.players[i].characterEnum.ToString()).gameObject;
                    GameObject banner = chip[j].transform.GetChild(0).gameObject.transform.FindChild("banner").gameObject;
                    chips.Add(new PlayersChipModel(playerModel, banner));
                    if (SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured))
                    {
                        chips[chips.Count - 1].playerModel.SetActive(false);
                        chips[chips.Count - 1].bannerModel.SetActive(true);
                    }
                    else
                    {
                        chips[chips.Count - 1].playerModel.SetActive(true);
                        chips[chips.Count - 1].bannerModel.SetActive(false);
                    }
                }
            }
        }
    }
    #endregion

    private void FixedUpdate()
    {
        if (selectedCharacterIndex != 10)
        {
            float distance = Vector3.Distance(characterSpotlight.transform.position, chip[selectedCharacterIndex].transform.position);
            if (distance < 0.1f || distance > 3.5f)
            {
                LeanTween.cancel(characterSpotlight);
                characterSpotlight.transform.position = chip[selectedCharacterIndex].transform.position;
            }
            else
            {
                LeanTween.move(characterSpotlight, chip[selectedCharacterIndex].transform.position, distance / 2);
            }
        }
        if (!selectionEnabled && tavernMainMenu != null && !tavernMainMenu.gameObject.activeSelf)
        {
            bool foundError = true;
            for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
            {
                if (!SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured))
                {
                    foundError = false;
                    break;
                }
            }
            if (foundError)
            {
                SaveManager.inst.DeleteAllSaveData(false);
                tavernMainMenu.gameObject.SetActive(true);
                tavernMainMenu.gameObject.GetComponent<CanvasGroup>().alpha = 1;
                CharacterPreparation();
            }
            else
            {
                tavernMainMenu.ReloadTavern();
            }
        }
    }

    void FrontAction(int index)
    {
        if (Vector3.Distance(chip[index].transform.position, selectedPosition[index]) > 0.1f)
        {
            LeanTween.cancel(chip[index]);
            LeanTween.move(chip[index], selectedPosition[index], 0.4f);
            LeanTween.moveLocalY(chip[index].transform.GetChild(0).gameObject, 1.0f, animationMoveDivBy2).setEase(LeanTweenType.easeInOutSine)
                    .onComplete = ()
                    => {
                        LeanTween.moveLocalY(chip[index].transform.GetChild(0).gameObject, 0.0f, animationMoveDivBy2).setEase(LeanTweenType.easeInOutSine);
                        if (index != lastSelectedCharacter)
                        {
                            BackAction(index);
                        }
                    };
        }
    }

    void BackAction(int index)
    {
        if (Vector3.Distance(chip[index].transform.position, initialPosition[index]) > 0.1f)
        {
            LeanTween.cancel(chip[index]);
            LeanTween.move(chip[index], initialPosition[index], animationMove);
            LeanTween.moveLocalY(chip[index].transform.GetChild(0).gameObject, 1.0f, animationMoveDivBy2).setEase(LeanTweenType.easeInOutSine)
                .onComplete = ()
                    => {
                        LeanTween.moveLocalY(chip[index].transform.GetChild(0).gameObject, 0.0f, animationMoveDivBy2).setEase(LeanTweenType.easeInOutSine);
                    };
        }
    }

    public void SelectCharacter(int chipIndex, bool showCharatcerWindow = true)
    {
        #region PREVENT MESSAGING WHEN ALREADY SELECTED
        if (lastSelectedCharacter == selectedCharacterIndex && lastSelectedCharacter == chipIndex && chip[chipIndex].transform.position.magnitude.CompareFloat(initialPosition[chipIndex].magnitude, 0.01f) && chip[chipIndex].transform.position.magnitude.CompareFloat(selectedPosition[chipIndex].magnitude, 0.01f))
        {
            return;
        }
        #endregion

        #region MESSAGE ABOUT CAPTURED CHARACTERS
        CharacterContainer playerData = SaveManager.inst.initialSave.GetPlayerDataByType(GetPLayerType(chipIndex));
        if (playerData != null && playerData.characterStatus.Contains(CharacterStatus.Captured) && WorldMap.inst.movingToMap == false && SaveManager.inst.initialSave.tutorial == false)
        {
            return;
        }
        #endregion

        #region SET SELECTED CHARACTER WHEN IS EMPTY
        if (selectedCharacterIndex == 10)
        {
            selectedCharacterIndex = chipIndex;
            selectedCharacter = false;
            characterSpotlight.SetActive(false);
        }
        #endregion

        #region MOVE OTHER CHARACTERS TO START
        for (int i = 0; i < chip.Length; i++)
        {
            if (i != chipIndex || chip[i].transform.position.magnitude.CompareFloat(initialPosition[i].magnitude, 0.1f) == false)
            {
                BackAction(i);
            }
            if (lastSelectedCharacter != chipIndex && selectedCharacter == true)
            {
                selectedCharacter = false;
            }
        }
        #endregion

        #region MOVE LAST SELECTED CHARACTER TO START
        if (lastSelectedCharacter != chipIndex && selectedCharacter == true)
        {
            int temp = lastSelectedCharacter;
            LeanTween.move(chip[lastSelectedCharacter], initialPosition[lastSelectedCharacter], animationMove);
            LTDescr descr = LeanTween.moveLocalY(chip[lastSelectedCharacter].transform.GetChild(0).gameObject, 1.0f, animationMoveDivBy2).setEase(LeanTweenType.easeInOutSine);
            descr.onComplete = () => {
                LeanTween.moveLocalY(chip[temp].transform.GetChild(0).gameObject, 0.0f, animationMoveDivBy2).setEase(LeanTweenType.easeInOutSine);
                lastSelectedCharacter = chipIndex;
            };
        }
        #endregion

        #region HIDE TAVERN CHARACTER INFO UI
        CharacterInformationUIController.inst.HideInformationWindow();
        #endregion

        #region CHECK SELECTED
        if (selectedCharacter)
        {
            BackAction(chipIndex);
            selectedCharacter = false;
            SaveManager.inst.initialSave.selectedPlayer = CharactersEnums.Empty;
            characterSpotlight.SetActive(false);
            ChangeLighting();
            return;
        }
        else
        {
            if (playerData != null && playerData.characterStatus.Contains(CharacterStatus.Captured) && WorldMap.inst.movingToMap == false && SaveManager.inst.initialSave.tutorial)
            {
                WorldMap.inst.MoveToMap(false, playerData);
            }
            else if (playerData != null && !playerData.characterStatus.Contains(CharacterStatus.Captured))
            {
                FrontAction(chipIndex);
                lastSelectedCharacter = chipIndex;
                selectedCharacter = true;
                characterSpotlight.SetActive(true);
            }
        }
        if (SaveManager.inst.initialSave.selectedPlayer != CharactersEnums.Empty)
        {
            for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
            {
                if (!SaveManager.inst.initialSave.GetPlayerData.characterStatus.Contains(CharacterStatus.Captured) && SaveManager.inst.initialSave.players[i].characterEnum == SaveManager.inst.initialSave.GetPlayerData.characterEnum)
                {
                    SaveManager.inst.initialSave.players[i] = Global.player.SaveCharacter();
                    if (SaveManager.inst.initialSave.players[i].skills == null)
                    {
                        SaveManager.inst.initialSave.players[i].skills = new BaseSkill[7];
                    }
                    break;
                }
            }
        }
        #endregion

        #region SET SELECTED
        selectedCharacterIndex = chipIndex;
        if (selectedCharacterIndex != 10)
        {
            SaveManager.inst.initialSave.selectedPlayer = (CharactersEnums)Enum.Parse(typeof(CharactersEnums), chip[selectedCharacterIndex].transform.name);
        }
        #endregion

        #region CHANGE PLAYER
        if (Global.player.type != SaveManager.inst.initialSave.selectedPlayer)
        {
            Global.player = new Player(SaveManager.inst.initialSave.GetPlayerData);
        }
        if (chipIndex != 10)
        {
            Global.player.gameObject = chip[chipIndex];
        }
        #endregion

        #region UPDATE ACTION BAR
        ActionBar.inst.UpdateActionBar(true, false);
        ActionBar.inst.UpdateEffects();
        #endregion

        #region SHOW CHARACTER WINDOW
        if (selectedCharacter && showCharatcerWindow)
        {
            CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
        }
        #endregion

        #region CHANGE OBJECT LIGHTING
        ChangeLighting();
        #endregion
    }

    public CharactersEnums GetPLayerType(int index)
    {
        if (index >= 10)
        {
            return CharactersEnums.Empty;
        }
        for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
        {
            if (chip[index].name == SaveManager.inst.initialSave.players[i].characterEnum.ToString())
            {
                return SaveManager.inst.initialSave.players[i].characterEnum;
            }
        }
        return CharactersEnums.Empty;
    }

    private void ChangeLighting()
    {
        for (int i = 0; i < chip.Length; i++)
        {
            MeshRenderer[] allRenderers = chip[i].gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < allRenderers.Length; j++)
            {
                if (i == selectedCharacterIndex)
                {
                    GameObject chipObject = chip[i].gameObject;
                    int layerValue = selectedCharacter ? 10 : 0;
                    allRenderers[j].gameObject.layer = layerValue;
                    chipObject.layer = layerValue;
                }
                else
                {
                    allRenderers[j].gameObject.layer = 0;
                }
            }
        }
    }
}

public struct PlayersChipModel
{
    public GameObject playerModel;
    public GameObject bannerModel;

    public PlayersChipModel(GameObject playerModel, GameObject bannerModel)
    {
        this.playerModel = playerModel;
        this.bannerModel = bannerModel;
    }
}
