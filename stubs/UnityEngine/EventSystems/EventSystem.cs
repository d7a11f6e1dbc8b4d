// Stand-in for Unity's UI (UnityEngine.EventSystems): EventSystem, the current one and raycasts against UI graphics.
using System.Collections.Generic;
using StandIn;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        static EventSystem()
        {
            Engine.Resetting += enabledSystems.Clear;
        }

        /// <summary>The first enabled EventSystem on an active object, or null.</summary>
        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
        }

        protected virtual void OnEnable()
        {
            enabledSystems.Add(this);
        }

        protected virtual void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        /// <summary>
        /// The raycast-target Graphics, enabled on active objects and not under a CanvasGroup that
        /// blocks raycasts, whose screen rectangle holds eventData.position; topmost first, a
        /// later object in hierarchy order lying on top.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<Graphic>();
            foreach (Graphic graphic in FindObjectsOfType<Graphic>())
            {
                if (graphic.raycastTarget && graphic.isActiveAndEnabled && graphic.HoldsScreenPoint(eventData.position)
                    && GroupsBlockRaycasts(graphic.transform))
                {
                    hits.Add(graphic);
                }
            }
            hits.Sort((a, b) => CompareHierarchyOrder(b.transform, a.transform));
            for (int i = 0; i < hits.Count; i++)
            {
                raycastResults.Add(new RaycastResult { gameObject = hits[i].gameObject, distance = 0f, index = i });
            }
        }

        /// <summary>Whether a UI graphic lies under the current touch, or else the mouse.</summary>
        public bool IsPointerOverGameObject()
        {
            Vector2 pointer = Input.touchCount > 0 ? Input.touches[0].position : (Vector2)Input.mousePosition;
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = pointer }, results);
            return results.Count > 0;
        }

        private static bool GroupsBlockRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static int CompareHierarchyOrder(Transform a, Transform b)
        {
            List<int> pathA = SiblingPath(a);
            List<int> pathB = SiblingPath(b);
            for (int i = 0; i < pathA.Count && i < pathB.Count; i++)
            {
                if (pathA[i] != pathB[i])
                {
                    return pathA[i].CompareTo(pathB[i]);
                }
            }
            return pathA.Count.CompareTo(pathB.Count);
        }

        private static List<int> SiblingPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent)
            {
                path.Insert(0, t.GetSiblingIndex());
            }
            return path;
        }
    }
}
