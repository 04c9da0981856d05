/*
 * Bobs the cream can up and down when it is tapped, and tells the MakePieTask once enough shakes
 * have been accepted. movementTimer is the sine phase: each accepted tap adds one full 2π cycle,
 * and Update counts the timer down and offsets the can's local y by sin(timer) times 0.125 until
 * the timer reaches zero.
 */
using UnityEngine;

public class ShakeCreamCan : MonoBehaviour
{
    public MakePieTask task;
    public Vector3 moveDirection = Vector3.up;

    private bool updateMovement, reachedThreshold;
    private int shakeCount, tapProgressCount;
    private const float MoveTimerTapAddition = 2 * Mathf.PI;
    private const float MoveTimerDecelerationMin = 7.5f;
    private const float MoveTimerDecelerationMax = 15.0f;
    private const int ShakeCountMin = 1;
    private const int ShakeCountMax = 5;
    private const int TapProgressCountRequired = 4;

    private float movementTimer;
    private float moveAmount = 0.125f;
    private float moveTimerDeceleration = MoveTimerDecelerationMin;

    public void Tapped()
    {
        // A tap counts only while less than one cycle is left, so the timer stays below 4π and
        // rapid taps can't stack without limit.
        if (movementTimer < MoveTimerTapAddition)
        {
            movementTimer += MoveTimerTapAddition;
            ++shakeCount;
            shakeCount = Mathf.Clamp(shakeCount, 0, ShakeCountMax);
            // Deceleration rises linearly with consecutive shakes: 1 shake gives 7.5, 3 give 11.25
            // and 5 give 15. A 2π cycle therefore lasts about 0.84 s at first and about 0.42 s at
            // the cap.
            moveTimerDeceleration = (((shakeCount - 1) * (MoveTimerDecelerationMax - MoveTimerDecelerationMin)) / 4.0f) + MoveTimerDecelerationMin;

            AudioController.Play("performance_cream_shake");

            ++tapProgressCount;

            // The task is notified only once, on the fourth accepted tap, until Reset clears the
            // flag.
            if (reachedThreshold == false && tapProgressCount >= TapProgressCountRequired)
            {
                task.CanShakingReachedThreshold();
                reachedThreshold = true;
            }
        }

        // Set even for taps that weren't counted, so a settled can starts moving again.
        updateMovement = true;
    }

    private void Update()
    {
        if (updateMovement == true)
        {
            Vector3 newLocalPos = transform.localPosition;
            float offsetValue = 0f;

            movementTimer -= moveTimerDeceleration * Time.deltaTime;
            if (movementTimer <= 0.0f)
            {
                offsetValue = 0.0f;
                // Reaching zero ends the burst and resets shakeCount, so the next burst starts at
                // the slowest rate again.
                shakeCount = 0;
                updateMovement = false;
            }
            else
            {
                offsetValue = (Mathf.Sin(movementTimer) * moveAmount);
            }

            // Only local y changes. The x and z offsets are kept.
            newLocalPos.y = offsetValue;

            transform.localPosition = newLocalPos;
        }
    }

    public void Reset()
    {
        transform.localPosition = Vector3.zero;
        shakeCount = 0;
        tapProgressCount = 0;
        movementTimer = 0.0f;
        reachedThreshold = false;
    }
}
