// Stand-in for Unity's Collider and SphereCollider (UnityEngine): the shapes Physics casts against.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }
    }

    public class SphereCollider : Collider
    {
        private Vector3 centerValue = Vector3.zero;
        private float radiusValue = 0.5f;

        public Vector3 center
        {
            get { return centerValue; }
            set { centerValue = value; }
        }

        public float radius
        {
            get { return radiusValue; }
            set { radiusValue = value; }
        }
    }
}
