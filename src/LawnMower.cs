/*
 * Drives a mower toward a target point. It accelerates while driving until it is close to the
 * target, steers at a limited turn rate, and backs up when the target is too far off its heading.
 * After each move it raises MoveEvent with the new position. Enabling places the mower at the
 * cutting start pose and turns on its particles; disabling turns them off and restores the pose
 * captured in Awake.
 */
using UnityEngine;

public class LawnMower : MonoBehaviour
{
    /// <summary>
    /// Squared floor for the stopping radius, about 0.39 units.
    /// </summary>
    private const float MinStopDistSq = 0.15f;

    public delegate void MoveHandlerDelegate(Vector3 pos);

    public float          maxSpeed      = 1f;
    public float          acceleration  = 1f;
    public float          maxTurnAngle  = 90f;
    public float          turnSpeed     = 90f;
    /// <summary>
    /// Distance ahead of the mower along its heading; PaintGrass uses it to place its paint point.
    /// </summary>
    public float          mowerToHappoOffsetX = 0.8f;
    public Vector3        cuttingStartPos;
    public Vector3        cuttingStartRot;
    public bool           isDriving;
    public ParticleSystem[] particleSystems;

    public MoveHandlerDelegate MoveEvent;

    /// <summary>
    /// Pose captured in Awake and restored by OnDisable and, for position only, by Reset.
    /// </summary>
    private Vector3       _edgeStartPos;
    private Vector3       _edgeStartRot;
    private Vector3       _target;
    private float         _speed;
    private bool          _reverse;

    private void Awake()
    {
        _edgeStartPos = transform.position;
        _edgeStartRot = transform.eulerAngles;

        _target = cuttingStartPos;
    }

    private void OnEnable()
    {
        transform.position = cuttingStartPos;
        transform.eulerAngles = cuttingStartRot;

        _target = cuttingStartPos;

        SetParticleEmissionsEnabled(true);
    }

    private void OnDisable()
    {
        SetParticleEmissionsEnabled(false);

        transform.position = _edgeStartPos;
        transform.eulerAngles = _edgeStartRot;
    }

    void SetParticleEmissionsEnabled(bool enabled)
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            var emission = particleSystems[i].emission;

            particleSystems[i].gameObject.SetActive(enabled);
            emission.enabled = enabled;
        }
    }

    private void Update()
    {
        // Runs while driving, and also while coasting with speed left after driving stops.
        if (isDriving || _speed > 0f)
        {
            Vector3 targetDir = _target - transform.position;

            // The stopping radius grows with speed: at speed 1 it is 0.5 (0.25 squared, above the
            // 0.15 floor), so braking starts within 0.5 units; at speed 0.5 the 0.0625 is below
            // the floor, so 0.15 applies.
            float stopDist        = _speed * 0.5f;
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
                // Steering only happens while driving, so a coasting mower keeps its heading and
                // its last forward or reverse direction.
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
        // Atan2(-z, x) matches Drive's direction (cos, 0, -sin): yaw 0 faces +x and yaw 90 faces
        // -z.
        float targetYaw   = Mathf.Atan2(-targetDir.z, targetDir.x) * Mathf.Rad2Deg;
        float turnAmount  = Mathf.DeltaAngle(transform.localEulerAngles.y, targetYaw);

        // Example: with a target straight behind, turnAmount is 180, which is above 90, so 180 is
        // added to the target yaw, turnAmount drops to 0, and the mower backs straight toward it.
        _reverse = Mathf.Abs(turnAmount) > maxTurnAngle;
        if (_reverse)
        {
            // Backing up turns the rear, not the front, towards the target.
            targetYaw  += 180f;
            turnAmount  = Mathf.DeltaAngle(transform.localEulerAngles.y, targetYaw);
        }

        // Turning is limited to turnSpeed degrees per second; once the remaining angle fits within
        // one frame, the yaw snaps exactly to the target.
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
            // Reversing moves backward along the heading instead of turning around.
            distance = -distance;
        }

        transform.position += direction * distance;

        if (MoveEvent != null)
            MoveEvent(transform.position);
    }

    public void SetTarget(Vector3 target)
    {
        _target = target;
    }

    /// <summary>
    /// Restores position only and zeroes speed; rotation is left as it is.
    /// </summary>
    public void Reset()
    {
        transform.position = _edgeStartPos;
        _speed             = 0f;
    }

    /// <summary>
    /// Returns 0 when stopped and 1 at full speed.
    /// </summary>
    public float GetCurrentSpeedRatio()
    {
        return _speed / maxSpeed;
    }
}
