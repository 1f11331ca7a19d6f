/*
 * Drives the scripts through the stub GameObject, sending messages by name, and checks the results
 * either in the Transform hierarchy or in captured console lines. The static constructor places
 * the tile art in the shared scene once for every test. NewWorld builds a fresh, active World_Main
 * each time, and Output redirects Console.Out around a single message. Tile positions are keyed by
 * the x and y fields of each Tile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Tests share the stand-in's scene and the console, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job through the scripts as a scene joins them, with the stand-in as the engine.
/// </summary>
public class BehaviourTests
{
    /// <summary>
    /// These are (x, z) offsets in TileInfo's side order +z, +x, -z, -x. Index i is the side number
    /// that DoesIndexHaveDirection reads and that appears in "Side-" + i.
    /// </summary>
    private static readonly int[][] sides = { new[] { 0, 1 }, new[] { 1, 0 }, new[] { 0, -1 }, new[] { -1, 0 } };

    // The scene's tile art. The with-water side piece is tagged, since World_Main renames every
    // piece it places.
    static BehaviourTests()
    {
        // This object is made only once, because FindWithTag returns the first active match in the
        // scene.
        TileAssets assets = new GameObject("TileAssets") { tag = "TileAssets" }.AddComponent<TileAssets>();
        for (int i = 0; i < assets.tilePrefabs.Length; i++)
            assets.tilePrefabs[i] = new GameObject("Tile " + i);
        assets.grasstiles_water_dirt_side = new GameObject("Side");
        assets.grasstiles_water_dirt_side_with_water = new GameObject("Side with water") { tag = "Water" };
        assets.grasstiles_water_dirt_corner = new GameObject("Corner");
    }

    /// <summary>
    /// The world object is created active, so SendMessage reaches it directly, with no
    /// ActivateOnStart needed.
    /// </summary>
    private static World_Main NewWorld(string tileModule)
    {
        World_Main world = new GameObject("World").AddComponent<World_Main>();
        world.locator = new GameObject("Locator").transform;
        world.player = new GameObject("Player").transform;
        world.generatedContent = new GameObject("GeneratedContent").transform;
        world.tileModule = tileModule;
        return world;
    }

    private static Transform[] Tiles(World_Main world)
    {
        // Only direct children count. A destroyed tile loses its parent and drops out of this
        // list.
        return world.generatedContent.Cast<Transform>().ToArray();
    }

    private static string[] Output(GameObject gameObject, string message)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            gameObject.SendMessage(message);
        }
        finally
        {
            // Restored in finally, so a message that throws does not leave later tests writing to
            // the capture.
            Console.SetOut(console);
        }
        // RemoveEmptyEntries drops the empty piece after the last newline.
        return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void ActivateOnStartTurnsOnEachListedObject()
    {
        GameObject first = new GameObject("First");
        GameObject second = new GameObject("Second");
        first.SetActive(false);
        second.SetActive(false);
        GameObject starter = new GameObject("Starter");
        starter.AddComponent<ActivateOnStart>().gameObjects = new[] { first, second };

        // Starter itself is active, so it receives Start even though both listed objects are off.
        starter.SendMessage("Start");

        Assert.True(first.activeSelf);
        Assert.True(second.activeSelf);
    }

    [Fact]
    public void LayeredPCGTestDrawsForcedAndRawPointsUntilCleared()
    {
        LayeredPCGTest preview = new GameObject("Preview").AddComponent<LayeredPCGTest>();
        preview.locator = new GameObject("Locator").transform;
        preview.size = 1;

        // Calculate must run first, since OnDrawGizmos draws what it produced.
        preview.gameObject.SendMessage("Calculate");
        string[] drawn = Output(preview.gameObject, "OnDrawGizmos");

        // 2 x 2 forced cells and, one cell beyond, 4 x 4 raw cells, 3 points each.
        Assert.Equal(12, drawn.Count(line => line.Contains("radius 0.08") && !line.EndsWith("RGBA(0.000, 0.000, 0.000, 1.000)")));
        Assert.Equal(48, drawn.Count(line => line.EndsWith("radius 0.05 RGBA(0.300, 0.300, 0.300, 0.300)")));
        // 12 + 48 = 60, so nothing else may be drawn, including forced points coloured black.
        Assert.Equal(60, drawn.Length);
        preview.gameObject.SendMessage("Clear");
        // Clear leaves nothing for OnDrawGizmos to draw.
        Assert.Empty(Output(preview.gameObject, "OnDrawGizmos"));
    }

    [Fact]
    public void WorldMainStreamsTilesAroundTheLocator()
    {
        World_Main world = NewWorld("SimpleTile");

        world.gameObject.SendMessage("Update");
        Transform[] first = Tiles(world);
        // 400 is a 20 by 20 block, with x from -10 to 9 around a locator at the origin.
        Assert.Equal(400, first.Length);
        Transform origin = first.Single(tile => tile.GetComponent<Tile>().x == 0 && tile.GetComponent<Tile>().y == 0);
        // The player stands 0.1 above the origin tile, compared to 5 decimal places.
        Assert.Equal(origin.position.y + 0.1f, world.player.position.y, 5);

        world.locator.position = new Vector3(4, 0, 4);
        world.gameObject.SendMessage("Update");
        // A move of 4 on each axis keeps the same tile instances, in the same order.
        Assert.Equal(first, Tiles(world));

        // The region moves from x -10..9 to -5..14: columns -5..9 stay, 100 tiles are new.
        world.locator.position = new Vector3(5, 0, 0);
        world.gameObject.SendMessage("Update");
        Transform[] moved = Tiles(world);
        Transform[] kept = first.Where(tile => tile.GetComponent<Tile>().x >= -5).ToArray();
        Assert.Equal(400, moved.Length);
        // Intersect keeps moved's order, so the surviving tiles are the same instances in the same
        // order, not rebuilt.
        Assert.Equal(kept, moved.Intersect(first));
        // Dropped tiles are destroyed, which takes them off generatedContent.
        Assert.All(first.Except(kept), tile => Assert.Null(tile.parent));
        Assert.Equal(Enumerable.Range(-5, 20), moved.Select(tile => tile.GetComponent<Tile>().x).Distinct().OrderBy(x => x));

        // A locator that starts at -1 is as far from the unset last calculation as any other.
        World_Main fromMinusOne = NewWorld("SimpleTile");
        fromMinusOne.locator.position = new Vector3(-1, 0, -1);
        fromMinusOne.gameObject.SendMessage("Update");
        Assert.Equal(400, Tiles(fromMinusOne).Length);
    }

    [Fact]
    public void MapTilePlacesTilesAtTheirHeightWithSidesTowardLowerNeighbours()
    {
        World_Main world = NewWorld("MapTile");
        // Plateaus then differ by more than the threshold, and walls with water appear whatever
        // this run's string hashes make of the map.
        world.landHeight = 30;
        // That makes 1600 tiles, enough map for both kinds of wall to turn up.
        world.generationRegionWidth = world.generationRegionHeight = 40;
        world.gameObject.SendMessage("Update");
        Dictionary<(int, int), Transform> tiles = Tiles(world).ToDictionary(tile => (tile.GetComponent<Tile>().x, tile.GetComponent<Tile>().y));

        int walls = 0, waterWalls = 0;
        foreach (((int x, int y), Transform tile) in tiles)
        {
            TileInfo tileInfo = tile.GetComponent<Tile>().tileInfo;
            // A tile's local y is exactly its height.
            Assert.Equal(tileInfo.height, tile.localPosition.y);
            for (int i = 0; i < 4; i++)
            {
                // Tiles on the region's edge have no neighbour on some sides, and those sides are
                // not checked.
                if (!tiles.TryGetValue((x + sides[i][0], y + sides[i][1]), out Transform neighbour)) continue;
                Transform side = tile.Cast<Transform>().SingleOrDefault(child => child.gameObject.name == "Side-" + i);
                // A wall piece appears exactly when the neighbour is lower by more than
                // sideWallThreshold, and never otherwise.
                Assert.Equal(neighbour.localPosition.y < tileInfo.height - world.sideWallThreshold, side != null);
                if (side == null) continue;
                walls++;
                bool water = TileInfo.DoesIndexHaveDirection(tileInfo.waterIndex, i);
                // Instantiate copies the tag, so a with-water piece is known by its "Water" tag
                // even after renaming.
                Assert.Equal(water, side.gameObject.tag == "Water");
                if (water) waterWalls++;
            }
        }
        Assert.True(walls > 0);
        Assert.True(waterWalls > 0);
    }

    [Fact]
    public void WorldMainGizmosMarkTheLastCalculationAndTheLocator()
    {
        World_Main world = NewWorld("SimpleTile");
        world.gameObject.SendMessage("Update");
        // The locator moves after the calculation, so the gizmos show the red marks at the last
        // calculated point and the white mark at the new locator position.
        world.locator.position = new Vector3(3, 0, 2);

        Assert.Equal(new[]
        {
            "Gizmo Cube at (0.00, 0.10, 0.00) size (0.10, 10.00, 0.10) RGBA(1.000, 0.000, 0.000, 1.000)",
            "Gizmo WireCube at (0.00, 0.10, 0.00) size (10.00, 0.00, 10.00) RGBA(1.000, 0.000, 0.000, 1.000)",
            "Gizmo WireCube at (3.00, 0.10, 2.00) size (0.10, 10.00, 0.10) RGBA(1.000, 1.000, 1.000, 1.000)"
        }, Output(world.gameObject, "OnDrawGizmos"));
    }

    [Fact]
    public void WorldMainTestLogsFloorDivision()
    {
        string[] logged = Output(NewWorld("SimpleTile").gameObject, "Test");

        Assert.Equal(201, logged.Length);
        // This checks floor division: -16 / 15 is about -1.07 and floors to -2, while C#'s /
        // truncates it to -1. Likewise -1 / 15 floors to -1, not 0.
        Assert.Contains("size: 15  i: -1 result: -1", logged);
        Assert.Contains("size: 15  i: -15 result: -1", logged);
        Assert.Contains("size: 15  i: -16 result: -2", logged);
        Assert.Contains("size: 15  i: 15 result: 1", logged);
    }
}
