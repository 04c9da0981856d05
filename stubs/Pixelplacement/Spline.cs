// Replacement for the Pixelplacement tween library: Spline, a cubic Bézier path through its child SplineAnchors.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pixelplacement
{
    public class Spline : MonoBehaviour
    {
        private const int SamplesPerSegment = 24;

        public SplineFollower[] followers = new SplineFollower[0];

        public event Action OnSplineShapeChanged;

        private Vector3[] lastShape;

        public SplineAnchor[] Anchors
        {
            get
            {
                List<SplineAnchor> anchors = new List<SplineAnchor>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    SplineAnchor anchor = transform.GetChild(i).GetComponent<SplineAnchor>();
                    if (anchor != null)
                    {
                        anchors.Add(anchor);
                    }
                }
                return anchors.ToArray();
            }
        }

        private void Update()
        {
            Vector3[] shape = ControlPoints();
            bool changed = lastShape != null && !SameShape(shape, lastShape);
            lastShape = shape;
            if (changed && OnSplineShapeChanged != null)
            {
                foreach (SplineRenderer line in SplineRenderer.active.ToArray())
                {
                    if (line.spline == this)
                    {
                        line.Refresh();
                    }
                }
                OnSplineShapeChanged();
                lastShape = ControlPoints();
            }
            if (followers == null)
            {
                return;
            }
            foreach (SplineFollower follower in followers)
            {
                if (follower == null || follower.target == null)
                {
                    continue;
                }
                follower.target.position = GetPosition(follower.percentage);
                if (follower.faceDirection)
                {
                    Vector3 dir = Forward(follower.percentage);
                    if (dir.sqrMagnitude > 1e-12f)
                    {
                        follower.target.rotation = Quaternion.LookRotation(dir);
                    }
                }
            }
        }

        private static bool SameShape(Vector3[] a, Vector3[] b)
        {
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if ((a[i] - b[i]).sqrMagnitude > 1e-10f)
                {
                    return false;
                }
            }
            return true;
        }

        // Bézier control points: P0, C0, C1, P1, C2, C3, P2, ... (3 * segments + 1 points).
        private Vector3[] ControlPoints()
        {
            SplineAnchor[] anchors = Anchors;
            int n = anchors.Length;
            if (n == 0)
            {
                return new[] { transform.position };
            }
            Vector3[] p = new Vector3[n];
            for (int i = 0; i < n; i++)
            {
                p[i] = anchors[i].Anchor.position;
            }
            Vector3[] points = new Vector3[3 * (n - 1) + 1];
            for (int i = 0; i < n; i++)
            {
                Vector3 tangent = n == 1 ? Vector3.zero
                    : i == 0 ? p[1] - p[0]
                    : i == n - 1 ? p[n - 1] - p[n - 2]
                    : (p[i + 1] - p[i - 1]) * 0.5f;
                points[3 * i] = p[i];
                if (i > 0)
                {
                    Transform handle = anchors[i].InTangent;
                    points[3 * i - 1] = handle != null ? handle.position : p[i] - tangent / 3f;
                }
                if (i < n - 1)
                {
                    Transform handle = anchors[i].OutTangent;
                    points[3 * i + 1] = handle != null ? handle.position : p[i] + tangent / 3f;
                }
            }
            return points;
        }

        private static Vector3 Bezier(Vector3[] c, int segment, float t)
        {
            int k = segment * 3;
            float u = 1f - t;
            return c[k] * (u * u * u) + c[k + 1] * (3f * u * u * t) + c[k + 2] * (3f * u * t * t) + c[k + 3] * (t * t * t);
        }

        private static Vector3 BezierTangent(Vector3[] c, int segment, float t)
        {
            int k = segment * 3;
            float u = 1f - t;
            return (c[k + 1] - c[k]) * (3f * u * u) + (c[k + 2] - c[k + 1]) * (6f * u * t) + (c[k + 3] - c[k + 2]) * (3f * t * t);
        }

        // Maps a percentage to a segment and a local parameter, by arc length when evenDistribution is set.
        private static void Locate(Vector3[] c, float percentage, bool evenDistribution, out int segment, out float t)
        {
            int segments = (c.Length - 1) / 3;
            percentage = Mathf.Clamp01(percentage);
            if (!evenDistribution)
            {
                float u = percentage * segments;
                segment = Mathf.Min((int)u, segments - 1);
                t = u - segment;
                return;
            }
            int count = segments * SamplesPerSegment;
            float[] lengths = new float[count + 1];
            Vector3 previous = c[0];
            for (int i = 1; i <= count; i++)
            {
                Vector3 point = Bezier(c, (i - 1) / SamplesPerSegment, (float)((i - 1) % SamplesPerSegment + 1) / SamplesPerSegment);
                lengths[i] = lengths[i - 1] + (point - previous).magnitude;
                previous = point;
            }
            float target = percentage * lengths[count];
            int index = 1;
            while (index < count && lengths[index] < target)
            {
                index++;
            }
            float span = lengths[index] - lengths[index - 1];
            float fraction = span > 1e-9f ? (target - lengths[index - 1]) / span : 0f;
            float sample = index - 1 + fraction;
            segment = Mathf.Min((int)(sample / SamplesPerSegment), segments - 1);
            t = sample / SamplesPerSegment - segment;
        }

        public Vector3 GetPosition(float percentage, bool evenDistribution = true)
        {
            Vector3[] c = ControlPoints();
            if (c.Length == 1)
            {
                return c[0];
            }
            Locate(c, percentage, evenDistribution, out int segment, out float t);
            return Bezier(c, segment, t);
        }

        internal Vector3[] SamplePoints(int count, float from, float to)
        {
            Vector3[] c = ControlPoints();
            Vector3[] points = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                float percentage = from + (to - from) * (count > 1 ? (float)i / (count - 1) : 0f);
                if (c.Length == 1)
                {
                    points[i] = c[0];
                    continue;
                }
                Locate(c, percentage, true, out int segment, out float t);
                points[i] = Bezier(c, segment, t);
            }
            return points;
        }

        public Vector3 Forward(float percentage)
        {
            Vector3[] c = ControlPoints();
            if (c.Length == 1)
            {
                return Vector3.forward;
            }
            Locate(c, percentage, true, out int segment, out float t);
            Vector3 dir = BezierTangent(c, segment, t);
            if (dir.sqrMagnitude < 1e-12f)
            {
                dir = Bezier(c, segment, Mathf.Min(1f, t + 0.01f)) - Bezier(c, segment, Mathf.Max(0f, t - 0.01f));
            }
            return dir.sqrMagnitude < 1e-12f ? Vector3.forward : dir.normalized;
        }
    }
}
