// Stand-in for Unity's UI (UnityEngine.UI): Image, a Graphic showing a Sprite.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
