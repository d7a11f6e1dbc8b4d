// Stand-in for Unity's UI (UnityEngine): Canvas, the root of a UI hierarchy; only its camera settings are kept.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;

        public float planeDistance = 100f;
    }
}
