// Stand-in for Unity's UI (UnityEngine.EventSystems): event data of pointer events and raycast results.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position in pixels.</summary>
        public Vector2 position { get; set; }

        /// <summary>Movement since the previous event of the same gesture.</summary>
        public Vector2 delta { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;

        /// <summary>0 for every hit: the canvases are treated as screen overlays.</summary>
        public float distance;

        /// <summary>Place in the sorted result list, 0 being the topmost hit.</summary>
        public float index;
    }
}
