// Stand-in for Unity (UnityEngine.EventSystems): not the engine; input modules and raycasters exist as components, nothing polls input or raycasts.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour { }
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
    }
    public abstract class PointerInputModule : BaseInputModule { }
    public class StandaloneInputModule : PointerInputModule { }
}
