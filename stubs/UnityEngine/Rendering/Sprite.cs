// Stand-in for Unity's Sprite (UnityEngine.Sprite): a rectangle of a texture, made with Sprite.Create.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        /// <summary>The sprite's area of the texture, in pixels.</summary>
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
