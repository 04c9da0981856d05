// Stand-in for the Unity engine (Physics module): raycasts against live colliders, the per-frame step (bodies, joints, push-out with friction, trigger/collision messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Body;
        internal Vector3 m_RelativeVelocity;

        public GameObject gameObject => m_Body != null ? m_Body.gameObject : (m_Collider != null ? m_Collider.gameObject : null);
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        private const float ContactOffset = 0.01f;
        private const float Friction = 0.6f; // the default material's dynamic friction
        private static readonly bool[] ignoredLayers = new bool[32 * 32];
        private static Dictionary<(int, int), Pair> pairs = new Dictionary<(int, int), Pair>();

        private struct Pair
        {
            public Collider a;
            public Collider b;
            public bool trigger;
            public int versionA;
            public int versionB;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, null);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return layer1 >= 0 && layer1 < 32 && layer2 >= 0 && layer2 < 32 && ignoredLayers[layer1 * 32 + layer2];
        }

        private static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, List<RaycastHit> all)
        {
            hitInfo = default;
            if (direction.sqrMagnitude < 1e-12f)
            {
                return false;
            }
            Vector3 dir = direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in EngineHost.AllLive<Collider>())
            {
                if (!c.IsLive || ((1 << c.gameObject.layer) & layerMask) == 0 || (c.isTrigger && !queriesHitTriggers))
                {
                    continue;
                }
                if (c.Cast(origin, dir, all != null ? maxDistance : best, out RaycastHit h) && (all != null || !found || h.distance < best))
                {
                    all?.Add(h);
                    if (!found || h.distance < best)
                    {
                        best = h.distance;
                        hitInfo = h;
                    }
                    found = true;
                }
            }
            return found;
        }

        public static void InternalStep(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>(EngineHost.AllLive<Rigidbody>());
            List<Collider> colliders = new List<Collider>();
            foreach (Collider c in EngineHost.AllLive<Collider>())
            {
                if (c.IsLive)
                {
                    colliders.Add(c);
                }
            }
            Dictionary<Collider, Rigidbody> owner = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in colliders)
            {
                owner[c] = c.attachedRigidbody;
            }

            foreach (Rigidbody body in bodies)
            {
                body.ApplyMoves();
                body.touching = false;
            }
            foreach (SpringJoint joint in EngineHost.AllLive<SpringJoint>())
            {
                joint.ApplySpring();
            }
            Dictionary<Rigidbody, Vector3> moved = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody body in bodies)
            {
                if (!body.isKinematic && !body.IsSleeping())
                {
                    moved[body] = body.Integrate(dt);
                }
                else
                {
                    body.impactVelocity = body.isKinematic ? Vector3.zero : body.velocity;
                }
                body.ClearForces();
            }

            // Only colliders without a Rigidbody push a moving body back, so two bodies, kinematic
            // ones included, pass through each other and only exchange messages; Unity's solver
            // also separates them, and kinematic bodies push dynamic ones.
            List<Collider> statics = colliders.FindAll(c => !c.isTrigger && owner[c] == null);
            foreach (KeyValuePair<Rigidbody, Vector3> entry in moved)
            {
                List<Collider> own = colliders.FindAll(c => !c.isTrigger && owner[c] == entry.Key);
                if (entry.Key.detectCollisions && own.Count > 0)
                {
                    PushOut(entry.Key, entry.Value, own, statics);
                }
            }

            SendContacts(colliders, owner);

            foreach (Rigidbody body in bodies)
            {
                if (body != null)
                {
                    body.UpdateSleep(dt);
                }
            }
        }

        private static void PushOut(Rigidbody body, Vector3 delta, List<Collider> own, List<Collider> statics)
        {
            // Out the side it came in by; a body that was already inside goes back against its main motion.
            Vector3 m = new Vector3(MathF.Abs(delta.x), MathF.Abs(delta.y), MathF.Abs(delta.z));
            int main = m.x >= m.y && m.x >= m.z ? 0 : (m.y >= m.z ? 1 : 2);
            float forward = PhysicsGeom.Get(delta, main);
            for (int iteration = 0; iteration < 4; iteration++)
            {
                bool pushed = false;
                foreach (Collider oc in own)
                {
                    // Push-out and contact tests use each collider's world axis-aligned bounding
                    // box, so rotated or round shapes touch as their boxes do; Unity tests the
                    // actual shapes.
                    oc.WorldAabb(out Vector3 bmin, out Vector3 bmax);
                    foreach (Collider sc in statics)
                    {
                        if (GetIgnoreLayerCollision(oc.gameObject.layer, sc.gameObject.layer))
                        {
                            continue;
                        }
                        sc.WorldAabb(out Vector3 smin, out Vector3 smax);
                        if (!PhysicsGeom.Overlap(bmin, bmax, smin, smax, 0f))
                        {
                            continue;
                        }
                        int axis = -1;
                        float amount = float.PositiveInfinity;
                        float sign = 0f;
                        for (int pass = 0; pass < 2 && axis < 0; pass++)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                float down = PhysicsGeom.Get(bmax, i) - PhysicsGeom.Get(smin, i);
                                float up = PhysicsGeom.Get(smax, i) - PhysicsGeom.Get(bmin, i);
                                float prevMin = PhysicsGeom.Get(bmin, i) - PhysicsGeom.Get(delta, i);
                                float prevMax = PhysicsGeom.Get(bmax, i) - PhysicsGeom.Get(delta, i);
                                bool back = pass == 1 && i == main;
                                bool fromBelow = (back && forward >= 0f) || prevMax <= PhysicsGeom.Get(smin, i) + 1e-4f;
                                bool fromAbove = (back && forward <= 0f) || prevMin >= PhysicsGeom.Get(smax, i) - 1e-4f;
                                if (fromBelow && down < amount)
                                {
                                    amount = down;
                                    axis = i;
                                    sign = -1f;
                                }
                                if (fromAbove && up < amount)
                                {
                                    amount = up;
                                    axis = i;
                                    sign = 1f;
                                }
                            }
                        }
                        Vector3 shift = PhysicsGeom.With(Vector3.zero, axis, sign * amount);
                        body.transform.position += shift;
                        bmin += shift;
                        bmax += shift;
                        delta += shift;
                        // The motion into the contact stops (no bounce); friction takes Friction times that speed off the slide.
                        Vector3 v = body.velocity;
                        float into = -PhysicsGeom.Get(v, axis) * sign;
                        if (into > 0f)
                        {
                            Vector3 slide = PhysicsGeom.With(v, axis, 0f);
                            float speed = slide.magnitude;
                            body.SetVelocityQuiet(speed > 0f ? slide * (MathF.Max(0f, speed - Friction * into) / speed) : slide);
                        }
                        pushed = true;
                    }
                }
                if (!pushed)
                {
                    break;
                }
            }
        }

        private static void SendContacts(List<Collider> colliders, Dictionary<Collider, Rigidbody> owner)
        {
            int n = colliders.Count;
            Vector3[] mins = new Vector3[n];
            Vector3[] maxs = new Vector3[n];
            for (int i = 0; i < n; i++)
            {
                colliders[i].WorldAabb(out mins[i], out maxs[i]);
            }
            List<(int, int)> order = new List<(int, int)>();
            Dictionary<(int, int), Pair> current = new Dictionary<(int, int), Pair>();
            for (int i = 0; i < n; i++)
            {
                Collider a = colliders[i];
                Rigidbody ra = owner[a];
                for (int j = i + 1; j < n; j++)
                {
                    Collider b = colliders[j];
                    Rigidbody rb = owner[b];
                    if ((ra == null && rb == null) || ra == rb)
                    {
                        continue;
                    }
                    if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions))
                    {
                        continue;
                    }
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
                    {
                        continue;
                    }
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic)))
                    {
                        continue;
                    }
                    if (!PhysicsGeom.Overlap(mins[i], maxs[i], mins[j], maxs[j], trigger ? 0f : ContactOffset))
                    {
                        continue;
                    }
                    int ia = a.GetInstanceID();
                    int ib = b.GetInstanceID();
                    (int, int) key = ia < ib ? (ia, ib) : (ib, ia);
                    current[key] = new Pair { a = a, b = b, trigger = trigger, versionA = a.shapeVersion, versionB = b.shapeVersion };
                    order.Add(key);
                    if (!trigger)
                    {
                        if (ra != null)
                        {
                            ra.touching = true;
                        }
                        if (rb != null)
                        {
                            rb.touching = true;
                        }
                    }
                }
            }

            Dictionary<(int, int), Pair> previous = pairs;
            pairs = current;
            foreach ((int, int) key in order)
            {
                Pair p = current[key];
                bool stay = previous.TryGetValue(key, out Pair old) && ReferenceEquals(old.a, p.a) && ReferenceEquals(old.b, p.b) && old.trigger == p.trigger && old.versionA == p.versionA && old.versionB == p.versionB;
                Send(p, stay ? "Stay" : "Enter", owner);
            }
            foreach (KeyValuePair<(int, int), Pair> entry in previous)
            {
                Pair p = entry.Value;
                if (current.ContainsKey(entry.Key) || p.a == null || p.b == null || !p.a.IsLive || !p.b.IsLive)
                {
                    continue;
                }
                if (p.a.shapeVersion == p.versionA && p.b.shapeVersion == p.versionB)
                {
                    Send(p, "Exit", owner);
                }
            }
        }

        private static void Send(Pair p, string phase, Dictionary<Collider, Rigidbody> owner)
        {
            Rigidbody ra = owner.TryGetValue(p.a, out Rigidbody x) ? x : p.a.attachedRigidbody;
            Rigidbody rb = owner.TryGetValue(p.b, out Rigidbody y) ? y : p.b.attachedRigidbody;
            if (p.trigger)
            {
                SendTo(p.a, ra, "OnTrigger" + phase, p.b);
                SendTo(p.b, rb, "OnTrigger" + phase, p.a);
            }
            else
            {
                Vector3 va = ra != null ? ra.impactVelocity : Vector3.zero;
                Vector3 vb = rb != null ? rb.impactVelocity : Vector3.zero;
                SendTo(p.a, ra, "OnCollision" + phase, new Collision { m_Collider = p.b, m_Body = rb, m_RelativeVelocity = va - vb });
                SendTo(p.b, rb, "OnCollision" + phase, new Collision { m_Collider = p.a, m_Body = ra, m_RelativeVelocity = vb - va });
            }
        }

        private static void SendTo(Collider self, Rigidbody body, string message, object arg)
        {
            if (self == null || arg == null)
            {
                return;
            }
            if (arg is Collider other && other == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            EngineHost.SendMessage(go, message, arg);
            if (body != null && body.gameObject != go)
            {
                EngineHost.SendMessage(body.gameObject, message, arg);
            }
        }
    }

    internal static class PhysicsGeom
    {
        public static float Get(Vector3 v, int i) => i == 0 ? v.x : (i == 1 ? v.y : v.z);

        public static Vector3 With(Vector3 v, int i, float value)
        {
            if (i == 0)
            {
                v.x = value;
            }
            else if (i == 1)
            {
                v.y = value;
            }
            else
            {
                v.z = value;
            }
            return v;
        }

        public static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, float margin)
        {
            return amin.x < bmax.x + margin && bmin.x < amax.x + margin
                && amin.y < bmax.y + margin && bmin.y < amax.y + margin
                && amin.z < bmax.z + margin && bmin.z < amax.z + margin;
        }

        public static Vector3 ClosestOnSegment(Vector3 p0, Vector3 p1, Vector3 point)
        {
            Vector3 seg = p1 - p0;
            float len2 = seg.sqrMagnitude;
            if (len2 < 1e-12f)
            {
                return p0;
            }
            float t = Math.Clamp(Vector3.Dot(point - p0, seg) / len2, 0f, 1f);
            return p0 + seg * t;
        }

        public static bool CastSphere(Collider owner, Vector3 center, float r, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 oc = origin - center;
            float b = Vector3.Dot(oc, dir);
            float c = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - c;
            if (c < 0f || disc < 0f)
            {
                return false;
            }
            float t = -b - MathF.Sqrt(disc);
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            hit.m_Point = origin + dir * t;
            hit.m_Normal = r > 0f ? (hit.m_Point - center) / r : -dir;
            hit.m_Distance = t;
            hit.m_Collider = owner;
            hit.m_FaceID = -1;
            return true;
        }
    }
}
