/*
 * Interactable entity with a chest item and a drop chance. The constructor copies propEnum and
 * dropChance from the global prop table entry whose enum name equals the entity type's name. With
 * no such entry, dropChance stays 10 and propEnum keeps its default.
 */
using UnityEngine;

public class Loot : InteractableEntity
{
    public bool doorState; //0 - close  1-open

    public GameObject chestItem;

    GameObject _chestItemTop;
    public GameObject chestItemTop
    {
        get
        {
            // Caches the chest item's child at index 1 the first time it is read.
            if (_chestItemTop == null && chestItem.gameObject.transform.childCount > 0)
            {
                _chestItemTop =  chestItem.gameObject.transform.GetChild(1).gameObject;
            }
            return _chestItemTop;
        }
    }


    public Props propEnum;
    public Monster _master;
    public Monster master
    {
        get
        {
            return _master;
        }
        set
        {
            // The new master is also passed to the attached LootObjectScript, when there is one.
            _master = value;
            if (lootObjectScript != default(LootObjectScript)) { lootObjectScript.master = value; }
        }
    }
    public LootObjectScript lootObjectScript;

    public int dropChance = 10;

    public Loot(GameObject gameObject,GameObject chestItem, InteractableEntityType entityType, Animator entityAnimator, Animator interactableAnimator) : base(gameObject, entityType, entityAnimator, interactableAnimator)
    {
        this.chestItem = chestItem; 
        Global.dungeonBuilder.propsDropData.propData.ForEach(x => { if (x.propEnum.ToString() ==  entityType.ToString()) { this.propEnum = x.propEnum; this.dropChance = x.dropChance; } });
    }


    public override void UpdateResources()
    {
    }
}
