// Stand-in for the Unity engine: box colliders, raycasts, rigidbodies moved by their velocity,
// trigger and collision messages, and a straight-line NavMesh. No gravity; bodies pass through each other.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual bool Raycast(Ray ray, float maxDistance, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Unity overlaps boxes by their exact oriented shapes, but this stub's contact test uses
        /// these world-axis bounds of the eight corners, so rotated boxes touch sooner.
        /// </summary>
        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 p = transform.TransformPoint(corner);
                for (int k = 0; k < 3; k++) { min[k] = Math.Min(min[k], p[k]); max[k] = Math.Max(max[k], p[k]); }
            }
        }

        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float tmin = float.MinValue, tmax = float.MaxValue;
            int axis = 0;
            for (int k = 0; k < 3; k++)
            {
                float lo = center[k] - size[k] / 2, hi = center[k] + size[k] / 2;
                if (Math.Abs(d[k]) < 1e-8f)
                {
                    if (o[k] < lo || o[k] > hi) return false;
                    continue;
                }
                float t1 = (lo - o[k]) / d[k], t2 = (hi - o[k]) / d[k];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = k; }
                tmax = Math.Min(tmax, t2);
            }
            if (tmin > tmax || tmin < 0 || tmin > maxDistance) return false;
            Vector3 local = o + d * tmin;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1 : 1;
            int a = axis == 0 ? 2 : 0, b = axis == 1 ? 2 : 1;
            hit.collider = this;
            hit.distance = tmin;
            hit.point = ray.origin + ray.direction * tmin;
            hit.normal = transform.rotation * n;
            // Unity returns Vector2.zero for textureCoord unless the collider is a MeshCollider;
            // this stub gives a box hit a 0-to-1 coordinate across the struck face.
            hit.textureCoord = new Vector2((local[a] - center[a]) / size[a] + 0.5f, (local[b] - center[b]) / size[b] + 0.5f);
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Vector2 textureCoord;
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
    }

    public class Collision
    {
        public Vector3 impulse;
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Reset() { contacts.Clear(); }

        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Host.Objects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider col && col.enabled) list.Add(col);
            return list;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, maxDistance, out RaycastHit hit)) hits.Add(hit);
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (RaycastHit hit in RaycastAll(ray.origin, ray.direction, maxDistance, layerMask))
            {
                if (!any || hit.distance < hitInfo.distance) hitInfo = hit;
                any = true;
            }
            return any;
        }

        static bool Overlap(Collider a, Collider b)
        {
            a.Bounds(out Vector3 amin, out Vector3 amax);
            b.Bounds(out Vector3 bmin, out Vector3 bmax);
            for (int k = 0; k < 3; k++)
                if (amax[k] <= bmin[k] || bmax[k] <= amin[k]) return false;
            return true;
        }

        /// <summary>Moves each body by its velocity, then sends the enter messages of new overlaps.</summary>
        internal static void Step()
        {
            // Only enter messages are sent: unlike Unity, the stub sends no Stay or Exit messages,
            // and it never changes a body's velocity.
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in Host.Objects())
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb != null && go.activeInHierarchy) bodies.Add(rb);
            }
            foreach (Rigidbody rb in bodies) rb.transform.position += rb.velocity * Time.fixedDeltaTime;

            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider, Rigidbody)> entered = new List<(Collider, Collider, Rigidbody)>();
            foreach (Rigidbody rb in bodies)
                foreach (Collider c in colliders)
                {
                    if (c.attachedRigidbody != rb) continue;
                    foreach (Collider o in colliders)
                    {
                        if (o.attachedRigidbody == rb || now.Contains((c, o)) || !Overlap(c, o)) continue;
                        now.Add((c, o)); now.Add((o, c));
                        if (!contacts.Contains((c, o))) entered.Add((c, o, rb));
                    }
                }
            contacts = now;

            foreach ((Collider c, Collider o, Rigidbody rb) in entered)
            {
                Rigidbody other = o.attachedRigidbody;
                if (c.isTrigger || o.isTrigger)
                {
                    Host.Send(o.gameObject, "OnTriggerEnter", c);
                    Host.Send(c.gameObject, "OnTriggerEnter", o);
                    if (rb.gameObject != c.gameObject) Host.Send(rb.gameObject, "OnTriggerEnter", o);
                    continue;
                }
                // Unity reports the impulse its solver applied; here it is the relative velocity
                // times the moving body's mass.
                Vector3 impulse = (rb.velocity - (other != null ? other.velocity : Vector3.zero)) * rb.mass;
                Host.Send(o.gameObject, "OnCollisionEnter", new Collision { impulse = impulse, collider = c });
                Host.Send(rb.gameObject, "OnCollisionEnter", new Collision { impulse = impulse, collider = o });
            }
        }
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public void ClearCorners() { corners = new Vector3[0]; }
    }

    public static class NavMesh
    {
        /// <summary>The whole ground is walkable: the path is the straight line [from, to].</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Ignores areaMask and obstacles and always returns true, where Unity routes around
            // obstacles and returns false when no path exists.
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }
}
