// Replacement for the Pixelplacement tween library: SplineRenderer, which draws a Spline into the LineRenderer beside it.
using System.Collections.Generic;
using UnityEngine;

namespace Pixelplacement
{
    [RequireComponent(typeof(LineRenderer))]
    public class SplineRenderer : MonoBehaviour
    {
        public Spline spline;
        public int segmentsPerCurve = 25;
        public float startPercentage = 0f;
        public float endPercentage = 1f;

        internal static readonly List<SplineRenderer> active = new List<SplineRenderer>();

        private void OnEnable()
        {
            active.Add(this);
            Refresh();
        }

        private void OnDisable()
        {
            active.Remove(this);
        }

        private void Update()
        {
            Refresh();
        }

        internal void Refresh()
        {
            if (spline == null)
            {
                spline = GetComponent<Spline>();
            }
            LineRenderer line = GetComponent<LineRenderer>();
            if (spline == null || line == null)
            {
                return;
            }
            int segments = Mathf.Max(1, spline.Anchors.Length - 1);
            Vector3[] points = spline.SamplePoints(segments * Mathf.Max(1, segmentsPerCurve) + 1, startPercentage, endPercentage);
            if (!line.useWorldSpace)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = line.transform.InverseTransformPoint(points[i]);
                }
            }
            line.positionCount = points.Length;
            line.SetPositions(points);
        }
    }
}
