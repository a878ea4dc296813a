// Stand-in for Unity (UnityEngine): not the engine; scene queries computed against the world bounds of the enabled colliders on active GameObjects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers = true;

        // Colliders a query may hit: enabled, on an active GameObject in a loaded scene (what FindObjectsOfType<Collider>
        // gives), in the layer mask. Destroyed colliders are dropped from the list on the way.
        static List<KeyValuePair<Collider, Bounds>> Candidates(int layerMask, bool withTriggers = false)
        {
            var list = new List<KeyValuePair<Collider, Bounds>>();
            var all = Collider.all;
            int live = 0;
            for (int i = 0; i < all.Count; i++)
            {
                Collider c = all[i];
                if (c == null) continue;
                all[live++] = c;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || (!queriesHitTriggers && !withTriggers && c.isTrigger) || !c.gameObject.activeInHierarchy) continue;
                Vector3 lc, ls;
                if (!c.LocalBox(out lc, out ls)) continue;
                list.Add(new KeyValuePair<Collider, Bounds>(c, Collider.TransformBox(c.transform.localToWorldMatrix, lc, ls)));
            }
            all.RemoveRange(live, all.Count - live);
            return list;
        }

        // The trigger contacts of the last fixed step, a pair each.
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The trigger messages of a fixed step, as the engine's physics sends them after FixedUpdate: two overlapping
        /// colliders, one of them a trigger and one of them on a Rigidbody (not the same one), get OnTriggerEnter on the step
        /// they begin to overlap, OnTriggerStay while they do and OnTriggerExit when they part; each side hears of the
        /// other. A side that is disabled, deactivated or destroyed leaves with no message, as in Unity.
        /// </summary>
        internal static void SimulateTriggers()
        {
            var live = Candidates(AllLayers, true);
            var order = new Dictionary<Collider, int>();
            for (int i = 0; i < live.Count; i++) order[live[i].Key] = i;
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider a = live[i].Key;
                Rigidbody body = a.attachedRigidbody;
                if (body == null) continue;
                foreach (var kv in live)
                {
                    Collider b = kv.Key;
                    if (b == a || !(a.isTrigger || b.isTrigger) || !live[i].Value.Intersects(kv.Value)) continue;
                    Rigidbody other = b.attachedRigidbody;
                    if (other == body || (other != null && order[b] < i)) continue;   // one body; a pair of bodies once
                    now.Add((a, b));
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var pair in before)
                if (!now.Contains(pair) && order.ContainsKey(pair.Item1) && order.ContainsKey(pair.Item2)) Tell(pair, "OnTriggerExit");
            foreach (var pair in now) Tell(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        // The message to the scripts of each side's GameObject (and of its Rigidbody's, where that is another), with the other side.
        static void Tell((Collider, Collider) pair, string message)
        {
            Send(pair.Item1, pair.Item2, message);
            Send(pair.Item2, pair.Item1, message);
        }

        static void Send(Collider to, Collider other, string message)
        {
            if (to == null || other == null) return;
            var body = to.attachedRigidbody;
            foreach (var go in body != null && body.gameObject != to.gameObject ? new[] { to.gameObject, body.gameObject } : new[] { to.gameObject })
                foreach (var c in go.GetComponents<MonoBehaviour>())
                    if (c != null && c.live && Messages.FindMethod(c.GetType(), message, 1) is System.Reflection.MethodInfo m)
                        Messages.Invoke(c, m, new object[] { other });
        }

        internal static void ResetState() => contacts.Clear();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, 0f, maxDistance, layerMask);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, radius, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var found = new List<KeyValuePair<Collider, float>>();
            foreach (var kv in Candidates(layerMask))
                if (kv.Value.SqrDistance(position) <= radius * radius) found.Add(new KeyValuePair<Collider, float>(kv.Key, (kv.Value.center - position).sqrMagnitude));
            return Sorted(found);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity, DefaultRaycastLayers);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
        {
            Bounds box = Collider.TransformBox(Matrix4x4.Rotate(orientation), Vector3.zero, halfExtents * 2f);
            box.center = center;
            var found = new List<KeyValuePair<Collider, float>>();
            foreach (var kv in Candidates(layerMask))
                if (kv.Value.Intersects(box)) found.Add(new KeyValuePair<Collider, float>(kv.Key, (kv.Value.center - center).sqrMagnitude));
            return Sorted(found);
        }

        static Collider[] Sorted(List<KeyValuePair<Collider, float>> found)
        {
            var keys = new float[found.Count]; var res = new Collider[found.Count];
            for (int i = 0; i < res.Length; i++) { keys[i] = found[i].Value; res[i] = found[i].Key; }
            Array.Sort(keys, res);
            return res;
        }

        // Ray (radius 0) or sphere sweep against each collider's box, nearest first. A ray that starts inside a
        // collider does not hit it; a sphere that starts overlapping one hits it at distance 0 with point zero.
        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits.ToArray();
            Vector3 dir = direction.normalized;
            foreach (var kv in Candidates(layerMask))
            {
                Bounds b = kv.Value;
                if (radius > 0f)
                {
                    if (b.SqrDistance(origin) <= radius * radius) { hits.Add(new RaycastHit { collider = kv.Key, distance = 0f, point = Vector3.zero, normal = -dir }); continue; }
                    b.Expand(radius * 2f);
                }
                else if (Inside(b, origin)) continue;
                float dist; int axis;
                if (!Slab(b, origin, dir, out dist, out axis) || dist > maxDistance) continue;
                Vector3 n = Vector3.zero; n[axis] = dir[axis] > 0f ? -1f : 1f;
                Vector3 p = origin + dir * dist;
                if (radius > 0f) p -= n * radius;
                hits.Add(new RaycastHit { collider = kv.Key, distance = dist, point = p, normal = n });
            }
            hits.Sort((a, c) => a.distance.CompareTo(c.distance));
            return hits.ToArray();
        }

        static bool Inside(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max;
            return p.x > lo.x && p.x < hi.x && p.y > lo.y && p.y < hi.y && p.z > lo.z && p.z < hi.z;
        }

        static bool Slab(Bounds b, Vector3 o, Vector3 d, out float tmin, out int axis)
        {
            tmin = 0f; axis = 0;
            float tmax = float.PositiveInfinity;
            Vector3 lo = b.min, hi = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            return true;
        }
    }
}
