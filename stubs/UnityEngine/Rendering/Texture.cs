// Stand-in for Unity's textures (UnityEngine): Texture, Texture2D, RenderTexture, Cubemap and their enums; sizes and settings only.
using StandIn;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;

        public int width
        {
            get { return widthValue; }
        }

        public int height
        {
            get { return heightValue; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The format and mip chain are ignored and not stored here, unlike Unity, whose texture
        /// keeps both and reports them through its format and mipmapCount.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = width;
            heightValue = height;
        }

        /// <summary>Pixels are not kept: nothing reads them back in the stand-in.</summary>
        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture()
        {
            Engine.Resetting += () => active = null;
        }

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            widthValue = width;
            heightValue = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The render target GL draws into; null is the screen.</summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        public int antiAliasing { get; set; } = 1;
    }

    public sealed class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = width;
            heightValue = width;
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }
}
