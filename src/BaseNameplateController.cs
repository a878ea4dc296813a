/*
 * Drives one INameplateUI for a single entity. A constructor registers this controller with the
 * UI, then SetNameplate moves the entity's "NameplateAnchor" under its movable and sends the
 * initial values. UpdateNameplate sends them again. A Character gets health and mana fractions,
 * level, combat flag and buff icons with repeated skills merged. A QuestInteractableEntity gets
 * rank and level 0, no icons and the bar values given by the caller. Both use a rotation derived
 * from the camera's parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class BaseNameplateController : INameplateController
{
    INameplateUI nameplate;
    public BaseEntity _character;

    public BaseNameplateController(INameplateUI nameplate, Character character)
    {
        this.nameplate = nameplate;
        // The UI receives its controller before SetNameplate calls SetUp on it.
        nameplate.GetReferences(this);
        _character = character;
        SetNameplate(character);
    }

    public BaseNameplateController(INameplateUI nameplate, QuestInteractableEntity character)
    {
        this.nameplate = nameplate;
        nameplate.GetReferences(this);
        _character = character;
        SetNameplate(character);
    }

    BaseEntity INameplateController.character
    {
        get { return _character; }
        set { _character = value; }
    }

    public void SetNameplateState(bool value)
    {
        nameplate.SetState(value);
    }

    public void SetNameplate(Character character)
    {
        // The cast comes before the division, so a percentage such as 75 becomes 0.75 instead of
        // being truncated to 0.
        float health = (float)character.health.GetPercent() / 100;
        float mana = (float)character.mana.GetPercent() / 100;
        Vector3 cameraY = CameraMovement.inst.gameObject.transform.parent.localEulerAngles;
        // The rotation is the camera parent's local angles with y offset by 135 and z fixed at
        // -45; for example, a parent y of 90 gives 225.
        cameraY.y += 135;
        cameraY.z = -45;

        Transform textTransform = character.gameObject.GetComponentsInChildren<Transform>().GetTransform("NameplateAnchor");
        textTransform.SetParent(character.movable.transform);       

        nameplate.SetUp((int)character.rank, textTransform, health, mana, character.level, GetSpritesFromEffects(character.buffs.ToArray()), character.inCombat, cameraY, character);
    }

    public void UpdateNameplate(Character character)
    {
        List<BuffEffect> _buffs = new List<BuffEffect>(character.buffs);
        float health = (float)character.health.GetPercent() / 100;
        float mana = (float)character.mana.GetPercent() / 100;
        Vector3 cameraY = CameraMovement.inst.gameObject.transform.parent.localEulerAngles;
        cameraY.y += 135;
        cameraY.z = -45;

        nameplate.UpdateNameplate(health, mana, character.level, GetSpritesFromEffects(_buffs.ToArray()), character.inCombat, cameraY);
    }

    Sprite[] GetSpritesFromEffects(BuffEffect[] effects)
    {
        List<Sprite> sprites = new List<Sprite>();

        if (effects.Length > 0)
        {
            // The sort acts on the array passed in, which callers create with ToArray. Entries
            // with the same skillName yield one icon only when they sit next to each other after
            // the sort; for example, sorted A, A, B gives two icons.
            Array.Sort(effects);

            for (int i = 0; i < effects.Length; ++i)
            {
                try
                {
                    if (effects[i] != null && effects[i].iconName != null)
                    {
                        if (i == 0 || effects[i - 1] == null || effects[i - 1].skillName != effects[i].skillName)
                        {
                            sprites.Add(ResourceManager.GetObject<Sprite>(effects[i].iconName));
                        }
                    }

                }
                catch (Exception)
                {
                    // If the lookup throws, the same add is tried once more without the null check
                    // on the previous entry; a second failure is not caught.
                    if (effects[i] != null && effects[i].iconName != null)
                    {
                        if (i == 0 || effects[i - 1].skillName != effects[i].skillName)
                        {
                            sprites.Add(ResourceManager.GetObject<Sprite>(effects[i].iconName));
                        }
                    }
                }

            }
        }

        return sprites.ToArray();
    }

    public void SetNameplate(QuestInteractableEntity character)
    {
        float health = 1;
        float mana = 1;
        Vector3 cameraY = CameraMovement.inst.gameObject.transform.parent.localEulerAngles;
        cameraY.y += 135;
        cameraY.z = -45;

        Transform textTransform = character.gameObject.GetComponentsInChildren<Transform>().GetTransform("NameplateAnchor");
        textTransform.SetParent(character.movable.transform);

        // Quest entities use the player's combat flag, no buff sprites and a null character.
        nameplate.SetUp(0, textTransform, health, mana, 0, null, Global.player.inCombat, cameraY, null);
    }

    public void UpdateNameplate(QuestInteractableEntity character, float health, float mana, bool showNameplate)
    {
        float healthP = health;
        float manaP = mana;
        Vector3 cameraY = CameraMovement.inst.gameObject.transform.parent.localEulerAngles;
        cameraY.y += 135;
        cameraY.z = -45;
        // The caller's showNameplate value is passed where a Character's combat flag goes.
        nameplate.UpdateNameplate(healthP, manaP, 0, null, showNameplate, cameraY);
    }
}
