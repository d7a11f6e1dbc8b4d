// Stand-in for Unity's RaycastHit (UnityEngine.RaycastHit): what a Physics cast reports per collider hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, float distance, Vector3 point, Vector3 normal)
        {
            this.collider = collider;
            this.distance = distance;
            this.point = point;
            this.normal = normal;
        }

        public Collider collider { get; }

        public float distance { get; set; }

        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        /// <summary>
        /// Unity gives an attached Rigidbody's transform first; this stub gives the collider's.
        /// </summary>
        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }
}
