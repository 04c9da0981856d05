/*
 * Holds one pipe's hot and cold spline control points.
 */
using UnityEngine;

public class PipeControlPoints : MonoBehaviour {
    public Transform[] hotPipePoints;
    public Transform[] coldPipePoints;
}
