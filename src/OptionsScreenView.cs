/*
 * A Unity options screen that finds its widgets by child name, passes every change to an
 * OptionScreenController it creates for itself, and shows the values the controller pushes back
 * through the IOptionsScreenView methods. Awake connects the toggle, slider and selectable-button
 * events directly to controller handlers. It then has the controller fill the option lists and
 * current values before it hides the screen. The OK, Cancel, Default and Exit buttons hide the
 * screen first and then tell the controller to accept, cancel or reset. Each hide runs OnDisable,
 * which returns control to the main menu or the pause menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class OptionsScreenView : MonoBehaviour, IOptionsScreenView
{
    private ToogleWithSlide runInBackgound;
    private ToogleWithSlide vSync;
    private ToogleWithSlide anisotropicFiltering;
    private ToogleWithSlide ambientOccolusion;
    private ToogleWithSlide toneMapping;
    private ToogleWithSlide fullScreen;
    private ToogleWithSlide tilshift;
    private SelectableButton monitor;
    private SelectableButton resolution;
    private SelectableButton frameRate;
    private SelectableButton quality;
    private SelectableButton antiailiasing;
    private SelectableButton shadows;

    /// <summary>
    /// Public but hidden from the Inspector; Awake assigns all four from children found by name.
    /// </summary>
    [HideInInspector] public Slider masterVolume;
    [HideInInspector] public Slider soundVolume;
    [HideInInspector] public Slider ambientVolume;
    [HideInInspector] public Slider musicVolume;

    private Button okBtn;
    private Button cancelBtn;
    private Button defaultBtn;
    private Button exitBtn;

    private Text generalLabel;
    private Text soundLabel;
    private Text graphicsLabel;
    private Text runinBackgroundText;
    /// <summary>
    /// Every child Text whose name is exactly "On" or "OFF", collected once in Awake.
    /// </summary>
    private Text[] onText;
    private Text[] offText;

    private Scrollbar graphicsScrollBar;

    /// <summary>
    /// Created in Awake with this view, so GetController returns null until Awake has run.
    /// </summary>
    private IOptionScreenController controller;
    private Localize[] localize;

    private GameObject viewBase;

    /// <summary>
    /// Activates the whole options screen, not just the returned "Base" child, so fetching the base
    /// also shows the screen.
    /// </summary>
    GameObject IOptionsScreenView.GetViewBase()
    {
        gameObject.SetActive(true);
        return viewBase;
    }

    IOptionScreenController IOptionsScreenView.GetController()
    {
        return controller;
    }

    void IOptionsScreenView.SetValues(OptionsContainer options)
    {
        // The stored monitor index is zero-based and the label is one-based, so monitor 0 shows as
        // "1".
        monitor.text = (options.monitor + 1).ToString();
        runInBackgound.isOn = options.runInBackground;
        vSync.isOn = options.vsyncMode;
        anisotropicFiltering.isOn = options.anisotropicFiltering;
        ambientOccolusion.isOn = options.ambientOcclusion;
        toneMapping.isOn = options.toneMapping;
        fullScreen.isOn = options.screenMode;
        tilshift.isOn = options.tiltshift;
        masterVolume.value = options.masterSoundVol;
        soundVolume.value = options.soundVol;
        ambientVolume.value = options.ambientVol;
        musicVolume.value = options.musicVol;
        frameRate.text = options.targetFramerate.ToString();
        quality.text = options.qualitySettings;
        // The label is the localized name of the ShadowResolution value. When shadows are off, the
        // localized "OFF" overwrites it, so these two lines must stay in this order.
        shadows.text = ScriptLocalization.Get(Enum.GetName(typeof(ShadowResolution), options.shadowQuality));
        if (options.shadowOff) shadows.text = ScriptLocalization.Get("OFF");

        // Runs after the frame-rate label is written above. With vsync on, it replaces that label
        // with "60" and locks the button.
        SetVsyncMode(options.vsyncMode);
        // For example, width 1920 and height 1080 give "1920 x 1080".
        resolution.text = options.resolution.width + " x " + options.resolution.height;
        antiailiasing.text = options.antialiasing;
    }

    void IOptionsScreenView.SetDefaultValues(params object[] args)
    {
        // args is positional. Entries 0–4 are the option arrays for resolution, frame rate,
        // quality, antialiasing and shadows. Entries 5–9 are their selected indexes in the same
        // order, and 10 holds the monitor options. Fewer than eleven entries, or entries of other
        // types, make these casts throw.
        monitor.displayedOptions = (string[])args[10];

        resolution.displayedOptions = (string[])args[0];
        frameRate.displayedOptions = (string[])args[1];
        quality.displayedOptions = (string[])args[2];
        antiailiasing.displayedOptions = (string[])args[3];
        shadows.displayedOptions = (string[])args[4];

        resolution.index = (int)args[5];
        frameRate.index = (int)args[6];
        quality.index = (int)args[7];
        antiailiasing.index = (int)args[8];
        shadows.index = (int)args[9];
    }

    void IOptionsScreenView.MonitorResolutions(string[] args, int resolutionIndex)
    {
        resolution.displayedOptions = args;
        resolution.index = resolutionIndex;
        // The label is read back from the new list, so resolutionIndex must lie inside args or
        // this line throws.
        resolution.text = resolution.displayedOptions[resolutionIndex];
    }

    void IOptionsScreenView.SetViewState(bool value)
    {
        gameObject.SetActive(value);
    }

    void Awake()
    {
        Text[] textObjects = GetComponentsInChildren<Text>();

        List<Text> on = new List<Text>();
        List<Text> off = new List<Text>();

        localize = GetComponentsInChildren<Localize>();
        for (int i = 0; i < textObjects.Length; i++)
        {
            if (textObjects[i].name == "On")
            {
                on.Add(textObjects[i]);
            }
            else if (textObjects[i].name == "OFF")
            {
                off.Add(textObjects[i]);
            }
        }

        onText = on.ToArray();
        offText = off.ToArray();

        // Maps child names to transforms. Each indexer below throws KeyNotFoundException if the
        // hierarchy lacks that exact name.
        Dictionary<string, Transform> optionComponents = gameObject.GetChildrenAsDictionary<Transform>();

        runInBackgound = optionComponents["RunInBackgroundToggle"].GetComponent<ToogleWithSlide>();
        vSync = optionComponents["VsyncToggle"].GetComponent<ToogleWithSlide>();
        anisotropicFiltering = optionComponents["AnisotropicFilteringToggle"].GetComponent<ToogleWithSlide>();
        ambientOccolusion = optionComponents["AmbientOcclusionToggle"].GetComponent<ToogleWithSlide>();
        toneMapping = optionComponents["TonemappingToggle"].GetComponent<ToogleWithSlide>();
        fullScreen = optionComponents["FullscreenBackgroundToggle"].GetComponent<ToogleWithSlide>();
        tilshift = optionComponents["TiltshiftToggle"].GetComponent<ToogleWithSlide>();

        masterVolume = optionComponents["Master volume slider"].GetComponent<Slider>();
        soundVolume = optionComponents["Sound volume slider"].GetComponent<Slider>();
        ambientVolume = optionComponents["Ambient volume slider"].GetComponent<Slider>();
        musicVolume = optionComponents["Music volume slider"].GetComponent<Slider>();

        monitor = optionComponents["MonitorSelectableButton"].GetComponent<SelectableButton>();
        resolution = optionComponents["ResolutionSelectableButton"].GetComponent<SelectableButton>();
        frameRate = optionComponents["TargetFrameSelectableButton"].GetComponent<SelectableButton>();
        quality = optionComponents["QualitySelectableButton"].GetComponent<SelectableButton>();
        antiailiasing = optionComponents["AnialiasingSelectableButton"].GetComponent<SelectableButton>();
        shadows = optionComponents["ShadowsButton"].GetComponent<SelectableButton>();

        okBtn = optionComponents["OKButton"].GetComponent<Button>();
        cancelBtn = optionComponents["CancelButton"].GetComponent<Button>();
        defaultBtn = optionComponents["DefaultButton"].GetComponent<Button>();
        exitBtn = optionComponents["Exit"].GetComponent<Button>();

        generalLabel = optionComponents["General Header"].GetComponent<Text>();
        soundLabel = optionComponents["Sound Header"].GetComponent<Text>();
        graphicsLabel = optionComponents["Graphics Header"].GetComponent<Text>();
        runinBackgroundText = optionComponents["RunInBackground header"].GetComponent<Text>();
        graphicsScrollBar = optionComponents["Scrollbar"].GetComponent<Scrollbar>();
        viewBase = optionComponents["Base"].gameObject;

        // Every listener below goes straight to this controller, so it must exist before they are
        // attached.
        controller = new OptionScreenController(this);
        runInBackgound.onValueChanged.AddListener(controller.SetRunInBackgroundMode);
        masterVolume.onValueChanged.AddListener(controller.ChangeMasterSoundVolume);
        soundVolume.onValueChanged.AddListener(controller.ChangeSoundVolume);
        ambientVolume.onValueChanged.AddListener(controller.ChangeAmbientVolume);
        musicVolume.onValueChanged.AddListener(controller.ChangeMusicVolume);
        tilshift.onValueChanged.AddListener(controller.ChangeTilshiftMode);
        toneMapping.onValueChanged.AddListener(controller.ChangeTonemappingMode);
        ambientOccolusion.onValueChanged.AddListener(controller.ChangeAmbientAccolusionMode);
        anisotropicFiltering.onValueChanged.AddListener(controller.ChangeAnisotropicFilterMode);
        fullScreen.onValueChanged.AddListener(controller.ScreenMode);
        vSync.onValueChanged.AddListener(controller.ChangeVSyncMode);
        // Added after the controller's vsync handler, so on a change the controller runs first and
        // the frame-rate button is locked or unlocked afterwards.
        vSync.onValueChanged.AddListener(SetVsyncMode);

        monitor.onValueChanged.AddListener(controller.ChangeMonitor);
        resolution.onValueChanged.AddListener(controller.ChangeResolution);
        frameRate.onValueChanged.AddListener(controller.ChangeTargetFrameRate);
        antiailiasing.onValueChanged.AddListener(controller.ChangeAntialiasinglevel);
        shadows.onValueChanged.AddListener(controller.ChangeShadowQuality);
        quality.onValueChanged.AddListener(controller.ChangeQualityLevel);

        // Each button hides the screen before it calls the controller, so OnDisable has already
        // reset the menu state when the controller handler runs.
        okBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            controller.AcсeptChanges();
            Global.uiSound.ButtonClick();
        });
        cancelBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            controller.CancelChanges();
            Global.uiSound.ButtonClick();
        });

        // Acts like Cancel but also plays the close sound.
        exitBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            controller.CancelChanges();
            Global.uiSound.ButtonClick();
            Global.uiSound.CloseUISound();
        });

        defaultBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            controller.ResetChanges();
            Global.uiSound.ButtonClick();
        });

        graphicsScrollBar.value = 1f;
        GetComponent<Canvas>().enabled = true;

        // The listeners are already attached, so slider values written during these calls can also
        // reach the controller handlers. The screen is hidden only afterwards: SetValues writes the
        // selectable buttons' labels, which they find among their active children.
        controller.SetUpDefaultValues();
        controller.SetValues();
        // This hide also runs OnDisable once during startup, which resets Global.activeScreen and
        // touches PauseMenu.inst.
        gameObject.SetActive(false);
    }

    public void SetScrollBar(int value)
    {
        graphicsScrollBar.value = value;
    }
    
    
    /// <summary>
    /// With vsync on, the frame-rate label is forced to "60" and the button is disabled. Turning
    /// vsync off only re-enables the button and leaves the label as it was.
    /// </summary>
    public void SetVsyncMode(bool value)
    {
        if (value)
        {
            frameRate.valueText.text = "60";
            frameRate.SetButtonState(false);
        }
        else
        {
            frameRate.SetButtonState(true);
        }
    }

    void Update()
    {
        // Wheel input moves the scrollbar by the axis amount. Escape is checked only in frames
        // without wheel movement, and it hides the screen with the close sound without calling the
        // controller.
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            graphicsScrollBar.value += Input.GetAxis("Mouse ScrollWheel");
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            Global.uiSound.CloseUISound();
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on every hide, including the one at the end of Awake. If a TavernMainMenu is in the
    /// scene, its three buttons are re-enabled. The global screen state and the pause menu's
    /// options flag are reset in either case.
    /// </summary>
    public void OnDisable()
    {
        TavernMainMenu s = FindObjectOfType<TavernMainMenu>();

        if (s != null)
        {
            s.playButton.enabled = true;
            s.exitBtn.enabled = true;
            s.optionBtn.enabled = true;
        }

        Global.activeScreen = ActiveScreenType.None;
        PauseMenu.inst.optionsOpen = false;
    }
}
