// Stand-in for the Unity engine's physics: spheres and a flat ground at y = 0. It draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public class Collider : Component
    {
        public bool isTrigger;
        internal virtual Vector3 WorldCenter => transform.position;
        internal virtual float WorldRadius => 0;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    // Taken as a sphere of radius max(radius, height / 2) at its centre.
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        float fallSpeed;
        public bool isGrounded { get; private set; }
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override float WorldRadius => Math.Max(radius, height / 2);

        /// <summary>
        /// Only the ground plane at y = 0 stops this stub's Move; Unity's CharacterController.Move
        /// also collides with other colliders.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = motion.y <= 0 && p.y <= 1e-4f;
            if (p.y < 0) p.y = 0;
            transform.position = p;
        }

        // Horizontal speed per second, with gravity.
        public void SimpleMove(Vector3 speed)
        {
            fallSpeed -= 9.81f * Time.deltaTime;
            Move(new Vector3(speed.x, fallSpeed, speed.z) * Time.deltaTime);
            if (isGrounded) fallSpeed = 0;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode) =>
            velocity += mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
    }

    public class Collision
    {
        readonly Collider other;
        internal Collision(Collider other) { this.other = other; }
        public GameObject gameObject => other.gameObject;
        public Transform transform => other.transform;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        static readonly Dictionary<Collider, Vector3> lastCenter = new Dictionary<Collider, Vector3>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (var go in World.objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is Collider col && !col.destroyed) list.Add(col);
            return list;
        }

        internal static void Clear()
        {
            lastCenter.Clear();
            touching.Clear();
        }

        // A moving body is tested along the segment it moved since the last step.
        internal static void Step()
        {
            // Bodies move by their velocity alone: no gravity is added in this stub, unlike a
            // Unity Rigidbody, which uses gravity by default.
            foreach (var go in World.objects.ToArray())
            {
                var body = go.GetComponent<Rigidbody>();
                if (body != null && go.activeInHierarchy && body.velocity.sqrMagnitude > 0)
                    go.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            var colliders = ActiveColliders();
            var now = new Dictionary<Collider, Vector3>();
            var moving = new HashSet<Collider>();
            foreach (var c in colliders)
            {
                now[c] = c.WorldCenter;
                if (c.GetComponent<Rigidbody>() != null || c is CharacterController) moving.Add(c);
            }
            var found = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.id > b.id) (a, b) = (b, a);
                    if (!(moving.Contains(a) || moving.Contains(b)) || a.transform.root == b.transform.root) continue;
                    Vector3 from = (lastCenter.TryGetValue(a, out var pa) ? pa : now[a]) - (lastCenter.TryGetValue(b, out var pb) ? pb : now[b]);
                    Vector3 to = now[a] - now[b];
                    if (SegmentDistance(from, to, Vector3.zero) <= a.WorldRadius + b.WorldRadius) found.Add((a, b));
                }
            lastCenter.Clear();
            foreach (var pair in now) lastCenter[pair.Key] = pair.Value;
            var before = touching;
            touching = found;
            foreach (var (a, b) in found)
            {
                if (before.Contains((a, b))) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    World.SendAll(a.gameObject, "OnTriggerEnter", b);
                    World.SendAll(b.gameObject, "OnTriggerEnter", a);
                }
                else
                {
                    World.SendAll(a.gameObject, "OnCollisionEnter", new Collision(b));
                    World.SendAll(b.gameObject, "OnCollisionEnter", new Collision(a));
                }
            }
            // Only pairs with a trigger get an exit message here; Unity also sends OnCollisionExit
            // when two solid colliders part.
            foreach (var (a, b) in before)
            {
                if (found.Contains((a, b)) || !(a.isTrigger || b.isTrigger)) continue;
                if (!a.destroyed && !b.destroyed && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    World.SendAll(a.gameObject, "OnTriggerExit", b);
                    World.SendAll(b.gameObject, "OnTriggerExit", a);
                }
            }
        }

        static float SegmentDistance(Vector3 from, Vector3 to, Vector3 point)
        {
            Vector3 d = to - from;
            float t = d.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp(Vector3.Dot(point - from, d) / d.sqrMagnitude, 0, 1);
            return (from + d * t - point).magnitude;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 toCenter = c.WorldCenter - ray.origin;
                float along = Vector3.Dot(toCenter, ray.direction);
                float miss = (toCenter - ray.direction * along).sqrMagnitude;
                float r = c.WorldRadius;
                if (miss > r * r) continue;
                float half = Mathf.Sqrt(r * r - miss);
                // A sphere that holds the ray origin still counts as a hit here, whereas Unity's
                // raycasts skip colliders the origin starts inside; each hit carries only its
                // collider, with no point or distance.
                if (along + half >= 0 && along - half <= maxDistance) hits.Add(new RaycastHit { collider = c });
            }
            return hits.ToArray();
        }
    }
}
