// Plain stand-in for the Unity engine's textures: sizes and names held, pixels kept only when set.
namespace UnityEngine
{
    /// <summary>
    /// Pixel formats a texture can be made with.
    /// </summary>
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    /// <summary>
    /// How a texture repeats outside its 0..1 coordinates.
    /// </summary>
    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    /// <summary>
    /// Base class of textures: a named image of a given size.
    /// </summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>
    /// A texture in memory. Pixels set with SetPixel are held and read back; nothing else is stored.
    /// </summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            if (_pixels == null)
            {
                _pixels = new Color[width * height];
            }
            _pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            if (_pixels == null || x < 0 || y < 0 || x >= width || y >= height)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            return _pixels[y * width + x];
        }

        /// <summary>
        /// Uploads the pixels to the graphics card: nothing to do here.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Copies screen pixels into the texture: there is no screen, so nothing changes.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
        }
    }

    /// <summary>
    /// A texture a camera renders into; only its size is held.
    /// </summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
    }
}
