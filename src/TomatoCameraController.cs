using Mirror;
using UnityEngine;

public class TomatoCameraController : NetworkBehaviour
{
    public Transform playerBody; // Rotate horizontally
    public float mouseSensitivity = 1000f;
    public GameObject playerModel; // Reference your player's visual model (mesh)

    float xRotation = 0f;

    void Start()
    {
        if (!isLocalPlayer)
        {
            // Only the local player's camera renders, so each client sees through exactly one
            // view.
            GetComponent<Camera>().enabled = false; // Disable camera on other players
            return;
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        int localPlayerLayer = LayerMask.NameToLayer("LocalPlayer");
        // NameToLayer returns -1 for an unknown layer; shifting by -1 would build a wrong culling
        // mask.
        if (localPlayerLayer == -1)
        {
            Debug.LogError("Layer 'LocalPlayer' does not exist. Create it in Project Settings > Tags and Layers.");
            return;
        }

        // Set playerModel layer recursively to local player layer
        SetLayerRecursively(playerModel, localPlayerLayer);

        // Remove that layer from camera's culling mask so camera doesn't render it
        Camera cam = GetComponent<Camera>();
        // Clears only the LocalPlayer bit, so every other layer the camera already renders stays
        // visible.
        cam.cullingMask &= ~(1 << localPlayerLayer);
    }

    void Update()
    {
        if (!isLocalPlayer) return;

        // Scaling by deltaTime keeps turn speed the same at any frame rate.
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

        // Rotate player body horizontally
        playerBody.Rotate(Vector3.up * mouseX);

        // Rotate camera vertically
        xRotation -= mouseY;
        // The clamp stops the view from pitching past straight up or down and flipping over.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);
        transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
    }

    /// <summary>
    /// Walks the whole hierarchy, because a child mesh left on its old layer would still be drawn.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
