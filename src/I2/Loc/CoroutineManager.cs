/*
 * Exposes a lazily created, hidden MonoBehaviour through pInstance, for callers that need an
 * object to start coroutines on.
 */
using UnityEngine;

namespace I2.Loc
{
    public class CoroutineManager : MonoBehaviour
    {

        private static CoroutineManager mInstance;
        public static CoroutineManager pInstance
        { 
            get {
                if (mInstance == null)
                {
                    GameObject obj = new GameObject("GoogleTranslation");
                    // HideAndDontSave keeps the host out of the hierarchy and out of saved scenes.
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    mInstance = obj.AddComponent<CoroutineManager>();
                }
                return mInstance;
            }
        }
    }
}
