/*
 * Snaps a path marker onto the floor tile it touches, at the tile's origin with a -0.001 local z
 * offset. It destroys the marker when a map-view trigger belonging to the player reaches it.
 */
using UnityEngine;

public class ChangeMovementPathTexture : MonoBehaviour {

    public int i;
    public bool textureChanged;
    public bool firstTile, lastTile;
    public Texture2D texture;
    public Mesh mesh;

    GameObject floor;

    public void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.tag == "Floor")
        {
            floor = collision.gameObject;
            gameObject.transform.SetParent(floor.transform);
            gameObject.transform.localPosition = new Vector3(0, 0, -0.001f);
        }
        else if(collision.gameObject.tag == "HideAtMapView" && collision.GetComponent<UpdateCharacterRoom>() != null && collision.GetComponent<UpdateCharacterRoom>().thisCharacter is Player)
        {
            DestroyObject(gameObject);
        }
    }
}
