// Replacement for the Pixelplacement tween library: SplineFollower, a target that a Spline keeps at a percentage along itself.
using System;
using UnityEngine;

namespace Pixelplacement
{
    [Serializable]
    public class SplineFollower
    {
        public Transform target;
        public float percentage;
        public bool faceDirection;
    }
}
