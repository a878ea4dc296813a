/*
 * Removes overlapping duplicate pieces at start. Any other "EditorOnly"-tagged object within 0.1
 * units is destroyed along with this one, and the component then removes itself.
 */
using UnityEngine;

public class FloorSidesControl : MonoBehaviour {
    
    void Start()
    {
        GameObject[] floors = GameObject.FindGameObjectsWithTag("EditorOnly");
        for(int i = 0; i < floors.Length; i++)
        {
            if (floors[i] != gameObject && Vector3.Distance(floors[i].gameObject.transform.position, gameObject.transform.position) < 0.1f)
            {
                Destroy(floors[i]);
                Destroy(gameObject);
            }
        }
        Destroy(gameObject.GetComponent<FloorSidesControl>());
    }
}
