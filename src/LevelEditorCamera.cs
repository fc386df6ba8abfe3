using UnityEngine;

using GarviRio;

[RequireComponent(typeof(Camera))]
public class LevelEditorCamera : MonoBehaviour
{
	private float minOrthoSize;
	private float maxOrthoSize;
	private Rect bounds;
	
	public void Initialise(float minOrthoSize, float maxOrthoSize, Rect bounds)
	{
		this.minOrthoSize = minOrthoSize;
		this.maxOrthoSize = maxOrthoSize;
		this.bounds = bounds;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Zoom
		float pinchDelta = InputManager.GetPinchDelta();

		// A pinch takes priority; panning happens only on frames without a pinch.
		if (pinchDelta != 0)
		{
			// Adjust scale (from game scale to screen scale)
			pinchDelta *= (camera.orthographicSize * 2) / camera.pixelHeight;
			
			camera.orthographicSize = Mathf.Clamp(camera.orthographicSize - pinchDelta, minOrthoSize, maxOrthoSize);
		}
		// Pan
		else if (InputManager.touchCount > 0)
		{
			InputManager.Touch touch = InputManager.GetTouch(0);
				
			Debug.Log(touch.phase + ", " + touch.deltaPosition);
			
			if (touch.phase == TouchPhase.Moved)
			{
				Vector3 deltaPos = new Vector3(touch.deltaPosition.x, touch.deltaPosition.y, 0);
				
				// Adjust scale (from screen scale to game scale)
				deltaPos *= ((camera.orthographicSize * 2) / camera.pixelHeight);
				
				// Subtracting the delta makes the world follow the finger.
				transform.position -= deltaPos;
			}
		}
		
		//Keep the camera in the bounds
		Vector3 camPos = transform.position;

		// Applied every frame, so zooming or panning can never leave the camera outside the
		// bounds.
		camPos.x = Mathf.Clamp(camPos.x, bounds.xMin, bounds.xMax);
		camPos.y = Mathf.Clamp(camPos.y, bounds.yMin, bounds.yMax);
		
		transform.position = camPos;
	}
}
