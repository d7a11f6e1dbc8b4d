// Stand-in for Unity's UI (UnityEngine.UI): ScrollRect, content dragged and flung within a view, with normalized positions.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;

        /// <summary>Seconds the elastic spring takes to pull overscrolled content back.</summary>
        public float elasticity = 0.1f;

        public bool inertia = true;

        /// <summary>Share of the velocity left after one second of free motion.</summary>
        public float decelerationRate = 0.135f;

        /// <summary>The visible area; this object's own rectangle when unset.</summary>
        public RectTransform viewport;

        /// <summary>Content speed in units per second.</summary>
        [field: NonSerialized]
        public Vector2 velocity { get; set; }

        [NonSerialized] private bool dragging;
        [NonSerialized] private Vector2 pointerStart;
        [NonSerialized] private Vector2 contentStart;
        [NonSerialized] private Vector2 prevPosition;

        /// <summary>
        /// 0 when the content's left (bottom) edge is at the view's left (bottom) edge, 1 when its
        /// right (top) edge is at the view's right (top); beyond 0..1 when overscrolled. Content
        /// no larger than the view gives 0, or 1 when it lies right of (above) the view's start.
        /// Setting it moves the content and, when that moves it by more than 0.01, stops its
        /// velocity on that axis.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private RectTransform viewRect
        {
            get { return viewport != null ? viewport : (RectTransform)transform; }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null)
            {
                return;
            }
            // Unity stops the content when the finger that starts the drag goes down.
            velocity = Vector2.zero;
            pointerStart = ToViewSpace(eventData.position);
            contentStart = content.anchoredPosition;
            dragging = true;
        }

        /// <summary>
        /// The content follows the pointer from where the drag began; past the view's edges an
        /// elastic ScrollRect lets it follow less and less, a clamped one not at all.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive() || content == null)
            {
                return;
            }
            Vector2 position = contentStart + ToViewSpace(eventData.position) - pointerStart;
            Vector2 offset = CalculateOffset(position - content.anchoredPosition);
            position += offset;
            if (movementType == MovementType.Elastic)
            {
                Rect view = viewRect.rect;
                position.x -= RubberDelta(offset.x, view.width);
                position.y -= RubberDelta(offset.y, view.height);
            }
            SetContentPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
        }

        /// <summary>
        /// Each frame, when not dragged: an elastic overscroll springs back, otherwise the content
        /// moves by its velocity, which decays by decelerationRate per second and stops below 1.
        /// While dragged, the velocity follows the content's movement.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!dragging && (offset != Vector2.zero || velocity != Vector2.zero) && dt > 0f)
            {
                Vector2 position = content.anchoredPosition;
                Vector2 speed = velocity;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (movementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float axisSpeed = speed[axis];
                        position[axis] = SpringTowards(position[axis], position[axis] + offset[axis], ref axisSpeed, elasticity, dt);
                        speed[axis] = Mathf.Abs(axisSpeed) < 1f ? 0f : axisSpeed;
                    }
                    else if (inertia)
                    {
                        speed[axis] *= Mathf.Pow(decelerationRate, dt);
                        if (Mathf.Abs(speed[axis]) < 1f)
                        {
                            speed[axis] = 0f;
                        }
                        position[axis] += speed[axis] * dt;
                    }
                    else
                    {
                        speed[axis] = 0f;
                    }
                }
                if (movementType == MovementType.Clamped)
                {
                    position += CalculateOffset(position - content.anchoredPosition);
                }
                velocity = speed;
                SetContentPosition(position);
            }
            if (dragging && inertia && dt > 0f)
            {
                Vector2 moved = (content.anchoredPosition - prevPosition) / dt;
                velocity = Vector2.Lerp(velocity, moved, dt * 10f);
            }
            prevPosition = content.anchoredPosition;
        }

        private float GetNormalizedPosition(int axis)
        {
            if (content == null)
            {
                return 0f;
            }
            Rect view;
            Rect bounds;
            GetBounds(out view, out bounds);
            float hidden = bounds.size[axis] - view.size[axis];
            if (hidden <= 0f || Mathf.Approximately(hidden, 0f))
            {
                return view.min[axis] > bounds.min[axis] ? 1f : 0f;
            }
            return (view.min[axis] - bounds.min[axis]) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (content == null)
            {
                return;
            }
            Rect view;
            Rect bounds;
            GetBounds(out view, out bounds);
            float hidden = bounds.size[axis] - view.size[axis];
            float shift = view.min[axis] - value * hidden - bounds.min[axis];
            if (Mathf.Abs(shift) > 0.01f)
            {
                Vector3 local = content.localPosition;
                local[axis] += shift;
                content.localPosition = local;
                Vector2 speed = velocity;
                speed[axis] = 0f;
                velocity = speed;
            }
        }

        /// <summary>
        /// The view's rectangle and the content's, both in the view's local space. Content smaller
        /// than the view on an axis counts as the view's size there, placed by the content's
        /// pivot, so it rests where its pivot puts it.
        /// </summary>
        private void GetBounds(out Rect view, out Rect bounds)
        {
            RectTransform v = viewRect;
            view = v.rect;
            Rect r = content.rect;
            Vector3 a = v.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMin, r.yMin, 0f)));
            Vector3 b = v.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)));
            Vector2 min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            Vector2 size = new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = view.size[axis] - size[axis];
                if (excess > 0f)
                {
                    min[axis] -= excess * content.pivot[axis];
                    size[axis] = view.size[axis];
                }
            }
            bounds = new Rect(min, size);
        }

        /// <summary>
        /// The move that would bring the content, shifted by delta, back inside the view's edges
        /// on each scrollable axis; zero for Unrestricted.
        /// </summary>
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted)
            {
                return offset;
            }
            Rect view;
            Rect bounds;
            GetBounds(out view, out bounds);
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !horizontal : !vertical)
                {
                    continue;
                }
                float towardsMin = view.min[axis] - (bounds.min[axis] + delta[axis]);
                float towardsMax = view.max[axis] - (bounds.max[axis] + delta[axis]);
                if (towardsMin < -0.001f)
                {
                    offset[axis] = towardsMin;
                }
                else if (towardsMax > 0.001f)
                {
                    offset[axis] = towardsMax;
                }
            }
            return offset;
        }

        private void SetContentPosition(Vector2 position)
        {
            Vector2 current = content.anchoredPosition;
            if (!horizontal)
            {
                position.x = current.x;
            }
            if (!vertical)
            {
                position.y = current.y;
            }
            if (position != current)
            {
                content.anchoredPosition = position;
            }
        }

        private Vector2 ToViewSpace(Vector2 screenPosition)
        {
            RectTransform v = viewRect;
            return v.InverseTransformPoint(new Vector3(screenPosition.x, screenPosition.y, v.position.z));
        }

        /// <summary>How far content overstretched by the given amount is let out: less the further it goes, never a full view.</summary>
        private static float RubberDelta(float overStretching, float viewSize)
        {
            if (overStretching == 0f || viewSize == 0f)
            {
                return 0f;
            }
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        /// <summary>A critically damped spring towards target that settles in about smoothTime, without overshooting.</summary>
        private static float SpringTowards(float current, float target, ref float speed, float smoothTime, float dt)
        {
            smoothTime = Mathf.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * dt;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (speed + omega * change) * dt;
            speed = (speed - omega * temp) * decay;
            float output = target + (change + temp) * decay;
            if ((target - current > 0f) == (output > target))
            {
                output = target;
                speed = 0f;
            }
            return output;
        }
    }
}
