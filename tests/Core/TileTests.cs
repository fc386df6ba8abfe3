/*
 * Exercises the tile components together: TilePlaneEditor turns a mouse or scene ray into a
 * TilePlane cell, places, replaces or clears clones of the current TileSet's objects there, and
 * saves the grid as a short array. Further tests cover rays that miss, cells with a larger unit
 * size, copied and reshaped planes, the ImmediateGizmos singleton and the bounds Climbable takes
 * from its collider.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class TileTests
	{
		[Fact]
		public void EditorPlacesReplacesAndErasesTilesUnderTheMouse()
		{
			string dir = TestHost.Reset();
			var cam = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
			cam.transform.position = new Vector3(5, 5, -10);
			var set = new GameObject("Tiles", typeof(TileSet)).GetComponent<TileSet>();
			set.tileObjects = new List<GameObject> { new GameObject("Grass"), new GameObject("Rock") };
			var plane = new GameObject("Plane", typeof(TilePlane)).GetComponent<TilePlane>();
			// turned to face the camera: its up is +z
			plane.transform.rotation = new Quaternion(0.7071068f, 0, 0, 0.7071068f);
			var editor = new GameObject("Editor", typeof(TilePlaneEditor)).GetComponent<TilePlaneEditor>();
			editor.currentTilePlane = plane;
			editor.currentTileSet = set;
			Host.Step(0.02f);
			// World (3.1, 2.2) on the turned plane lies in cell (3,2).
			Host.SetMousePosition(cam.WorldToScreenPoint(new Vector3(3.1f, 2.2f, 0)));
			Host.SetMouseButton(0, true);
			Host.Step(0.02f);
			var grass = plane.GetTile(3, 2);
			Assert.Equal("Grass(Clone)", grass.name);
			Assert.Same(plane.transform, grass.transform.parent);
			// The clone sits at the cell's centre, 3.5 across and 2.5 down the plane's local -z.
			TestHost.Near(new Vector3(3.5f, 0, -2.5f), grass.transform.localPosition);
			Assert.NotNull(Host.FindGameObject("ImmediateGizmos"));
			Host.Step(0.02f);
			// Holding the button on the same cell keeps the same tile.
			Assert.Same(grass, plane.GetTile(3, 2));

			Host.SetKey(KeyCode.N, true);
			Host.Step(0.02f);
			Host.SetMouseButton(1, true);
			Host.Step(0.02f);
			Assert.True(grass == null);
			// After N and the second button, the cell holds a Rock clone and the Grass clone is
			// destroyed.
			Assert.Equal("Rock(Clone)", plane.GetTile(3, 2).name);
			string path = System.IO.Path.Combine(dir, "plane.json");
			editor.SaveToFile(path);
			short[] save = Serializer.Deserialize<short[]>(FileIO.ReadAllText(path));
			Assert.Equal(102, save.Length);
			// A width and height of 10 come first, then 100 cells by rows: cell (3,2) is at 2 + 2
			// × 10 + 3 = 25 and holds Rock's index 1.
			Assert.Equal(new short[] { 10, 10 }, new[] { save[0], save[1] });
			Assert.Equal(1, save[2 + 2 * 10 + 3]);
			Assert.Equal(1, plane.GetTileIndex(3, 2));

			Host.SetMouseButton(0, false);
			Host.Step(0.02f);
			// With only the second button still down, the next frame clears the cell.
			Assert.Null(plane.GetTile(3, 2));
			Assert.Equal(0, plane.transform.childCount);
			editor.CycleCursorTileType();
			// Cycling on from Rock wraps round to tile 0, since the set has two objects.
			Assert.Equal("Selected tile 0", Host.Log[Host.Log.Count - 1]);
		}

		[Fact]
		public void RaysMissingThePlaneOrTheGridChangeNothing()
		{
			TestHost.Reset();
			var plane = new GameObject("Plane", typeof(TilePlane)).GetComponent<TilePlane>();
			var editor = new GameObject("Editor", typeof(TilePlaneEditor)).GetComponent<TilePlaneEditor>();
			// With no current plane, the ray is rejected.
			Assert.False(editor.ProcessSceneRay(new Ray(Vector3.up, Vector3.down), true, false));
			editor.currentTilePlane = plane;
			Host.Step(0.02f);
			// parallel to the plane, then left of its first cell
			Assert.False(editor.ProcessSceneRay(new Ray(Vector3.up, Vector3.right), true, false));
			Assert.False(editor.ProcessSceneRay(new Ray(new Vector3(-2, 1, 0), Vector3.down), true, false));
			Assert.Equal(0, plane.transform.childCount);
		}

		[Fact]
		public void CellsFollowThePlaneAndItsUnitSizeSurviveACopyAndFollowANewShape()
		{
			TestHost.Reset();
			var set = new GameObject("Tiles", typeof(TileSet)).GetComponent<TileSet>();
			set.tileObjects = new List<GameObject> { new GameObject("Grass") };
			var plane = new GameObject("Plane", typeof(TilePlane)).GetComponent<TilePlane>();
			plane.unitSize = 2;
			var editor = new GameObject("Editor", typeof(TilePlaneEditor)).GetComponent<TilePlaneEditor>();
			editor.currentTilePlane = plane;
			editor.currentTileSet = set;
			Host.Step(0.02f);
			// x 5.5 is in the second half of cell 2; 3.3 down the plane's depth (-z) is in cell 1
			int x, y;
			// The returned point is the cell centre: 2 × 2 + 1 = 5 in x, and −(1 × 2 + 1) = −3 in
			// z.
			TestHost.Near(new Vector3(5, 0, -3), plane.GetGridCellForPosition(new Vector3(5.5f, 0, -3.3f), out x, out y));
			Assert.Equal(new[] { 2, 1 }, new[] { x, y });
			Assert.True(editor.ProcessSceneRay(new Ray(new Vector3(5.5f, 1, -3.3f), Vector3.down), true, false));
			TestHost.Near(new Vector3(5, 0, -3), plane.GetTile(2, 1).transform.position);

			// a copy, as a scene reload or entering play mode makes, keeps its tiles
			var copy = ((GameObject)Object.Instantiate(plane.gameObject)).GetComponent<TilePlane>();
			Host.Step(0.02f);
			// The copy's tiles are parented to the copy, not to the source plane.
			Assert.Same(copy.transform, copy.GetTile(2, 1).transform.parent);

			// as many cells in another shape
			plane.widthInUnits = 5;
			plane.heightInUnits = 20;
			Host.Step(0.02f);
			Assert.Null(plane.GetTile(4, 19));
			// The 100 cells are now 5 × 20, and the tile is found neither in the last cell nor at
			// (2,2), which has the flat index 12 that (2,1) had in 10 × 10.
			Assert.Null(plane.GetTile(2, 2));
		}

		[Fact]
		public void ImmediateGizmosKeepsOneManagerAndDropsShapesWhenTheirTimeIsUp()
		{
			TestHost.Reset();
			new GameObject("Old", typeof(ImmediateGizmos));
			new GameObject("Old", typeof(ImmediateGizmos));
			ImmediateGizmos.DrawWireSphere(Vector3.zero, 1f, Color.red, 0.05f);
			ImmediateGizmos.DrawVector(Vector3.zero, Vector3.up, Color.red, 0f);
			// Drawing through the static calls removed both earlier managers and left one.
			Assert.Null(Host.FindGameObject("Old"));
			var g = (ImmediateGizmos)Assert.Single(Object.FindObjectsOfType(typeof(ImmediateGizmos)));
			var list = (IList)typeof(ImmediateGizmos).GetField("_gizmoList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
			var draw = typeof(ImmediateGizmos).GetMethod("OnDrawGizmos", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal(2, list.Count);
			Host.Step(0.02f);
			draw.Invoke(g, null);
			draw.Invoke(g, null);
			// Two draw passes leave one shape and a third leaves none.
			Assert.Single(list);
			draw.Invoke(g, null);
			Assert.Empty(list);
		}

		[Fact]
		public void ClimbableFacesItsOwnForwardAndKeepsTheColliderBoundsFromAwake()
		{
			TestHost.Reset();
			var ladder = new GameObject("Ladder");
			ladder.transform.position = new Vector3(4, 2, 0);
			ladder.AddComponent<BoxCollider>().size = new Vector3(1, 6, 1);
			var c = ladder.AddComponent<Climbable>();
			Assert.Same(ladder.transform, c.climbingOrientation);
			ladder.transform.position = new Vector3(40, 0, 0);
			Assert.True(c.bounds.Contains(new Vector3(4, 4.5f, 0)));
			// The bounds were taken in Awake from the box at (4,2,0), size (1,6,1), so they span y
			// −1 to 5 and stay there after the move.
			Assert.False(c.bounds.Contains(new Vector3(40, 0, 0)));
			// Without a BoxCollider the bounds are empty.
			Assert.Equal(Vector3.zero, new GameObject("Wall", typeof(Climbable)).GetComponent<Climbable>().bounds.size);
		}
	}
}
