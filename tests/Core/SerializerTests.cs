/*
 * Runs Serializer and FileIO together: a Spline goes through JSON and a file, and then the calls
 * that throw, return null or log.
 */
using System;
using System.IO;
using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class SerializerTests
	{
		[Fact]
		public void SplineRoundTripsThroughJsonAndAFile()
		{
			string dir = TestHost.Reset();
			var spline = new Spline();
			spline.nodes.Add(new Spline.Node(new Vector2(1, 2)));
			spline.nodes.Add(new Spline.Node(new Vector2(5, -3)));
			spline.nodes[1].inTangent = new Vector2(-1, 4);
			string path = Path.Combine(dir, "spline.json");
			FileIO.WriteAllText(path, Serializer.Serialize(spline));
			string json = FileIO.ReadAllText(path);
			// fields only: no properties such as magnitude or InTangent
			Assert.DoesNotContain("magnitude", json);
			Assert.DoesNotContain("InTangent", json);
			var back = Serializer.Deserialize<Spline>(json);
			Assert.Equal(2, back.nodes.Count);
			TestHost.Near(new Vector2(5, -3), back.nodes[1].pos);
			TestHost.Near(new Vector2(-1, 4), back.nodes[1].inTangent);
			// outTangent was never set, so (3,0) is the node's starting value, kept through the
			// round trip.
			TestHost.Near(new Vector2(3, 0), back.nodes[1].outTangent);
			FileIO.Delete(path);
			Assert.False(File.Exists(path));
		}

		[Fact]
		public void ErrorsThrowOrLogAsEachCallSays()
		{
			string dir = TestHost.Reset();
			Assert.Throws<ApplicationException>(() => Serializer.Serialize<Spline>(null));
			Assert.Throws<ApplicationException>(() => Serializer.Deserialize<Spline>(""));
			// Malformed JSON returns null and logs, unlike null or empty input, which throw.
			Assert.Null(Serializer.Deserialize<Spline>("{ nodes: [ oops"));
			Assert.NotEmpty(Host.Log);
			// FileIO passes the framework's missing-file and missing-folder exceptions through.
			Assert.Throws<FileNotFoundException>(() => FileIO.ReadAllText(Path.Combine(dir, "none.txt")));
			Assert.Throws<DirectoryNotFoundException>(() => FileIO.WriteAllText(Path.Combine(dir, "no", "x.txt"), "x"));
			// Deleting a file that does not exist does not throw.
			FileIO.Delete(Path.Combine(dir, "none.txt"));
		}
	}
}
