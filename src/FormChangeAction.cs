/*
 * Changes a character's form in place. It spawns an aura effect just above the character and swaps
 * the mesh, material and collider mesh of the second mesh child for the WizardOfGems2 resources.
 * It then refreshes the highlighter's materials and finishes after three seconds.
 */
using UnityEngine;
using System.Collections;

public class FormChangeAction : BaseAction
{
    private Material[] mat;
    public FormChangeAction(Character source, BaseEntity target = null, params object[] actionParameters) : base(source,
        target, actionParameters)
    {

    }

    public override IEnumerator Coroutine()
    {
        GameObject emitterItem = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_DarkMagicAura_B_Runic (Black)"));
        emitterItem.transform.position = new Vector3(sourceCharacter.movable.transform.position.x, sourceCharacter.movable.transform.position.y+0.2f, sourceCharacter.movable.transform.position.z);
      MeshRenderer[] meshes = sourceCharacter.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
      Mesh mesh = Resources.Load<Mesh>("Prefabs/Other/WizardOfGems2");
      Material material = Resources.Load<Material>("Prefabs/Other/WizardOfGems2");
      MeshFilter[] meshFilter = sourceCharacter.gameObject.transform.GetComponentsInChildren<MeshFilter>();
      // Index 1 is used on both the filter and renderer arrays, so the character needs at least
      // two of each. mat gets the renderer's material array as read before the new material is
      // assigned.
      meshFilter[1].mesh = mesh;
      mat = meshes[1].materials;
      meshes[1].material = material;
      MeshCollider colliders = sourceCharacter.gameObject.transform.GetComponentInChildren<MeshCollider>();
      colliders.sharedMesh = mesh;


      Transform targetObject = sourceCharacter.chip.GetChild(0);
        if (targetObject.GetComponentInChildren<HighlightingSystem.Highlighter>() != null)
        {
            targetObject.GetComponentInChildren<HighlightingSystem.Highlighter>().ReinitMaterials();
        }
        yield return new WaitForSeconds(3);
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {

    }
}
