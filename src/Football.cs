/*
 * Controls one kicked ball through a fixed cycle. Init places it kinematic and Ready. TakeShot
 * moves the spline's last anchor to the target and tweens the ball along the spline. At the start
 * of the tween it enters FollowingSpline, where Update spins it and records its last pose. At the
 * end it switches to physics with impulses based on that last frame's motion, notifies the payoff
 * and starts a reset timer. When the timer runs out the ball shrinks and deactivates.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class Football : MonoBehaviour
{
    public Rigidbody rb;
    private FootballPayoff activityPayoff;
    private Spline movementSpline;

    private enum FootballState { Ready, FollowingSpline, ShotTaken }

    /// <summary>
    /// Defaults to Ready, which Update ignores, so nothing moves until a shot starts.
    /// </summary>
    private FootballState currentState;

    private Vector3 previousPosition = Vector3.zero;
    private Vector3 previousRotation = Vector3.zero;

    private float rotateSpeedX = 0;
    private float rotateSpeedZ = 0;

    private float resetTimer = 0;

    /// <summary>
    /// Seconds before reset. Every shot starts with the scored value, and SetResetDurationToMissed
    /// can shorten it afterwards.
    /// </summary>
    private const float ResetDurationScored = 5;
    private const float ResetDurationMissed = 1.5f;

    /*===============================================================
    GENERAL
    ===============================================================*/
    public void Init(FootballPayoff payoff, Spline spline, Vector3 pos)
    {
        activityPayoff = payoff;
        movementSpline = spline;

        transform.position = pos;
        transform.localEulerAngles = Vector3.zero;
        // Restores full scale because Reset shrinks the ball to zero before deactivating it.
        transform.localScale = Vector3.one;

        DisablePhysics();
        currentState = FootballState.Ready;
    }

    public void PlayMoveToPenaltySpotAnimation(Vector3 targetPos, System.Action callback)
    {
        Vector3 direction = targetPos - transform.position;
        // Facing the travel direction makes the local X rotation below roll the ball the way it
        // moves, 1.5 turns over the same 1.33 s.
        transform.forward = direction;

        Tween.Position(transform, targetPos, 1.33f, 0, Tween.EaseOut, Tween.LoopType.None, null, callback);
        Tween.Rotate(transform, new Vector3(540, 0, 0), Space.Self, 1.33f, 0, Tween.EaseOut);
    }

    /*===============================================================
    SPLINE MOVEMENT
    ===============================================================*/
    public void TakeShot(Vector3 targetPos, float flightDuration, float delay, float rotationSpeedX, float rotationSpeedZ)
    {
        rotateSpeedX = rotationSpeedX;
        rotateSpeedZ = rotationSpeedZ;

        SplineAnchor splineAnchor = movementSpline.Anchors[movementSpline.Anchors.Length - 1];
        // Only the last anchor moves, so the shape of the rest of the flight stays fixed. Its
        // position is local to its parent.
        splineAnchor.transform.localPosition = targetPos;

        // KickStarted and SplineMovementFinished are the start and finish callbacks. They drive
        // the state changes that Update reacts to.
        Tween.Spline(movementSpline, transform, 0, 1, false, flightDuration, delay, Tween.EaseLinear, Tween.LoopType.None, KickStarted, SplineMovementFinished);
    }

    private void KickStarted()
    {
        AudioController.Play("football_kick_ball");

        currentState = FootballState.FollowingSpline;
    }

    /*===============================================================
    AFTER SPLINE MOVEMENT
    ===============================================================*/
    private void SplineMovementFinished()
    {
        currentState = FootballState.ShotTaken;

        EnablePhysics();

        // Apply the movement force
        Vector3 movementForce = transform.localPosition - previousPosition;
        // Normalizing gives a fixed impulse of 8 in the last frame's direction whatever the ball's
        // speed. A zero delta gives no push.
        movementForce.Normalize();
        ApplyMovementForce(movementForce * 8);

        // Apply the rotation force
        // The last frame's turn as a quaternion, so wrapped or re-expressed euler angles keep its axis
        Quaternion rotationDelta = Quaternion.Inverse(Quaternion.Euler(previousRotation)) * transform.localRotation;
        // The quaternion's xyz is the rotation axis scaled by sin of half the angle. Multiplying
        // by the sign of w picks the shorter way round before normalizing to a unit torque axis.
        Vector3 rotationForce = new Vector3(rotationDelta.x, rotationDelta.y, rotationDelta.z) * Mathf.Sign(rotationDelta.w);
        rotationForce.Normalize();
        ApplyRotationForce(rotationForce * 500);

        activityPayoff.ShotComplete();
        // Overwrites any earlier SetResetDurationToMissed call, so that call only counts after
        // this point.
        resetTimer = ResetDurationScored;
    }

    private void EnablePhysics()
    {
        rb.isKinematic = false;
        rb.detectCollisions = true;
    }

    private void DisablePhysics()
    {
        rb.isKinematic = true;
        rb.detectCollisions = false;
    }

    private void ApplyMovementForce(Vector3 force)
    {
        rb.AddForce(force, ForceMode.Impulse);
    }

    private void ApplyRotationForce(Vector3 force)
    {
        rb.AddRelativeTorque(force, ForceMode.Impulse);
    }

    /*===============================================================
    UPDATE
    ===============================================================*/
    void Update()
    {
        switch(currentState) {
            case FootballState.FollowingSpline:
                // Recorded before this frame's spin, and these are the values
                // SplineMovementFinished reads when the tween ends.
                previousPosition = transform.localPosition;
                previousRotation = transform.localEulerAngles;
                transform.Rotate(new Vector3(rotateSpeedX * Time.deltaTime, 0, rotateSpeedZ * Time.deltaTime));
                break;
            case FootballState.ShotTaken:
                // The positive check makes Reset run once. After that the timer sits at or below
                // zero and nothing more happens.
                if (resetTimer > 0)
                {
                    resetTimer -= Time.deltaTime;

                    if (resetTimer <= 0)
                    {
                        Reset();
                    }
                }
                break;
        }
    }

    /*===============================================================
    RESET
    ===============================================================*/
    public void SetResetDurationToMissed()
    {
        resetTimer = ResetDurationMissed;
    }

    private void Reset()
    {
        // Shrinks over 0.25 s and only then deactivates.
        Tween.LocalScale(transform, Vector3.zero, 0.25f, 0, Tween.EaseInStrong, Tween.LoopType.None, null, () => { gameObject.SetActive(false); });
    }
}
