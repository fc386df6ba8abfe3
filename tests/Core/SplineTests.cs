using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class SplineTests
	{
		[Fact]
		public void TimeForXThenPositionFollowTheCurveThroughItsNodesAndSmoothTangentsFollowNeighbours()
		{
			var s = new Spline();
			float[] xy = { 0, 0, 10, 5, 20, 0, 30, 10 };
			for (int i = 0; i < xy.Length; i += 2) s.nodes.Add(new Spline.Node(new Vector2(xy[i], xy[i + 1])));
			Assert.Equal(0.4f, s.GetTimeForX(4), 4);
			Assert.Equal(1.5f, s.GetTimeForX(15), 4);
			Assert.Equal(0f, s.GetTimeForX(-5));
			Assert.Equal(3f, s.GetTimeForX(40));
			TestHost.Near(new Vector2(10, 5), s.GetPosition(1));
			TestHost.Near(new Vector2(5, 2.5f), s.GetPosition(0.5f));
			// the last segment is reached too, and its end is the last node
			TestHost.Near(new Vector2(25, 5), s.GetPosition(2.5f));
			TestHost.Near(new Vector2(30, 10), s.GetPosition(s.GetTimeForX(30)));
			Assert.Equal(5f, s.GetYValue(25), 3);

			// smoothed: level, half the distance to a neighbour; the first node keeps its own
			s.SmoothTangents();
			float half = new Vector2(10, 5).magnitude / 2;
			TestHost.Near(new Vector2(-half, 0), s.nodes[1].inTangent);
			TestHost.Near(new Vector2(half, 0), s.nodes[1].outTangent);
			TestHost.Near(new Vector2(3, 0), s.nodes[0].outTangent);
		}
	}
}
