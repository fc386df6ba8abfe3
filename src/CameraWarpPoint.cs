using UnityEngine;

/// <summary>
/// A place in the menu scene the main camera can be warped to; its transform gives the position.
/// </summary>
public class CameraWarpPoint : MonoBehaviour
{
}
