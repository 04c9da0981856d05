/*
 * Each frame, also in the editor, maps the main camera's aspect into one static value shared by
 * all instances: the min gives 0 and the max gives 1.
 */
using UnityEngine;

namespace VeltaNor
{
    [ExecuteInEditMode]
    public class AspectRatioCalculator : MonoBehaviour
    {
        public static float normalisedAspectRatio;
        public float minAspectRatio, maxAspectRatio;

        public void Update()
        {
            if (Camera.main != null)
            {
                float mainAspectRatio = Camera.main.aspect;

                normalisedAspectRatio = (mainAspectRatio - minAspectRatio) / (maxAspectRatio - minAspectRatio);
            }
        }
    }
}
