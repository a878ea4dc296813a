/*
 * On the first Update only, logs a message and calls the native activateWindow function from the
 * Foregroundr library; the flag stops later frames from calling it again.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class ForegrounderPlugin : MonoBehaviour {

    [DllImport ("Foregroundr")]
    static extern void activateWindow();

    bool first = true;

    void Update()
    {
        if (first)
        {
            first = false;
            print("activating");
            activateWindow();
        } 
    }
}
