/*
 * Shows an animated loading message while a coroutine preloads sprite sheets, level headers and
 * vehicle resources, then loads the next scene in build order. The coroutine sets the loaded flag
 * at its end, which stops the dot animation.
 */
using GarviRio.Sprite;
using GarviRio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplashMenuController : MonoBehaviour
{
	public UIElement loadingMessageElement;

	public float minDisplayTime = 1f;
	public float waitUntilLoadTime = 0.5f;

	public List<string> spriteSheets = new List<string>();

	private bool loaded;

	protected void Start()
	{
		StartCoroutine(LoadItems());
	}

	protected void Update()
	{
		if (loadingMessageElement != null && !loaded)
		{
			string msg = loadingMessageElement.TextValue;

			// Example: "Loading" gains one dot per frame until it reaches "Loading...." at 11
			// characters, and the next frame resets it to "Loading".
			if (msg.Length > 10)
			{
				msg = "Loading";
			}
			else
			{
				msg = msg + ".";
			}

			loadingMessageElement.TextValue = msg;
		}
	}

	protected void LoadLevel()
	{
		Application.LoadLevel(Application.loadedLevel + 1);
	}

	protected IEnumerator LoadItems()
	{
		yield return new WaitForSeconds(waitUntilLoadTime);

		foreach (string sheetName in spriteSheets)
		{
			try
			{
				// Called only so the sheet gets loaded; the result is not used. A sheet that fails
				// is logged and skipped without waiting for a frame.
				SpriteSheet.FindSheet(sheetName);
			}
			catch (Exception exc)
			{
				Debug.LogError("Failed to load sprite sheet \"" + sheetName + "\"");
				Debug.LogException(exc);
				continue;
			}

			yield return new WaitForEndOfFrame();
		}

		// Fills the static level list so the level menu can use it later without loading it again.
		RacingLevelMenu.LoadLevelDefs();

		yield return new WaitForEndOfFrame();

		VehicleSpawner.LoadStaticResources();

		loaded = true;

		LoadLevel();
	}
}
