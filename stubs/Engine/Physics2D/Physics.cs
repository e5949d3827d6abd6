// Plain stand-in of Collider, MeshCollider, RaycastHit and Physics.Raycast (Physics): rays against mesh triangles in world space.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

        // Closest front-face hit (Möller–Trumbore); like Unity, mesh triangles are not hit from behind.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Vector3 o = ray.origin, d = ray.direction.normalized;
            float best = maxDistance;
            bool hit = false;
            // Only MeshColliders are tested and layers are ignored, whereas Unity's
            // Physics.Raycast hits every collider type and by default skips the Ignore Raycast
            // layer.
            foreach (var mc in Object.FindObjectsOfType<MeshCollider>())
            {
                if (!mc.enabled || mc.sharedMesh == null) continue;
                var v = mc.sharedMesh.vertices;
                var t = mc.sharedMesh.triangles;
                var w = new Vector3[v.Length];
                for (int i = 0; i < v.Length; i++) w[i] = mc.transform.TransformPoint(v[i]);
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = w[t[i]], e1 = w[t[i + 1]] - a, e2 = w[t[i + 2]] - a;
                    Vector3 p = Vector3.Cross(d, e2);
                    float det = Vector3.Dot(e1, p);
                    if (det < 1e-9f) continue;
                    Vector3 s = o - a;
                    float u = Vector3.Dot(s, p) / det;
                    if (u < 0 || u > 1) continue;
                    Vector3 q = Vector3.Cross(s, e1);
                    float vv = Vector3.Dot(d, q) / det;
                    if (vv < 0 || u + vv > 1) continue;
                    float dist = Vector3.Dot(e2, q) / det;
                    if (dist < 0 || dist > best) continue;
                    best = dist;
                    hit = true;
                    // The hit carries only point, whereas Unity also fills distance, normal and
                    // collider.
                    hitInfo = new RaycastHit { point = o + d * dist };
                }
            }
            return hit;
        }
    }
}
