/*
 * Shows an on-screen FPS readout with a collapsible scrolling graph and records per-frame timing
 * samples to a text file. Start allocates the graph texture; each Update while expanded draws one
 * column and advances a wrapping cursor, and OnGUI shifts the texture coordinates so that the
 * newest column sits at the right edge. After startSampleFrame frames, Update appends the delta
 * time, the rounded frame rate and a smoothed rate until maxSamples is reached. Over the last 100
 * samples it keeps averageVariance as the mean absolute change from one frame to the next. Begin
 * resets the buffers for a longer run with no automatic write, and End writes the file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GarviRio;

public class DataLogger : MonoBehaviour {
	
	private int _padding = 4;
	/// <summary>
	/// _width and _height set both the graph texture size in pixels and the size of the GUI box,
	/// and the cursor wraps at _width.
	/// </summary>
	private int _width = 128;
	private int _height = 128;
	
	public int frameCount;
	
	/// <summary>
	/// Only updated once more than 101 samples exist; until then it keeps its previous value.
	/// </summary>
	public int averageVariance = 0;
	public int maxSamples = 1000;
	/// <summary>
	/// frameCount starts at 0 and is compared before it is incremented, so with 1000 the first 1000
	/// Update calls are skipped and sampling begins on the 1001st.
	/// </summary>
	public int startSampleFrame = 1000;
	public bool outputToFileOnMaxSamplesReached = true;
	
	public List<float> deltaTime = new List<float>();
	public List<float> frameRate = new List<float>();
	public List<float> smoothedFrameRate = new List<float>();
	
	private float _averageSmoothframeRate = 0.0f;
	private bool _expanded = false;
	
	private Texture2D _graphTexture;
	private int _cursor;
	private int _previousY;
	
	public void Start()
	{
		frameCount = 0;
		deltaTime = new List<float>();
		frameRate = new List<float>();
		smoothedFrameRate = new List<float>();
		
		// Repeat wrapping is needed because OnGUI offsets the U coordinate past 1, so the columns
		// before the cursor wrap around to the right side.
		_graphTexture = new Texture2D(_width, _height, TextureFormat.RGBA32, false, false);
		_graphTexture.wrapMode = TextureWrapMode.Repeat;
		_cursor = 0;
		_previousY = 0;
	}
	
	public void OnGUI()
	{
		int boxHeight = 22;
		
		if(_expanded)
			boxHeight = _height + _padding + 18;
		
		// Anchors the box to the top-right corner: on a 1920-wide screen x = 1920 - 128 - 12 =
		// 1780 and the width is 136. The height is 22 when collapsed and 128 + 4 + 18 = 150 when
		// expanded.
		Rect boxRect = new Rect(Screen.width - _width - _padding * 3, _padding, _width + _padding * 2, boxHeight);
		
		GUI.BeginGroup(boxRect, GUI.skin.box);
		
		// Uses the instantaneous deltaTime, not a smoothed value, padded to three digits; for
		// example, a deltaTime of 0.02 shows "050".
		GUILayout.Label("  FPS: " + string.Format("{0:000}", Mathf.RoundToInt(1.0f / Time.deltaTime)) + "   ");
		
		// These coordinates are relative to the group, so the button stays in the box's top-right
		// corner wherever the box is placed.
		Rect toggleButton = new Rect(boxRect.width - 19, 1, 18, 16);
		
		string buttonLabel = _expanded ? "-" : "+";
		if(GUI.Button(toggleButton, buttonLabel)) _expanded = !_expanded;
		
		if(_expanded)
		{
			// With _cursor at 10, U starts at 11/128, so the view shows columns 11 to 127 and then
			// wraps to columns 0 to 10.
			Rect graphPositionRect = new Rect(((float)(_cursor + 1) / (float)_width), 0.0f, 1.0f, 1.0f); //Offset the texture so the newest column is drawn at the right edge
			Rect drawRect = new Rect(4,18, _graphTexture.width, _graphTexture.height);
			GUI.DrawTextureWithTexCoords(drawRect, _graphTexture, graphPositionRect, false);
		}

		GUI.EndGroup();
	}
	
	private int FpsToGraphY(float fps)
	{
		// Maps 0–60 fps onto 0–1 and scales it by 126, leaving a spare row top and bottom: 30 fps
		// gives 63, 15 fps gives 32, and anything at or above 60 gives 126.
		float normalisedRate = Mathf.Clamp(fps / 60, 0, 1.0f);

		int graphY = Mathf.RoundToInt(normalisedRate * (_height - 2));

		return graphY;
	}

	public void Update()
	{
		// The graph only advances while expanded, so time spent collapsed leaves no columns in it.
		if(_expanded)
		{
			float frameRate = 1.0f / Time.deltaTime;
			
			int graphY = FpsToGraphY(frameRate);
			int targetY = FpsToGraphY(30);
			int minY = FpsToGraphY(15);
			
			Color col;
			
			// Both ends of the segment are tested, so any segment touching a point below 15 fps is
			// red and any touching a point below 30 fps is yellow.
			if(graphY < minY || _previousY < minY)
				col = Color.red;
			else
				if(graphY < targetY || _previousY < targetY)
					col = Color.yellow;
				else
					col = Color.green;
			
			// A single grey pixel per column at the 30 and 15 fps levels builds up two reference
			// lines as the cursor moves.
			GarviRio.TextureEditor.DrawPixelToTexture(_cursor, targetY, 1, Color.gray, _graphTexture);
			GarviRio.TextureEditor.DrawPixelToTexture(_cursor, minY, 1, Color.gray, _graphTexture);
			
			// Blanks the column ahead of the cursor, clearing the oldest data and marking the
			// boundary between the oldest and newest samples.
			GarviRio.TextureEditor.DrawLineToTexture(new Vector2(_cursor + 1, 0), new Vector2((_cursor + 1), _height), Color.black, _graphTexture);
			GarviRio.TextureEditor.DrawAALineToTexture(new Vector2(_cursor, _previousY), new Vector2(_cursor + 1, graphY), col, 2, _graphTexture);
			
			// Uploads all of this frame's pixel changes in one call, after every draw.
			_graphTexture.Apply();
			_previousY = graphY;
			_cursor++;
			
			// Wraps after column 127 back to 0, overwriting the oldest columns.
			if(_cursor > _width - 1)
				_cursor = 0;
		}
		
		// frameCount keeps counting on every frame, including after sampling stops.
		if(frameCount++ < startSampleFrame)
			return;
		
		// Once maxSamples is reached nothing more is recorded, and the lists are kept, not
		// cleared.
		if(deltaTime.Count < maxSamples)
		{
			deltaTime.Add(Time.deltaTime);
			frameRate.Add(Mathf.Round(1.0f / Time.deltaTime));
			
			//Average the smooth delta time (from unity's built in time smoother) over 8 frames
			_averageSmoothframeRate = ((_averageSmoothframeRate * 7) + (1.0f / Time.smoothDeltaTime)) / 8;
			// The running average starts from 0, so the first values read low: at a steady 60 fps
			// the first stored value is 7.5, rounded to 8, and later values climb toward 60.
			smoothedFrameRate.Add(Mathf.Round(_averageSmoothframeRate));
			
			int varianceSamples = 100;
			int accumulatedSamples = 0;
			
			// The window covers the last 100 samples, each compared with the one before it; with
			// 150 samples, i runs from 50 to 149 against samples 49 to 148, giving 100
			// differences.
			if(frameRate.Count > varianceSamples + 1)
			{
				float variance = 0;
				
				int startSample = frameRate.Count - varianceSamples;
				
				for(int i = startSample; i < frameRate.Count; i++)
				{
					float diff = Mathf.Abs(frameRate[i] - frameRate[i-1]);
					variance += diff;
					accumulatedSamples++;
				}
				
				averageVariance = Mathf.RoundToInt(variance / accumulatedSamples);
			}
			
			// The count reaches maxSamples on exactly one frame, and later frames fail the check
			// above, so the automatic write happens once.
			if(outputToFileOnMaxSamplesReached)
			{
				if(deltaTime.Count >= maxSamples)
				{
					OutputToFile();
				}
			}
		}
	}
	
	[ContextMenu("Output to file")]
	public void OutputToFile()
	{
		// Output is one row per series, a label followed by values each preceded by a space and
		// followed by a comma, then two single-value average rows.
		string dataToStore = "FrameRate,";
		float frameRateSum = 0;
		float totalVariance = 0;

		foreach(float frameRateValue in frameRate)
		{
			frameRateSum += frameRateValue;
			dataToStore += string.Format(" {0},", Mathf.RoundToInt(frameRateValue));
		}
		
		dataToStore += "\nSmoothedFrameRate,";

		foreach(float smoothedFrameRateValue in smoothedFrameRate)
		{
			dataToStore += string.Format(" {0},", Mathf.RoundToInt(smoothedFrameRateValue));
		}
		
		//Calculate Variance
		for(int i = 1; i < frameRate.Count; i++)
		{
			// Sums the absolute differences over the whole run but divides them below by the
			// sample count: samples 60, 58, 62 give (2 + 4) / 3 = 2.
			float diff = Mathf.Abs(frameRate[i] - frameRate[i - 1]);
			totalVariance += diff;
		}
		
		
		// With no samples both averages stay 0.
		if(frameRate.Count > 0)
		{
			frameRateSum = frameRateSum / frameRate.Count;
			totalVariance = totalVariance / frameRate.Count;
		}
		
		dataToStore += "\nAverageFrameRate," + Mathf.RoundToInt(frameRateSum);
		dataToStore += "\nAverageVariance," + Mathf.RoundToInt(totalVariance);
		
		// Each call overwrites FrameRateLog.txt under Application.dataPath.
		GarviRio.FileIO.WriteAllText(Application.dataPath + "/FrameRateLog.txt", dataToStore);
	}
	
	/// <summary>
	/// Resets the sampling for a manual run: 10 warm-up frames, up to 10000 samples and no
	/// automatic write, with End doing the write. The graph texture and cursor are left as they
	/// are.
	/// </summary>
	public void Begin()
	{
		frameCount = 0;
		deltaTime = new List<float>();
		frameRate = new List<float>();
		smoothedFrameRate = new List<float>();
		averageVariance = 0;
		maxSamples = 10000;
		startSampleFrame = 10;
		outputToFileOnMaxSamplesReached = false;
		_averageSmoothframeRate = 0.0f;
	}
	
	public void End()
	{
		OutputToFile();
	}
}
