/*
 * Pans the world-map camera from the keyboard axes or a left-mouse drag while canMove is set, then
 * clamps it into cameraBounds. The inst property keeps one reachable instance. Every scene load
 * with build index 0 asks WorldMap to move to the map.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class WorldMapCameraController : MonoBehaviour
{

    private static WorldMapCameraController _instance;
    public float speed = 2.5f;
    public bool canMove = false;
    public Vector4 cameraBounds;
    Vector3 position = Vector3.zero;
    public bool wasActivates = false;

    public static WorldMapCameraController inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<WorldMapCameraController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The first instance registers itself. A later copy is destroyed only if its own wasActivates
    /// is already true when Awake runs. canMove is reset here, so panning stays off until other
    /// code turns it on.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (this != _instance && wasActivates == true)
        {
            Destroy(gameObject);
        }
        wasActivates = true;
        canMove = false;
    }

    void Update()
    {
        if (canMove)
        {
            if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
            {
                // The axes are negated so the camera moves against the input, which makes a drag
                // pull the map along.
                CameraMovement(-Input.GetAxis("Horizontal"), -Input.GetAxis("Vertical"));
            }
            if (Input.GetMouseButton(0))
            {
                CameraMovement(-Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y"));
            }
        }
    }
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }
    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }
    public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == 0)
        {
            WorldMap.inst.MoveToMap(true);
        }
    }
    void CameraMovement(float x, float y)
    {
        // This moves in the camera's own space, and the vertical input drives z. With axis 1,
        // speed 2.5 and a 0.02 s frame, the step is 0.05 units.
        transform.Translate(new Vector3(x * Time.deltaTime * speed, 0, y * Time.deltaTime * speed), Space.Self);

        position = transform.position;
        // The bounds are packed so that y is the minimum x, x is the maximum x, z is the minimum z
        // and w is the maximum z. With bounds (10, -10, -5, 5), an x of 12 becomes 10.
        position.x = transform.position.x < cameraBounds.y ? cameraBounds.y : transform.position.x > cameraBounds.x ? cameraBounds.x : transform.position.x;
        position.z = transform.position.z < cameraBounds.z ? cameraBounds.z : transform.position.z > cameraBounds.w ? cameraBounds.w : transform.position.z;
        transform.position = position;
    }
}
