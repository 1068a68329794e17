/*
 * A static lookup of terrain splat-map weights at a world position. It also tracks which terrain
 * that position lies on. One terrain is cached across calls and re-found by scanning all terrains
 * only when none is cached or the position falls outside it. GetTextureMix converts the position's
 * x and z into an alpha-map cell and returns the weight of each terrain texture there.
 * GetMainTexture returns the index of the heaviest one.
 */
using UnityEngine;

/// <summary>
/// Helper class that can get terrain information.
/// </summary>
public class TerrainSurface
{
    #region Fields

    /// <summary>
    /// Reference to the terrain the player is using.
    /// </summary>
    private static Terrain _terrain;

    /// <summary>
    /// Number of the terrain.
    /// </summary>
    private static int _terrainIndex;

    #endregion

    #region Properties

    /// <summary>
    /// Returns the index of the terrain the player is currently using.
    /// </summary>
    public static int TerrainIndex
    {
        get
        {
            // This is the index in the FindObjectsOfType result of the last successful search. It
            // stays 0 until some terrain matches.
            return _terrainIndex;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns the amount of every texture at given position.
    /// </summary>
    /// <param name="worldPos">Position to check at.</param>
    /// <returns>Amount of each texture used in the terrain at given position.</returns>
    public static float[] GetTextureMix(Vector3 worldPos)
    {
        // The first call must be made over some terrain. Otherwise _terrain stays null when it is
        // read on the next line.
        if (_terrain == null)
            FindTerrain(worldPos);

        TerrainData terrainData = _terrain.terrainData;

        Vector3 terrainPos = _terrain.transform.position;
        float sizeX = terrainData.size.x;
        float sizeZ = terrainData.size.z;

        // Calculate which splat map cell the worldPos falls within (ignoring y).
        int mapX = (int)(((worldPos.x - terrainPos.x) / sizeX) * terrainData.alphamapWidth);
        // The offset from the terrain corner is scaled to alpha-map cells and truncated. For
        // example, a terrain at x = 100 with size 500 and a 512-wide alpha map puts x = 350 at
        // (250 / 500) * 512 = 256.
        int mapZ = (int)(((worldPos.z - terrainPos.z) / sizeZ) * terrainData.alphamapHeight);

        // The bounds are strict, so a point exactly on an edge counts as outside and triggers a
        // new search.
        if (worldPos.x <= terrainPos.x ||
            worldPos.x >= terrainPos.x + sizeX ||
            worldPos.z <= terrainPos.z ||
            worldPos.z >= terrainPos.z + sizeZ)
        {
            // Try again finding a new Terrain if needed.
            FindTerrain(worldPos);
            // If no terrain contains the position, the search leaves the cached terrain unchanged.
            // The cell is then recomputed against the old terrain and can fall outside its alpha
            // map.
            terrainData = _terrain.terrainData;
            terrainPos = _terrain.transform.position;
            sizeX = terrainData.size.x;
            sizeZ = terrainData.size.z;

            mapX = (int)(((worldPos.x - terrainPos.x) / sizeX) * terrainData.alphamapWidth);
            mapZ = (int)(((worldPos.z - terrainPos.z) / sizeZ) * terrainData.alphamapHeight);
        }

        // Get the splat data for this cell as a 1x1xN 3d array (where N = number of textures).
        float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

        // Copy the mix values into a one-dimensional array.
        float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];
        for (int n = 0; n < cellMix.Length; ++n)
        {
            cellMix[n] = splatmapData[0, 0, n];
        }

        return cellMix;
    }

    /// <summary>
    /// Finds the associated terrain.
    /// </summary>
    /// <param name="worldPos">Position to check.</param>
    private static void FindTerrain(Vector3 worldPos)
    {
        // The terrains are searched every time the position leaves the cached terrain, so crossing
        // between terrains costs a scene-wide object search.
        Terrain[] terrains = Object.FindObjectsOfType(typeof(Terrain)) as Terrain[];

        for (int i = 0; i < terrains.Length; i++)
        {
            TerrainData terrainData = terrains[i].terrainData;
            Vector3 terrainPos = terrains[i].transform.position;

            // Same strict containment test as in GetTextureMix, on x and z only.
            if (worldPos.x > terrainPos.x && worldPos.x < terrainPos.x + terrainData.size.x && worldPos.z > terrainPos.z && worldPos.z < terrainPos.z + terrainData.size.z)
            {
                // The loop does not stop at a match, so if terrains overlap, the last matching one
                // is kept.
                _terrain = terrains[i];
                _terrainIndex = i;
            }
        }
    }

    /// <summary>
    /// Returns the main texture id at given position.
    /// </summary>
    /// <param name="worldPos">Position to check.</param>
    public static int GetMainTexture(Vector3 worldPos)
    {
        // Returns an array containing the relative mix of textures on the terrain at this point.
        float[] mix = GetTextureMix(worldPos);

        // Starting at 0 with a strict greater-than comparison means ties go to the lower index. A
        // cell whose weights are all zero, or an empty mix, returns texture 0.
        float strongest = 0;
        int maxIndex = 0;
        for (int i = 0; i < mix.Length; ++i)
        {
            if (mix[i] > strongest)
            {
                maxIndex = i;
                strongest = mix[i];
            }
        }

        return maxIndex;
    }
    #endregion
}
