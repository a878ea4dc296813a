// Stand-in for Typogenic (TypogenicText): not the package; no mesh is built, the component holds the text settings the game sets.
using UnityEngine;

public class TypogenicText : MonoBehaviour
{
    public string Text;
    public Color ColorTopLeft;
    public float Size;
}
