/*
 * Keeps one persistent container across scene loads and indexes its child views by name. The first
 * instance becomes the singleton and survives loads, while later copies destroy their object. Each
 * direct child contributes its first MonoBehaviour under the child's name, and a name already
 * present keeps its first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoNotDestroyObject : MonoBehaviour
{
    private static DoNotDestroyObject _instance;

    public Dictionary<string, MonoBehaviour> views = new Dictionary<string, MonoBehaviour>();

    public static DoNotDestroyObject inst
    {
        get
        {
            if (_instance == null)
            {
                // The lazy lookup also marks the found object as persistent.
                _instance = GameObject.FindObjectOfType<DoNotDestroyObject>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
    
    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            MonoBehaviour view = transform.GetChild(i).GetComponent<MonoBehaviour>();
            if (view != null && !views.ContainsKey(view.name))
            {
                views.Add(view.name, view);
            }
        }
    }
}
