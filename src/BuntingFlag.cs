/*
 * Component whose only data is a public default rotation vector.
 */
using UnityEngine;

public class BuntingFlag : MonoBehaviour
{
    public Vector3 defaultRotation;
}
