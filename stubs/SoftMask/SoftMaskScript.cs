// Stand-in for the UI Extensions soft mask (UnityEngine.UI.Extensions.SoftMaskScript): not the package; nothing is masked, it holds the mask texture the game sets.
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        public Texture AlphaMask;
    }
}
