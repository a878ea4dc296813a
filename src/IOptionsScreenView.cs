/*
 * View side of the options screen: exposes its root object and controller, and shows the values it
 * is given.
 */
using UnityEngine;

public interface IOptionsScreenView
{
    GameObject GetViewBase();
    IOptionScreenController GetController();
    void SetDefaultValues(params object[] args);
    /// <summary>
    /// Callers that give no resolutionIndex pass -1.
    /// </summary>
    void MonitorResolutions(string[] args, int resolutionIndex = -1);
    void SetValues(OptionsContainer options);
    void SetViewState(bool value);
    void SetVsyncMode(bool value);
    void SetScrollBar(int value);
}
