using UnityEngine;

public class TileAssets : MonoBehaviour
{
    /// <summary>
    /// One per waterIndex. Tiles are placed unrotated, so each prefab carries its own water sides.
    /// </summary>
    public GameObject[] tilePrefabs = new GameObject[16];
    public GameObject grasstiles_water_dirt_side;
    public GameObject grasstiles_water_dirt_side_with_water;
    public GameObject grasstiles_water_dirt_corner;

    public GameObject GetTilePrefab(TileInfo tileInfo)
    {
        return tilePrefabs[tileInfo.waterIndex];
    }
}
