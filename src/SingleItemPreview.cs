using UnityEngine;

/// <summary>
/// Preview made of one object, the item the skill would place (a trap, a totem). Every renderer of
/// it is tinted by whether the cast is allowed on the tile; the original colours are kept in
/// startColor, index for index, and put back when the preview goes.
/// </summary>
public class SingleItemPreview : SkillPreview
{
    private MeshRenderer[] renderers = new MeshRenderer[0];

    public override void PreviewObject(bool value, FloorScript floor, BaseSkill skill = null)
    {
        base.PreviewObject(value, floor, skill);

        renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        startColor = new Color[renderers.Length];

        for (int i = 0; i < renderers.Length; i++)
        {
            startColor[i] = renderers[i].material.color;
            renderers[i].material.color = value ? enableColor : disableColor;
            renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderers[i].enabled = true;
        }
    }

    public override void DeletePreview()
    {
        for (int i = 0; i < renderers.Length && i < startColor.Length; i++)
        {
            if (renderers[i] != null)
            {
                renderers[i].material.color = startColor[i];
            }
        }

        base.DeletePreview();
    }
}
