/*
 * Exercises each LevelModifier type on a flat track whose nodes sit every 10 units from 0 to 200,
 * checking node heights, tangents and placed items. Run resets the host, makes a modifier with
 * FactoryCreate over the region [0, 100], turns off pinToLevelEnd and sets the seed. It then
 * applies an optional setup callback, builds the track and calls PerformModification. Seeded runs
 * seed 7 twice and seed 8 once and compares their Describe strings, which checks determinism. It
 * also checks that nodes past the region take the height of node 100. The log checks read
 * UnityEngine.Host.Log after Run has reset the host.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Type = LevelModifier.ModifierType;

namespace Game.Tests.Track
{
	public class ModifierTests
	{
		// A flat track, nodes every 10 from 0 to 200, in the Mountains environment.
		static SplineLandscape Flat()
		{
			var landscape = new SplineLandscape { creationSettings = new LevelEditorSettings { trackLengthInMetres = 200 } };
			// This gives 21 nodes, all at height 0 with default tangents.
			for (int x = 0; x <= 200; x += 10) landscape.nodes.Add(new SplineLandscape.Node(new Vector2(x, 0)));
			landscape.LoadEnvironment("Mountains");
			return landscape;
		}

		// Runs one modifier made by the factory over region [0, 100] of a flat track.
		static SplineLandscape Run(Type type, int seed, Action<LevelModifier> setup = null)
		{
			TestHost.Reset();
			LevelModifier modifier = LevelModifier.FactoryCreate(type, 0, 100);
			Assert.Equal(type, modifier.ModType);
			// Pinning is turned off so the region stays [0, 100]. The race test keeps pinning and
			// sees regionMax grow to 200.
			modifier.pinToLevelEnd = false;
			modifier.randomSeed = seed;
			// Setup runs before the track is built and modified, so it can change the region,
			// passes or item lists.
			if (setup != null) setup(modifier);
			SplineLandscape landscape = Flat();
			modifier.PerformModification(landscape);
			return landscape;
		}

		static string Describe(SplineLandscape l)
		{
			// Heights and items are flattened into one string, so whole tracks can be compared as
			// single values.
			return string.Join(";", l.nodes.Select((n, i) => n.pos.y + "[" + string.Join(",", n.items.Select(it => it.itemName + "@" + it.pos)) + "]"));
		}

		/// <summary>
		/// Exact float equality on x works because every node is at an integer multiple of 10.
		/// </summary>
		static float Y(SplineLandscape l, float x) { return l.nodes.First(n => n.pos.x == x).pos.y; }

		// The same seed gives the same track, another seed another one; nodes past the region keep joined.
		static SplineLandscape Seeded(Type type, Action<LevelModifier> setup)
		{
			SplineLandscape a = Run(type, 7, setup);
			Assert.Equal(Describe(a), Describe(Run(type, 7, setup)));
			Assert.NotEqual(Describe(a), Describe(Run(type, 8, setup)));
			Assert.All(a.nodes.Where(n => n.pos.x > 100), n => Assert.Equal(Y(a, 100), n.pos.y));
			return a;
		}

		[Fact]
		public void InclineRaisesTheRegionFromItsFirstNodeAndShiftsTheTail()
		{
			// With regionMin 50 and incline 0.1, y rises 0.1 per unit from x 50: (80 − 50) × 0.1 =
			// 3 and (100 − 50) × 0.1 = 5. The tail beyond 100 is shifted to 5.
			SplineLandscape l = Run(Type.Incline, 0, m => { m.regionMin = 50; ((InclineModifier)m).incline = 0.1f; });
			Assert.Equal(0, Y(l, 40));
			Assert.Equal(0, Y(l, 50));
			Assert.Equal(3, Y(l, 80), 4);
			Assert.Equal(5, Y(l, 100), 4);
			Assert.Equal(5, Y(l, 200), 4);
		}

		[Fact]
		public void RandomDisplaceMovesRegionNodesWithinItsRange()
		{
			SplineLandscape l = Seeded(Type.RandomDisplace, m => { });
			// With default settings, RandomDisplace keeps every region node within [-1, 1] but
			// moves at least one.
			Assert.All(l.nodes.Where(n => n.pos.x <= 100), n => Assert.InRange(n.pos.y, -1, 1));
			Assert.Contains(l.nodes, n => n.pos.y != 0);
		}

		[Fact]
		public void PerlinNoiseAddsItsPassesAndSmoothsTangents()
		{
			SplineLandscape l = Seeded(Type.PerlinNoise, m => ((PerlinNoiseModifier)m).passes.Add(new PerlinNoiseModifier.PerlinPass(-5, 5, 30)));
			Assert.Contains(l.nodes, n => n.pos.y != 0);
			// The perlin pass changes the tangents of node 5 away from the value checked here.
			Assert.NotEqual(new Vector2(3, 0), l.nodes[5].outTangent);
			// with no passes (its default) the track stays flat
			Assert.All(Run(Type.PerlinNoise, 7).nodes, n => Assert.Equal(0, n.pos.y));
		}

		[Fact]
		public void SplineAddsItsHeightsToTheRegion()
		{
			SplineLandscape l = Run(Type.Spline, 0, m =>
			{
				var spline = ((SplineModifier)m).spline;
				// A new SplineModifier holds 8 nodes. Raising them all to 3 lifts the region by 3,
				// and the tail follows.
				Assert.Equal(8, spline.nodes.Count);
				foreach (var node in spline.nodes) node.pos.y = 3;
			});
			Assert.All(l.nodes, n => Assert.Equal(3, n.pos.y, 4));
			// SmoothTangents: half the distance to each neighbour
			Assert.Equal(new Vector2(5, 0), l.nodes[3].outTangent);
		}

		[Fact]
		public void ItemPlacementScattersItemsOnTheirNodes()
		{
			Action<LevelModifier> trees = m => ((ItemPlacementModifier)m).itemPlacementSettings.Add(new ItemPlacementModifier.ItemPlacementSettings { itemName = "tree", minSpacing = 2, maxSpacing = 4 });
			SplineLandscape l = Seeded(Type.ItemPlacement, trees);
			var placed = l.nodes.SelectMany(n => n.items).ToList();
			// 100 units at spacing 2 to 4 gives roughly 100 / 4 = 25 to 100 / 2 = 50 trees. The
			// lower bound 24 allows for one fewer.
			Assert.InRange(placed.Count, 24, 50);
			// An item's pos.x is spline time, so its integer part is the index of the node that
			// holds it.
			Assert.All(l.nodes, n => Assert.All(n.items, it => Assert.Equal(l.nodes.IndexOf(n), Mathf.FloorToInt(it.pos.x))));
			Assert.All(placed, it => { Assert.Equal("tree", it.itemName); Assert.InRange(it.pos.y, -0.5f, 0); Assert.True(l.GetPosition(it.pos.x).x < 100); });

			// Overlap avoidance skips spots, and unknown names are logged and skipped.
			SplineLandscape sparse = Run(Type.ItemPlacement, 7, m => { trees(m); ((ItemPlacementModifier)m).avoidOverlapping = true; ((ItemPlacementModifier)m).itemPlacementSettings.Add(new ItemPlacementModifier.ItemPlacementSettings { itemName = "nope" }); });
			// Avoiding overlap drops some spots but keeps at least one tree. The unknown name adds
			// nothing and is logged.
			Assert.InRange(sparse.nodes.Sum(n => n.items.Count), 1, placed.Count - 1);
			Assert.Contains(UnityEngine.Host.Log, s => s.Contains("Item 'nope' not found"));

			SplineLandscape defaults = Run(Type.ItemPlacement, 7, m => ((ItemPlacementModifier)m).useEnvironmentDefaults = true);
			// With useEnvironmentDefaults, the item list comes from the Mountains environment,
			// which places rocks.
			Assert.Contains(defaults.nodes.SelectMany(n => n.items), it => it.itemName == "rock");
		}

		[Fact]
		public void PickupPlacementPlacesGroupsOfCoins()
		{
			SplineLandscape l = Seeded(Type.PickupPlacement, m => { var p = (PickupPlacementModifier)m; p.minSpacing = 30; p.maxSpacing = 40; p.groupLengthMin = 3; p.groupLengthMax = 4; });
			// spline time: 0.1 per unit of x
			var xs = l.nodes.SelectMany(n => n.items).Select(it => it.pos.x * 10).ToList();
			Assert.All(l.nodes.SelectMany(n => n.items), it => Assert.Equal("coin", it.itemName));
			// At least two groups, and a count that is a multiple of three, means every group here
			// holds three coins.
			Assert.True(xs.Count >= 6 && xs.Count % 3 == 0, "groups of 3: " + xs.Count);
			Assert.Equal(3.5f, xs[1] - xs[0], 3);
			Assert.Equal(3.5f, xs[2] - xs[1], 3);
			// The gap between groups is the 30 to 40 spacing plus the 3.5 coin step, so 33.5 to
			// 43.5.
			Assert.InRange(xs[3] - xs[2], 33.5f, 43.5f);
		}

		[Fact]
		public void RaceLogicPlacesStartCheckpointsAndFinishAndFlattensTheEnds()
		{
			TestHost.Reset();
			SplineLandscape l = Flat();
			// Heights repeat 0, 1, 2 every 30 units: x 90 gives 0 and x 100 gives 1.
			foreach (var n in l.nodes) n.pos.y = n.pos.x % 30 / 10;
			var race = (RaceLogicModifier)LevelModifier.FactoryCreate(Type.RaceLogic, 0, 50);
			race.distanceBetweenCheckpoints = 30;
			race.timeBetweenCheckpoints = 12;
			race.PerformModification(l);

			// Pinning to the level end stretches regionMax from 50 to the track's 200.
			Assert.Equal(200, race.regionMax);
			Assert.Equal(12, l.creationSettings.timeBetweenCheckpoints);
			var markers = l.nodes.SelectMany(n => n.items).Select(it => it.itemName + "@" + l.GetPosition(it.pos.x).x).ToList();
			// The start is at regionMin 50, checkpoints follow every 30 at 80 and 110, and the
			// finish is at 140.
			Assert.Equal(new[] { "startline@50", "checkpoint@80", "checkpoint@110", "finishline@140" }, markers);
			// before x 95 all take node 90's height (0), after x 95 node 100's (1)
			Assert.All(l.nodes.Where(n => n.pos.x < 95), n => { Assert.Equal(0, n.pos.y); Assert.Equal(new Vector2(4, 0), n.outTangent); });
			Assert.All(l.nodes.Where(n => n.pos.x > 95), n => Assert.Equal(1, n.pos.y));
			Assert.Equal(new Vector2(-4, 0), l.nodes.Last().inTangent);
		}

		[Fact]
		public void ItemManualPlacementPlacesItemsInItsRegion()
		{
			SplineLandscape l = Run(Type.ItemManualPlacement, 0, m =>
			{
				var list = ((ItemManualPlacementModifier)m).itemPlacementSettings;
				list.Add(new ItemManualPlacementModifier.ItemManualPlacementSettings { itemName = "rock", x = 55, y = 0.5f });
				list.Add(new ItemManualPlacementModifier.ItemManualPlacementSettings { itemName = "tree", x = 150 });
				list.Add(new ItemManualPlacementModifier.ItemManualPlacementSettings { itemName = "nope", x = 20 });
			});
			// x 55 lies in node 5's span, so the rock's time is 5.5. Its y offset of 0.5 is kept.
			LandscapeItemPlaced rock = Assert.Single(l.nodes[5].items);
			Assert.Equal(new Vector2(5.5f, 0.5f), rock.pos);
			Assert.Same(l.Environment.items.First(i => i.typeName == "rock"), rock.ItemTemplate);
			// The tree at x 150 lies outside [0, 100] and is not placed. The name "nope" is only
			// logged.
			Assert.Single(l.nodes.SelectMany(n => n.items));
			Assert.Contains(UnityEngine.Host.Log, s => s.Contains("'nope'"));
		}
	}
}
