/*
 * Keeps track of MyToggleButton instances so that selecting one turns off the others in its own
 * group and its child group. Buttons in unrelated groups keep their state. A single instance
 * survives scene loads, and later duplicates destroy themselves. Entries that Unity has destroyed
 * are removed from toggleButtons whenever the list is scanned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ToggleController : MonoBehaviour
{
    public List<MyToggleButton> toggleButtons = new List<MyToggleButton>();
    static ToggleController _inst;

    public static ToggleController inst
    {
        get
        {
            // On first access the instance is found in the scene and kept across scene loads; if
            // no instance is found, this throws.
            if (_inst == null)
            {
                _inst = FindObjectOfType<ToggleController>();
                DontDestroyOnLoad(_inst.gameObject);
            }
            return _inst;
        }
    }

    private MyToggleButton[] getActiveButtons
    {
        get
        {
            List<MyToggleButton> b = new List<MyToggleButton>();
            for (int i = 0; i < toggleButtons.Count; i++)
            {
                // Destroyed buttons compare equal to null, so they are removed, and i is stepped
                // back so the next entry is not skipped.
                if (toggleButtons[i] == null)
                {
                    toggleButtons.RemoveAt(i);
                    i--;
                }
                else if (toggleButtons[i].isOn == true)
                {
                    b.Add(toggleButtons[i]);
                }
            }
            return b.ToArray();
        }
    }

    public void Awake()
    {
        // The first instance to wake becomes the singleton; any later one destroys its GameObject.
        if (_inst == null)
        {
            _inst = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (this != _inst)
                Destroy(gameObject);
        }
    }

    public void OnMouseDown(MyToggleButton script, bool enableMemberInChildGroup = false)
    {
        if (script.button.interactable == false)
            return;

        MyToggleButton[] b = getActiveButtons;
        for (int i = 0; i < b.Length; i++)
        {
            // A button stays on only if it has a group that is neither the clicked button's group
            // nor the clicked button's child group. Everything else is turned off before the
            // clicked button is turned on.
            b[i].isOn = b[i].button.group != null && b[i].button.group.Equals(script.button.group) == false && b[i].button.group.Equals(script.childGroup) == false;
        }

        script.isOn = true;

        if (enableMemberInChildGroup == true && script.childGroup != null)
        {
            MyToggleButton[] child = GetChildGroup(script);
            // Selects the first child by object name. The recursive call uses the default false,
            // so the selection goes only one level deep. This needs at least one child in the
            // group.
            OnMouseDown(child[0]);
        }
    }

    public void DeselectAll()
    {
        MyToggleButton[] b = getActiveButtons;
        for (int i = 0; i < b.Length; i++)
        {
            b[i].isOn = false;
        }
    }

    public void DeselectGroup(MyToggleButton btn, bool deselectFirst = true)
    {
        MyToggleButton[] b = GetChildGroup(btn);
        // Every child except the first by name is turned off. The first child is left selected
        // when deselectFirst is false.
        for (int i = 1; i < b.Length; i++)
        {
            b[i].isOn = false;
        }
        b[0].isOn = !deselectFirst;
    }

    private MyToggleButton[] GetChildGroup(MyToggleButton button)
    {
        List<MyToggleButton> b = new List<MyToggleButton>();
        for (int i = 0; i < toggleButtons.Count; i++)
        {
            if (toggleButtons[i] == null)
            {
                toggleButtons.RemoveAt(i);
                i--;
            }
            else if (button.childGroup.Equals(toggleButtons[i].button.group) == true)
            {
                b.Add(toggleButtons[i]);
            }
        }

        // Sorting by object name gives a stable order, so index 0 is the same child every time.
        b.Sort(delegate (MyToggleButton x, MyToggleButton y)
        {
            return x.name.CompareTo(y.name);
        });

        return b.ToArray();
    }
}
