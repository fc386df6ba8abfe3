/*
 * Waits until minDisplayTime has passed, then loads the next scene in build order a single time;
 * the loading flag stops repeat load calls in later frames.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
	public float minDisplayTime = 0.1f;

	private bool loading;
	private float displayTime;

	protected void Awake()
	{
		loading = false;

		displayTime = 0;
	}

	protected void Update()
	{
		displayTime += Time.deltaTime;

		if (!loading && displayTime > minDisplayTime)
		{
			Application.LoadLevel(Application.loadedLevel + 1);
			loading = true;
		}
	}
}
