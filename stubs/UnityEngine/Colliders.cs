// Stand-in for the Unity engine (Physics module): 3D colliders (box, sphere, capsule, mesh as its bounds box), PhysicMaterial, RaycastHit.
using System;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;

        public PhysicMaterial()
        {
            name = "PhysicMaterial";
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Vector2 m_UV;
        internal int m_FaceID;
        internal Collider m_Collider;

        /// <summary>
        /// The hit normal is stored in m_Normal, but this stub offers no normal property to read
        /// it, unlike Unity's RaycastHit.normal.
        /// </summary>
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Vector2 textureCoord => m_UV;
        public int triangleIndex => m_FaceID;
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null)
                {
                    return body.transform;
                }
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;
        private bool m_IsTrigger;
        private PhysicMaterial m_Material;
        private bool m_MaterialIsInstance;
        internal int shapeVersion;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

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

        public PhysicMaterial material
        {
            get
            {
                if (!m_MaterialIsInstance || m_Material == null)
                {
                    PhysicMaterial copy = new PhysicMaterial((m_Material != null ? m_Material.name : "Default") + " (Instance)");
                    if (m_Material != null)
                    {
                        copy.dynamicFriction = m_Material.dynamicFriction;
                        copy.staticFriction = m_Material.staticFriction;
                        copy.bounciness = m_Material.bounciness;
                    }
                    m_Material = copy;
                    m_MaterialIsInstance = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_MaterialIsInstance = value != null; }
        }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Bounds bounds
        {
            get
            {
                WorldAabb(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal bool IsLive => this != null && m_Enabled && gameObject.activeInHierarchy;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!IsLive)
            {
                return false;
            }
            return Cast(ray.origin, ray.direction.normalized, maxDistance, out hitInfo);
        }

        internal virtual bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            return false;
        }

        internal virtual void WorldAabb(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }

        internal bool CastLocalBox(Vector3 center, Vector3 size, Vector3 origin, Vector3 dir, float maxDistance, bool withUV, out RaycastHit hit)
        {
            hit = default;
            Transform t = transform;
            Vector3 lo = t.InverseTransformPoint(origin);
            Vector3 ld = t.InverseTransformPoint(origin + dir) - lo;
            Vector3 bmin = center - size * 0.5f;
            Vector3 bmax = center + size * 0.5f;
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int axis = -1;
            float axisSign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = PhysicsGeom.Get(lo, i);
                float d = PhysicsGeom.Get(ld, i);
                float mn = PhysicsGeom.Get(bmin, i);
                float mx = PhysicsGeom.Get(bmax, i);
                if (MathF.Abs(d) < 1e-9f)
                {
                    if (o < mn || o > mx)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (mn - o) / d;
                float t2 = (mx - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    axis = i;
                    axisSign = sign;
                }
                tExit = MathF.Min(tExit, t2);
            }
            if (axis < 0 || tEnter > tExit || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            Vector3 localNormal = PhysicsGeom.With(Vector3.zero, axis, axisSign * MathF.Sign(PhysicsGeom.Get(t.lossyScale, axis) == 0f ? 1f : PhysicsGeom.Get(t.lossyScale, axis)));
            hit.m_Point = origin + dir * tEnter;
            hit.m_Normal = t.TransformDirection(localNormal).normalized;
            hit.m_Distance = tEnter;
            hit.m_Collider = this;
            hit.m_FaceID = -1;
            if (withUV)
            {
                Vector3 lp = lo + ld * tEnter;
                float ux = Fraction(lp.x, bmin.x, size.x);
                float uy = Fraction(lp.y, bmin.y, size.y);
                float uz = Fraction(lp.z, bmin.z, size.z);
                if (axis == 2)
                {
                    hit.m_UV = new Vector2(axisSign < 0f ? ux : 1f - ux, uy);
                }
                else if (axis == 0)
                {
                    hit.m_UV = new Vector2(axisSign < 0f ? 1f - uz : uz, uy);
                }
                else
                {
                    hit.m_UV = new Vector2(ux, axisSign > 0f ? uz : 1f - uz);
                }
                hit.m_FaceID = 0;
            }
            return true;
        }

        private static float Fraction(float value, float min, float size)
        {
            return size == 0f ? 0.5f : Math.Clamp((value - min) / size, 0f, 1f);
        }

        internal void LocalBoxAabb(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 signs = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 w = t.TransformPoint(center + Vector3.Scale(signs, size));
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            return CastLocalBox(center, size, origin, dir, maxDistance, false, out hit);
        }

        internal override void WorldAabb(out Vector3 min, out Vector3 max)
        {
            LocalBoxAabb(center, size, out min, out max);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        private void LocalBox(out Vector3 center, out Vector3 size)
        {
            if (sharedMesh != null)
            {
                Bounds b = sharedMesh.bounds;
                center = b.center;
                size = b.size;
            }
            else
            {
                // With no sharedMesh, this stub still casts against and bounds a unit box at the
                // collider's origin; in Unity, a MeshCollider without a mesh has no shape and is
                // not hit.
                center = Vector3.zero;
                size = Vector3.one;
            }
        }

        /// <summary>
        /// This stub casts against the mesh's bounding box rather than its triangles, and reports
        /// triangleIndex 0 with a UV taken from the box face it hit; Unity tests the actual
        /// triangles and returns that triangle's index and its mesh UV.
        /// </summary>
        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            LocalBox(out Vector3 c, out Vector3 s);
            return CastLocalBox(c, s, origin, dir, maxDistance, true, out hit);
        }

        internal override void WorldAabb(out Vector3 min, out Vector3 max)
        {
            LocalBox(out Vector3 c, out Vector3 s);
            LocalBoxAabb(c, s, out min, out max);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        private void World(out Vector3 c, out float r)
        {
            c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            r = radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z)));
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            World(out Vector3 c, out float r);
            return PhysicsGeom.CastSphere(this, c, r, origin, dir, maxDistance, out hit);
        }

        internal override void WorldAabb(out Vector3 min, out Vector3 max)
        {
            World(out Vector3 c, out float r);
            min = c - Vector3.one * r;
            max = c + Vector3.one * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        private void World(out Vector3 p0, out Vector3 p1, out float r)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            int axis = Math.Clamp(direction, 0, 2);
            float axisScale = MathF.Abs(PhysicsGeom.Get(s, axis));
            float radiusScale = MathF.Max(MathF.Abs(PhysicsGeom.Get(s, (axis + 1) % 3)), MathF.Abs(PhysicsGeom.Get(s, (axis + 2) % 3)));
            r = radius * radiusScale;
            float half = MathF.Max(0f, height * axisScale * 0.5f - r);
            Vector3 c = t.TransformPoint(center);
            Vector3 ax = t.TransformDirection(PhysicsGeom.With(Vector3.zero, axis, 1f));
            p0 = c - ax * half;
            p1 = c + ax * half;
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            World(out Vector3 p0, out Vector3 p1, out float r);
            hit = default;
            if ((PhysicsGeom.ClosestOnSegment(p0, p1, origin) - origin).sqrMagnitude < r * r)
            {
                return false;
            }
            bool found = false;
            float best = maxDistance;
            Vector3 axisVec = p1 - p0;
            float len = axisVec.magnitude;
            if (len > 1e-6f)
            {
                Vector3 ax = axisVec / len;
                Vector3 oc = origin - p0;
                Vector3 dp = dir - ax * Vector3.Dot(dir, ax);
                Vector3 op = oc - ax * Vector3.Dot(oc, ax);
                float a = Vector3.Dot(dp, dp);
                float b = Vector3.Dot(dp, op);
                float c = Vector3.Dot(op, op) - r * r;
                float disc = b * b - a * c;
                if (a > 1e-9f && disc >= 0f)
                {
                    float tt = (-b - MathF.Sqrt(disc)) / a;
                    float h = Vector3.Dot(oc + dir * tt, ax);
                    if (tt >= 0f && tt <= best && h >= 0f && h <= len)
                    {
                        Vector3 p = origin + dir * tt;
                        Vector3 onAxis = p0 + ax * h;
                        hit.m_Point = p;
                        hit.m_Normal = (p - onAxis).normalized;
                        hit.m_Distance = tt;
                        hit.m_Collider = this;
                        hit.m_FaceID = -1;
                        best = tt;
                        found = true;
                    }
                }
            }
            if (PhysicsGeom.CastSphere(this, p0, r, origin, dir, best, out RaycastHit h0))
            {
                hit = h0;
                best = h0.distance;
                found = true;
            }
            if (PhysicsGeom.CastSphere(this, p1, r, origin, dir, best, out RaycastHit h1))
            {
                hit = h1;
                found = true;
            }
            return found;
        }

        internal override void WorldAabb(out Vector3 min, out Vector3 max)
        {
            World(out Vector3 p0, out Vector3 p1, out float r);
            min = Vector3.Min(p0, p1) - Vector3.one * r;
            max = Vector3.Max(p0, p1) + Vector3.one * r;
        }
    }
}
