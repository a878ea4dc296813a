using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marks the world map's button that walks back to the tavern; WorldMap finds it by this type and
/// shows, hides and enables the button.
/// </summary>
public class MoveToTavernUIController : MonoBehaviour
{
    public Button button;

    void Awake()
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }
    }
}
