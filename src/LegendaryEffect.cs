/*
 * Turns on one particle object chosen by element: Air, Fire, Nature, Physical, Void and Water map
 * to effects indices 0 to 5.
 */
using UnityEngine;

public class LegendaryEffect : MonoBehaviour {

    public GameObject[] effects;

	public void EnableParticleEffect(ElementType element)
    {
        // Any other element activates nothing, and effects that are already active are never
        // switched off here.
        if (element == ElementType.Air)
        {
            effects[0].SetActive(true);
        }
        else if (element == ElementType.Fire)
        {
            effects[1].SetActive(true);
        }
        else if (element == ElementType.Nature)
        {
            effects[2].SetActive(true);
        }
        else if (element == ElementType.Physical)
        {
            effects[3].SetActive(true);
        }
        else if (element == ElementType.Void)
        {
            effects[4].SetActive(true);
        }
        else if (element == ElementType.Water)
        {
            effects[5].SetActive(true);
        }
    }
}
