// Stand-in for Unity's Input (UnityEngine.Input): touches, mouse, keys and gyroscope fed by the host, applied at each frame start.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Input
    {
        internal enum Kind
        {
            TouchDown,
            TouchMove,
            TouchUp,
            MouseDown,
            MouseUp,
            Key
        }

        private struct HostEvent
        {
            public Kind kind;
            public int id;
            public Vector2 position;
            public KeyCode key;
        }

        private const int MouseChannel = int.MinValue;

        private static readonly List<HostEvent> queue = new List<HostEvent>();
        private static readonly List<Touch> active = new List<Touch>();
        private static readonly bool[] held = new bool[3];
        private static readonly bool[] down = new bool[3];
        private static readonly bool[] up = new bool[3];
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly Gyroscope gyroscope = new Gyroscope();
        private static Vector3 mouse;
        private static GameObject mouseDownObject;

        static Input()
        {
            Engine.FrameStarting += ApplyFrame;
            Engine.Resetting += Clear;
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool simulateMouseWithTouches { get; set; } = true;

        public static int touchCount
        {
            get { return active.Count; }
        }

        public static Touch[] touches
        {
            get { return active.ToArray(); }
        }

        public static Vector3 mousePosition
        {
            // Set only by queued mouse down or up events and by the first touch, so moving the
            // mouse with no button change leaves this value unchanged, unlike Unity, which reports
            // the pointer's current position every frame.
            get { return mouse; }
        }

        public static Gyroscope gyro
        {
            get { return gyroscope; }
        }

        public static bool GetMouseButton(int button)
        {
            return held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        internal static void Queue(Kind kind, int id, Vector2 position, KeyCode key = KeyCode.None)
        {
            queue.Add(new HostEvent { kind = kind, id = id, position = position, key = key });
        }

        private static void Clear()
        {
            queue.Clear();
            active.Clear();
            for (int b = 0; b < 3; b++)
            {
                held[b] = down[b] = up[b] = false;
            }
            keysDown.Clear();
            mouse = Vector3.zero;
            mouseDownObject = null;
            multiTouchEnabled = true;
            simulateMouseWithTouches = true;
            gyroscope.enabled = false;
            gyroscope.hostAttitude = Quaternion.identity;
        }

        // Host input queued since the last frame takes effect now. A touch or the mouse changes at most
        // once per frame between down and up, so a down and an up queued together span two frames.
        private static void ApplyFrame()
        {
            active.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < active.Count; i++)
            {
                Touch t = active[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                active[i] = t;
            }
            for (int b = 0; b < 3; b++)
            {
                down[b] = up[b] = false;
            }
            keysDown.Clear();

            var later = new List<HostEvent>();
            var changed = new HashSet<int>();
            foreach (HostEvent e in queue)
            {
                if (e.kind == Kind.Key)
                {
                    keysDown.Add(e.key);
                    continue;
                }
                int channel = e.kind >= Kind.MouseDown ? MouseChannel : e.id;
                if (changed.Contains(channel))
                {
                    later.Add(e);
                    continue;
                }
                int index = active.FindIndex(t => t.fingerId == e.id);
                switch (e.kind)
                {
                    case Kind.TouchDown:
                        if (index < 0 && (multiTouchEnabled || active.Count == 0))
                        {
                            active.Add(new Touch { fingerId = e.id, position = e.position, phase = TouchPhase.Began });
                            changed.Add(channel);
                        }
                        break;
                    case Kind.TouchMove:
                    case Kind.TouchUp:
                        if (index >= 0)
                        {
                            Touch t = active[index];
                            t.deltaPosition += e.position - t.position;
                            t.position = e.position;
                            t.phase = e.kind == Kind.TouchUp ? TouchPhase.Ended : TouchPhase.Moved;
                            active[index] = t;
                            if (e.kind == Kind.TouchUp)
                            {
                                changed.Add(channel);
                            }
                        }
                        break;
                    case Kind.MouseDown:
                        mouse = e.position;
                        if (!held[e.id])
                        {
                            held[e.id] = down[e.id] = true;
                            changed.Add(channel);
                        }
                        break;
                    case Kind.MouseUp:
                        mouse = e.position;
                        if (held[e.id])
                        {
                            held[e.id] = false;
                            up[e.id] = true;
                            changed.Add(channel);
                        }
                        break;
                }
            }
            queue.Clear();
            queue.AddRange(later);

            if (simulateMouseWithTouches && active.Count > 0)
            {
                Touch first = active[0];
                mouse = first.position;
                if (first.phase == TouchPhase.Began && !held[0])
                {
                    held[0] = down[0] = true;
                }
                else if (first.phase == TouchPhase.Ended && held[0])
                {
                    held[0] = false;
                    up[0] = true;
                }
            }
            SendMouseEvents();
        }

        // As Unity's SendMouseEvents: the collider under the mouse, seen by the cameras rendering to the screen
        // (highest depth first), gets OnMouseDown; the same object gets OnMouseUp on release, and
        // OnMouseUpAsButton when the release is still over it.
        private static void SendMouseEvents()
        {
            // Sends only OnMouseDown, OnMouseUp and OnMouseUpAsButton. Unity's SendMouseEvents
            // also sends OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseDrag, and this stub
            // never sends those.
            if (down[0])
            {
                mouseDownObject = ObjectUnderMouse();
                if (mouseDownObject != null)
                {
                    Engine.CallOnEnabled(mouseDownObject, "OnMouseDown");
                }
            }
            if (up[0])
            {
                GameObject pressed = mouseDownObject;
                mouseDownObject = null;
                if (pressed != null)
                {
                    Engine.CallOnEnabled(pressed, "OnMouseUp");
                    if (pressed != null && ObjectUnderMouse() == pressed)
                    {
                        Engine.CallOnEnabled(pressed, "OnMouseUpAsButton");
                    }
                }
            }
        }

        private static GameObject ObjectUnderMouse()
        {
            foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
            {
                if (cam.targetTexture != null || !cam.pixelRect.Contains(mouse))
                {
                    continue;
                }
                RaycastHit hit;
                // Only 3D colliders are tested here through Physics.Raycast. Unity's mouse events
                // also reach objects hit by a 2D raycast, so an object with only a 2D collider
                // gets no mouse messages in this stub.
                if (Physics.Raycast(cam.ScreenPointToRay(mouse), out hit, cam.farClipPlane, cam.cullingMask & Physics.DefaultRaycastLayers))
                {
                    return hit.collider.gameObject;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Holds only fingerId, position, deltaPosition and phase. Unity's Touch also carries tapCount,
    /// deltaTime, pressure, radius, type and other fields, and this struct has none of them.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public class Gyroscope
    {
        internal Quaternion hostAttitude = Quaternion.identity;

        internal Gyroscope()
        {
        }

        /// <summary>Off until the game turns it on; attitude stays identity while off or unsupported.</summary>
        public bool enabled { get; set; }

        public Quaternion attitude
        {
            get { return enabled && SystemInfo.supportsGyroscope ? hostAttitude : Quaternion.identity; }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }
}
