// Stand-in for Unity's Physics, colliders, Rigidbody, RaycastHit, Ray and Plane: plain stand-in (queries hit nothing but the capsule sweep, which finds the colliders whose bounds it passes near; Ray and Plane compute), written for this headless build.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin { get; set; }
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
        public Ray(Vector3 origin, Vector3 direction) : this() { this.origin = origin; this.direction = direction; }
        public Vector3 GetPoint(float distance) { return origin + dir * distance; }
    }

    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Plane(Vector3 inNormal, Vector3 inPoint) : this() { SetNormalAndPosition(inNormal, inPoint); }
        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public bool Raycast(Ray ray, out float enter)
        {
            float a = Vector3.Dot(ray.direction, normal), d = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(a, 0f)) { enter = 0f; return false; }
            enter = d / a;
            return enter > 0f;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size;
        /// <summary>
        /// Unlike Unity's, these bounds ignore the transform's rotation and scale, so a box of size
        /// 1 under a scale of 2 still reports size 1 here.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    public class MeshCollider : Collider { public Mesh sharedMesh; }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        /// <summary>
        /// Does nothing here, while Unity pushes a non-kinematic body away from the explosion
        /// point.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
    }

    // Nothing is hit but by the capsule sweep (a bullet's hit check): there is no physics world.
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance)
        {
            int count = 0;
            Vector3 line = point2 - point1;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Bounds b = c.bounds;
                Vector3 near = point1 + line * (line.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(b.center - point1, line) / line.sqrMagnitude) : 0f), gap = near - b.center;
                // The direction and maxDistance arguments play no part, since only the segment
                // from point1 to point2, widened by radius, is tested against axis-aligned bounds.
                // Unity sweeps the capsule along direction for up to maxDistance.
                if (c.enabled && count < results.Length && Mathf.Abs(gap.x) <= b.extents.x + radius && Mathf.Abs(gap.y) <= b.extents.y + radius && Mathf.Abs(gap.z) <= b.extents.z + radius)
                    results[count++] = new RaycastHit { collider = c, point = near, distance = Vector3.Distance(point1, near) };
            }
            return count;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
    }
}
