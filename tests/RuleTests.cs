/*
 * Checks each rule on its own: GenerateAround's order and inclusive bounds, Environment's per-cell
 * caching and lookups, module and combined hashes, HashFunction ranges, TileInfo's bit packing,
 * segment crossing and the HSV conversion. Each test builds its own Environment, hash or values
 * and touches no GameObject. Module callbacks record their calls, so tests can count and order the
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using LayeredPCG;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on. A string's hash differs between runs, so hashes are compared,
/// not fixed.
/// </summary>
public class RuleTests
{
    [Fact]
    public void GenerateAroundRunsEachModuleForEveryCellBothEndsInclusive()
    {
        Environment environment = new Environment();
        List<string> generated = new List<string>();
        environment.AddModule(new Module("A", data => generated.Add("A" + data.x + "," + data.y)));
        environment.AddModule(new Module("B", data => generated.Add("B" + data.x + "," + data.y)));

        // The cells run from x -1 to 0 and y 2 to 3, with x in the outer loop, y in the inner
        // loop, and the modules in the order given for each cell.
        WorldGeneration.GenerateAround(environment, 0, -1, 2, 0, 3, "A", "B");

        Assert.Equal(new[] { "A-1,2", "B-1,2", "A-1,3", "B-1,3", "A0,2", "B0,2", "A0,3", "B0,3" }, generated);
    }

    [Fact]
    public void EnvironmentGeneratesOncePerCellAndLooksUpWithoutGenerating()
    {
        Environment environment = new Environment();
        int runs = 0;
        environment.AddModule(new Module("A", data => { runs++; data.data = data.x * 10 + data.y; }));
        environment.AddModule(new Module("B", data => data.data = -1));

        // GetOrNull and Exists only look, so A's callback has not run yet.
        Assert.Null(environment.GetOrNull("A", 1, 2));
        Assert.False(environment.Exists("A", 1, 2));
        Assert.Equal(0, runs);

        ModuleData cell = environment.GetOrAdd("A", 1, 2);
        // A second GetOrAdd returns the cached cell and does not run the callback again.
        Assert.Same(cell, environment.GetOrAdd("A", 1, 2));
        Assert.Same(cell, environment.GetOrNull("A", 1, 2));
        Assert.True(environment.Exists("A", 1, 2));
        // One run shows that three lookups of the same cell generated it only once.
        Assert.Equal(1, runs);

        environment.GetOrAdd("A", 2, 1);
        environment.GetOrAdd("B", 1, 2);
        // A stores x * 10 + y, so (1, 2) gives 12 and (2, 1) gives 21. B's cell is not listed
        // under A.
        Assert.Equal(new[] { 12, 21 }, environment.FindModuleDataOf("A").Select(data => data.GetDataAs<int>()).OrderBy(value => value));
    }

    [Fact]
    public void EnvironmentRejectsDuplicateAndUnknownModules()
    {
        Environment environment = new Environment();
        environment.AddModule(new Module("A", data => { }));

        // A duplicate module name throws ArgumentException, and an unknown name throws
        // KeyNotFoundException.
        Assert.Throws<System.ArgumentException>(() => environment.AddModule(new Module("A", data => { })));
        Assert.Throws<KeyNotFoundException>(() => environment.GetOrAdd("Unknown", 0, 0));
    }

    [Fact]
    public void ModuleHashDependsOnNameAndCellAndCombinedHashOnlyOnSums()
    {
        Module a = new Module("A", data => { });
        Module b = new Module("B", data => { });

        Assert.Equal(a.GetHashFunction(1, 2).Value(0), a.GetHashFunction(1, 2).Value(0));
        Assert.NotEqual(a.GetHashFunction(1, 2).Value(0), b.GetHashFunction(1, 2).Value(0));
        // Swapping x and y gives a different hash, so the cell's order matters.
        Assert.NotEqual(a.GetHashFunction(1, 2).Value(0), a.GetHashFunction(2, 1).Value(0));
        ModuleData data = new ModuleData(a, 7, 7);
        // The combined hash is the module's hash at the summed cell (1 + 3, 2 + 4) = (4, 6). The
        // data's own cell (7, 7) plays no part.
        Assert.Equal(a.GetHashFunction(4, 6).Value(0), data.GetCombinedHashFunction(1, 2, 3, 4).Value(0));
    }

    [Fact]
    public void HashValuesStayInTheirBounds()
    {
        HashFunction hash = new XXHash(7);
        HashSet<int> ints = new HashSet<int>();
        for (int i = 0; i < 1000; i++)
        {
            // Value divides by uint.MaxValue, so both 0 and 1 are possible.
            Assert.InRange(hash.Value(i), 0f, 1f);
            Assert.InRange(hash.Range(-2f, 3f, i, 1), -2f, 3f);
            // With the hash scaled by 6 and shifted right 32 bits, even uint.MaxValue gives only
            // 5, so 1000 draws should hit exactly 0 to 5.
            ints.Add(hash.Range(0, 6, i, 2));
        }
        Assert.Equal(Enumerable.Range(0, 6), ints.OrderBy(value => value));
    }

    [Fact]
    public void TileIndexPacksAndReadsBackEachSide()
    {
        Assert.Equal(0, TileInfo.GetIndex(false, false, false, false));
        // 15 = 1 | 2 | 4 | 8.
        Assert.Equal(15, TileInfo.GetIndex(true, true, true, true));
        for (int side = 0; side < 4; side++)
        {
            // With one side set, only that side's bit reads back as true.
            int index = TileInfo.GetIndex(side == 0, side == 1, side == 2, side == 3);
            for (int other = 0; other < 4; other++)
                Assert.Equal(side == other, TileInfo.DoesIndexHaveDirection(index, other));
        }
    }

    [Fact]
    public void SegmentsIntersectOnlyWhereTheyCross()
    {
        // The two diagonals cross at (1, 1), with t = u = 0.5.
        Assert.True(MathExt.FasterLineSegmentIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0)));
        // Their lines meet at (1.5, 1.5), beyond both segments.
        Assert.False(MathExt.FasterLineSegmentIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(3, 0), new Vector2(2, 1)));
        // The segments are parallel, so the denominator is 0 and the result is false.
        Assert.False(MathExt.FasterLineSegmentIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1)));
    }

    [Fact]
    public void ColorFromHSVGivesPrimariesAtThirdsOfTheCircle()
    {
        // At hue 0, red's k is 5, which clamps to 0, giving 1. Green's k is 3 and blue's k is 1,
        // both clamp to 1, giving 0. Alpha 0.5 passes straight through.
        Assert.Equal("RGBA(1.000, 0.000, 0.000, 0.500)", HSVColor.ColorFromHSV(0f, 1f, 1f, 0.5f).ToString());
        // At hue 120, red's k is 7 % 6 = 1, which gives 0. Green's k is 5, which clamps to 0,
        // giving 1.
        Assert.Equal("RGBA(0.000, 1.000, 0.000, 1.000)", HSVColor.ColorFromHSV(120f, 1f, 1f, 1f).ToString());
        Assert.Equal("RGBA(0.000, 0.000, 1.000, 1.000)", HSVColor.ColorFromHSV(240f, 1f, 1f, 1f).ToString());
    }
}
