/*
 * Cycles through the available languages, switching to the next one every three seconds once the
 * component starts.
 */
using UnityEngine;

namespace I2.Loc
{
    public class ToggleLanguage : MonoBehaviour 
    {
        void Start()
        {
            Invoke("test",3);
        }

        void test( )
        {
            var Languages = LocalizationManager.GetAllLanguages();
            // For languages [English, French, Spanish] with French current, the index goes 1 -> 2,
            // giving Spanish. Spanish wraps to 0. An unknown current language starts at 0.
            int Index = Languages.IndexOf (LocalizationManager.CurrentLanguage);
            if (Index < 0)
                Index = 0;
            else
                Index = (Index + 1) % Languages.Count;

            // Guards an empty language list. In that case the index is 0, so nothing is set.
            if (Index < Languages.Count)
                LocalizationManager.CurrentLanguage = Languages[Index];

            // Reschedules itself, so the cycle runs until the component is disabled or destroyed.
            Invoke("test",3);
        }
    }
}
