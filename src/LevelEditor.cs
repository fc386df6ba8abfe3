/*
 * Attaches a bounded, zoom-limited camera controller to the scene camera for editing a landscape.
 * The constructor rejects a null landscape or camera, initialises input, then builds the
 * controller. Destroy removes that controller again.
 */
using UnityEngine;

using GarviRio;

public class LevelEditor
{
	/// <summary>
	/// Passed to the camera controller as its orthographic size limits, so the view can show
	/// between 10 and 90 world units of height.
	/// </summary>
	private const float minCameraZoom = 5f;
	private const float maxCameraZoom = 45f;
	
	private LevelEditorCamera editorCamera;
	
	private SplineLandscape landscape;
	
	public LevelEditor(SplineLandscape landscape, Camera sceneCamera)
	{
		if (landscape == null)
		{
			throw new System.ApplicationException("Invalid Landscape");
		}
		else if (sceneCamera == null)
		{
			throw new System.ApplicationException("Invalid Scene Camera");
		}
		
		InputManager.Initialise();

		this.landscape = landscape;
		editorCamera = CreateEditorCamera(sceneCamera);
	}

	public void Destroy()
	{
		GameObject.DestroyImmediate(editorCamera);
	}
	
	private LevelEditorCamera CreateEditorCamera(Camera sceneCamera)
	{
		// Remove any existing component
		LevelEditorCamera camera = sceneCamera.GetComponent<LevelEditorCamera>();
		// Removing an earlier controller first leaves at most one on the camera, even if a
		// previous editor was never destroyed.
		if (camera != null)
		{
			GameObject.DestroyImmediate(camera);
		}
		
		camera = sceneCamera.gameObject.AddComponent<LevelEditorCamera>();

		Vector2 camGamePositionStart = new Vector2(0, 0);
		Vector2 camGamePositionEnd = new Vector2(3000, 0);

		// Gives x from 0 to 3000 and y from -100 to 100, the range the camera position is clamped
		// to.
		Rect bounds = new Rect(camGamePositionStart.x, -100, camGamePositionEnd.x - camGamePositionStart.x, 200);

		camera.Initialise(minCameraZoom, maxCameraZoom, bounds);
		
		return camera;
	}
}
