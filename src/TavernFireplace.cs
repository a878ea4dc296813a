using UnityEngine;

/// <summary>
/// Update is empty, so this adds no per-frame behaviour.
/// </summary>
public class TavernFireplace : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {}
}
