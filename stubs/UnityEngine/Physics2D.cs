// Stand-in for the Unity engine (Physics2D module): 2D colliders, Rigidbody2D integration and 2D trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public class Collider2D : Behaviour
    {
        private bool m_IsTrigger;
        internal int shapeVersion;

        public Vector2 offset = Vector2.zero;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set
            {
                if (m_IsTrigger != value)
                {
                    m_IsTrigger = value;
                    shapeVersion++;
                }
            }
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal bool IsLive => this != null && enabled && gameObject.activeInHierarchy;

        internal virtual void WorldAabb(out Vector2 min, out Vector2 max)
        {
            min = max = transform.TransformPoint(offset);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void WorldAabb(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
            max = -min;
            for (int i = 0; i < 4; i++)
            {
                Vector3 local = new Vector3(offset.x + size.x * ((i & 1) == 0 ? -0.5f : 0.5f), offset.y + size.y * ((i & 2) == 0 ? -0.5f : 0.5f), 0f);
                Vector2 w = transform.TransformPoint(local);
                min = Vector2.Min(min, w);
                max = Vector2.Max(max, w);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override void WorldAabb(out Vector2 min, out Vector2 max)
        {
            Vector2 c = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            float r = radius * MathF.Max(MathF.Abs(s.x), MathF.Abs(s.y));
            min = c - Vector2.one * r;
            max = c + Vector2.one * r;
        }
    }

    /// <summary>
    /// Holds only internal fields, so scripts can read none of collider, otherCollider, rigidbody
    /// or relativeVelocity from it, unlike Unity's Collision2D, which exposes them as public
    /// properties along with contact points.
    /// </summary>
    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Collider2D m_OtherCollider;
        internal Rigidbody2D m_Rigidbody;
        internal Rigidbody2D m_OtherRigidbody;
        internal Vector2 m_RelativeVelocity;
    }

    public class Rigidbody2D : Component
    {
        private bool m_HasMovePosition;
        private Vector2 m_MovePosition;
        private bool m_HasMoveRotation;
        private float m_MoveRotation;

        public Vector2 velocity;
        public float angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void MovePosition(Vector2 position)
        {
            m_HasMovePosition = true;
            m_MovePosition = position;
        }

        public void MoveRotation(float angle)
        {
            m_HasMoveRotation = true;
            m_MoveRotation = angle;
        }

        private void SetRotation(float angle)
        {
            Vector3 e = transform.eulerAngles;
            transform.eulerAngles = new Vector3(e.x, e.y, angle);
        }

        internal void Step(float dt)
        {
            if (m_HasMovePosition)
            {
                position = m_MovePosition;
                m_HasMovePosition = false;
            }
            if (m_HasMoveRotation)
            {
                SetRotation(m_MoveRotation);
                m_HasMoveRotation = false;
            }
            if (bodyType == RigidbodyType2D.Static)
            {
                return;
            }
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += Physics2D.gravity * gravityScale * dt;
                velocity *= 1f / (1f + drag * dt);
                angularVelocity *= 1f / (1f + angularDrag * dt);
            }
            if (velocity.sqrMagnitude > 0f)
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
            }
            if (angularVelocity != 0f)
            {
                SetRotation(transform.eulerAngles.z + angularVelocity * dt);
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        private static Dictionary<(int, int), Pair> pairs = new Dictionary<(int, int), Pair>();

        private struct Pair
        {
            public Collider2D a;
            public Collider2D b;
            public Rigidbody2D ra;
            public Rigidbody2D rb;
            public bool trigger;
            public int versionA;
            public int versionB;
        }

        public static void InternalStep(float dt)
        {
            foreach (Rigidbody2D body in new List<Rigidbody2D>(EngineHost.AllLive<Rigidbody2D>()))
            {
                body.Step(dt);
            }
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (Collider2D c in EngineHost.AllLive<Collider2D>())
            {
                if (c.IsLive)
                {
                    colliders.Add(c);
                }
            }
            int n = colliders.Count;
            Vector2[] mins = new Vector2[n];
            Vector2[] maxs = new Vector2[n];
            Rigidbody2D[] owners = new Rigidbody2D[n];
            for (int i = 0; i < n; i++)
            {
                colliders[i].WorldAabb(out mins[i], out maxs[i]);
                owners[i] = colliders[i].attachedRigidbody;
            }
            List<(int, int)> order = new List<(int, int)>();
            Dictionary<(int, int), Pair> current = new Dictionary<(int, int), Pair>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody2D ra = owners[i];
                    Rigidbody2D rb = owners[j];
                    if ((ra == null && rb == null) || ra == rb)
                    {
                        continue;
                    }
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    bool dynamic = (ra != null && ra.bodyType == RigidbodyType2D.Dynamic) || (rb != null && rb.bodyType == RigidbodyType2D.Dynamic);
                    if (!trigger && !dynamic)
                    {
                        continue;
                    }
                    // Overlap is judged on world bounding boxes only, so a rotated box or a circle
                    // can report contact where its shape does not touch, unlike Unity, which tests
                    // the real collider shapes.
                    if (!(mins[i].x < maxs[j].x && mins[j].x < maxs[i].x && mins[i].y < maxs[j].y && mins[j].y < maxs[i].y))
                    {
                        continue;
                    }
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    int ia = a.GetInstanceID();
                    int ib = b.GetInstanceID();
                    (int, int) key = ia < ib ? (ia, ib) : (ib, ia);
                    current[key] = new Pair { a = a, b = b, ra = ra, rb = rb, trigger = trigger, versionA = a.shapeVersion, versionB = b.shapeVersion };
                    order.Add(key);
                }
            }
            Dictionary<(int, int), Pair> previous = pairs;
            pairs = current;
            foreach ((int, int) key in order)
            {
                Pair p = current[key];
                bool stay = previous.TryGetValue(key, out Pair old) && ReferenceEquals(old.a, p.a) && ReferenceEquals(old.b, p.b) && old.trigger == p.trigger && old.versionA == p.versionA && old.versionB == p.versionB;
                Send(p, stay ? "Stay" : "Enter");
            }
            foreach (KeyValuePair<(int, int), Pair> entry in previous)
            {
                Pair p = entry.Value;
                if (!current.ContainsKey(entry.Key) && p.a != null && p.b != null && p.a.IsLive && p.b.IsLive
                    && p.a.shapeVersion == p.versionA && p.b.shapeVersion == p.versionB)
                {
                    Send(p, "Exit");
                }
            }
        }

        private static void Send(Pair p, string phase)
        {
            if (p.trigger)
            {
                SendTo(p.a, p.ra, "OnTrigger" + phase + "2D", p.b);
                SendTo(p.b, p.rb, "OnTrigger" + phase + "2D", p.a);
                return;
            }
            // Messages are all that touching bodies get here: nothing pushes them apart or changes
            // their velocity, unlike Unity, whose solver keeps non-trigger dynamic bodies from
            // passing through each other.
            Vector2 va = p.ra != null ? p.ra.velocity : Vector2.zero;
            Vector2 vb = p.rb != null ? p.rb.velocity : Vector2.zero;
            SendTo(p.a, p.ra, "OnCollision" + phase + "2D", new Collision2D { m_Collider = p.b, m_OtherCollider = p.a, m_Rigidbody = p.rb, m_OtherRigidbody = p.ra, m_RelativeVelocity = vb - va });
            SendTo(p.b, p.rb, "OnCollision" + phase + "2D", new Collision2D { m_Collider = p.a, m_OtherCollider = p.b, m_Rigidbody = p.ra, m_OtherRigidbody = p.rb, m_RelativeVelocity = va - vb });
        }

        private static void SendTo(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            if (self == null || (arg is Collider2D other && other == null))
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
}
