/*
 * Declares a mousePress event; the show and hide methods only write a debug log line.
 */
using UnityEngine;
using System;

public class RezrogTooltip : MonoBehaviour {
    
    public delegate void EventHandler();
    public event EventHandler mousePress;

    private void ShowTooltip()
    {
        Debug.Log("ShowTooltip");
    }

    private void HideTooltip()
    {
        Debug.Log("HideTooltip");
    }
}
