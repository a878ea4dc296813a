/*
 * Wraps one tooltip row object: a title text, a value text and an icon that shows whether the stat
 * is lower or higher than another item's. SetData fills the texts and picks a smaller title font
 * for specific translated labels in certain languages. It then sets the comparison icon through
 * the comparer property and colours both texts by whether the value is "0". Because the comparer
 * property is virtual, a subclass can change how the comparison is drawn while SetData stays the
 * same.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using I2.Loc;

public class ItemTooltipDescription
{
    /// <summary>
    /// Title and value are the first two Text components found under the object, in hierarchy
    /// order.
    /// </summary>
    public Text title;
    public Text value;
    public GameObject gameObject;
    /// <summary>
    /// Comparison icon; the first Image found, which GetComponentInChildren also takes from the
    /// object itself if it has one.
    /// </summary>
    protected Image image;
    /// <summary>
    /// Backing value of comparer: negative means worse, positive means better, zero means no
    /// comparison.
    /// </summary>
    protected int _comparer;
    /// <summary>
    /// Requires at least two Text children, otherwise indexing texts throws.
    /// </summary>
    public ItemTooltipDescription(GameObject obj)
    {
        this.gameObject = obj;
        Text[] texts = obj.GetComponentsInChildren<Text>();
        this.title = texts[0];
        this.value = texts[1];
        this.image = obj.GetComponentInChildren<Image>();
        this._comparer = 0;
    }
    /// <summary>
    /// Setting the value also redraws the icon: zero hides it, a negative value loads the Down
    /// sprite and a positive one the Up sprite.
    /// </summary>
    public virtual int comparer
    {
        set
        {
            _comparer = value;
            // Clearing the sprite first means a failed load leaves no stale arrow, and the icon is
            // enabled only when a sprite was actually loaded.
            image.sprite = null;
            if(_comparer == 0)
            {
                image.enabled = false;
            }
            else
            {
                if(_comparer < 0)
                {
                    image.sprite = Resources.Load<Sprite>("Sprites/Tooltips/5/Down");
                }
                else
                {
                    if(_comparer > 0 || this.value.text != "0")
                    {
                        image.sprite = Resources.Load<Sprite>("Sprites/Tooltips/5/Up");
                    }
                }
                image.enabled = image.sprite != null;
            }
        }
        get
        {
            return _comparer;
        }
    }
    /// <summary>
    /// Takes the title, the raw value text and an optional comparison, with 0 meaning none.
    /// </summary>
    public virtual void SetData(string title, string value, int compare = 0)
    {
        this.title.text = title;
        // The title is matched against localized labels, with durability compared in lower case,
        // and a smaller font of 10 or 11 is chosen only for the listed languages. For example, the
        // lower-cased durability label in Russian gets 10, while any title that matches nothing
        // falls through to the default size of 13.
        if(this.title.text == ScriptLocalization.Get("Durability").ToLower() && LocalizationManager.CurrentLanguage == "Russian (Russia)")
        {
            this.title.fontSize = 10;
        }
        else if(this.title.text == ScriptLocalization.Get("Endurance") && LocalizationManager.CurrentLanguage == "Russian (Russia)")
        {
            this.title.fontSize = 11;
        }
        else
        {
            if(this.title.text == ScriptLocalization.Get("Agility") && LocalizationManager.CurrentLanguage == "Dutch (Standard)")
            {
                this.title.fontSize = 11;
            }
            else
            {
                if(this.title.text == ScriptLocalization.Get("Durability").ToLower() && LocalizationManager.CurrentLanguage == "Polish")
                {
                    this.title.fontSize = 10;
                }
                else
                {
                    // Each resist label gets size 11 in Russian, French, Italian, Spanish and
                    // Polish.
                    if(this.title.text == ScriptLocalization.Get("FIRE RESIST") && LocalizationManager.CurrentLanguage == "Russian (Russia)" || this.title.text == ScriptLocalization.Get("FIRE RESIST") && LocalizationManager.CurrentLanguage == "French" || this.title.text == ScriptLocalization.Get("FIRE RESIST") && LocalizationManager.CurrentLanguage == "Italian" || this.title.text == ScriptLocalization.Get("FIRE RESIST") && LocalizationManager.CurrentLanguage == "Spanish (Spain)" || this.title.text == ScriptLocalization.Get("FIRE RESIST") && LocalizationManager.CurrentLanguage == "Polish")
                    {
                        this.title.fontSize = 11;
                    }
                    else
                    {
                        if(this.title.text == ScriptLocalization.Get("AIR RESIST") && LocalizationManager.CurrentLanguage == "Russian (Russia)" || this.title.text == ScriptLocalization.Get("AIR RESIST") && LocalizationManager.CurrentLanguage == "French" || this.title.text == ScriptLocalization.Get("AIR RESIST") && LocalizationManager.CurrentLanguage == "Italian" || this.title.text == ScriptLocalization.Get("AIR RESIST") && LocalizationManager.CurrentLanguage == "Spanish (Spain)" || this.title.text == ScriptLocalization.Get("AIR RESIST") && LocalizationManager.CurrentLanguage == "Polish")
                        {
                            this.title.fontSize = 11;
                        }
                        else
                        {
                            if(this.title.text == ScriptLocalization.Get("WATER RESIST") && LocalizationManager.CurrentLanguage == "Russian (Russia)" || this.title.text == ScriptLocalization.Get("WATER RESIST") && LocalizationManager.CurrentLanguage == "French" || this.title.text == ScriptLocalization.Get("WATER RESIST") && LocalizationManager.CurrentLanguage == "Italian" || this.title.text == ScriptLocalization.Get("WATER RESIST") && LocalizationManager.CurrentLanguage == "Spanish (Spain)" || this.title.text == ScriptLocalization.Get("WATER RESIST") && LocalizationManager.CurrentLanguage == "Polish")
                            {
                                this.title.fontSize = 11;
                            }
                            else
                            {
                                if(this.title.text == ScriptLocalization.Get("EARTH RESIST") && LocalizationManager.CurrentLanguage == "Russian (Russia)" || this.title.text == ScriptLocalization.Get("EARTH RESIST") && LocalizationManager.CurrentLanguage == "French" || this.title.text == ScriptLocalization.Get("EARTH RESIST") && LocalizationManager.CurrentLanguage == "Italian" || this.title.text == ScriptLocalization.Get("EARTH RESIST") && LocalizationManager.CurrentLanguage == "Spanish (Spain)" || this.title.text == ScriptLocalization.Get("EARTH RESIST") && LocalizationManager.CurrentLanguage == "Polish")
                                {
                                    this.title.fontSize = 11;
                                }
                                else
                                {
                                    if(this.title.text == ScriptLocalization.Get("VOID RESIST") && LocalizationManager.CurrentLanguage == "Russian (Russia)" || this.title.text == ScriptLocalization.Get("VOID RESIST") && LocalizationManager.CurrentLanguage == "French" || this.title.text == ScriptLocalization.Get("VOID RESIST") && LocalizationManager.CurrentLanguage == "Italian" || this.title.text == ScriptLocalization.Get("VOID RESIST") && LocalizationManager.CurrentLanguage == "Spanish (Spain)" || this.title.text == ScriptLocalization.Get("VOID RESIST") && LocalizationManager.CurrentLanguage == "Polish")
                                    {
                                        this.title.fontSize = 11;
                                    }
                                    else
                                    {
                                        // Dutch differs per resist: fire, air and earth get 11,
                                        // water and void get 10.
                                        if(this.title.text == ScriptLocalization.Get("FIRE RESIST") && LocalizationManager.CurrentLanguage == "Dutch (Standard)")
                                        {
                                            this.title.fontSize = 11;
                                        }
                                        else
                                        {
                                            if(this.title.text == ScriptLocalization.Get("AIR RESIST") && LocalizationManager.CurrentLanguage == "Dutch (Standard)")
                                            {
                                                this.title.fontSize = 11;
                                            }
                                            else
                                            {
                                                if(this.title.text == ScriptLocalization.Get("WATER RESIST") && LocalizationManager.CurrentLanguage == "Dutch (Standard)")
                                                {
                                                    this.title.fontSize = 10;
                                                }
                                                else
                                                {
                                                    if(this.title.text == ScriptLocalization.Get("EARTH RESIST") && LocalizationManager.CurrentLanguage == "Dutch (Standard)")
                                                    {
                                                        this.title.fontSize = 11;
                                                    }
                                                    else
                                                    {
                                                        if(this.title.text == ScriptLocalization.Get("VOID RESIST") && LocalizationManager.CurrentLanguage == "Dutch (Standard)")
                                                        {
                                                            this.title.fontSize = 10;
                                                        }
                                                        else
                                                        {
                                                            this.title.fontSize = 13;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        this.value.text = value;
        // The comparison is set while value.text still holds the raw value, before the colouring
        // step rewrites it.
        this.comparer = compare;
        // Only a value of exactly "0" greys out the row with disableStatColor; anything else,
        // including "0.0", uses enabledStatColor, since the test is an exact string comparison.
        if(value == "0")
        {
            this.title.text = this.title.text.SetColor(Tooltip.inst.disableStatColor, true);
            this.value.text = this.value.text.SetColor(Tooltip.inst.disableStatColor, true);
        }
        else
        {
            this.title.text = this.title.text.SetColor(Tooltip.inst.enabledStatColor, true);
            this.value.text = this.value.text.SetColor(Tooltip.inst.enabledStatColor, true);
        }
    }
}
