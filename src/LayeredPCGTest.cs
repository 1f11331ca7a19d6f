/*
 * Editor demo that builds an Environment with four modules from a context menu and draws the
 * results as gizmos. Calculate registers a hashed color per cell, a Perlin height, three hashed
 * points per cell, and a relaxed copy of those points pushed away from points in the surrounding
 * 3x3 cells. It then generates a square of cells around the locator's rounded x and z.
 * OnDrawGizmos draws the raw points in grey and the relaxed points, lifted to the Perlin height,
 * in the cell's color.
 */
using System.Collections.Generic;
using System.Linq;
using LayeredPCG;
using LinqExt;
using UnityEngine;
using Math = System.Math;

public class LayeredPCGTest : MonoBehaviour
{
    public int seed;
    public int size = 3;
    public Transform locator;
    Environment environment;

    // In unity inspector under LayeredPCGTest (Script) click on the little gears in the top right and select this.
    [ContextMenu("Clear")]
    void Clear()
    {
        environment = null;
    }

    [ContextMenu("Calculate")]
    void Calculate()
    {
        // A fresh environment each run, so cells cached by an earlier run are discarded.
        environment = new Environment();

        // Create a color module
        Module colorModule = new Module("ColorModule", delegate(ModuleData moduleData)
        {
            // Hue is drawn from the cell's hash function over 0..360, then converted with full
            // saturation and value.
            float rnd = moduleData.hashFunction.Range(0f, 360f, moduleData.x, moduleData.y);
            moduleData.data = HSVColor.ColorFromHSV(rnd, 1f, 1f, 1f);
        });
        environment.AddModule(colorModule);

        // Create a perlin module
        Module perlinModule = new Module("PerlinModule", delegate(ModuleData moduleData)
        {
            // Scaling by 0.13 samples the noise slowly, so neighbouring cells get close heights,
            // and keeps inputs off Perlin's integer lattice points.
            moduleData.data = Mathf.PerlinNoise(moduleData.x * 0.13f, moduleData.y * 0.13f) * 1f;
        });
        environment.AddModule(perlinModule);

        //Create a point cloud module
        Module pointCloudModule = new Module("PointCloudModule", delegate(ModuleData moduleData)
        {
            HashFunction hashFunction = moduleData.hashFunction;
            List<Vector2> pointCloud = new List<Vector2>(3);
            for (int i = 0; i < 3; i++)
            {
                // Coordinates are offsets from the cell origin; the cell's x and y are added when
                // a point is placed in space.
                float px = hashFunction.Value(i, 0);
                float py = hashFunction.Value(i, 1);
                pointCloud.Add(new Vector2(px, py));
            }
            moduleData.data = pointCloud;
        });
        environment.AddModule(pointCloudModule);

        // Create a forced point cloud module
        Module forcedPointCloudModule = new Module("ForcedPointCloudModule", delegate(ModuleData moduleData)
        {
            // Get the surrounding points
            List<Vector2> otherPointCloud = new List<Vector2>();
            // Gathers the nine point clouds around and including this cell, shifting each point
            // into shared space by its cell position; GetOrAdd generates neighbour clouds that
            // don't exist yet.
            for (int dataX = -1; dataX <= 1; dataX++)
                for (int dataY = -1; dataY <= 1; dataY++)
                    otherPointCloud.AddRange(moduleData.environment.GetOrAdd("PointCloudModule", moduleData.x + dataX, moduleData.y + dataY).GetDataAs<List<Vector2>>().Select(delegate(Vector2 p)
                    {
                        return new Vector2(p.x + moduleData.x + dataX, p.y + moduleData.y + dataY);
                    }));

            // Calculate the surrounding point cloud forces for the local points
            List<Vector2> localPointCloud = moduleData.environment.GetOrAdd("PointCloudModule", moduleData.x, moduleData.y).GetDataAs<List<Vector2>>();
            List<Vector2> pointCloud = new List<Vector2>(localPointCloud.Count);
            for (int i = 0; i < localPointCloud.Count; i++)
            {
                Vector2 localPoint = localPointCloud[i];
                // The cell's own points are also in the gathered list, and each point's match with
                // itself is dropped by the distance check below.
                Vector2 pointInSpace = new Vector2(localPoint.x + moduleData.x, localPoint.y + moduleData.y);
                pointCloud.Add(localPoint + otherPointCloud.Sum(delegate(Vector2 otherPointInSpace)
                {
                    float dist = (pointInSpace - otherPointInSpace).magnitude;
                    if (dist < 0.0001f) // Just to avoid 0 distance and a // 0 // force when taking the inverse of dist
                        return Vector2.zero;
                    // Adding 1 bounds the force at 0.3 as distance nears zero; at distance 1 it is
                    // 0.5^3 * 0.3 = 0.0375.
                    float forceMagnitude = Mathf.Pow(1f / (dist + 1), 3) * 0.3f;
                    return (pointInSpace - otherPointInSpace).normalized * forceMagnitude;
                }));
            }

            // Results stay cell-local: each local point plus its summed push.
            moduleData.data = pointCloud;
        });
        environment.AddModule(forcedPointCloudModule);

        int x = GetCurrentX();
        int y = GetCurrentY();
        string[] modules = new string[] { "ForcedPointCloudModule", "ColorModule", "PerlinModule" };
        // Bounds x-size to x+size-1 give 2*size cells per side, so with size 3 and locator at 0
        // the cells run -3..2. PointCloudModule is not listed but gets pulled in for a one-cell
        // wider ring.
        WorldGeneration.GenerateAround(environment, seed, x - size, y - size, x + size - 1, y + size - 1, modules);
    }

    public int GetCurrentX()
    {
        return Mathf.RoundToInt(locator.localPosition.x);
    }
    public int GetCurrentY()
    {
        // The ground plane uses x and z, so the locator's height is ignored.
        return Mathf.RoundToInt(locator.localPosition.z);
    }

    protected void OnDrawGizmos()
    {
        if (environment == null)
            return;

        // Gizmos are drawn in this object's local space, so the grid follows its transform.
        Gizmos.matrix = transform.localToWorldMatrix;

        // Draw locals (originally generated) point cloud
        foreach (ModuleData moduleData in environment.FindModuleDataOf("PointCloudModule"))
        {
            List<Vector2> pointCloud = moduleData.GetDataAs<List<Vector2>>();
            foreach (Vector2 point in pointCloud)
            {
                Gizmos.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
                // Grey points lie on the y = 0 plane, including the outer ring generated only as
                // neighbours.
                Gizmos.DrawSphere(new Vector3(point.x + moduleData.x, 0, point.y + moduleData.y), 0.05f);
            }
        }

        // Draw the forced point cloud
        foreach (ModuleData moduleData in environment.FindModuleDataOf("ForcedPointCloudModule"))
        {
            List<Vector2> pointCloud = moduleData.GetDataAs<List<Vector2>>();
            // Color and forced cells are requested together for every generated cell; black is
            // only a fallback.
            ModuleData colorModuleData = environment.GetOrNull("ColorModule", moduleData.x, moduleData.y);
            for (int i = 0; i < pointCloud.Count; i++)
            {
                Vector2 point = pointCloud[i];
                // The height is the cell's Perlin value, shared by all its points; GetOrNull only
                // reads and never generates while drawing.
                float height = environment.GetOrNull("PerlinModule", moduleData.x, moduleData.y).GetDataAs<float>();
                Vector3 pointIn3 = new Vector3(point.x + moduleData.x, height, point.y + moduleData.y);
                Gizmos.color = colorModuleData == null ? Color.black : colorModuleData.GetDataAs<Color>();
                Gizmos.DrawSphere(pointIn3, 0.08f);
            }
        }
    }

    Vector3 ToVector3(Vector2 v)
    {
        return new Vector3(v.x, 0, v.y);
    }
}
