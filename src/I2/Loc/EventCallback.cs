/*
 * A serializable reference to a target behaviour and a method name, which Execute calls on that
 * target's GameObject.
 */
using UnityEngine;

namespace I2.Loc
{
    [System.Serializable]
    public class EventCallback
    {
        public MonoBehaviour Target;

        public string MethodName = string.Empty;

        public void Execute( Object Sender = null)
        {
            // Runs only while playing and only when Target still exists. SendMessage reaches every
            // component on that GameObject, and a missing receiver is not an error.
            if (Target && Application.isPlaying)
                Target.gameObject.SendMessage(MethodName, Sender, SendMessageOptions.DontRequireReceiver);
        }
    }
}
