// Stand-in for Unity's UI (UnityEngine.UI): RawImage, a Graphic showing a Texture.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture;
    }
}
