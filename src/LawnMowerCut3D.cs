/*
 * Drives a mower toward a touch-chosen target, using the same accelerate, steer and reverse rules
 * as LawnMower but with no start poses or particles. It hides any object tagged Grass that enters
 * its trigger, so driving over grass clears it. MoveEvent is raised after each move.
 */
using UnityEngine;

public class LawnMowerCut3D : MonoBehaviour
{
    private const float MinStopDistSq = 0.15f;

    public delegate void MoveHandlerDelegate(Vector3 pos);

    public float          maxSpeed      = 1f;
    public float          acceleration  = 1f;
    public float          maxTurnAngle  = 90f;
    public float          turnSpeed     = 90f;
    public bool           isDriving;

    public MoveHandlerDelegate MoveEvent;

    private Vector3       _startPos;
    private Vector3       _target;
    private float         _speed;
    private bool          _reverse;

    private void Awake()
    {
        _startPos = transform.position;

        // The target starts at the mower's own position, so driving does nothing until SetTarget
        // is called.
        _target = transform.position;
    }

    private void Update()
    {
        // Keeps running after driving stops until speed decays to zero.
        if (isDriving || _speed > 0f)
        {
            Vector3 targetDir = _target - transform.position;

            float stopDist        = _speed * 0.5f;
            // The stop radius is half the current speed, with a floor of sqrt(0.15); e.g. at speed
            // 2 it is 1 unit, so braking starts one unit out.
            bool  reachedEnd = targetDir.sqrMagnitude < Mathf.Max(stopDist * stopDist, MinStopDistSq);

            if (isDriving && !reachedEnd)
            {
                Accelerate();
            }
            else
            {
                Decelerate();
            }

            if (_speed > 0f)
            {
                if (isDriving)
                {
                    Steer();
                }

                Drive();
            }
        }
    }

    private void Accelerate()
    {
        _speed = Mathf.Min(_speed + acceleration * Time.deltaTime, maxSpeed);
    }

    private void Decelerate()
    {
        _speed = Mathf.Max(_speed - acceleration * Time.deltaTime, 0f);
    }

    private void Steer()
    {
        Vector3 targetDir = _target - transform.position;
        float targetYaw   = Mathf.Atan2(-targetDir.z, targetDir.x) * Mathf.Rad2Deg;
        float turnAmount  = Mathf.DeltaAngle(transform.localEulerAngles.y, targetYaw);

        // A target more than maxTurnAngle off the heading makes the mower back up and turn its
        // rear toward the target.
        _reverse = Mathf.Abs(turnAmount) > maxTurnAngle;
        if (_reverse)
        {
            // Backing up turns the rear, not the front, towards the target.
            targetYaw  += 180f;
            turnAmount  = Mathf.DeltaAngle(transform.localEulerAngles.y, targetYaw);
        }

        // Turning is capped at turnSpeed×deltaTime per frame; smaller remaining angles snap
        // straight to the target yaw.
        float turnMax = turnSpeed * Time.deltaTime;

        if (Mathf.Abs(turnAmount) > turnMax)
        {
            Vector3 localEulerAngles = transform.localEulerAngles;

            localEulerAngles.y += Mathf.Sign(turnAmount) * turnMax;

            transform.localEulerAngles = localEulerAngles;
        }
        else
        {
            Vector3 localEulerAngles = transform.localEulerAngles;

            localEulerAngles.y = targetYaw;

            transform.localEulerAngles = localEulerAngles;
        }
    }

    private void Drive()
    {
        float yaw = transform.localEulerAngles.y;

        var direction = new Vector3(Mathf.Cos(yaw * Mathf.Deg2Rad), 0, -Mathf.Sin(yaw * Mathf.Deg2Rad));
        var distance  = _speed * Time.deltaTime;

        if (_reverse)
        {
            distance = -distance;
        }

        // Uses the same yaw-to-direction mapping as Steer, so yaw 0 moves along +x.
        transform.position += direction * distance;

        if (MoveEvent != null)
            MoveEvent(transform.position);
    }

    public void SetTarget(Vector3 target)
    {
        _target = target;
    }

    /// <summary>
    /// Only the position returns to the start; speed and rotation are kept.
    /// </summary>
    public void Reset()
    {
        transform.position = _startPos;
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Deactivating the grass object hides it, so each one is cut once.
        if (collider.gameObject.tag == "Grass")
        {
            collider.gameObject.SetActive(false);
        }
    }
}
