using UnityEngine;

/// <summary>
/// Sits on the main camera and moves it to a CameraWarpPoint at once.
/// </summary>
public class CameraWarpController : MonoBehaviour
{
	public void WarpToPoint(CameraWarpPoint point)
	{
		transform.position = point.transform.position;
	}
}
