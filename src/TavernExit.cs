using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using UnityEngine.SceneManagement;
using HighlightingSystem;

public class TavernExit : MonoBehaviour
{
    #region PUBLIC VARIABLES
    public bool isHighlighted;
    public GameObject tavernMenu;
    #endregion

    #region PRIVATE VARIABLES
    private MusicManager musicManager;
    private CanvasGroup canvasGroup;
    protected Highlighter highlight;
    #endregion

    #region PUBLIC ACCESORS
    private static System.Action sr;
    #endregion

    #region AWAKE
    private void Awake()
    {
        canvasGroup = tavernMenu.GetComponent<CanvasGroup>();
        highlight = gameObject.AddComponent<Highlighter>();
    }
    #endregion

    #region UPDATE
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && Global.activeScreen == ActiveScreenType.None && !WorldMap.inst.isInteractable && !WorldMap.inst.movingToMap && !tavernMenu.activeSelf && !InputBlocker.inst.blockEnable && !WorldMap.inst.isActivatedRevealAnimation)
        {
            if (SceneManager.GetActiveScene().name == "Tavern")
            {
                OnMouseDown();
            }
        }
    }
    #endregion

    #region ON CLICK
    public void OnMouseDown()
    {
        if (!InputBlocker.inst.blockEnable && !WorldMap.inst.movingToMap)
        {
            if ((TutorialUI.inst.screenType != ActiveScreenType.MainMenu && TutorialUI.inst.screenType != ActiveScreenType.None) || Global.messageBox.isActiveCompleteOrWrongMessage)
            {
                if (Global.messageBox.isActiveCompleteOrWrongMessage)
                {
                    Global.messageBox.isActiveCompleteOrWrongMessage = false;
                }
                return;
            }
            TutorialUI.inst.HideMessage();

            Global.uiSound.ButtonClick();
            Global.uiSound.PlayExitDoorSound();
            tavernMenu.GetComponent<Canvas>().enabled = true;
            tavernMenu.SetActive(true);

            CharacterInformationUIController.inst.HideInformationWindow();
            CharacterInformationUIController.inst.canShowCharacterInformationUI = false;
            LTDescr descr = LeanTween.value(tavernMenu, updateOpacity, 0, 1, 0.5f).setEase(LeanTweenType.easeOutSine);
            Global.inviromentalSound.StopPlaying();
            Global.inviromentalSound.tavernFire.Stop();
            descr.onComplete = () => {
                Global.musicManager.PlayMenuMusic(true);
            };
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

            if (TutorialUI.inst.screenType != ActiveScreenType.MainMenu && TutorialUI.inst.screenType != ActiveScreenType.None)
            {
                return;
            }

            if (TutorialUI.inst.screenType == ActiveScreenType.None)
            {
                ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Exit")), gameObject);
            }
            highlight.ConstantOn(Color.yellow);
            isHighlighted = true;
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
            isHighlighted = false;
            StartCoroutine(HideCurrentObjectHighlight());
        }

    }

    private IEnumerator HideCurrentObjectHighlight()
    {
        yield return new WaitForSeconds(0.001f);
        if (!isHighlighted)
        {
            highlight.ConstantOffImmediate();
        }
        yield return null;
    }
    #endregion

    #region FADE
    void updateOpacity(float val)
    {
        canvasGroup.alpha = val;
    }
    #endregion
}
