/*
 * Runs coroutines for callers that are not MonoBehaviours. It does this on a hidden host object,
 * created on first use and kept across scene loads while playing.
 */
using UnityEngine;
using System.Collections;

namespace I2
{
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager mInstance;

        public static Coroutine Start(IEnumerator coroutine)
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject("_Coroutiner");
                obj.hideFlags = HideFlags.HideAndDontSave;
                mInstance = obj.AddComponent<CoroutineManager>();
                // DontDestroyOnLoad applies only in play mode, so in the editor the host relies on
                // its hide flags alone.
                if (Application.isPlaying) DontDestroyOnLoad(obj);
            }
            return mInstance.StartCoroutine(coroutine);
        }
    }
}
