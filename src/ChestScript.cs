/*
 * Component for a chest object that holds its loot entity and item list and finds its Treasure
 * child on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChestScript : MonoBehaviour {
	Vector3 position;
	float distance;
	public Loot interactableEntity;
	public bool chestOpened = false;
	Room room;
	public List<BaseItem> items;
	GameObject _treasure;
	public bool chestIsOpenning = false;
    bool chestIsEmpty;

    int x, y, itemsInChest;
    bool chestIsAtWall;
    int[] validPositions = new int[4];
    public GameObject treasure
    {
        get
        {
            // Scans direct children only and keeps the last one named Treasure; while there is
            // none, the scan repeats on every read.
            if(_treasure == null)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).transform.name == "Treasure")
                    {
                        _treasure = transform.GetChild(i).gameObject;
                    }
                }
            }
            return _treasure;
        }
        set
        {
            _treasure = value;
        }
    }

    void Start()
    {
    }
}
