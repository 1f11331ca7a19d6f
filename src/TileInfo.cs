using UnityEngine;

public class TileInfo
{
    /// <summary>
    /// Side order is +z, +x, -z, -x, one bit each, as World_Main's sideDirection.
    /// </summary>
    public int waterIndex;
    public int sidesIndex;
    public float height;
    public TreeInfo treeInfo;

    /// <summary>
    /// A struct, so a tile that changes its copy leaves the cached TileTree value alone.
    /// </summary>
    public struct TreeInfo
    {
        // -1 for no tree.
        public int index;
        public Vector3 position;
        public Quaternion rotation;
    }

    /// <summary>
    /// Side 0 is bit 0, up to side 3 as bit 3, so 0 means no side.
    /// </summary>
    public static int GetIndex(bool side0, bool side1, bool side2, bool side3)
    {
        return (side0 ? 1 : 0) | (side1 ? 2 : 0) | (side2 ? 4 : 0) | (side3 ? 8 : 0);
    }

    public static bool DoesIndexHaveDirection(int index, int side)
    {
        return (index & (1 << side)) != 0;
    }
}
