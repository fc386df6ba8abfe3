using UnityEngine;

/// <summary>
/// Follows the target camera at scrollRatio of its position, so distant backgrounds appear to move
/// slower.
/// </summary>
public class BackgroundCamera : MonoBehaviour
{
    public Camera targetCamera;

    // Cameras move at different speeds as controlled by this value.
    // 1.0 would be one to one with the camera:
    public float scrollRatio = 0.1f;

    void Start()
    {
    }

    void LateUpdate()
    {
        // Scales the entire position, z included, not just the horizontal offset.
        transform.position = ( targetCamera.transform.position ) * scrollRatio;
    }
}
