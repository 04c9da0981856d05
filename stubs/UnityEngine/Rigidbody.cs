// Stand-in for the Unity engine (Physics module): Rigidbody integration (forces, drag, gravity, sleep), Joint and SpringJoint.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;
        private bool m_IsKinematic;
        private bool m_Sleeping;
        private float m_SleepTimer;
        private Vector3 m_Acceleration;
        private Vector3 m_DeltaV;
        private Vector3 m_AngularAcceleration;
        private Vector3 m_DeltaW;
        private bool m_HasMovePosition;
        private Vector3 m_MovePosition;
        private bool m_HasMoveRotation;
        private Quaternion m_MoveRotation;
        internal bool touching;
        internal Vector3 impactVelocity;

        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool detectCollisions = true;
        public float maxAngularVelocity = 7f;
        public float sleepThreshold = 0.005f;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; WakeUp(); }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; WakeUp(); }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                if (m_IsKinematic != value)
                {
                    m_IsKinematic = value;
                    WakeUp();
                }
                if (value)
                {
                    m_Velocity = m_AngularVelocity = Vector3.zero;
                }
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic)
            {
                return;
            }
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: m_Acceleration += force / m; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_DeltaV += force / m; break;
                default: m_DeltaV += force; break;
            }
            WakeUp();
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic)
            {
                return;
            }
            float inertia = Inertia();
            switch (mode)
            {
                case ForceMode.Force: m_AngularAcceleration += torque / inertia; break;
                case ForceMode.Acceleration: m_AngularAcceleration += torque; break;
                case ForceMode.Impulse: m_DeltaW += torque / inertia; break;
                default: m_DeltaW += torque; break;
            }
            WakeUp();
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }

        public void WakeUp()
        {
            m_Sleeping = false;
            m_SleepTimer = 0f;
        }

        public void Sleep()
        {
            m_Sleeping = true;
            m_Velocity = Vector3.zero;
            m_AngularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Approximates the body as a solid sphere, 0.4 * mass * r * r, where r is the largest
        /// half-extent of the first Collider found (or 0.5 without one). This gives one scalar, so
        /// AddTorque scales every axis alike, unlike Unity, which uses the body's per-axis inertia
        /// tensor.
        /// </summary>
        private float Inertia()
        {
            float r = 0.5f;
            Collider c = GetComponentInChildren<Collider>();
            if (c != null)
            {
                Vector3 e = c.bounds.extents;
                r = MathF.Max(0.05f, MathF.Max(e.x, MathF.Max(e.y, e.z)));
            }
            return MathF.Max(1e-4f, 0.4f * (mass > 0f ? mass : 1f) * r * r);
        }

        internal void SetVelocityQuiet(Vector3 v)
        {
            m_Velocity = v;
        }

        internal void ApplyMoves()
        {
            if (m_HasMovePosition)
            {
                transform.position = m_MovePosition;
                m_HasMovePosition = false;
            }
            if (m_HasMoveRotation)
            {
                transform.rotation = m_MoveRotation;
                m_HasMoveRotation = false;
            }
        }

        internal void ClearForces()
        {
            m_Acceleration = m_DeltaV = m_AngularAcceleration = m_DeltaW = Vector3.zero;
        }

        internal Vector3 Integrate(float dt)
        {
            m_Velocity += m_DeltaV + m_Acceleration * dt;
            if (useGravity)
            {
                m_Velocity += Physics.gravity * dt;
            }
            m_AngularVelocity += m_DeltaW + m_AngularAcceleration * dt;
            m_Velocity *= 1f / (1f + drag * dt);
            m_AngularVelocity *= 1f / (1f + angularDrag * dt);
            float w = m_AngularVelocity.magnitude;
            if (w > maxAngularVelocity)
            {
                m_AngularVelocity *= maxAngularVelocity / w;
                w = maxAngularVelocity;
            }
            impactVelocity = m_Velocity;
            Vector3 delta = m_Velocity * dt;
            transform.position += delta;
            if (w > 1e-6f)
            {
                transform.rotation = Quaternion.AngleAxis(w * dt * (180f / MathF.PI), m_AngularVelocity / w) * transform.rotation;
            }
            return delta;
        }

        internal void UpdateSleep(float dt)
        {
            if (m_IsKinematic)
            {
                return;
            }
            if (m_Sleeping)
            {
                if (useGravity && !touching)
                {
                    WakeUp();
                }
                return;
            }
            float energy = 0.5f * (m_Velocity.sqrMagnitude + m_AngularVelocity.sqrMagnitude);
            if (energy < sleepThreshold)
            {
                m_SleepTimer += dt;
                if (m_SleepTimer >= 0.4f)
                {
                    Sleep();
                }
            }
            else
            {
                m_SleepTimer = 0f;
            }
        }
    }

    public class Joint : Component
    {
        private Rigidbody m_ConnectedBody;
        private Vector3 m_ConnectedAnchor;
        private bool m_Configured;

        public Vector3 anchor = Vector3.zero;
        public bool autoConfigureConnectedAnchor = true;

        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set
            {
                m_ConnectedBody = value;
                m_Configured = false;
                AutoConfigure();
            }
        }

        public Vector3 connectedAnchor
        {
            get { AutoConfigure(); return m_ConnectedAnchor; }
            set { m_ConnectedAnchor = value; m_Configured = true; }
        }

        private void AutoConfigure()
        {
            if (m_Configured || !autoConfigureConnectedAnchor)
            {
                return;
            }
            Vector3 world = transform.TransformPoint(anchor);
            m_ConnectedAnchor = m_ConnectedBody != null ? m_ConnectedBody.transform.InverseTransformPoint(world) : world;
            m_Configured = true;
        }

        internal Vector3 WorldConnectedAnchor()
        {
            Vector3 local = connectedAnchor;
            return m_ConnectedBody != null ? m_ConnectedBody.transform.TransformPoint(local) : local;
        }
    }

    public class SpringJoint : Joint
    {
        public float spring = 10f;
        public float damper = 0.2f;
        public float minDistance;
        public float maxDistance;
        public float tolerance = 0.025f;

        internal void ApplySpring()
        {
            Rigidbody own = GetComponent<Rigidbody>();
            Rigidbody other = connectedBody;
            if (other != null && (!other.gameObject.activeInHierarchy || other == own))
            {
                other = null;
            }
            Vector3 a = transform.TransformPoint(anchor);
            Vector3 b = WorldConnectedAnchor();
            Vector3 d = b - a;
            float dist = d.magnitude;
            if (dist < 1e-6f)
            {
                return;
            }
            float stretch = 0f;
            if (dist > maxDistance + tolerance)
            {
                stretch = dist - maxDistance;
            }
            else if (dist < minDistance - tolerance)
            {
                stretch = dist - minDistance;
            }
            if (stretch == 0f)
            {
                return;
            }
            Vector3 n = d / dist;
            Vector3 va = own != null ? own.velocity : Vector3.zero;
            Vector3 vb = other != null ? other.velocity : Vector3.zero;
            float f = spring * stretch + damper * Vector3.Dot(vb - va, n);
            if (own != null && !own.isKinematic)
            {
                // The spring force is added at each body's centre of mass through AddForce, so it
                // never turns either body, whereas Unity's spring joint acts at the anchor points.
                own.AddForce(n * f, ForceMode.Force);
            }
            if (other != null && !other.isKinematic)
            {
                other.AddForce(-n * f, ForceMode.Force);
            }
        }
    }
}
