/*
 * A component that holds a LanguageSource reference, set in the inspector.
 */
using UnityEngine;

namespace I2.Loc
{
    public class LanguagePopup : MonoBehaviour
    {
        public LanguageSource Source;
    }
}
