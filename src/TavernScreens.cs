/*
 * Opens the tavern screen that matches a given screen type, usually hiding the current tutorial
 * message first, and finds the legacy forge controller by walking the scene hierarchy.
 */
using UnityEngine;

public class TavernScreens : MonoBehaviour
{
    [SerializeField] public GameObject trade;
    [SerializeField] public GameObject inventory;
    [SerializeField] public GameObject achievements;
    [SerializeField] public GameObject skillsBook;
    public ILegacyForgeUIController _legacyForgeController;
    [SerializeField] public GameObject worldMap;


    public ILegacyForgeUIController legacyForgeController
    {
        get
        {
            // Looked up by name on every access rather than read from _legacyForgeController. It
            // needs an object named UserInterfaceCamera with a descendant named LegacyForge that
            // has a LegacyForgeUI component.
            return GameObject.Find("UserInterfaceCamera").transform.FindDeepChildByName("LegacyForge").GetComponent<LegacyForgeUI>().GetController();
        }
    }

    /// <summary>
    /// When interactable screen is active, enables the screen views from the Raycast hitting
    /// </summary>
    /// <param name="screenType">The target screen</param>
    public void ShowInteractableScreen(ActiveScreenType screenType)
    {
        if (screenType == ActiveScreenType.Trade)
        {
            TutorialUI.inst.HideMessage();
            TradeScreen.inst.OpenWindow();
        }
        else if (screenType == ActiveScreenType.Inventory)
        {
            TutorialUI.inst.HideMessage();
            Inventory.inst.OpenWindow();
        }
        else if (screenType == ActiveScreenType.Monstropedia)
        {
            // Unlike most branches, this one leaves the tutorial message in place and plays the UI
            // open sound.
            Monstropedia.inst.OpenMonstropedia();
            Global.uiSound.OpenUISound();
        }
        else if (screenType == ActiveScreenType.SkillsBook)
        {
            TutorialUI.inst.HideMessage();
            SkillBook.inst.EnableWindow();
        }
        else if (screenType == ActiveScreenType.Map && TutorialUI.inst.screenType == ActiveScreenType.Map)
            TutorialUI.inst.NextTutorial();
        else if (screenType == ActiveScreenType.SharedStash)
        {
            TutorialUI.inst.HideMessage();
            SharedStash.inst.EnableWindow();
        }
        else if (screenType == ActiveScreenType.RepairScreen)
        {
            TutorialUI.inst.HideMessage();
            RepairScreen.inst.OpenWindow();
        }
        else if (screenType == ActiveScreenType.LegacyForge)
        {
            TutorialUI.inst.HideMessage();
            // The forge is refreshed by passing the current player to its controller.
            legacyForgeController.UpdateCharacter(Global.player);
        }
    }
}
