/*
 * Gives each draggable repair part (a bin lid or wooden planks) a home pose taken from the scene,
 * plus a placed flag that the picker reads. A part either returns to that floor pose or snaps to a
 * hole pose, instantly or through position and rotation tweens whose length grows with distance.
 * Being placed shows the nails model. Pickup and drop sounds get their audio IDs from the part
 * type.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class DeckRepairPart : MonoBehaviour
{
    // The type of Deck Repair Part to select in the inspector
    public enum DeckRepairPartType { DustbinLid, WoodenPlanks };
    /// <summary>
    /// Chooses the middle fragment of the pickup and drop audio IDs.
    /// </summary>
    public DeckRepairPartType type;

    public GameObject nailsModel;

    private Vector3 floorPos;
    private Quaternion floorRot;

    /// <summary>
    /// Kept so a new move can stop a running one; the tween's completion callback nulls it.
    /// </summary>
    private TweenBase movementTween;
    private TweenBase rotationTween;

    private bool isPlaced;

    private void Awake()
    {
        // Captures the pose the part has in the scene at load; Reset and ResetToFloor both return
        // the part to this pose.
        floorPos = transform.position;
        floorRot = transform.rotation;
    }

    public void Reset()
    {
        transform.position = floorPos;
        transform.rotation = floorRot;

        // Unlike ResetToFloor, Reset also hides the nails, so it fully undoes a placement.
        nailsModel.SetActive(false);

        isPlaced = false;
    }

    public void ResetToFloor(bool instant)
    {
        if (instant)
        {
            transform.position = floorPos;
            transform.rotation = floorRot;
        }
        else
        {
            float duration = GetDurationForMovement(transform.position, floorPos);
            PlayMoveToTarget(floorPos, duration);
            PlayRotateToTarget(floorRot, duration);
        }

        isPlaced = false;
    }

    public void SnapToTarget(Vector3 targetPos, Vector3 targetRot, bool instant)
    {
        if (instant)
        {
            transform.position = targetPos;
            // targetRot is a set of Euler angles in degrees, converted here to a quaternion.
            transform.rotation = Quaternion.Euler(targetRot.x, targetRot.y, targetRot.z);
        }
        else
        {
            float duration = GetDurationForMovement(transform.position, targetPos);
            PlayMoveToTarget(targetPos, duration);
            PlayRotateToTarget(Quaternion.Euler(targetRot.x, targetRot.y, targetRot.z), duration);
        }

        // Marked as placed straight away, even while the tween is still moving it, so the picker
        // can no longer pick it up.
        isPlaced = true;

        nailsModel.SetActive(true);
    }

    private void PlayMoveToTarget(Vector3 pos, float duration)
    {
        // Stopping the running tween keeps two position tweens from fighting over the transform.
        if (movementTween != null && movementTween.Status == Tween.TweenStatus.Running)
        {
            movementTween.Stop();
        }

        movementTween = Tween.Position(transform, pos, duration, 0f, Tween.EaseOut,
                                       Tween.LoopType.None, null, () =>
                                       {
                                           movementTween = null;
                                       });
    }

    public void PlayRotateToTarget(Quaternion rot, float duration)
    {
        if (rotationTween != null && rotationTween.Status == Tween.TweenStatus.Running)
        {
            rotationTween.Stop();
        }

        // Public because the picker calls it directly to tilt a held part when the touch moves
        // between its drag planes.
        rotationTween = Tween.Rotation(transform, rot, duration, 0f, Tween.EaseOut,
                                       Tween.LoopType.None, null, () =>
                                       {
                                           rotationTween = null;
                                       });
    }

    public Quaternion GetFloorRotation()
    {
        return floorRot;
    }

    public bool IsPlacedCorrectly()
    {
        return isPlaced;
    }

    private float GetDurationForMovement(Vector3 startPos, Vector3 targetPos)
    {
        float distFactor = 0.2f;    // the movement duration factors with the distance the object
                                    // travelling
        float distance = Vector3.Distance(targetPos, startPos);
        // Example: a part 3 units from its target tweens for 3 * 0.2 = 0.6 s; a part already at
        // its target gets a zero duration.
        return distance * distFactor;
    }

    public void PlayPickupAudio()
    {
        string audioID = "pirate_water_";
        // DustbinLid builds "pirate_water_lid_pick_up" and WoodenPlanks builds
        // "pirate_water_wood_pick_up"; any other type would add no middle fragment.
        switch (type)
        {
            case DeckRepairPartType.DustbinLid:
                audioID += "lid";
                break;

            case DeckRepairPartType.WoodenPlanks:
                audioID += "wood";
                break;
        }
        audioID += "_pick_up";
        AudioController.Play(audioID, transform.position, transform, 0.75f);
    }

    public void PlayDropAudio()
    {
        string audioID = "pirate_water_";
        switch (type)
        {
            case DeckRepairPartType.DustbinLid:
                audioID += "lid";
                break;

            case DeckRepairPartType.WoodenPlanks:
                audioID += "wood";
                break;
        }
        audioID += "_drop";
        AudioController.Play(audioID, transform.position, transform, 0.75f);
    }
}
