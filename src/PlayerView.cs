/*
 * Drives a character screen. It maps named paperdoll images under a panel, and UpdateItems syncs
 * both those images and the hero's 3D equipment models with what the hero wears. Weapon slots are
 * toggled through boolean properties whose false setter also destroys the models held under the
 * matching hero transform. EnableItem either instantiates a held model under a hand transform or
 * swaps a head or body model in place. Sprites pass through a shared cache on Inventory.inst, and
 * the Tavern scene gets its own handling both for finding the hero object and for forcing model
 * rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using HighlightingSystem;

/// <summary>
/// Value type: copies share the Image and GameObject references, but each copy holds its own hero
/// field, which UpdateItems sets.
/// </summary>
public struct PlayerView
{
    /// <summary>
    /// Resources path prefix for paperdoll sprites. UpdateItems appends Items/ for weapons, and the
    /// hero type's name for head and body.
    /// </summary>
    string itemPath;

    public GameObject mainObject;

    Image bodyItem;
    Image headItem;

    Image mainHandItem;
    Image offHandItem;
    Image shieldItem;
    Image bowItem;

    Image hairItem;

    Image staffItem;

    Image bodyOutline;
    Image headOutline;

    Image mainHandOutline;
    Image offHandOutline;
    Image shieldOutline;
    Image bowOutline;

    Image hairOutline;

    Image staffOutline;

    Character hero;

    /// <summary>
    /// Fields start null, so any image whose name is not found under obj stays null.
    /// </summary>
    public PlayerView(GameObject obj)
    {
        itemPath = "Sprites/CharacterScreen/PlayerItems/";

        mainObject = obj;
        bodyOutline = null;
        headOutline = null;

        mainHandOutline = null;
        offHandOutline = null;

        bodyItem = null;
        headItem = null;

        mainHandItem = null;
        offHandItem = null;

        shieldItem = null;
        shieldOutline = null;

        bowItem = null;
        bowOutline = null;

        hairItem = null;
        hairOutline = null;

        staffItem = null;
        staffOutline = null;

        hero = null;

        Image[] images = obj.GetComponentsInChildren<Image>();

        for (int i = 0; i < images.Length; ++i)
        {
            // Names are matched exactly, and each child Image is enabled whether or not it
            // matched.
            switch (images[i].name)
            {
                case "BodyOutline":
                    bodyOutline = images[i];   break;
                case "HeadOutline":
                    headOutline = images[i];   break;
                    
                case "MainHandOutline":
                    mainHandOutline = images[i];    break;
                case "OffHandOutline":
                    offHandOutline = images[i];  break;

                case "BodyItem":
                    bodyItem = images[i]; break;
                case "HeadItem":
                    headItem = images[i];   break;

                case "MainHandItem":
                    mainHandItem = images[i];   break;
                case "OffHandItem":
                    offHandItem = images[i];        break;

                case "ShieldItemOutline":
                    shieldOutline = images[i];     break;
                case "ShieldItem":
                    shieldItem = images[i];      break;

                case "BowItemOutline":
                    bowOutline = images[i];      break;
                case "BowItem":
                    bowItem = images[i];     break;

                case "HairItem":
                    hairItem = images[i];       break;
                case "HairOutline":
                    hairOutline = images[i];     break;

                case "StaffItem":
                    staffItem = images[i];      break;

                case "StaffItemOutline":
                    staffOutline = images[i];       break;


                default:break;
            }
            images[i].enabled = true;
        }

        // The panel starts hidden once its images are collected.
        mainObject.SetActive(false);

    }

    /// <summary>
    /// Each weapon-slot property reads the item image's enabled state. Setting it toggles the item
    /// and its outline together; setting false with a hero attached also destroys every child under
    /// the hero's matching model transform.
    /// </summary>
    bool staff {
        get
        {
            return staffItem.enabled;
        }
        set
        {
            staffItem.enabled = staffOutline.enabled = value;

            if (!value && hero != null && hero.staffModel != null)
            {
                for (int i = 0; i < hero.staffModel.childCount; ++i)
                {
                    // Object.Destroy takes effect at the end of the frame, so childCount does not
                    // shrink during this loop and every child is visited.
                    GameObject.Destroy(hero.staffModel.GetChild(i).gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern, clearing the hero's right hand model.
    /// </summary>
    bool mainHand
    {
        get
        {
            return mainHandItem.enabled;
        }

        set
        {
            mainHandItem.enabled = mainHandOutline.enabled = value;

            if (!value && hero != null && hero.rightHandModel != null)
            {
                for (int i = 0; i < hero.rightHandModel.childCount; ++i)
                {
                    GameObject.Destroy(hero.rightHandModel.GetChild(i).gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern, clearing the hero's left hand model.
    /// </summary>
    bool offhand
    {
        get
        {
            return offHandItem.enabled;
        }

        set
        {
            offHandItem.enabled = offHandOutline.enabled = value;

            if (!value && hero != null && hero.leftHandModel != null)
            {
                for (int i = 0; i < hero.leftHandModel.childCount; ++i)
                {
                    GameObject.Destroy(hero.leftHandModel.GetChild(i).gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern, clearing the hero's shield model.
    /// </summary>
    bool shield
    {
        get
        {
            return shieldItem.enabled;
        }

        set
        {
            shieldItem.enabled = shieldOutline.enabled = value;

            if (!value && hero != null && hero.shieldModel != null)
            {
                for (int i = 0; i < hero.shieldModel.childCount; ++i)
                {
                    GameObject.Destroy(hero.shieldModel.GetChild(i).gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern, clearing the hero's bow model.
    /// </summary>
    bool bow
    {
        get
        {
            return bowItem.enabled;
        }

        set
        {
            bowItem.enabled = bowOutline.enabled = value;

            if (!value && hero != null && hero.bowModel != null)
            {
                for (int i = 0; i < hero.bowModel.childCount; ++i)
                {
                    GameObject.Destroy(hero.bowModel.GetChild(i).gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Shows an image. With a parent transform it also replaces whatever model is held there by a
    /// prefab named after the image's sprite, loaded through ResourceManager.
    /// </summary>
    void EnableItem(Image image, Transform parentObject = null)
    {
        image.enabled = true;
        Vector3 tScale = image.transform.localScale;
        image.transform.localScale = Vector3.zero;
        image.transform.localScale = tScale;

        if (parentObject != null)
        {
            for(int i = 0; i < parentObject.childCount; ++i)
            {
                GameObject.Destroy(parentObject.GetChild(i).gameObject);
            }
            string modelName = null;

            // A sprite name holding none of 2, shield, bow or staff (either case) gets separate
            // right and left models. For example, sprite Axe under a parent named RightHand loads
            // "Axe model R", and under LeftHand "Axe model L". Sprite Bow1 loads "Bow1 model"
            // wherever it is placed.
            bool mainItem = !image.sprite.name.Contains("2") &&
                !image.sprite.name.Contains("Shield") && !image.sprite.name.Contains("shield") &&
                !image.sprite.name.Contains("Bow") && !image.sprite.name.Contains("bow") &&
                !image.sprite.name.Contains("Staff") && !image.sprite.name.Contains("staff");

            if ((parentObject.name.Contains("right") || parentObject.name.Contains("Right")) && mainItem)
            {
                modelName = image.sprite.name + " model R";
            }
            else if ((parentObject.name.Contains("left") || parentObject.name.Contains("Left")) && mainItem)
            {
                modelName = image.sprite.name + " model L";
            }
            else
            {
                modelName = image.sprite.name + " model";
            }

            GameObject obj = (GameObject)GameObject.Instantiate(ResourceManager.GetObject<GameObject>(modelName));
            obj.transform.SetParent(parentObject);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            // In the Tavern scene the model takes the hero object's layer, elsewhere the parent's
            // layer; hero is set at the start of UpdateItems, before any call here.
            obj.SetLayer(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tavern" ? hero.gameObject.layer : parentObject.gameObject.layer);
            // Named after the sprite, not after the loaded prefab.
            obj.transform.name = image.sprite.name;
        }
    }

    /// <summary>
    /// Replaces a head or body object with a prefab loaded by name. The new object keeps the old
    /// one's parent, sibling slot, world pose, local scale, layer and name.
    /// </summary>
    void EnableItem(string name, Transform model, string newModelName = null, ItemType itemType = ItemType.empty)
    {
        // A component's name is its GameObject's name, so this skips when the model object already
        // bears the requested name; a null model also skips.
        if (model == null || model.GetComponent<MeshFilter>().name == name)
        {
            return;
        }

        // Only calls passing newModelName record the name on the hero. UpdateItems compares
        // against that record to avoid reloading the same head or body.
        if (newModelName != null && itemType == ItemType.helmet)
        {
            hero.currentHeadModelName = name;
        }
        else if (newModelName != null && itemType == ItemType.armor)
        {
            hero.currentBOdyModelName = name;
        }

        GameObject obj = (GameObject)GameObject.Instantiate(ResourceManager.GetObject<GameObject>(name));
        obj.transform.SetParent(model.parent);
        // The parameter is reused to hold the old object's name, which the new object takes once
        // the old one is gone.
        name = model.name;
        obj.transform.SetSiblingIndex(model.GetSiblingIndex());
        obj.transform.position = model.position;
        obj.transform.rotation = model.rotation;
        obj.transform.localScale = model.localScale;
        obj.layer = model.gameObject.layer;
        // DestroyImmediate removes the old object now rather than at frame end, so it and its
        // replacement never coexist under the parent.
        GameObject.DestroyImmediate(model.gameObject);
        obj.transform.name = name;
    }

    public void UpdateItems(Character character = null)
    {
        // Falls back to Global.player when no character is passed.
        hero = character ?? Global.player;

        // Without a scene object, the hero can only be resolved in the Tavern, by matching a
        // TavernCharacters chip name to the hero type's name. In any other scene the method stops
        // here.
        if (hero.gameObject == null)
        {
            var activeScene = SceneManager.GetActiveScene();

            GameObject[] charGameObjects;
            if (activeScene.name == "Tavern")
            {
                charGameObjects = GameObject.FindObjectOfType<TavernCharacters>().chip;

                for (int i = 0; i < charGameObjects.Length; ++i)
                {
                    if (charGameObjects[i].transform.name == hero.type.ToString())
                    {
                        hero.gameObject = charGameObjects[i];
                        break;
                    }
                }
            }
            else
            {
                return;
            }
        }

        string currentClass = hero.type.ToString();
      
        string currentHead = string.Empty, curentBody;

        // The assignment chains right to left: staff, bow and mainHand all get whether a
        // right-hand item exists. With none, all three setters run with false and clear their
        // models. With one, the branch below switches off the two slots it does not use.
        if (this.mainHand = this.bow = this.staff = hero.rightHand != null)
        {
            if (hero.rightHand.itemType == ItemType.bow)
            {
                mainHand = false;
                staff = false;

                SetItemSprite(itemPath + "Items/" + hero.rightHand.iconName, bowItem, bowOutline);
                EnableItem(bowItem, hero.bowModel);
                // Without a parent transform, only the outline image is shown.
                EnableItem(bowOutline);
            }
            else if (hero.rightHand.itemType == ItemType.staff)
            {
                bow = false;
                mainHand = false;

                SetItemSprite(itemPath + "Items/" + hero.rightHand.iconName, staffItem, staffOutline);
                EnableItem(staffItem, hero.staffModel);
                EnableItem(staffOutline);
            }
            else
            {
                bow = false;
                staff = false;

                SetItemSprite(itemPath + "Items/" + hero.rightHand.iconName, mainHandItem, mainHandOutline);
                EnableItem(mainHandItem, hero.rightHandModel);
                EnableItem(mainHandOutline);
            }
        }

        // Both left slots come from one test, so an item that is also the right-hand item is not
        // drawn twice.
        if (this.offhand = this.shield = hero.leftHand != null && !hero.leftHand.Equals(hero.rightHand))
        {
            // A Weapon goes to the off-hand slot, and anything else to the shield slot.
            if (hero.leftHand is Weapon)
            {
                shield = false;
                SetItemSprite(itemPath + "Items/" + hero.leftHand.iconName, offHandItem, offHandOutline);

                EnableItem(offHandItem, hero.leftHandModel);
                EnableItem(offHandOutline);
            }
            else
            {
                offhand = false;
                SetItemSprite(itemPath + "Items/" + hero.leftHand.iconName, shieldItem, shieldOutline);

                EnableItem(shieldItem, hero.shieldModel);
                EnableItem(shieldOutline);
            }
        }

        if (hero.helmet != null)
        {
            // The head model name is the type name + Head + material, for example <type>HeadIron.
            // It is rebuilt only when it differs from the name last recorded on the hero, or
            // always in the Tavern.
            string t = hero.type.ToString() + "Head" + hero.helmet.materialType.ToString();
            if (t != hero.currentHeadModelName || SceneManager.GetActiveScene().name == "Tavern")
            {
                SetItemSprite(itemPath + currentClass + "/" + hero.helmet.iconName, headItem, headOutline);
                EnableItem(t, hero.headModel, t, ItemType.helmet);
            }
        }
        else
        {
            // With no helmet, the <type>HeadDefault model and the class's plain Head sprite are
            // used.
            currentHead = hero.type.ToString() + "HeadDefault";
            if (currentHead != hero.currentHeadModelName || SceneManager.GetActiveScene().name == "Tavern")
            {
                SetItemSprite(itemPath + currentClass + "/Head", headItem, headOutline);
                EnableItem(currentHead, hero.headModel, currentHead, ItemType.helmet);
            }
        }

        if (hairItem != null)
        {
            // Hair is hidden under helmets of these seven materials, and shown for any other
            // material or with no helmet.
            if (hero.helmet != null && hero.helmet.materialType.EqualsOne(ItemMaterialType.Iron, ItemMaterialType.Steel,
                ItemMaterialType.Adamantite, ItemMaterialType.Dragonhide,
                ItemMaterialType.Meteor, ItemMaterialType.Osmium, ItemMaterialType.Silver))
            {
                hairOutline.enabled = hairItem.enabled = false;
            }
            else
            {
                EnableItem(hairItem);
                EnableItem(hairOutline);
            }
        }

        if (hero.armor != null)
        {
            // The body follows the head pattern: <type>Body + material, or <type>BodyDefault with
            // no armor.
            curentBody = hero.type.ToString() + "Body" + hero.armor.materialType.ToString();
            if (curentBody != hero.currentBOdyModelName || SceneManager.GetActiveScene().name == "Tavern")
            {
                SetItemSprite(itemPath + currentClass + "/" + hero.armor.iconName, bodyItem, bodyOutline);
                EnableItem(curentBody, hero.bodyModel, curentBody, ItemType.armor);
            }
        }
        else
        {
            curentBody = hero.type.ToString() + "BodyDefault";

            if (curentBody != hero.currentBOdyModelName || SceneManager.GetActiveScene().name == "Tavern")
            {
                SetItemSprite(itemPath + currentClass + "/Body", bodyItem, bodyOutline);
                EnableItem(curentBody, hero.bodyModel, curentBody, ItemType.armor);
            }
        }


        // Models may have been replaced above, so the highlighter on the hero is asked to rebuild
        // its materials.
        var highlighter = hero.gameObject.GetComponentInChildren<Highlighter>();
        if (highlighter != null)
        {
            highlighter.ReinitMaterials();
        }
    }

    void SetItemSprite(string name, Image mainItem, Image outline)
    {
        // The cache is keyed by full Resources path. The main and outline sprites are added
        // together on the first miss, and only the main key is checked. Resources.Load returns
        // null for a missing asset, so a null can be cached.
        if (!Inventory.inst.spriteDictionary.ContainsKey(name))
        {
            Inventory.inst.spriteDictionary.Add(name, Resources.Load<Sprite>(name));
            Inventory.inst.spriteDictionary.Add(name + " outline", Resources.Load<Sprite>(name + " outline"));
        }

        mainItem.sprite = Inventory.inst.spriteDictionary[name];
        outline.sprite = Inventory.inst.spriteDictionary[name + " outline"];
    }
}
