// Stand-in for the UI Extensions VR input module (UnityEngine.UI.Extensions.VRInputModule): not the package; the cursor's enter/exit/submit go to the target's EventSystems handlers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : MonoBehaviour
    {
        /// <summary>World position of the VR cursor, written by VRCursor each frame.</summary>
        public static Vector3 cursorPosition;
        /// <summary>The object the cursor is over (last entered, cleared when it is exited).</summary>
        public static GameObject targetObject;

        static PointerEventData PointerData(GameObject target)
        {
            return new PointerEventData(EventSystem.current) { pointerEnter = target, position = cursorPosition };
        }

        public static void PointerEnter(GameObject obj)
        {
            targetObject = obj;
            ExecuteEvents.Execute<IPointerEnterHandler>(obj, PointerData(obj), (h, d) => h.OnPointerEnter((PointerEventData)d));
        }

        public static void PointerExit(GameObject obj)
        {
            ExecuteEvents.Execute<IPointerExitHandler>(obj, PointerData(obj), (h, d) => h.OnPointerExit((PointerEventData)d));
            if (targetObject == obj) targetObject = null;
        }

        public static void PointerSubmit(GameObject obj)
        {
            ExecuteEvents.Execute<ISubmitHandler>(obj, new BaseEventData(EventSystem.current), (h, d) => h.OnSubmit(d));
        }
    }
}
