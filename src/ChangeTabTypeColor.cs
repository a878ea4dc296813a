/*
 * Tints the first child's Image grey (200/255 on each color channel) in MouseDown and back to
 * white in MouseUp. While enable is false, both calls do nothing, so the tab keeps whatever color
 * it has.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTabTypeColor : MonoBehaviour 
{
    public bool enable = false;

    public void MouseDown()
    {
        if (enable)
        {
            gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().color = new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f, 1f);
        }
    }

    public void MouseUp()
    {
        if (enable)
        {
            gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 1f);
        }
    }
}
