/*
 * Moves a draggable cherry: each frame it eases toward a target point, and Init records the
 * starting pose that MoveBackToEdge glides back to and Reset snaps back to.
 */
using UnityEngine;

public class PieCherry : MonoBehaviour
{
    public Collider activeCollider;

    public const float HoldingCherryRaycastDistance = 0.54f;

    private Vector3 _defaultPosition;
    private Quaternion _defaultRotation;

    private Vector3 _targetPos;

    public void Init()
    {
        // Init must run before the other methods. Until then the default pose is the zero vector,
        // and Update would pull the cherry toward the world origin.
        _defaultPosition = transform.position;
        _defaultRotation = transform.rotation;

        _targetPos = _defaultPosition;
    }

    public void SetTargetPosition(Vector3 pos)
    {
        _targetPos = pos;
    }

    private void Update()
    {
        // Exponential smoothing: at 60 fps the factor is about 0.17, so the cherry covers roughly
        // a sixth of the remaining distance each frame and never quite arrives.
        transform.position = Vector3.Lerp(transform.position, _targetPos, Time.deltaTime * 10f);
    }

    public void MoveBackToEdge()
    {
        SetTargetPosition(_defaultPosition);
    }

    public void Reset()
    {
        // Unlike MoveBackToEdge, this snaps back at once and also restores the rotation.
        transform.position = _defaultPosition;
        transform.rotation = _defaultRotation;
        _targetPos = _defaultPosition;
    }
}
