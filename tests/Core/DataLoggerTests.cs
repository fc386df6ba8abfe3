/*
 * Runs DataLogger for set counts of frames and checks its sample lists and the FrameRateLog.txt it
 * writes under Host.DataPath.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class DataLoggerTests
	{
		[Fact]
		public void SamplesAfterTheStartFramesAndWritesFrameRateLogWhenFull()
		{
			Host.DataPath = TestHost.Reset();
			var log = new GameObject("Fps", typeof(DataLogger)).GetComponent<DataLogger>();
			log.startSampleFrame = 2;
			log.maxSamples = 3;
			string file = Path.Combine(Host.DataPath, "FrameRateLog.txt");
			Host.Step(4, 0.02f);
			// With startSampleFrame 2, four frames yield two samples, each 1 / 0.02 = 50 fps.
			Assert.Equal(new[] { 50f, 50f }, log.frameRate);
			Assert.False(File.Exists(file));
			Host.Step(3, 0.02f);
			Assert.Equal(3, log.deltaTime.Count);
			Assert.Equal(3, log.smoothedFrameRate.Count);
			string text = File.ReadAllText(file);
			// The next frame fills maxSamples 3 and writes the file; the two frames after it add
			// nothing.
			Assert.StartsWith("FrameRate, 50, 50, 50,\nSmoothedFrameRate,", text);
			Assert.EndsWith("\nAverageFrameRate,50\nAverageVariance,0", text);
		}

		[Fact]
		public void ManualCaptureWritesOnlyAtEnd()
		{
			Host.DataPath = TestHost.Reset();
			var log = new GameObject("Fps", typeof(DataLogger)).GetComponent<DataLogger>();
			Host.Step(0.02f);
			log.Begin();
			Host.Step(10, 0.02f);
			Host.Step(2, 0.04f);
			string file = Path.Combine(Host.DataPath, "FrameRateLog.txt");
			Assert.False(File.Exists(file));
			log.End();
			// Only the two 0.04 s frames (25 fps) appear; the ten 0.02 s frames after Begin do
			// not.
			Assert.StartsWith("FrameRate, 25, 25,\n", File.ReadAllText(file));
		}
	}
}
