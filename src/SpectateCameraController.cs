using UnityEngine;

/// <summary>
/// The developer's spectate mode (Ctrl+U in DeveloperScript): a free camera that takes over from
/// the main camera where it stands and is flown with the movement axes until hidden again.
/// </summary>
public class SpectateCameraController : MonoBehaviour
{
    public bool isActiveCamera;
    public float speed = 10f;
    private Camera spectateCamera;
    private Camera mainCamera;

    void Awake()
    {
        spectateCamera = GetComponent<Camera>();
        if (spectateCamera != null)
        {
            spectateCamera.enabled = false;
        }
    }

    public void ShowCamera()
    {
        mainCamera = Camera.main;
        if (mainCamera != null)
        {
            transform.position = mainCamera.transform.position;
            transform.rotation = mainCamera.transform.rotation;
            mainCamera.enabled = false;
        }
        if (spectateCamera != null)
        {
            spectateCamera.enabled = true;
        }
        isActiveCamera = true;
    }

    public void HideCamera()
    {
        if (spectateCamera != null)
        {
            spectateCamera.enabled = false;
        }
        if (mainCamera != null)
        {
            mainCamera.enabled = true;
        }
        isActiveCamera = false;
    }

    void Update()
    {
        if (!isActiveCamera)
        {
            return;
        }
        // Moves in the camera's own space: sideways and forward.
        transform.Translate(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) * speed * Time.deltaTime);
    }
}
