// Plain stand-in for the Unity engine's textures: sizes and names held, pixels kept only when set.
namespace UnityEngine
{
    /// <summary>
    /// Pixel formats a texture can be made with.
    /// </summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }

    /// <summary>
    /// How a texture repeats outside its 0..1 coordinates.
    /// </summary>
    public enum TextureWrapMode
    {
        Repeat,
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
    /// A texture in memory. Pixels set with SetPixel are held; nothing else is stored.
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
    }
}
