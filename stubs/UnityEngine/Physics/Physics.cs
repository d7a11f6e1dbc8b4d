// Stand-in for Unity's Physics (UnityEngine.Physics): ray and sphere casts against the enabled SphereColliders of active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(ray, 0f, maxDistance, layerMask);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return Cast(ray, 0f, Mathf.Infinity, DefaultRaycastLayers).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius)
        {
            return Cast(ray, radius, Mathf.Infinity, DefaultRaycastLayers).ToArray();
        }

        // A ray (castRadius 0) misses colliders it starts inside, as in Unity. A sphere sweep reports colliders
        // it overlaps at the start with distance 0, point zero and the normal against the sweep.
        private static List<RaycastHit> Cast(Ray ray, float castRadius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 origin = ray.origin;
            Vector3 dir = ray.direction.normalized;
            // This stub hits only SphereColliders on active objects. Unity casts against every
            // enabled collider type, so box, capsule and mesh colliders are never hit here.
            foreach (SphereCollider sphere in Object.FindObjectsOfType<SphereCollider>())
            {
                if (!sphere.enabled || (layerMask & (1 << sphere.gameObject.layer)) == 0)
                {
                    continue;
                }
                Transform t = sphere.transform;
                Vector3 scale = t.lossyScale;
                float radius = sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                Vector3 center = t.TransformPoint(sphere.center);
                float reach = radius + castRadius;
                Vector3 toOrigin = origin - center;
                float c = Vector3.Dot(toOrigin, toOrigin) - reach * reach;
                if (c <= 0f)
                {
                    if (castRadius > 0f)
                    {
                        hits.Add(new RaycastHit(sphere, 0f, Vector3.zero, -dir));
                    }
                    continue;
                }
                float b = Vector3.Dot(toOrigin, dir);
                float discriminant = b * b - c;
                if (b > 0f || discriminant < 0f)
                {
                    continue;
                }
                float distance = -b - (float)Math.Sqrt(discriminant);
                if (distance > maxDistance)
                {
                    continue;
                }
                Vector3 normal = (origin + dir * distance - center) / reach;
                hits.Add(new RaycastHit(sphere, distance, center + normal * radius, normal));
            }
            return hits;
        }
    }
}
