// Plain stand-in for the Unity engine's Terrain: a size and splat maps (texture weights), nothing drawn.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A terrain of the scene; its corner is the transform's position.
    /// </summary>
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
    }

    /// <summary>
    /// A terrain's size and texture weights. Until SetAlphamaps is called, every cell is all texture 0.
    /// </summary>
    public class TerrainData : Object
    {
        private float[,,] _alphamaps;
        private int _resolution = 512;

        /// <summary>
        /// Width, height and length in world units.
        /// </summary>
        public Vector3 size = new Vector3(500f, 600f, 500f);

        /// <summary>
        /// Cells along each side of the splat maps; a new resolution clears them.
        /// </summary>
        public int alphamapResolution
        {
            get { return _resolution; }
            set
            {
                _resolution = value;
                _alphamaps = null;
            }
        }

        public int alphamapWidth
        {
            get { return _resolution; }
        }

        public int alphamapHeight
        {
            get { return _resolution; }
        }

        public int alphamapLayers
        {
            get { return _alphamaps != null ? _alphamaps.GetLength(2) : 1; }
        }

        /// <summary>
        /// Weights of the cells [y, x, texture] of the area given; outside the maps throws, as in Unity.
        /// </summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > _resolution || y + height > _resolution)
            {
                throw new ArgumentException("Trying to access out-of-bounds terrain alphamap information.");
            }
            float[,,] map = new float[height, width, alphamapLayers];
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int n = 0; n < map.GetLength(2); n++)
                    {
                        map[j, i, n] = _alphamaps != null ? _alphamaps[y + j, x + i, n] : (n == 0 ? 1f : 0f);
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Writes weights [y, x, texture] at the cell given; the number of textures follows the map.
        /// </summary>
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int layers = map.GetLength(2);
            if (_alphamaps == null || _alphamaps.GetLength(2) != layers)
            {
                float[,,] fresh = new float[_resolution, _resolution, layers];
                for (int j = 0; j < _resolution; j++)
                {
                    for (int i = 0; i < _resolution; i++)
                    {
                        fresh[j, i, 0] = _alphamaps == null ? 1f : _alphamaps[j, i, 0];
                    }
                }
                _alphamaps = fresh;
            }
            for (int j = 0; j < map.GetLength(0); j++)
            {
                for (int i = 0; i < map.GetLength(1); i++)
                {
                    for (int n = 0; n < layers; n++)
                    {
                        _alphamaps[y + j, x + i, n] = map[j, i, n];
                    }
                }
            }
        }
    }
}
