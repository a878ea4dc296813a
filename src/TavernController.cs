using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using UnityEngine.SceneManagement;

public class TavernController : MonoBehaviour
{

    private GameObject mainCamera;

    public GameObject tavernLoading;
    public GameObject tavernMainMenu;

    public GameObject mapItems;
    private Vector3 mapItemsInitialPosition;

    #region START
    void Start()
    {
        mainCamera = GameObject.Find("Main Camera");
        tavernLoading.SetActive(true);
        tavernMainMenu.SetActive(true);
        mapItemsInitialPosition = WorldMap.inst.gameObject.transform.position;
    }
    #endregion

    #region UPDATE
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && WorldMap.inst.isInteractable && WorldMapCameraController.inst.canMove)
        {
            WorldMapCameraController.inst.canMove = false;
            WorldMap.inst.MoveToTavern(false);
        }
    }
    #endregion

    #region ON CLICK ENTER MAP
    private void OnMouseDown()
    {
        if (SaveManager.inst.initialSave.GetPlayerData != null && !SaveManager.inst.initialSave.GetPlayerData.characterStatus.Contains(CharacterStatus.Captured) && Player.playerEnums.Contains(SaveManager.inst.initialSave.selectedPlayer) && !WorldMap.inst.movingToMap && !InputBlocker.inst.blockEnable)
        {
            if (!SaveManager.inst.initialSave.tutorial && TutorialUI.inst.screenType != ActiveScreenType.Map && TutorialUI.inst.screenType != ActiveScreenType.None)
            {
                return;
            }

            WorldMap.inst.MoveToMap(false, null);
        }
    }
    #endregion

    #region MOUSE MOVE
    public void OnMouseEnter()
    {
        if (!InputBlocker.inst.blockEnable)
        {
            if (SceneManager.GetActiveScene().name != "Tavern")
            {
                return;
            }

            if (!SaveManager.inst.initialSave.tutorial && TutorialUI.inst.screenType != ActiveScreenType.Map && TutorialUI.inst.screenType != ActiveScreenType.None)
            {
                return;
            }

            ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("World map")), gameObject);
        }
    }

    public void OnMouseExit()
    {
        if (!InputBlocker.inst.blockEnable)
        {
            if (SceneManager.GetActiveScene().name != "Tavern")
            {
                return;
            }

            ToolTip.inst.HideToolTip(gameObject);
        }
    }
    #endregion
}
