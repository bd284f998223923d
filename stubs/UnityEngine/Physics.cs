// Stand-in for Unity's physics queries (Collider, BoxCollider, RaycastHit, Physics.Raycast), not
// Unity's code: rays against the scene's active boxes, turned, scaled and moved with their transform.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        // Distance along a normalised direction to the box; a ray that starts inside does not hit.
        internal bool Cast(Vector3 origin, Vector3 direction, out float distance)
        {
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 scale = transform.lossyScale;
            Vector3 o = Vector3.Unscale(inverse * (origin - transform.position), scale) - center;
            Vector3 d = Vector3.Unscale(inverse * direction, scale);
            distance = 0;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(size[i]) / 2;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (Mathf.Abs(o[i]) > half) return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near > 0 && near <= far;
        }

        // The world-aligned box around this one: centre and half extents.
        internal (Vector3 center, Vector3 extents) Bounds()
        {
            Vector3 s = transform.lossyScale, h = Vector3.Scale(s, size) / 2;
            Quaternion r = transform.rotation;
            Vector3 a = r * new Vector3(h.x, 0, 0), b = r * new Vector3(0, h.y, 0), c = r * new Vector3(0, 0, h.z);
            Vector3 e = new Vector3(Mathf.Abs(a.x) + Mathf.Abs(b.x) + Mathf.Abs(c.x), Mathf.Abs(a.y) + Mathf.Abs(b.y) + Mathf.Abs(c.y), Mathf.Abs(a.z) + Mathf.Abs(b.z) + Mathf.Abs(c.z));
            return (transform.position + r * Vector3.Scale(s, center), e);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        // The nearest hit within maxDistance on the layers of layerMask; direction need not be normalised.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            foreach (BoxCollider box in Host.Boxes())
            {
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && box.Cast(origin, d, out float t)
                    && t <= maxDistance && (hitInfo.collider == null || t < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = box, distance = t };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
