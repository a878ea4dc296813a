/*
 * Keeps a web object parented under the level geometry, removes it on a set turn, and saves or
 * restores its position and that turn.
 */
using UnityEngine;

public class WebConfigurationScript : MonoBehaviour, ISaveableData
{
    public int duration;

    void FixedUpdate()
    {
        // duration is compared for equality with the global turn counter, so it acts as an
        // absolute turn number. If the counter passes it without ever matching, the web stays.
        if (Global.turnCounter == duration)
        {
            Destroy(this.gameObject);
        }

        if (this.transform.parent == null ||
            (Global.levelGeometry != null && this.transform.parent != Global.levelGeometry))
        {
            this.transform.SetParent(Global.levelGeometry.transform);
        }
    }

    public DungeonObjectsContainer GetObjectsSaveData()
    {
        var container = new DungeonObjectsContainer();
        container.prefabName = "Web";
        container.prefabPath = "Prefabs/ActionSkills/";
        // Property order matters: the loader reads index 0 as the position and index 1 as the
        // duration.
        container.propertyList.Add(MathHelper.TranslateSimpleVector(this.transform.position));
        container.propertyList.Add(duration);
        return container;
    }

	public void SetObjectsLoadeData(DungeonObjectsContainer data)
    {
        this.transform.name = data.prefabName;
        this.transform.position = MathHelper.TranslateSimpleVector((SimpleVector3)data.propertyList[0]);
        duration = (int)data.propertyList[1];
    }
}
