/*
 * Keeps the attached game object alive across scene loads, set up in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowDebugText : MonoBehaviour
{

    public string label;

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    private void OnGUI()
    {
    }
}
