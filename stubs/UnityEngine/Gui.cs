// Stand-in for Unity (UnityEngine): not the engine; the immediate-mode GUI draws nothing, a button reports a click the host/tests queued.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>Stub-only: texts of buttons clicked. The next GUI.Button with that text returns true once and takes the text out.</summary>
        public static readonly HashSet<string> pressedButtons = new HashSet<string>();

        public static bool Button(Rect position, string text) => text != null && pressedButtons.Remove(text);
        // nothing is typed into the field, so it hands back the text it shows
        public static string TextField(Rect position, string text) => text;
    }
}
