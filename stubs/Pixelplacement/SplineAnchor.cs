// Replacement for the Pixelplacement tween library: SplineAnchor, one point of a Spline with optional tangent handles.
using UnityEngine;

namespace Pixelplacement
{
    public class SplineAnchor : MonoBehaviour
    {
        // The point is a child named "Anchor" if there is one, else this object; handles are children "InTangent"/"OutTangent".
        public Transform Anchor
        {
            get
            {
                Transform child = transform.Find("Anchor");
                return child != null ? child : transform;
            }
        }

        public Transform InTangent => transform.Find("InTangent");

        public Transform OutTangent => transform.Find("OutTangent");
    }
}
