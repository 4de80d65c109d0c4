// Plain stand-in for the Unity engine, written for this project: physics with axis-aligned
// boxes (no rotation of bodies), rays, triggers, collisions and a locked joint.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The Force mode gives no acceleration here until step runs: push collects force / mass, and
    /// the next step adds push * dt to the velocity.
    /// </summary>
    public enum ForceMode { Force, VelocityChange }
    public enum ConfigurableJointMotion { Locked, Free }

    public class Rigidbody : Component
    {
        internal Vector3 push;
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic, useGravity = true;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force) push += force / mass;
            else velocity += force;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        /// <summary>
        /// Any collider that doesn't override this gives an empty box at its position, while Unity
        /// sizes a collider's bounds from its shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.rigidbody) return t.rigidbody;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                // These bounds ignore the transform's rotation and are always axis-aligned, while
                // Unity's bounds enclose the rotated box.
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Vector3 relativeVelocity;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct SoftJointLimit { public float limit; }

    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, axis, connectedAnchor, secondaryAxis;
        public bool autoConfigureConnectedAnchor = true;
        public float breakForce = Mathf.Infinity;
        public SoftJointLimit linearLimit, lowAngularXLimit, highAngularXLimit, angularYLimit, angularZLimit;
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free, yMotion = ConfigurableJointMotion.Free, zMotion = ConfigurableJointMotion.Free;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), inside = new HashSet<(Collider, Collider)>();

        internal static void forget() { touching.Clear(); inside.Clear(); }

        static List<T> live<T>() where T : Component =>
            Host.scene.Where(g => g && g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).Where(c => c).ToList();

        static (Collider, Collider) pair(Collider a, Collider b) => a.id < b.id ? (a, b) : (b, a);

        internal static void step(float dt)
        {
            var colliders = live<Collider>();
            var solid = colliders.Where(c => !c.isTrigger).ToList();
            var now = new HashSet<(Collider, Collider)>();
            var hits = new List<(Collider, Collider, Vector3)>();
            foreach (Rigidbody body in live<Rigidbody>().Where(b => !b.isKinematic))
            {
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity += body.push * dt;
                body.push = Vector3.zero;
                body.transform.position += body.velocity * dt;
                foreach (Collider c in body.gameObject.comps.OfType<Collider>().Where(c => c && !c.isTrigger).ToList())
                    foreach (Collider o in solid)
                    {
                        if (o.attachedRigidbody == body) continue;
                        Bounds a = c.bounds, b = o.bounds;
                        if (!a.Intersects(b)) continue;
                        Rigidbody other = o.attachedRigidbody;
                        Vector3 relative = body.velocity - (other ? other.velocity : Vector3.zero);
                        int axis = 0;
                        float least = float.MaxValue;
                        for (int i = 0; i < 3; i++)
                        {
                            float overlap = Mathf.Min(get(a.max, i), get(b.max, i)) - Mathf.Max(get(a.min, i), get(b.min, i));
                            if (overlap < least) { least = overlap; axis = i; }
                        }
                        float side = get(a.center, axis) >= get(b.center, axis) ? 1f : -1f;
                        body.transform.position += set(Vector3.zero, axis, side * least);
                        if (get(body.velocity, axis) * side < 0f) body.velocity = set(body.velocity, axis, 0f);
                        if (now.Add(pair(c, o)) && !touching.Contains(pair(c, o))) hits.Add((c, o, relative));
                    }
            }
            // This stub does not use breakForce, the limits or the axes. A joint with all three
            // axes locked snaps the connected body to the anchor and stops it, where Unity solves
            // a constraint.
            foreach (ConfigurableJoint j in live<ConfigurableJoint>())
                if (j.connectedBody && j.xMotion == ConfigurableJointMotion.Locked && j.yMotion == ConfigurableJointMotion.Locked && j.zMotion == ConfigurableJointMotion.Locked)
                {
                    j.connectedBody.transform.position = j.transform.TransformPoint(j.anchor);
                    j.connectedBody.velocity = Vector3.zero;
                }
            touching = now;
            // Only OnCollisionEnter is sent here. Unity also sends OnCollisionStay and
            // OnCollisionExit.
            foreach (var (c, o, relative) in hits)
            {
                Host.send(c.gameObject, "OnCollisionEnter", new Collision { gameObject = o.gameObject, collider = o, relativeVelocity = relative });
                Host.send(o.gameObject, "OnCollisionEnter", new Collision { gameObject = c.gameObject, collider = c, relativeVelocity = relative * -1f });
            }
            var overlaps = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int k = i + 1; k < colliders.Count; k++)
                {
                    Collider a = colliders[i], b = colliders[k];
                    if ((a.isTrigger || b.isTrigger) && (a.attachedRigidbody || b.attachedRigidbody)
                        && a.attachedRigidbody != b.attachedRigidbody && a.bounds.Intersects(b.bounds))
                        overlaps.Add(pair(a, b));
                }
            var before = inside;
            inside = overlaps;
            // Pairs that stop overlapping just drop out of inside, so no OnTriggerExit is sent,
            // unlike Unity.
            foreach (var (a, b) in overlaps)
            {
                string message = before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Host.send(a.gameObject, message, b);
                Host.send(b.gameObject, message, a);
            }
        }

        static float get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        static Vector3 set(Vector3 v, int i, float x)
        {
            if (i == 0) v.x = x; else if (i == 1) v.y = x; else v.z = x;
            return v;
        }

        /// Nearest box on the ray (widened by radius), skipping triggers and a box holding the origin.
        static bool cast(Vector3 origin, Vector3 direction, float radius, float distance, int mask, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            Vector3 dir = direction.normalized;
            foreach (Collider c in live<Collider>())
            {
                // Triggers are always skipped here, while Unity's default query setting lets rays
                // hit them.
                if (c.isTrigger || (mask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                b.size += Vector3.one * (radius * 2f);
                if (b.Contains(origin)) continue;
                float near = 0f, far = distance;
                int axis = -1;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = get(origin, i), d = get(dir, i);
                    if (Mathf.Abs(d) < 1e-8f)
                    {
                        if (o < get(b.min, i) || o > get(b.max, i)) near = far + 1f;
                        continue;
                    }
                    float t1 = (get(b.min, i) - o) / d, t2 = (get(b.max, i) - o) / d;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near) { near = t1; axis = i; }
                    far = Mathf.Min(far, t2);
                }
                if (near > far || axis < 0 || near >= hit.distance) continue;
                hit = new RaycastHit { distance = near, point = origin + dir * near, collider = c, normal = set(Vector3.zero, axis, get(dir, axis) > 0f ? -1f : 1f) };
            }
            return hit.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            cast(origin, direction, 0f, distance, layerMask, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            cast(origin, direction, 0f, distance, layerMask, out _);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
            cast(start, end - start, 0f, (end - start).magnitude, layerMask, out hitInfo);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            cast(origin, direction, radius, distance, layerMask, out hitInfo);
    }
}
