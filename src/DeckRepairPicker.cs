/*
 * Runs drag and drop of repair parts from touch input during the deck repair task. Enabling it
 * turns on the ground and back drag planes and hides the scene's back plane; disabling it reverses
 * this. Each frame it casts the touch ray at the ground plane, then at the back plane. A touch
 * that begins picks an unplaced part, a held touch eases that part toward the plane hit and tilts
 * it when the plane changes, and a touch that ends snaps the part into the nearest hole or sends
 * it back to the floor. It also points an optional bone look-at at the held part.
 */
using UnityEngine;

public class DeckRepairPicker : MonoBehaviour
{
    public DeckRepairTask   deckRepairTask;

    public Collider         groundPlane;
    public Collider         backPlane;
    public Collider         sceneBackPlane;
    public Camera           raycastCamera;
    public BoneLookAt       happoBoneLookAt;

    private Vector2 previousTouchPos = Vector3.zero;
    private DeckRepairPart  activeDeckRepairPart;
    /// <summary>
    /// The plane hit on the previous frame; a rotation tween starts only when the plane differs
    /// from it, not on every frame.
    /// </summary>
    private Collider        previousTouchingCollider;

    private void OnEnable()
    {
        groundPlane.gameObject.SetActive(true);
        backPlane.gameObject.SetActive(true);
        sceneBackPlane.gameObject.SetActive(false);

        // A part held when the picker was disabled is dropped from tracking and left where it is.
        activeDeckRepairPart = null;
    }

    private void OnDisable()
    {
        groundPlane.gameObject.SetActive(false);
        backPlane.gameObject.SetActive(false);
        sceneBackPlane.gameObject.SetActive(true);
    }

    private void Update()
    {
        Vector2 touchPos = MPInput.GetTouchLocation();
        Ray touchRay = raycastCamera.ScreenPointToRay(new Vector3(touchPos.x, touchPos.y, 0f));
        RaycastHit hit;

        Collider touchingCollider = null;
        Vector3 hitPos = Vector3.zero;
        // get interactions with collider planes
        if (MPInput.GetTouchBegan() || MPInput.GetTouched())
        {
            // The ground is tested first, so a ray that crosses both planes counts as touching the
            // ground.
            if (groundPlane.Raycast(touchRay, out hit, Mathf.Infinity))
            {
                hitPos = hit.point;

                // if touching ground snap the part back to the ground
                touchingCollider = groundPlane;
            }
            else if (backPlane.Raycast(touchRay, out hit, Mathf.Infinity))
            {
                hitPos = hit.point;

                // if touching back plane, rotate the part to vertical
                touchingCollider = backPlane;
            }
        }

        // pick up part
        if (MPInput.GetTouchBegan() &&
            activeDeckRepairPart == null)
        {
            // Any collider can stop this ray; only a hit on an unplaced part starts a drag, and
            // only one part is held at a time.
            if (Physics.Raycast(touchRay, out hit, Mathf.Infinity))
            {
                DeckRepairPart part = hit.transform.GetComponent<DeckRepairPart>();
                if (part != null && !part.IsPlacedCorrectly())
                {
                    activeDeckRepairPart = part;

                    activeDeckRepairPart.PlayPickupAudio();

                    if (happoBoneLookAt != null)
                    {
                        happoBoneLookAt.SetLookAtTarget(activeDeckRepairPart.transform);
                    }
                }
            }
        }
        // move part
        else if (MPInput.GetTouched())
        {
            if (activeDeckRepairPart != null)
            {
                if (touchingCollider == groundPlane)
                {
                    // Lifts the part 0.1 above the ground hit so it hovers over the floor.
                    hitPos.y += 0.1f;
                }
                // A touch off both planes leaves the part where it is.
                if (touchingCollider != null)
                {
                    UpdateRepairPartPos(activeDeckRepairPart, hitPos);
                }

                if (touchingCollider == backPlane)
                {
                    if (touchingCollider != previousTouchingCollider)
                    {
                        // Entering the back plane tilts the part to a fixed upright angle over 0.5
                        // s; going back to the ground restores its floor rotation.
                        activeDeckRepairPart.PlayRotateToTarget(Quaternion.Euler(0f, 0f, -98f), 0.5f);
                    }
                }
                else if (touchingCollider == groundPlane)
                {
                    if (touchingCollider != previousTouchingCollider)
                    {
                        activeDeckRepairPart.PlayRotateToTarget(activeDeckRepairPart.GetFloorRotation(), 0.5f);
                    }
                }

                if (happoBoneLookAt != null)
                {
                    // Once the part moves further along z than the look-at bone, the look-at lets
                    // go of it.
                    if (activeDeckRepairPart.transform.position.z > happoBoneLookAt.gameObject.transform.position.z)
                    {
                        happoBoneLookAt.SetLookAtTarget(null);
                    }
                    else
                    {
                        happoBoneLookAt.SetLookAtTarget(activeDeckRepairPart.transform);
                    }
                }
            }

            // Recorded for every held-touch frame, even with no part held, so the next comparison
            // uses the latest plane.
            previousTouchingCollider = touchingCollider;
        }
        // drop part
        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            if (activeDeckRepairPart != null)
            {
                DeckRepairHole closestHole = GetClosestRepairHole(activeDeckRepairPart);
                if (CanPlacePart(activeDeckRepairPart, closestHole))
                {
                    // The snap target is the sum of the hole's local position and the task's local
                    // position, raised by 0.26, and it uses the hole's snap rotation.
                    activeDeckRepairPart.SnapToTarget(closestHole.transform.localPosition +
                                                      deckRepairTask.transform.localPosition +
                                                      new Vector3(0f, 0.26f, 0f),
                                                      closestHole.partSnapRot,
                                                      false);

                    // The hole is marked repaired before the task is told, so the task's
                    // completion check already counts it.
                    closestHole.SetIsRepaired(true);
                    deckRepairTask.DeckHoleRepaired(activeDeckRepairPart, closestHole);
                }
                else
                {
                    activeDeckRepairPart.ResetToFloor(false);
                }

                activeDeckRepairPart.PlayDropAudio();
                activeDeckRepairPart = null;

                if (happoBoneLookAt != null)
                {
                    happoBoneLookAt.SetLookAtTarget(null);
                }
            }

            previousTouchingCollider = null;
        }

        previousTouchPos = touchPos;
    }

    private void UpdateRepairPartPos(DeckRepairPart part, Vector3 pos)
    {
        // Eases the part a deltaTime * 10 share of the remaining gap each frame; at 60 fps that is
        // about a sixth of the gap per frame.
        part.transform.position = Vector3.Lerp(part.transform.position, pos, Time.deltaTime * 10f);
    }

    private DeckRepairHole GetClosestRepairHole(DeckRepairPart part)
    {
        Vector3 partPos = part.transform.position;

        // Repaired holes stay in the search, so a nearby repaired hole can win and then be refused
        // by CanPlacePart. An empty array gives null.
        DeckRepairHole[] repairHoles = deckRepairTask.deckRepairHoles;
        DeckRepairHole closestHole = null;
        float distSqr = Mathf.Infinity;
        for (int i = 0; i < repairHoles.Length; i++)
        {
            DeckRepairHole repairHole = repairHoles[i];
            Vector3 holePos = repairHole.transform.position;
            Vector3 diff = partPos - holePos;
            float currentSqrDist = diff.sqrMagnitude;
            if (currentSqrDist < distSqr)
            {
                closestHole = repairHole;
                distSqr = currentSqrDist;
            }
        }

        return closestHole;
    }

    private bool CanPlacePart(DeckRepairPart part, DeckRepairHole hole)
    {
        if (hole.IsRepaired())
        {
            return false;
        }

        Vector3 holePos = hole.transform.position;
        Vector3 partPos = part.transform.position;
        Vector3 diff = holePos - partPos;
        float distSqr = diff.sqrMagnitude;
        // 0.36 is a squared distance, a 0.6 unit radius: a part 0.5 away gives 0.25 and is placed,
        // a part 0.7 away gives 0.49 and is refused.
        float maxSqrDist = 0.36f;
        if (distSqr < maxSqrDist)
        {
            return true;
        }

        return false;
    }
}
