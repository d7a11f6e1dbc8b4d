// Stand-in for Unity's UI (UnityEngine.UI): Graphic, the base of the drawn UI elements (color, material, raycast target).
using StandIn;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultGraphicMaterial;

        static Graphic()
        {
            Engine.Resetting += () => defaultGraphicMaterial = null;
        }

        public Color color = Color.white;

        public bool raycastTarget = true;

        [SerializeField] private Material m_Material;

        /// <summary>The assigned material, else the default UI material that all graphics share.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (defaultGraphicMaterial == null)
                {
                    defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
                }
                return defaultGraphicMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>
        /// The screen rectangle is the RectTransform's rect around its world position x, y (taken
        /// as screen pixels), times its world scale: position ± sizeDelta / 2 for a centred pivot.
        /// </summary>
        internal bool HoldsScreenPoint(Vector2 point)
        {
            RectTransform rt = rectTransform;
            if (rt == null)
            {
                return false;
            }
            Vector3 origin = rt.position;
            Vector3 scale = rt.lossyScale;
            Rect r = rt.rect;
            float x0 = origin.x + r.xMin * scale.x;
            float x1 = origin.x + r.xMax * scale.x;
            float y0 = origin.y + r.yMin * scale.y;
            float y1 = origin.y + r.yMax * scale.y;
            return point.x >= Mathf.Min(x0, x1) && point.x <= Mathf.Max(x0, x1)
                && point.y >= Mathf.Min(y0, y1) && point.y <= Mathf.Max(y0, y1);
        }
    }
}
