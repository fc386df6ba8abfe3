/*
 * Tests how a SplineLandscape becomes geometry: a ground mesh, item quads split by depth, prefab
 * instances, a Farseer chain collider, and full generation by LevelGenerator. Track builds three
 * flat nodes 10 apart, with a tree, a rock and a coin whose x is spline time. The static
 * SplineLandscapeModel builders take a time range and step. SplineLandscapeSegment wraps them and
 * owns a physics body that goes away when its object is destroyed. LevelGenerator, with
 * autoGenerateMesh set, creates segments, and GenerateLandscapeItems replaces them after a
 * Host.Step.
 */
using System.Linq;
using System.Reflection;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using UnityEngine;
using Xunit;

namespace Game.Tests.Track
{
	public class TrackMeshTests
	{
		// Three flat nodes at x 0, 10, 20: a tree (behind) at t 0.5, a rock (in front) at t 1.5, a coin past t 2.
		static SplineLandscape Track()
		{
			TestHost.Reset();
			var l = new SplineLandscape();
			l.LoadEnvironment("Mountains");
			for (int i = 0; i < 3; i++) l.nodes.Add(new SplineLandscape.Node(new Vector2(i * 10, 0)));
			// A local lookup of an environment template by its typeName.
			LandscapeItem Item(string name) { return l.Environment.items.First(i => i.typeName == name); }
			l.nodes[0].items.Add(new LandscapeItemPlaced(new Vector2(0.5f, -0.5f), Item("tree")));
			l.nodes[1].items.Add(new LandscapeItemPlaced(new Vector2(1.5f, 0), Item("rock")));
			l.nodes[2].items.Add(new LandscapeItemPlaced(new Vector2(2.5f, 0), Item("coin")));
			return l;
		}

		[Fact]
		public void GroundMeshHasAFillBlockAndALineStrip()
		{
			SplineLandscape l = Track();
			// Time 0 to 2 at step 0.5.
			Mesh mesh = SplineLandscapeModel.GenerateMeshComplete(0, 2, 0.5f, l.Environment.GroundLineSprite, l.Environment.GroundFillSprite, l);
			// fill: samples at t 0, 1, 2; line: t 0, 0.5, 1, 1.5, 2
			Assert.Equal(16, mesh.vertices.Length);
			Assert.Equal(36, mesh.triangles.Length);
			// The fill block reaches down to y −40.
			Assert.Equal(new Vector3(0, -40, 0), mesh.vertices[0]);
			Assert.Equal(new Vector3(10, 0, 0), mesh.vertices[3]);
			// The line strip sits at z −0.1 and runs from −0.5 to 0.3 around the ground at t 0.5,
			// which is x 5.
			TestHost.Near(new Vector3(5, -0.5f, -0.1f), mesh.vertices[8]);
			TestHost.Near(new Vector3(5, 0.3f, -0.1f), mesh.vertices[9]);
			// fill sprite x 64..128 of 128, line sprite x 0..64; 16 px high
			Assert.Equal(new Vector2(0.75f, 0.875f), mesh.uv[0]);
			Assert.Equal(new Vector2(0.25f, 1), mesh.uv[7]);
			// An empty time range gives null instead of a mesh.
			Assert.Null(SplineLandscapeModel.GenerateMeshComplete(1, 1, 0.5f, l.Environment.GroundLineSprite, l.Environment.GroundFillSprite, l));
		}

		[Fact]
		public void ItemMeshesSplitBehindAndInFront()
		{
			SplineLandscape l = Track();
			var target = new GameObject("Items");
			// a prefab item, turned by its stored rotation (degrees about z)
			var crate = new LandscapeItem { typeName = "crate", prefabname = "crate", z = -1 };
			// The private _prefab field is set by reflection, so the crate is built as a prefab
			// instance rather than a quad.
			typeof(LandscapeItem).GetField("_prefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(crate, new GameObject("Crate"));
			l.Environment.items.Add(crate);
			l.nodes[1].items.Add(new LandscapeItemPlaced(new Vector2(1.2f, 0), crate) { rotation = 90 });
			Mesh behind = SplineLandscapeModel.GenerateItems(0, 2, l, false, true, target);
			Mesh front = SplineLandscapeModel.GenerateItems(0, 2, l, false, false, target);
			// A rotation of 90 degrees about z turns the instance's up vector to (−1, 0, 0).
			TestHost.Near(new Vector3(-1, 0, 0), target.transform.FindChild("Crate(Clone)").up);
			// tree: ground (5, 0) - centre (0, -4) + height -0.5, half size (2, 4), z 1
			Assert.Equal(new[] { new Vector3(3, -0.5f, 1), new Vector3(7, -0.5f, 1), new Vector3(7, 7.5f, 1), new Vector3(3, 7.5f, 1) }, behind.vertices);
			Assert.Equal(new[] { 0, 2, 1, 2, 0, 3 }, behind.triangles);
			Assert.Equal(new Vector2(0.5f, 1 - 80 / 128f), behind.uv[0]);
			// rock: ground (15, 0) - centre (0, -1), half size (1, 1), z -0.1
			Assert.Equal(new Vector3(14, 0, -0.1f), front.vertices[0]);
			// Only the rock makes a front quad. The coin at t 2.5 is past the range, and the crate
			// became an instance.
			Assert.Equal(4, front.vertices.Length);
		}

		[Fact]
		public void SegmentBuildsMeshItemsAndColliderForItsRange()
		{
			SplineLandscape l = Track();
			// A physics world component must exist before the segment builds its collider.
			new GameObject("Physics", typeof(FSWorldComponent));
			var go = new GameObject("Segment", typeof(SplineLandscapeSegment));
			var segment = go.GetComponent<SplineLandscapeSegment>();
			// Segment methods take world x from 0 to 20, which on this track matches t 0 to 2.
			segment.Generate(0, 20, 0.5f, false, l, l.Environment);
			segment.GenerateItems(0, 20, 0.1f, false, true, l, l.Environment);
			segment.GenerateItems(0, 20, 0.1f, false, false, l, l.Environment);

			Assert.Equal(16, go.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			Assert.Equal(4, go.transform.FindChild("Items").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			Assert.Equal(4, go.transform.FindChild("InFrontItems").GetComponent<MeshFilter>().sharedMesh.vertices.Length);

			FSBody body = Assert.Single(FSWorldComponent.PhysicsWorld.BodyList);
			Assert.Equal(BodyType.Static, body.BodyType);
			var chain = (ChainShape)Assert.Single(body.FixtureList).Shape;
			// t 0 to 2 every 0.25
			Assert.Equal(9, chain.Vertices.Count);
			Assert.Equal(20, chain.Vertices.Last().X, 4);

			// Destroying the segment removes its body once the host steps.
			Object.Destroy(go);
			Host.Step(0.02f);
			Assert.Empty(FSWorldComponent.PhysicsWorld.BodyList);
		}

		[Fact]
		public void GeneratorBuildsTheTrackFromSettingsAndItsSegments()
		{
			TestHost.Reset();
			var settings = new LevelEditorSettings { trackLengthInMetres = 300, autoGenerateMesh = true };
			var incline = LevelModifier.FactoryCreate(LevelModifier.ModifierType.Incline, 0, 300);
			// The disabled incline changes nothing, so the track stays flat.
			incline.enabled = false;
			settings.modifiers.Add(incline);
			settings.modifiers.Add(LevelModifier.FactoryCreate(LevelModifier.ModifierType.RaceLogic, 0, 300));
			LevelEditorSettings.LoadData(settings);
			var l = new SplineLandscape();
			l.LoadEnvironment("Mountains");
			var generator = new LevelGenerator();
			generator.CreateLevel("Gen", 0.05f, 25, 200, 0.1f, l);

			// 300 / 25 + 1 = 13 nodes.
			Assert.Equal(13, l.nodes.Count);
			Assert.Same(settings, l.creationSettings);
			Assert.All(l.nodes, n => Assert.Equal(0, n.pos.y));
			Assert.Contains(l.nodes, n => n.items.Any(i => i.itemName == "startline"));
			var segments = Object.FindObjectsOfType(typeof(SplineLandscapeSegment)).Cast<SplineLandscapeSegment>().OrderBy(s => s.minX).ToList();
			Assert.Equal(new[] { 0f, 200f }, segments.Select(s => s.minX));
			Assert.Equal(300, segments[1].maxX);

			// Regenerating replaces both segments with new objects after a step: the count stays
			// at 2, but the found segment differs.
			generator.GenerateLandscapeItems(l);
			Host.Step(0.02f);
			Assert.Equal(2, Object.FindObjectsOfType(typeof(SplineLandscapeSegment)).Length);
			Assert.NotEqual(segments[0], Object.FindObjectOfType(typeof(SplineLandscapeSegment)));
		}
	}
}
