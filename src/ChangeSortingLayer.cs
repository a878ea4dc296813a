/*
 * Puts this object's MeshRenderer on the "Text" sorting layer at start.
 */
using UnityEngine;

public class ChangeSortingLayer : MonoBehaviour {

    void Start()
    {
        gameObject.GetComponent<MeshRenderer>().sortingLayerName = "Text";
    }
}
