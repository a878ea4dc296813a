/*
 * Each time the object is enabled, fills the buff slot images from Global.player.buffs. The list
 * is first sorted by ascending duration in place. Each icon is looked up by the buff's message,
 * falling back to its element type name. When there are more buffs than slots, the last slot is
 * left empty and a "+N" count is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BuffDisplayScript : MonoBehaviour
{
    [SerializeField]
    Image[] buffImages;
    [SerializeField]
    Text text;

    Sprite _emptySlot;

    Vector2 normalSize = new Vector2(40, 40);
    /// <summary>
    /// Size used for buffs whose message is just their element type name.
    /// </summary>
    Vector2 smallSize = new Vector2(30, 30);

    public Sprite emptySlot
    {
        get
        {
            if (_emptySlot == null)
            {
                _emptySlot = ResourceManager.GetObject<Sprite>("EmptyBuffSlot");
            }
            return _emptySlot;
        }
    }

    void OnEnable()
    {
        SetBuffSlots();
    }

    void SetBuffSlots()
    {
        // Without a player nothing is touched, so the slots keep whatever they last showed.
        if (Global.player != null)
        {
            text.text = string.Empty;
            for (int i = 0; i < buffImages.Length; i++)
            {
                // Sizes are reset first so a small size from an earlier fill does not carry over.
                buffImages[i].rectTransform.sizeDelta = normalSize;
            }

            // This sorts the player's own list, so other code reading it sees the new order.
            Global.player.buffs.Sort(delegate (BuffEffect x, BuffEffect y)
            {
                return  x.duration.CompareTo(y.duration);
            });


            if (Global.player.buffs.Count == 0)
            {
                for (int i = 0; i < buffImages.Length; i++)
                {
                    buffImages[i].sprite = emptySlot;
                }
            }
            else if (Global.player.buffs.Count <= buffImages.Length)
            {
                int i;
                for (i = 0; i < Global.player.buffs.Count; i++)
                {
                    Sprite sp = ResourceManager.GetObject<Sprite>(Global.player.buffs[i].message);

                    if (sp == null)
                    {
                        // If no sprite exists for the message, the element type name is tried;
                        // that may still be null.
                        sp = ResourceManager.GetObject<Sprite>(Global.player.buffs[i].elementType.ToString());
                    }

                    buffImages[i].sprite = sp;
                    if (Global.player.buffs[i].message == Global.player.buffs[i].elementType.ToString())
                    {
                        buffImages[i].rectTransform.sizeDelta = smallSize;
                    }
                }
                // Slots past the last buff are set back to the empty sprite.
                for (int j = i; j < buffImages.Length; j++)
                {
                    buffImages[j].sprite = emptySlot;
                }
            }
            else if (Global.player.buffs.Count > buffImages.Length)
            {
                // All slots but the last are filled. For example, 6 slots and 9 buffs show 5 icons
                // and "+4".
                for (int i = 0; i < buffImages.Length - 1; i++)
                {
                    Sprite sp = ResourceManager.GetObject<Sprite>(Global.player.buffs[i].message);

                    if (sp == null)
                    {
                        sp = ResourceManager.GetObject<Sprite>(Global.player.buffs[i].elementType.ToString());
                    }
                    buffImages[i].sprite = sp;
                    if (Global.player.buffs[i].message == Global.player.buffs[i].elementType.ToString())
                    {
                        buffImages[i].rectTransform.sizeDelta = smallSize;
                    }
                }

                buffImages[buffImages.Length - 1].sprite = emptySlot;
                text.text = "+" + (Global.player.buffs.Count - (buffImages.Length - 1)).ToString();
            }
        }
    }
}
