// Stand-in for Unity's UI input module (UnityEngine.EventSystems): host calls that click UI and drag it as a finger would.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>
        /// Clicks the button as the input module does after a tap on it: pointer down, up and click
        /// go to the handlers on its object, so onClick runs only when the button is active, enabled
        /// and interactable (CanvasGroups included). Nothing happens without an active EventSystem.
        /// </summary>
        public static void Click(Button button)
        {
            EventSystem system = UIEventSystem("Click");
            if (system == null || button == null)
            {
                return;
            }
            var data = new PointerEventData(system) { position = button.transform.position };
            SendUI<IPointerDownHandler>(button.gameObject, h => h.OnPointerDown(data));
            SendUI<IPointerUpHandler>(button.gameObject, h => h.OnPointerUp(data));
            SendUI<IPointerClickHandler>(button.gameObject, h => h.OnPointerClick(data));
        }

        /// <summary>
        /// Starts a drag at a screen position on the target: as in Unity the drag goes to the
        /// nearest object from the target upwards that has an IDragHandler (a ScrollRect above a
        /// card, say), and every IBeginDragHandler there gets OnBeginDrag. Nothing happens without
        /// an active EventSystem or a drag handler.
        /// </summary>
        public static void BeginDrag(GameObject target, Vector2 position)
        {
            EventSystem system = UIEventSystem("BeginDrag");
            GameObject handler = UIHandlerFor<IDragHandler>(target);
            if (system == null || handler == null)
            {
                return;
            }
            var data = new PointerEventData(system) { position = position };
            UIDrags.Open[target] = new KeyValuePair<GameObject, PointerEventData>(handler, data);
            SendUI<IBeginDragHandler>(handler, h => h.OnBeginDrag(data));
        }

        /// <summary>Moves the drag begun on the target to a screen position: OnDrag with the position and the delta since the last event.</summary>
        public static void DragTo(GameObject target, Vector2 position)
        {
            KeyValuePair<GameObject, PointerEventData> drag;
            if (!UIDrags.Open.TryGetValue(target, out drag))
            {
                return;
            }
            PointerEventData data = drag.Value;
            data.delta = position - data.position;
            data.position = position;
            SendUI<IDragHandler>(drag.Key, h => h.OnDrag(data));
        }

        /// <summary>Releases the drag begun on the target at a screen position: OnEndDrag.</summary>
        public static void EndDrag(GameObject target, Vector2 position)
        {
            KeyValuePair<GameObject, PointerEventData> drag;
            if (!UIDrags.Open.TryGetValue(target, out drag))
            {
                return;
            }
            UIDrags.Open.Remove(target);
            PointerEventData data = drag.Value;
            data.delta = position - data.position;
            data.position = position;
            SendUI<IEndDragHandler>(drag.Key, h => h.OnEndDrag(data));
        }

        /// <summary>
        /// A whole drag from one screen position to another over the given number of frames: each
        /// frame the pointer moves on evenly (DragTo) and then the frame runs (Step), and the drag
        /// ends at the last position. A quick swipe is a few frames, a slow drag many.
        /// </summary>
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int frames = 10, float frameTime = 1f / 60f)
        {
            BeginDrag(target, from);
            for (int i = 1; i <= frames; i++)
            {
                DragTo(target, Vector2.Lerp(from, to, (float)i / frames));
                Step(frameTime);
            }
            EndDrag(target, to);
        }

        private static class UIDrags
        {
            internal static readonly Dictionary<GameObject, KeyValuePair<GameObject, PointerEventData>> Open =
                new Dictionary<GameObject, KeyValuePair<GameObject, PointerEventData>>();

            static UIDrags()
            {
                Resetting += Open.Clear;
            }
        }

        private static EventSystem UIEventSystem(string call)
        {
            if (EventSystem.current == null)
            {
                Debug.LogWarning("Engine." + call + ": no active EventSystem in the scene, so the UI gets no input.");
            }
            return EventSystem.current;
        }

        /// <summary>Whether the component gets UI events: a Behaviour only while active and enabled.</summary>
        private static bool ReceivesUI(Component c)
        {
            var behaviour = c as Behaviour;
            return behaviour == null || behaviour.isActiveAndEnabled;
        }

        /// <summary>The object itself or its nearest ancestor with a component of T that gets UI events.</summary>
        private static GameObject UIHandlerFor<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                foreach (T handler in t.GetComponents<T>())
                {
                    if (ReceivesUI(handler as Component))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>Calls every handler of T on the object that gets UI events; an exception is logged and the others still run.</summary>
        private static void SendUI<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (go == null)
            {
                return;
            }
            foreach (T handler in go.GetComponents<T>())
            {
                if (!ReceivesUI(handler as Component))
                {
                    continue;
                }
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
