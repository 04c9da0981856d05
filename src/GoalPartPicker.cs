/*
 * Lets the player drag goal parts by touch and drop them onto stencils. On the frame a touch
 * begins, a physics raycast picks a part that is not yet placed correctly. While the touch is
 * held, the touch ray is cast against a ground plane and then a back plane, and the part eases
 * toward the hit point. Rotations play when the touch crosses screen regions or moves between
 * planes. On release, the part snaps to the nearest visible stencil if it is close enough and the
 * task is told; otherwise the part returns to the floor. The held part, the previous plane and the
 * previous touch position carry over between frames, and the bone look-at follows the held part.
 */
using UnityEngine;

public class GoalPartPicker : MonoBehaviour
{
    public FixGoalTask fixGoalTask;
    
    public Collider groundPlane;
    public Collider backPlane;

    public Camera raycastCamera;

    public BoneLookAt happoBoneLookAt;

    /// <summary>
    /// Null while nothing is held; it is set only on a touch-began frame and cleared on release.
    /// </summary>
    private GoalPart activeGoalPart;
    /// <summary>
    /// Plane that was hit on the previous held frame, compared with the current one so that a
    /// plane-change rotation starts once rather than every frame; cleared on release.
    /// </summary>
    private Collider previousTouchingCollider;
    private Vector2 previousTouchPos = Vector2.zero;

    /// <summary>
    /// The helper planes are active only while the picker is enabled.
    /// </summary>
    private void OnEnable()
    {
        groundPlane.gameObject.SetActive(true);
        backPlane.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        groundPlane.gameObject.SetActive(false);
        backPlane.gameObject.SetActive(false);
    }

    private void Update()
    {
        var touchPos = MPInput.GetTouchLocation();
        var ray = raycastCamera.ScreenPointToRay(new Vector3(touchPos.x, touchPos.y, 0f));

        RaycastHit rayHit;

        Collider currentTouching = null;
        Vector3 hitPoint = Vector3.zero;

        // The ground plane is tested first, so it wins wherever both planes would be hit; if
        // neither is hit, currentTouching stays null and hitPoint stays zero.
        if (MPInput.GetTouchBegan() || MPInput.GetTouched())
        {
            if (groundPlane.Raycast (ray, out rayHit, Mathf.Infinity))
            {
                hitPoint = rayHit.point;
                currentTouching = groundPlane;
            }
            else if (backPlane.Raycast(ray, out rayHit, Mathf.Infinity))
            {
                hitPoint = rayHit.point;
                currentTouching = backPlane;
            }
        }

        // This is an else-if chain, so the drag code below does not run on the frame a part is
        // picked up.
        if (MPInput.GetTouchBegan() && activeGoalPart == null)
        {
            if (Physics.Raycast(ray, out rayHit, Mathf.Infinity))
            {
                var part = rayHit.transform.GetComponent<GoalPart>();

                if (part != null && !part.IsPlacedCorrectly())
                {
                    activeGoalPart = part;
                    activeGoalPart.PlayPickupAudio();

                    happoBoneLookAt.SetLookAtTarget(activeGoalPart.transform);
                }
            }
        }
        else if (MPInput.GetTouched())
        {
            if (activeGoalPart != null)
            {
                if (currentTouching == groundPlane)
                {
                    // Raises a part dragged over the ground by 0.2 above the hit point.
                    hitPoint.y += 0.2f;
                }

                UpdateGoalPartPos(activeGoalPart, hitPoint);

                // Rotations start only on transitions: entering the band at or above 75% of screen
                // height, crossing the vertical midline, or switching planes. For example, with a
                // screen 1080 high the band starts at 810, so a touch on the left half moving from
                // y 800 to 820 plays Euler(0, 180, 90) once.
                if (currentTouching == backPlane)
                {
                    if (touchPos.y >= (Screen.height * 0.75f))
                    {
                        if (previousTouchPos.y < (Screen.height * 0.75f))
                        {
                            if (touchPos.x <= (Screen.width * 0.5f))
                            {
                                activeGoalPart.PlayRotateToTarget(Quaternion.Euler(0f, 180f, 90f));
                            }
                            else
                            {
                                activeGoalPart.PlayRotateToTarget(Quaternion.Euler(0f, 0f, 90f));
                            }
                        }
                        else if (touchPos.x <= (Screen.width * 0.5f) && previousTouchPos.x > (Screen.width * 0.5f))
                        {
                            activeGoalPart.PlayRotateToTarget(Quaternion.Euler(0f, 180f, 90f));
                        }
                        else if (touchPos.x > (Screen.width * 0.5f) && previousTouchPos.x <= (Screen.width * 0.5f))
                        {
                            activeGoalPart.PlayRotateToTarget(Quaternion.Euler(0f, 0f, 90f));
                        }
                    }
                    else
                    {
                        if (currentTouching != previousTouchingCollider)
                        {
                            if (touchPos.x <= (Screen.width * 0.5f))
                            {
                                activeGoalPart.PlayRotateToTarget(Quaternion.Euler(90f, 0f, -90f));
                            }
                            else
                            {
                                activeGoalPart.PlayRotateToTarget(Quaternion.Euler(90f, 0f, 90f));
                            }
                        }
                        else
                        {
                            // Within the lower band on the same plane, a rotation plays when the
                            // touch crosses the midline or drops down out of the upper band.
                            if ( (touchPos.x <= (Screen.width * 0.5f) && (previousTouchPos.x > (Screen.width * 0.5f) || previousTouchPos.y > (Screen.height * 0.75f))))
                            {
                                activeGoalPart.PlayRotateToTarget(Quaternion.Euler(90f, 0f, -90f));
                            }
                            else if ((touchPos.x > (Screen.width * 0.5f) && (previousTouchPos.x <= (Screen.width * 0.5f) || previousTouchPos.y > (Screen.height * 0.75f))))
                            {
                                activeGoalPart.PlayRotateToTarget(Quaternion.Euler(90f, 0f, 90f));
                            }
                        }
                    }
                }
                else if (currentTouching == groundPlane)
                {
                    if (currentTouching != previousTouchingCollider)
                    {
                        // Restores the floor rotation once, on the first frame over the ground
                        // plane.
                        activeGoalPart.PlayRotateToTarget(activeGoalPart.GetFloorRotation());
                    }
                }

                // The look-at target is dropped while the part lies at a greater z than the
                // look-at object.
                if (activeGoalPart.transform.position.z > happoBoneLookAt.gameObject.transform.position.z)
                {
                    happoBoneLookAt.SetLookAtTarget(null);
                }
                else
                {
                    happoBoneLookAt.SetLookAtTarget(activeGoalPart.transform);
                }
            }

            // Updated only on held frames, so the touch-began frame leaves the previous value in
            // place.
            previousTouchingCollider = currentTouching;
        }

        // A zero vector from GetTouchEnded means no touch ended this frame.
        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            if (activeGoalPart != null)
            {
                var closestStencil = GetClosestStencil(activeGoalPart);

                if (CanPlacePart(activeGoalPart, closestStencil))
                {
                    // Make sure to offset the stencil position by the task position
                    activeGoalPart.SnapToTarget(closestStencil.partSnapPos + fixGoalTask.transform.localPosition, closestStencil.partSnapRot, closestStencil.stencilType);
                    fixGoalTask.GoalPartPlacedCorrectly(activeGoalPart, closestStencil);
                }
                else
                {
                    activeGoalPart.ResetToFloor();
                }

                activeGoalPart = null;
                happoBoneLookAt.SetLookAtTarget(null);
            }

            previousTouchingCollider = null;
        }
        previousTouchPos = touchPos;
    }

    /// <summary>
    /// Moves a deltaTime×10 fraction of the remaining gap each frame; at 60 fps that is about one
    /// sixth, so the part eases in rather than jumping.
    /// </summary>
    private void UpdateGoalPartPos(GoalPart part, Vector3 pos)
    {
        part.transform.position = Vector3.Lerp(part.transform.position, pos, Time.deltaTime * 10f);
    }

    /// <summary>
    /// Returns the visible stencil nearest the part by squared distance, or null when no stencil
    /// is visible.
    /// </summary>
    private GoalPartStencil GetClosestStencil(GoalPart part)
    {
        var partPos = part.transform.position;

        var stencils = fixGoalTask.goalPartStencils;
        GoalPartStencil closestStencil = null;
        float closestDist = Mathf.Infinity;

        for (var i = 0; i < stencils.Length; i++)
        {
            var stencil = stencils[i];
            var stencilPos = stencil.transform.position;

            var diff = partPos - stencilPos;
            float sqrDist = diff.sqrMagnitude;

            // A strict comparison means a tie keeps the earlier stencil in the array.
            if (sqrDist < closestDist && stencil.IsVisible())
            {
                closestStencil = stencil;
                closestDist = sqrDist;
            }
        }

        return closestStencil;
    }

    private bool CanPlacePart(GoalPart part, GoalPartStencil stencil)
    {
        if (!stencil.IsVisible())
        {
            return false;
        }

        var stencilPos = stencil.transform.position;
        var partPos = part.transform.position;

        var diff = stencilPos - partPos;

        // Compares squared distances against a radius of 0.425 (0.180625 squared), which avoids a
        // square root.
        if (Vector3.SqrMagnitude(diff) < 0.4250f * 0.4250f)
        {
             return true;
        }

        return false;
    }
}
