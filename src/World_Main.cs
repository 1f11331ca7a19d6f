/*
 * Streams a grid of tile objects around a locator in a Unity scene, building each tile from
 * layered procedural data. Update measures how far the locator has moved since the last build.
 * Once it leaves a safe box, GenerateWorldAroundLocator keeps tiles still inside the new region,
 * instantiates missing ones with side walls and corners, and destroys the rest. Tile data comes
 * from an Environment set up by CreateEnvironment, whose named modules request one another through
 * GetOrAdd: coarse map points feed the water, height, wall and tree layers, which MapTile
 * combines. The environment field is shared state that generation creates lazily on first use.
 */
using System.Collections.Generic;
using LayeredPCG;
using UnityEngine;

public class World_Main : MonoBehaviour
{
    /// <summary>
    /// Unit steps for the four sides, in index order +z, +x, -z, -x; the same index selects the
    /// side bit in TileInfo indexes, the edge in sideLines and the rotation of side prefabs.
    /// </summary>
    private static readonly int[][] sideDirection =
    {
        new[] {0, 1},
        new[] {1, 0},
        new[] {0, -1},
        new[] {-1, 0}
    };

    /// <summary>
    /// The own cell followed by its eight neighbours, so height lookups compare nine coarse map
    /// points.
    /// </summary>
    private static readonly int[][] allDirections =
    {
        new[] {0, 0},
        new[] {0, 1},
        new[] {1, 1},
        new[] {1, 0},
        new[] {1, -1},
        new[] {0, -1},
        new[] {-1, -1},
        new[] {-1, 0},
        new[] {-1, 1}
    };

    /// <summary>
    /// Edges of a unit cell centred on the tile, one per sideDirection entry: index 0 is the edge
    /// at +0.5 z, index 1 the edge at +0.5 x, and so on; TileWater shifts them to the tile's
    /// position.
    /// </summary>
    private static readonly Vector2[][] sideLines =
    {
        new[] {new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f)},
        new[] {new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f)},
        new[] {new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f)},
        new[] {new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f)}
    };

    /// <summary>
    /// Created on the first GenerateWorldAroundLocator call if CreateEnvironment hasn't run; the
    /// module lambdas read this field when they ask for other modules.
    /// </summary>
    private Environment environment;
    [Header("References")] public Transform locator;
    public Transform player;
    public Transform generatedContent;


    /// <summary>
    /// Size in tiles of the region kept around the locator; with 20, the region spans currentX - 10
    /// up to currentX + 9.
    /// </summary>
    [Header("GenerationRegionSettings")] public int generationRegionWidth = 20;
    public int generationRegionHeight = 20;

    /// <summary>
    /// Movement box around the last build point; Update rebuilds once the locator moves at least
    /// half of it on either axis, which is 5 tiles for 10 after integer division.
    /// </summary>
    public int generationRegionSafeWidth = 10;
    public int generationRegionSageHeight = 10;


    [Header("GenerationSettings")] public string tileModule = "SimpleTile";

    public int mapSize = 10;
    public float landHeight = 3;
    public float sideWallThreshold = 0.2f;

    /// <summary>
    /// Cleared after the first build in Update, so only that build lifts the player onto tile (0,
    /// 0).
    /// </summary>
    private bool firstGeneration = true;
    /// <summary>
    /// int.MaxValue makes the first Update see a huge distance and build at once.
    /// </summary>
    private int lastCalculationX = int.MaxValue;
    private int lastCalculationZ = int.MaxValue;

    /// <summary>
    /// Locator position in generatedContent's local space, rounded to the nearest tile index.
    /// </summary>
    public int currentX => Mathf.RoundToInt(generatedContent.InverseTransformPoint(locator.position).x);
    public int currentZ => Mathf.RoundToInt(generatedContent.InverseTransformPoint(locator.position).z);

    /// <summary>
    /// Logs the floor division used for map cells: with size 15, i = -1 gives 0 / 15 - 1 = -1, i =
    /// -15 gives -1, i = -16 gives -2 and i = 14 gives 0.
    /// </summary>
    [ContextMenu("Test")]
    public void Test()
    {
        var size = 15;
        for (var i = -100; i <= 100; i++)
        {
            var n = i < 0 ? (i + 1) / size - 1 : i / size;
            Debug.Log("size: " + size + "  i: " + i + " result: " + n);
        }
    }

    protected void Update()
    {
        // The difference is taken in long because lastCalculation starts at int.MaxValue, and
        // subtracting from it in int could overflow.
        var currentlyTravelledX = System.Math.Abs((long)currentX - lastCalculationX);
        var currentlyTravelledZ = System.Math.Abs((long)currentZ - lastCalculationZ);
        if (currentlyTravelledX < generationRegionSafeWidth / 2 &&
            currentlyTravelledZ < generationRegionSageHeight / 2) return;
        // The build point is stored before generating, so later frames measure their distance from
        // here.
        lastCalculationX = currentX;
        lastCalculationZ = currentZ;

        GenerateWorldAroundLocator();
        firstGeneration = false;
    }

    protected void OnDrawGizmos()
    {
        // Draws in generatedContent space: a red post and the safe box at the last build point,
        // and a white post at the locator's current tile.
        Gizmos.matrix = generatedContent.localToWorldMatrix;
        var playerHeight = generatedContent.InverseTransformPoint(player.position).y;
        Gizmos.color = Color.red;
        Gizmos.DrawCube(new Vector3(lastCalculationX, playerHeight, lastCalculationZ), new Vector3(0.1f, 10, 0.1f));
        Gizmos.DrawWireCube(new Vector3(lastCalculationX, playerHeight, lastCalculationZ),
            new Vector3(generationRegionSafeWidth, 0, generationRegionSageHeight));
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(new Vector3(currentX, playerHeight, currentZ), new Vector3(0.1f, 10, 0.1f));
    }

    public void GenerateWorldAroundLocator()
    {
        if (environment == null) CreateEnvironment();

        // Every existing Tile child starts out marked for removal; cells that still fall inside
        // the region take their tile back off this list.
        var tilesToRemove = new LinkedList<Tile>();


        foreach (Transform child in generatedContent)
        {
            var tile = child.GetComponent<Tile>();
            if (tile == null) continue;
            tilesToRemove.AddLast(tile);
        }


        var tileAssets = Hierarchy.GetComponentWithTag<TileAssets>();
        // The ranges are half-open, [min, max): for a width of 20 and currentX 3, x runs from -7
        // to 12.
        var minX = currentX - Mathf.FloorToInt(generationRegionWidth / 2f);
        var maxX = currentX + Mathf.RoundToInt(generationRegionWidth / 2f);

        var minZ = currentZ - Mathf.FloorToInt(generationRegionHeight / 2f);
        var maxZ = currentZ + Mathf.RoundToInt(generationRegionHeight / 2f);

        for (var x = minX; x < maxX; x++)
        for (var z = minZ; z < maxZ; z++)
        {
            // Linear search of the removal list for a tile at this cell; a match is kept as it is
            // and not rebuilt.
            Tile tileComponent = null;
            var currentNode = tilesToRemove.First;
            while (currentNode != null)
            {
                var tile = currentNode.Value;
                if (tile.x == x && tile.y == z)
                {
                    tileComponent = tile;
                    tilesToRemove.Remove(currentNode);
                    break;
                }

                currentNode = currentNode.Next;
            }

            if (tileComponent != null) continue;

            // The module that tileModule names must yield a TileInfo as its data, since the data
            // is read with GetDataAs<TileInfo>.
            var tileData = environment.GetOrAdd(tileModule, x, z);
            var tileInfo = tileData.GetDataAs<TileInfo>();
            var tilePrefab = tileAssets.GetTilePrefab(tileInfo);
            var tileObject = Instantiate(tilePrefab);
            tileObject.transform.SetParent(generatedContent, true);
            // Tiles are scaled to a third, so child offsets of 1.5 in tile space land 0.5 units
            // out, on the tile's edge.
            tileObject.transform.localScale = Vector3.one / 3f;
            tileObject.transform.localPosition = new Vector3(x, tileInfo.height, z);

            tileObject.name = "Tile at " + x + ", " + z;


            // Adds a wall for each side whose bit is set in sidesIndex, and a corner where that
            // side and the next one (i + 1, wrapping 3 to 0) both have walls.
            for (var i = 0; i < 4; i++)
            {
                if (!TileInfo.DoesIndexHaveDirection(tileInfo.sidesIndex, i)) continue;

                var posX = sideDirection[i][0] * 1f *
                           1.5f; // 1 is because the tiles are one unit big and 1.5 is because we want only overlapping faces
                var posZ = sideDirection[i][1] * 1f * 1.5f;
                var posY = 0.001f * i; // Create some kind of z index so floating point errors do not happen
                // The yaw is i * 90 - 90 degrees: -90 for +z, 0 for +x, 90 for -z and 180 for -x.
                var rotation = Quaternion.Euler(0, (i / 4f * 360f) - 90, 0);

                // The water variant is used when the same side's bit is also set in waterIndex.
                var sidePrefab = TileInfo.DoesIndexHaveDirection(tileInfo.waterIndex, i)
                    ? tileAssets.grasstiles_water_dirt_side_with_water
                    : tileAssets.grasstiles_water_dirt_side;
                var side = Instantiate(sidePrefab);
                side.transform.SetParent(tileObject.transform, false);

                side.transform.localPosition = new Vector3(posX, posY, posZ);
                side.transform.localRotation = rotation;

                side.name = "Side-" + i;

                var neighbourSide = i == 3 ? 0 : i + 1;
                if (!TileInfo.DoesIndexHaveDirection(tileInfo.sidesIndex, neighbourSide)) continue;


                var neighborPosX = sideDirection[neighbourSide][0] * 1f * 1.5f;
                var neighborPosZ = sideDirection[neighbourSide][1] * 1f * 1.5f;


                var cornerObject = tileAssets.grasstiles_water_dirt_corner;
                var corner = Instantiate(cornerObject);
                corner.transform.SetParent(tileObject.transform, false);

                // The corner sits at the sum of both side offsets; for example, i = 0 gives (1.5,
                // 0, 1.5).
                corner.transform.localPosition = new Vector3(posX + neighborPosX, posY, posZ + neighborPosZ);
                corner.transform.localRotation = rotation;

                corner.name = "Corner-" + i;
            }

            // On the first build from Update, the player is moved to just above tile (0, 0),
            // keeping its x and z.
            if (x == 0 && z == 0 && firstGeneration)
            {
                var playerPosition = player.position;
                playerPosition.y = tileObject.transform.position.y + 0.1f;
                player.position = playerPosition;
            }

            // The Tile component records the cell so later builds can match and reuse it; its y
            // field holds z.
            var tileDataHolder = tileObject.AddComponent<Tile>();
            tileDataHolder.tileInfo = tileInfo;
            tileDataHolder.x = x;
            tileDataHolder.y = z;
        }

        // Tiles still listed here lie outside the new region.
        foreach (var tile in tilesToRemove) Destroy(tile.gameObject);
    }

    public void CreateEnvironment()
    {
        // Module lambdas look up other modules by name through GetOrAdd at whatever coordinates
        // they need.
        environment = new Environment();
        // One map point per coarse cell: hash values 0 and 1 give the point's offset inside the
        // cell, and Perlin noise at that offset, scaled by landHeight, gives its height; the data
        // is (offsetX, height, offsetY).
        environment.AddModule(new Module("Map", moduleData =>
        {
            var x = moduleData.hashFunction.Value(0);
            var y = moduleData.hashFunction.Value(1);

            var result = Mathf.PerlinNoise(0.14f * x, 0.17f * y) * landHeight;

            moduleData.data = new Vector3(x, result, y);
        }));


        // Marks each side of a tile that a water segment crosses; the segments join the tile's
        // coarse cell point to the points of the four side-adjacent cells.
        environment.AddModule(new Module("TileWater", moduleData =>
        {
            var sideWater = new bool[4];

            var currentX = moduleData.x;
            var currentY = moduleData.y;

            // Floor division into coarse cells of mapSize tiles: with mapSize 10, tile -1 maps to
            // cell -1, tile -10 to (-9) / 10 - 1 = -1, and tile -11 to -2.
            var currentTileX = currentX < 0
                ? (currentX + 1) / mapSize - 1
                : currentX / mapSize; // The - 1 or + 1 are because this calculation is not exact and we want to round incorrectly osse
            var currentTileY = currentY < 0 ? (currentY + 1) / mapSize - 1 : currentY / mapSize;

            var currentPosition = environment.GetOrAdd("Map", currentTileX, currentTileY)
                .GetDataAs<Vector3>();
            // Converts the cell point to tile coordinates: with mapSize 10, cell (1, 0) and offset
            // (0.5, 0.2) give (0.5 * 9 + 10, 0.2 * 9) = (14.5, 1.8).
            var currentMapPosition = new Vector2(currentPosition.x, currentPosition.z) * (mapSize - 1) +
                                     new Vector2(currentTileX, currentTileY) * mapSize;

            for (var i = 0; i < 4; i++)
            {
                var neighborDirection = sideDirection[i];

                var neighborTileX = neighborDirection[0] + currentTileX;
                var neighborTileY = neighborDirection[1] + currentTileY;

                // A combined hash above 0.5 means no water segment runs to this neighbour.
                if (moduleData.GetCombinedHashFunction(currentTileX, currentTileY, neighborTileX, neighborTileY)
                        .Value(0) > 0.5f)
                    continue; // There is no connection to this tile...

                var neighborPosition = environment
                    .GetOrAdd("Map", neighborTileX, neighborTileY)
                    .GetDataAs<Vector3>();
                var neighborMapPosition = new Vector2(neighborPosition.x, neighborPosition.z) * (mapSize - 1) +
                                          new Vector2(neighborTileX, neighborTileY) * mapSize;


                for (var j = 0; j < 4; j++)
                {
                    if (sideWater[j])
                        continue; // No need to check for intersections because we already have detected once

                    // Side j's edge is moved to this tile; a crossing with the segment sets that
                    // side's water bit.
                    var segment0 = sideLines[j][0] + new Vector2(moduleData.x, moduleData.y);
                    var segment1 = sideLines[j][1] + new Vector2(moduleData.x, moduleData.y);
                    sideWater[j] = MathExt.FasterLineSegmentIntersection(currentMapPosition, neighborMapPosition,
                        segment0,
                        segment1);
                }
            }

            moduleData.data = TileInfo.GetIndex(sideWater[0], sideWater[1], sideWater[2], sideWater[3]);
        }));

        // Each tile takes the height of the nearest map point among its own coarse cell and the
        // eight around it, measured by squared distance in tile coordinates; ties go to the
        // earlier entry in allDirections.
        environment.AddModule(new Module("TileHeight", moduleData =>
        {
            var currentX = moduleData.x;
            var currentY = moduleData.y;

            var currentTileX = currentX < 0
                ? (currentX + 1) / mapSize - 1
                : currentX / mapSize; // The - 1 or + 1 are because this calculation is not exact and we want to round incorrectly osse
            var currentTileY = currentY < 0 ? (currentY + 1) / mapSize - 1 : currentY / mapSize;

            var minDistance = float.PositiveInfinity;
            for (var i = 0; i < allDirections.Length; i++)
            {
                var neighborDirection = allDirections[i];

                var neighborTileX = neighborDirection[0] + currentTileX;
                var neighborTileY = neighborDirection[1] + currentTileY;

                var neighborPosition = environment
                    .GetOrAdd("Map", neighborTileX, neighborTileY)
                    .GetDataAs<Vector3>();
                var neighborMapPosition = new Vector2(neighborPosition.x, neighborPosition.z) * (mapSize - 1) +
                                          new Vector2(neighborTileX, neighborTileY) * mapSize;

                var distance = (neighborMapPosition - new Vector2(currentX, currentY)).sqrMagnitude;
                if (!(distance < minDistance)) continue;

                moduleData.data = neighborPosition.y;
                minDistance = distance;
            }
        }));


        // Sets a wall bit on a side when the neighbouring tile is lower by more than
        // sideWallThreshold: with heights 2.0 and 1.7 and a threshold of 0.2, 1.7 < 1.8, so a wall
        // is set.
        environment.AddModule(new Module("TileSides", moduleData =>
        {
            var sideWall = new bool[4];

            var currentX = moduleData.x;
            var currentY = moduleData.y;

            var currentHeight = environment.GetOrAdd("TileHeight", currentX, currentY)
                .GetDataAs<float>();

            for (var i = 0; i < sideLines.Length; i++)
            {
                var neighborDirection = sideDirection[i];

                var neighborTileX = neighborDirection[0] + currentX;
                var neighborTileY = neighborDirection[1] + currentY;


                var height = environment.GetOrAdd("TileHeight", neighborTileX, neighborTileY)
                    .GetDataAs<float>();
                if (height < currentHeight - sideWallThreshold) sideWall[i] = true; // Different height difference
            }

            moduleData.data = TileInfo.GetIndex(sideWall[0], sideWall[1], sideWall[2], sideWall[3]);
        }));

        // A hash value 0 below 0.5 places a tree and picks its index from a hash range; otherwise
        // the index is -1. Values 2 and 3 give its position, and value 4 its yaw in degrees.
        environment.AddModule(new Module("TileTree", moduleData =>
        {
            var spawnTree = moduleData.hashFunction.Value(0) < 0.5f;
            var treeInfo = new TileInfo.TreeInfo();

            treeInfo.index = spawnTree ? moduleData.hashFunction.Range(0, 6, 1) : -1;
            treeInfo.position =
                new Vector3(moduleData.hashFunction.Value(2), 0f, moduleData.hashFunction.Value(3));
            treeInfo.rotation = Quaternion.Euler(0f, moduleData.hashFunction.Value(4) * 360f, 0f);

            moduleData.data = treeInfo;
        }));

        // Combines the water, height, wall and tree layers for one tile; tiles with a positive
        // water index get no tree.
        environment.AddModule(new Module("MapTile", moduleData =>
        {
            var tileInfo = new TileInfo();

            var x = moduleData.x;
            var y = moduleData.y;
            tileInfo.waterIndex = environment.GetOrAdd("TileWater", x, y)
                .GetDataAs<int>();
            tileInfo.height = environment.GetOrAdd("TileHeight", x, y)
                .GetDataAs<float>();
            tileInfo.sidesIndex = environment.GetOrAdd("TileSides", x, y)
                .GetDataAs<int>();

            var hasWater = tileInfo.waterIndex > 0;
            tileInfo.treeInfo = environment.GetOrAdd("TileTree", x, y)
                .GetDataAs<TileInfo.TreeInfo>();
            if (hasWater) tileInfo.treeInfo.index = -1;

            moduleData.data = tileInfo;
        }));

        // For each edge, a hash combined from this tile and the neighbour in that direction sets
        // the water bit when below 0.2, in order +z, +x, -z, -x; only waterIndex is set here.
        environment.AddModule(new Module("SimpleTile", moduleData =>
        {
            var tileInfo = new TileInfo();
            var x = moduleData.GetCombinedHashFunction(moduleData.x, moduleData.y, moduleData.x, moduleData.y + 1)
                .Value(0) < .2f;
            var y = moduleData.GetCombinedHashFunction(moduleData.x, moduleData.y, moduleData.x + 1, moduleData.y)
                .Value(0) < .2f;
            var z = moduleData.GetCombinedHashFunction(moduleData.x, moduleData.y, moduleData.x, moduleData.y - 1)
                .Value(0) < .2f;
            var w = moduleData.GetCombinedHashFunction(moduleData.x, moduleData.y, moduleData.x - 1, moduleData.y)
                .Value(0) < .2f;

            tileInfo.waterIndex = TileInfo.GetIndex(x, y, z, w);
            moduleData.data = tileInfo;
        }));
    }
}
