using UnityEngine;

public class Tile : MonoBehaviour
{
    public TileInfo tileInfo;
    // World_Main reuses a tile by these. y holds the z coordinate.
    public int x;
    public int y;
}
