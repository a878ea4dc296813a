/*
 * Holds the player's options and applies them to Unity. Some settings are stored as ints for
 * saving and exposed as booleans or localized strings for the options screen. ApplySettings pushes
 * each setting to QualitySettings, Application, the camera and the volume controller, and asks
 * SaveManager to change the display when screen mode, resolution or monitor differ.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class OptionsContainer
{
    public float masterSoundVol = 0.5f;
    public float soundVol = 0.5f;
    public float ambientVol = 0.5f;
    public float musicVol = 0.5f;
    public bool runInBackground;

    public int monitor;
    public bool screenMode = true;

    [fsProperty("vsync")]
    private int _vsyncMode = 1;
    /// <summary>
    /// Maps to QualitySettings.vSyncCount: 1 syncs every frame and 0 turns sync off.
    /// </summary>
    public bool vsyncMode
    {
        get
        {
            return _vsyncMode == 1 ? true : false;
        }
        set
        {
            _vsyncMode = value ? 1 : 0;
        }
    }
    public bool anisotropicFiltering = true;

    [fsProperty("antialiasing")]
    private int _antialiasing = 0;
    /// <summary>
    /// The localized OFF string stands for 0; any other string must parse as an integer, such as
    /// "4", or int.Parse throws.
    /// </summary>
    public string antialiasing
    {
        get
        {
            return _antialiasing == 0 ? ScriptLocalization.OFF : _antialiasing.ToString();
        }
        set
        {
            _antialiasing = value == ScriptLocalization.OFF  ? 0 : int.Parse(value);
        }
    }
    public bool ambientOcclusion = true;

    public bool toneMapping = true;

    public bool tiltshift = true;

    public bool shadowOff;
    
    [fsProperty("qualitySettings")]
    private int _qualitySettings = 2;
    /// <summary>
    /// Index into Unity's quality levels, shown as its localized name. The setter matches the
    /// localized labels Low, Good, Beautiful and Ultra to indexes 0 to 3, so "Beautiful" gives 2;
    /// an unmatched string leaves the index unchanged.
    /// </summary>
    public string qualitySettings
    {
        get
        {
            return ScriptLocalization.Get(QualitySettings.names[_qualitySettings]);
        }
        set
        {
            string[] names = new string[]{
                ScriptLocalization.Low,
                ScriptLocalization.Good,
                ScriptLocalization.Beautiful,
                ScriptLocalization.Ultra};
            for (int i = 0; i < names.Length; i++)
            {
                if(names[i] == value)
                {
                    _qualitySettings = i;
                    break;
                }
            }
        }
    }

    public ShadowResolution shadowQuality;
    public float shadowDistance = 50.0f;

    public Resolution resolution = new Resolution();
    public int targetFramerate = 60;

    /// <summary>
    /// Shallow copy, so the resolution object is shared with the original.
    /// </summary>
    public OptionsContainer Clone()
    {
        return base.MemberwiseClone() as OptionsContainer;
    }

    // returns true if we changes resolution
    public bool ApplySettings()
    {
        // Becomes true only when the requested size differs from the current screen resolution; a
        // change of mode alone or of monitor alone still goes through StartCor but returns false.
        bool wait = false;

        if (QualitySettings.antiAliasing != _antialiasing) {
            QualitySettings.antiAliasing = _antialiasing;
        }
        if (Application.runInBackground != runInBackground) {
            Application.runInBackground = runInBackground;
        }
        if (Application.targetFrameRate != targetFramerate) {
            Application.targetFrameRate = targetFramerate;
        }
        if (_qualitySettings > -1) {
            if (QualitySettings.GetQualityLevel() != _qualitySettings) {
                QualitySettings.SetQualityLevel(_qualitySettings, false);
            }
        }
        if (QualitySettings.shadowResolution != shadowQuality) {
            QualitySettings.shadowResolution = shadowQuality;
        }
        // shadowOff overrides the stored shadowDistance with 0 without changing the stored value.
        if (shadowOff) {
            QualitySettings.shadowDistance = 0.0f;
        }
        else {
            QualitySettings.shadowDistance = shadowDistance;
        }
        //If sets the screen mode from fullscreen to windowed or maximized or vice versa
        if (Screen.fullScreen != screenMode) {
            //If we changed from window size to full screeen or vice versa
            if (Screen.currentResolution.height != resolution.height || Screen.currentResolution.width != resolution.width) {
                SaveManager.inst.StartCor(monitor, screenMode, resolution.width, resolution.height);
                wait = true;
            }
            else {
                SaveManager.inst.StartCor(monitor, screenMode, resolution.width, resolution.height);
            }
        }
        else if (Screen.currentResolution.height != resolution.height || Screen.currentResolution.width != resolution.width)
        {
            SaveManager.inst.StartCor(monitor, Screen.fullScreen, resolution.width, resolution.height);
            wait = true;
        }
        else if (SaveManager.inst.gameOptions.monitor != monitor)
        {
            SaveManager.inst.StartCor(monitor, Screen.fullScreen, resolution.width, resolution.height);
        }

        // Any failure while asking an open options screen to refresh its monitor resolutions is
        // logged and does not stop the remaining settings.
        try
        {
            Dictionary<string, MonoBehaviour> views = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>().views;
            if (views.ContainsKey("OptionsScreen"))
            {
                IOptionScreenController controller = views["OptionsScreen"].GetComponent<IOptionsScreenView>().GetController();
                controller.MonitorResolutions();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Caught an exception at OptionsContainer.cs: " + e.Message);
        }

        if (Camera.main.GetComponent<TiltShift>() != null)
        {
            Camera.main.GetComponent<TiltShift>().enabled = tiltshift;
        }

        if (QualitySettings.vSyncCount != _vsyncMode)
        {
            QualitySettings.vSyncCount = _vsyncMode;
        }

        if (QualitySettings.antiAliasing != _antialiasing)
        {
            QualitySettings.antiAliasing = _antialiasing;
        }

        if ((QualitySettings.anisotropicFiltering == AnisotropicFiltering.Disable && anisotropicFiltering || QualitySettings.anisotropicFiltering == AnisotropicFiltering.Enable && !anisotropicFiltering))
        {
            QualitySettings.anisotropicFiltering = anisotropicFiltering ? AnisotropicFiltering.Enable : AnisotropicFiltering.Disable;
        }

        // Volumes are pushed on every call, whether they changed or not.
        IVolumeController volume = SaveManager.inst.volumeController;
        volume.inviromentalSound = ambientVol;
        volume.soundVolume = soundVol;
        volume.musicVolume = musicVol;
        volume.masterSoundVolume = masterSoundVol;

        return wait;
    }
}
