using UnityEngine;

/// <summary>
/// Ghost of what a placing skill would create on the hovered tile, tinted enableColor when the
/// cast is allowed there and disableColor when it is not. FloorScript makes one per hover, parents
/// it to the tile and removes it by destroying this component; that takes the whole preview away.
/// </summary>
public class SkillPreview : MonoBehaviour
{
    public Color[] startColor;
    public Color enableColor = new Color(0f, 1f, 0f, 0.5f);
    public Color disableColor = new Color(1f, 0f, 0f, 0.5f);

    protected FloorScript floor;
    private bool deleted;

    /// <summary>
    /// Puts the preview on the floor tile and makes it inert: its colliders are switched off so it
    /// neither takes the mouse from the tile nor sets off triggers.
    /// </summary>
    public virtual void PreviewObject(bool value, FloorScript floor, BaseSkill skill = null)
    {
        this.floor = floor;

        if (floor != null)
        {
            transform.position = floor.transform.position;
        }

        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
    }

    /// <summary>
    /// Removes the preview object. Overrides undo their own changes first and then call this.
    /// </summary>
    public virtual void DeletePreview()
    {
        deleted = true;
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if (!deleted)
        {
            DeletePreview();
        }
    }
}
