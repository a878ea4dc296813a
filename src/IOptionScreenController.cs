/*
 * Contract for an options screen controller covering default and current values, change handlers
 * for audio, display and graphics settings, and accepting, cancelling or resetting changes.
 */
using UnityEngine;

public interface IOptionScreenController
{
    void SetUpDefaultValues();
    void SetValues();
    void SetRunInBackgroundMode(bool value);
    /// <summary>
    /// Slider-style settings such as volumes arrive as floats, while on/off settings take booleans.
    /// </summary>
    void ChangeMasterSoundVolume(float value);
    void ChangeSoundVolume(float value);
    void ChangeAmbientVolume(float value);
    void ChangeMusicVolume(float value);
    void ScreenMode(bool value);
    void ChangeVSyncMode(bool value);
    void ChangeAnisotropicFilterMode(bool value);
    void ChangeAmbientAccolusionMode(bool value);
    void ChangeTonemappingMode(bool value);
    void ChangeTilshiftMode(bool value);
    /// <summary>
    /// Settings chosen from a list arrive as strings, so the controller must map each string back
    /// to its setting.
    /// </summary>
    void ChangeMonitor(string value);
    void ChangeResolution(string value);
    void ChangeTargetFrameRate(string value);
    void ChangeQualityLevel(string value);
    void ChangeAntialiasinglevel(string value);
    void ChangeShadowQuality(string value);
    void AcсeptChanges();
    void CancelChanges();
    void ResetChanges();
    void OpenWindow();
    void OnLocalizationChange();
    void MonitorResolutions();
}
