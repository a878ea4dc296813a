/*
 * Tooltip row that marks a stat comparison with a big up or down arrow, found by the child name
 * ArrowImage, and that hides the arrow's parent and changes the grid spacing when there is nothing
 * to compare.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemTooltipComparer : ItemTooltipDescription
{
    GridLayoutGroup layout;
    public ItemTooltipComparer(GameObject obj) : base(obj)
    {
        this.layout = obj.GetComponentInChildren<GridLayoutGroup>();
        Image[] images = this.gameObject.GetComponentsInChildren<Image>();
        for(int i = 0; i < images.Length; i++)
        {
            if(images[i].name == "ArrowImage")
            {
                this.image = images[i];
            }
        }
    }

    public override int comparer
    {
        set
        {
            this._comparer = value;
            // A zero comparison or a value of "0" hides the arrow holder and uses spacing -55;
            // otherwise the spacing is -65.
            if(this._comparer == 0 || this.value.text == "0")
            {
                this.image.gameObject.transform.parent.gameObject.SetActive(false);
                this.layout.spacing = new Vector2(-55, 0);
            }
            else
            {
                if(this._comparer < 0)
                {
                    this.image.sprite = Resources.Load<Sprite>("Sprites/Tooltips/7/Big down");
                }
                else
                {
                    this.image.sprite = Resources.Load<Sprite>("Sprites/Tooltips/7/Big up");
                }
                this.image.gameObject.transform.parent.gameObject.SetActive(true);
                this.layout.spacing = new Vector2(-65, 0);
            }
        }

        get
        {
            return this._comparer;
        }
    }

    /// <summary>
    /// Unlike the base SetData, no font sizing or colouring is applied here.
    /// </summary>
    public override void SetData(string title, string value, int compare = 0)
    {
        this.title.text = title;
        this.value.text = value;
        this.comparer = compare;
    }
}
