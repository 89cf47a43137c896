// Stand-in for the Unity engine (not Unity's code): box colliders, bodies, trigger and collision messages, rays and the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        internal Transform root { get { var t = transform; while (t.parent) t = t.parent; return t; } }

        internal Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t; t = t.parent) if (t.rigidbody) return t.rigidbody; return null; }
        }

        // The world box that holds the turned box.
        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            var q = transform.rotation;
            Vector3 c = transform.position + q * center, h = size / 2;
            Vector3 e = Abs(q * new Vector3(h.x, 0, 0)) + Abs(q * new Vector3(0, h.y, 0)) + Abs(q * new Vector3(0, 0, h.z));
            min = c - e;
            max = c + e;
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class Rigidbody : Component
    {
        public bool useGravity;
        public Vector3 velocity;
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
    }

    public class Collision
    {
        public Collider collider;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders() { return Player.Objects.SelectMany(o => o.components.OfType<Collider>()).ToArray(); }

        internal static void Step()
        {
            foreach (var body in Player.Objects.Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null).ToArray())
            {
                if (body.useGravity) body.velocity += Vector3.down * 9.81f * Time.fixedDeltaTime;
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            var all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.root == b.root || !a.attachedRigidbody && !b.attachedRigidbody || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    // Only messages result: bodies go on through each other, and no Stay or
                    // collision Exit message is sent, unlike Unity, which resolves the contact.
                    if (a.isTrigger || b.isTrigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                    else { Send(a, "OnCollisionEnter", new Collision { collider = b }); Send(b, "OnCollisionEnter", new Collision { collider = a }); }
                }
            foreach (var (a, b) in contacts)
                if (!now.Contains((a, b)) && a && b && (a.isTrigger || b.isTrigger)) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Send(Collider to, string message, object arg) { if (to) to.gameObject.SendMessage(message, arg); }

        static bool Overlap(Collider a, Collider b)
        {
            a.Bounds(out var amin, out var amax);
            b.Bounds(out var bmin, out var bmax);
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        // The nearest collider on the ray, triggers included, among the layers in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask = -1)
        {
            // The default mask takes every layer, where Unity's leaves out Ignore Raycast; the
            // test runs against each collider's axis-aligned world box, not the turned box, and a
            // ray starting inside a box hits it at distance 0, which Unity's does not.
            hit = new RaycastHit { distance = distance };
            foreach (var c in Colliders())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                c.Bounds(out var min, out var max);
                float near = 0, far = float.PositiveInfinity;
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
                for (int k = 0; k < 3 && near <= far; k++)
                {
                    if (d[k] == 0) { if (o[k] < lo[k] || o[k] > hi[k]) near = float.PositiveInfinity; continue; }
                    float t1 = (lo[k] - o[k]) / d[k], t2 = (hi[k] - o[k]) / d[k];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near <= hit.distance) hit = new RaycastHit { collider = c, distance = near };
            }
            return hit.collider != null;
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;

        // Screen points from the bottom left corner, as Unity's.
        public Ray ScreenPointToRay(Vector3 p)
        {
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var local = new Vector3((p.x / Screen.width * 2 - 1) * t * Screen.width / Screen.height, (p.y / Screen.height * 2 - 1) * t, 1);
            // The ray starts at the camera itself, not on the near clip plane as in Unity.
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
