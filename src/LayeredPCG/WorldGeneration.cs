/*
 * Fills a rectangle of cells, with both bounds inclusive, by requesting every listed module at
 * each cell, so existing entries are reused and missing ones generated.
 */
namespace LayeredPCG
{
    public sealed class WorldGeneration
    {
        public static void GenerateAround(Environment environment, int seed, int xStart, int yStart, int xEnd, int yEnd, params string[] modules)
        {
            for (int x = xStart; x <= xEnd; x++)
            {
                for (int y = yStart; y <= yEnd; y++)
                {
                    foreach (string moduleName in modules)
                    {
                        environment.GetOrAdd(moduleName, x, y);
                    }
                }
            }
        }
    }
}
