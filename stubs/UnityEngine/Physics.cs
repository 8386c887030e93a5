// Stand-in for the Unity engine: colliders as axis-aligned boxes, ray casts and the character
// controller. Nothing collides: a CharacterController moves wherever it is told.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        internal virtual Vector3 Center => transform.position;
        internal virtual Vector3 Extents => Vector3.zero;

        internal bool Contains(Vector3 point) => Touches(point, Vector3.zero);

        internal bool Overlaps(Collider other) => Touches(other.Center, other.Extents);

        bool Touches(Vector3 center, Vector3 extents)
        {
            for (int axis = 0; axis < 3; axis++)
                if (System.Math.Abs(center[axis] - Center[axis]) > extents[axis] + Extents[axis]) return false;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => transform.position + center;
        internal override Vector3 Extents => size * 0.5f;
    }

    /// <summary>An upright box of radius and height around its object's position.</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 Extents => new Vector3(radius, height / 2, radius);

        public void Move(Vector3 motion) => transform.position += motion;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest non-trigger collider on the ray within maxDistance, leaving out any that
        /// holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            direction = direction.normalized;
            foreach (var collider in Engine.Active<Collider>())
            {
                // This stub skips triggers, while Unity's default settings let rays hit them too.
                if (collider.isTrigger || collider.Contains(origin)) continue;
                float near = 0, far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float low = collider.Center[axis] - collider.Extents[axis], high = collider.Center[axis] + collider.Extents[axis];
                    if (direction[axis] == 0)
                    {
                        if (origin[axis] < low || origin[axis] > high) far = -1;
                        continue;
                    }
                    float a = (low - origin[axis]) / direction[axis], b = (high - origin[axis]) / direction[axis];
                    near = Mathf.Max(near, Mathf.Min(a, b));
                    far = Mathf.Min(far, Mathf.Max(a, b));
                }
                if (near <= far && (hitInfo.collider == null || near < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = collider, distance = near };
            }
            return hitInfo.collider != null;
        }
    }
}
