using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

/// <summary>
/// This class is attached to an empty GameObject and is responsible for raycasting the mouse/finger position into the scene, and putting/keeping a PickerObject there.
/// </summary>
public class Picker : MonoBehaviour
{
    /// <summary>
    /// Props use a plane closer to the camera than Happos, so the same screen drag moves them
    /// through a different depth.
    /// </summary>
    public const float TouchPlaneHappoDepth = 0; //Z position of the InteractableTouchPlane collider when interacting with a Happo.
    public const float TouchPlanePropDepth = -0.75f; //Z position of the InteractableTouchPlane collider when interacting with a HappoProp.
    public const float TouchPosToPropAnchorOffsetY = 0.5f; //How far above prop's position to move when placing it over the touch position. This is so we don't block the user's view with the prop itself.

    private const float RaycastDist = 1000f;

    public static Picker Instance { get; internal set; }

    public Collider backPlane; //A large, invisible background that will always get hit by the raycast (we need this here because we're moving the Picker with the raycast hit point).
    public Camera raycastCamera;
    public CameraCanvasScroller cameraCanvasScroller; //Script which handles the side-to-side movement of the scene.

    private SpringJoint springJoint;
    private PickerObject pickup;
    private Rigidbody pickupRigidbody;
    private Happo latestHappoPickup; //Happo that the player most recently picked up. We keep track of this so that we can keep adjusting its friction even when it's no longer being held.
    private List<PickerTarget> targetList = new List<PickerTarget>(); //All the PickerTargets in the current scene.

    private void Awake() {
        Instance = this;
        springJoint = GetComponent<SpringJoint>();
    }

    private void LateUpdate() { //Use LateUpdate so that MPInput has already been updated for this frame.
        Vector2 touchPos = MPInput.GetTouchLocation();
        // The ray is built every frame, because both the picker move and the pickup test below use
        // it.
        Ray ray = raycastCamera.ScreenPointToRay(new Vector3(touchPos.x, touchPos.y, 0));
        RaycastHit hit;
        // Moving happens before the pickup check, so on the first frame the picker is already
        // under the finger when the spring is attached.
        if (MPInput.GetTouchBegan() || (pickup != null && MPInput.GetTouched())) { //If just starting the interaction, or currently holding down on something.
            if (backPlane.Raycast(ray, out hit, RaycastDist)) { //Do a raycast against the touch plane.

                Vector3 targetPos = hit.point;

                // IsAssignableFrom also matches subclasses of HappoProp; the Happo checks use
                // exact type equality, so a Happo subclass gets neither branch.
                if (pickup != null && typeof(HappoProp).IsAssignableFrom(pickup.GetType()) /* if pickup is a HappoProp*/) {
                    targetPos.y += TouchPosToPropAnchorOffsetY;
                }

                transform.localPosition = targetPos; //Move the Picker!

                if (pickup != null) {
                    if (pickup.GetType() == typeof(Happo)) {
                        Happo pickupAsHappo = (Happo)pickup;
                        bool hasIdea = false;
                        for (int i = 0; i < targetList.Count; i++) {
                            PickerTarget target = targetList[i];
                            if (target == pickup) continue;
                            // Only the first matching target is needed to show the idea bulb.
                            if (target.CanInteract(pickup) && target.targetCollider.Raycast(ray, out hit, RaycastDist)) { //Is there something to interact with in this spot?
                                pickupAsHappo.SetHasIdea(true, false);
                                hasIdea = true;
                                break;
                            }
                        }

                        if (!hasIdea) {
                            pickupAsHappo.SetHasIdea(false, false);
                        }
                    } else if (typeof(HappoProp).IsAssignableFrom(pickup.GetType())) {
                        SetNearbyHapposLookAtProp();
                        if (pickupRigidbody != null && pickupRigidbody.IsSleeping()) {
                            pickupRigidbody.WakeUp();
                        }
                    }
                }
            }
        }

        if (MPInput.GetTouchBegan()) { //Just started an interaction. Look for an Happo/HappoProp to pick up.
            string[] pickupLayerNames = { "Happo", "HappoProp" };

            if (Physics.Raycast(ray, out hit, RaycastDist, LayerMask.GetMask(pickupLayerNames))) {
                PickerObject touchedPickup = hit.transform.GetComponent<PickerObject>();
                if (touchedPickup != null) {
                    this.pickup = touchedPickup;

                    // The plane must be moved before any later raycast this touch, since it sets
                    // the depth the picker follows.
                    SetTouchPlaneDepthZ(pickup.GetType() == typeof(Happo) ? TouchPlaneHappoDepth : TouchPlanePropDepth); //Set back touch plane's Z position according to the type of PickerObject that was touched. It determines how closely and at what angle we raycast into the scene when moving the Picker.

                    pickupRigidbody = pickup.GetComponent<Rigidbody>();
                    pickupRigidbody.velocity = Vector3.zero;
                    // High drag damps the spring pull while held; ResetPickupRigidbody sets it
                    // back to zero on release.
                    pickupRigidbody.drag = 10f;
                    springJoint.connectedBody = pickupRigidbody;
                    springJoint.connectedAnchor = pickup.pickupHeldOffset;

                    if (typeof(HappoProp).IsAssignableFrom(pickup.GetType())) {
                        // Props are teleported to the picker instead of being pulled across by the
                        // spring.
                        pickup.transform.position = springJoint.transform.position; //Snap things!
                    } else if (pickup.GetType() == typeof(Happo)) {
                        latestHappoPickup = (Happo)pickup;
                        if (latestHappoPickup.boneLookAt) {
                            latestHappoPickup.boneLookAt.SetLookAtTarget(raycastCamera.transform, 0f);
                        }
                        SetHapposFrictionLevel(true);
                    }

                    pickup.PickedUp();

                    AudioObject audioObj = AudioController.Play("pick_up", pickup.transform.position, pickup.transform);
                    if (audioObj != null) {
                        AudioSource source = audioObj.GetComponent<AudioSource>();
                        source.minDistance = 5f;
                        source.maxDistance = 10f;
                        source.rolloffMode = AudioRolloffMode.Linear;
                        source.spatialBlend = 1f;
                    }

                    for (int i = 0; i < targetList.Count; i++) {
                        PickerTarget target = targetList[i];
                        if (target == pickup) continue;
                        target.TryAttract(touchedPickup);
                    }

                    // Scene scrolling is off while holding so a drag moves the object, not the
                    // camera.
                    cameraCanvasScroller.SetEnableHorizontalMovement(false);
                }
            }
        } else if (MPInput.GetTouchEnded() != Vector2.zero) { //Release whatever we had been holding. This can happen when the player stops simply tapping or finishes a drag, either way.
            if (pickup) {
                if (pickup.attractAnimator != null) {
                    pickup.attractAnimator.SetBool("pickup", false);
                }

                if (pickup.GetType() == typeof(Happo)) {
                    Happo pickupAsHappo = (Happo)pickup;
                    if (pickupAsHappo.boneLookAt) {
                        pickupAsHappo.boneLookAt.SetLookAtTarget(null, 0f);
                    }

                    if (pickupAsHappo.happoIdeaBulb.IsActive()) {
                        pickupAsHappo.SetHasIdea(false, true);
                    }
                }

                // Release order matters: the interaction is tried first, and its result picks
                // between interacting, resetting and a plain drop.
                bool canInteract = TryInteract(MPInput.GetTouchEnded());

                if (pickup.GetType() == typeof(Happo)) {
                    if (canInteract) {
                        // A Happo that lands on a target is stopped dead so it does not fly off
                        // its target.
                        pickupRigidbody.velocity = Vector3.zero;
                        pickupRigidbody.angularVelocity = Vector3.zero;
                    }
                    ResetPickupRigidbody();
                }
                else if (typeof(HappoProp).IsAssignableFrom(pickup.GetType()) && !canInteract) { //If the pickup is a HappoProp, and it cannot interact with nearby interactables, then it's NOT a draggable prop. Don't do anything immediately after releasing.
                    ResetPickupRigidbody();
                }

                if (canInteract) { //If not a prop, or is a prop that can interact with interactables, then let it do DroppedOnInteractable's stuff.
                    pickup.DroppedOnInteractable();
                } else if (typeof(HappoProp).IsAssignableFrom(pickup.GetType()) && IsPropOverResetCollider((HappoProp)pickup, MPInput.GetTouchEnded())) {
                    HappoProp happoProp = (HappoProp)pickup;
                    happoProp.ResetToStartPos();
                } else {
                    pickup.Dropped();
                }

                // Detaching must come after the drop calls above, which still read pickup and
                // pickupRigidbody.
                DetachPickup(); //Don't follow things anymore.
                StopAllHappoLookAts(); //Everyone quit staring at the prop!
                SetHapposFrictionLevel(false);

                for (int i = 0; i < targetList.Count; i++) { //Stop attracting things.
                    targetList[i].StopAttract();
                }
            }

            // Runs on every release, even when nothing was held.
            cameraCanvasScroller.SetEnableHorizontalMovement(true);
        }

        if (pickup != null) { //Keep holding onto this like a jerk.
            // Only while holding; lets a held object near the edge drag the scene along.
            cameraCanvasScroller.CheckApplyCameraScrollMovement(); //Check to see if we're holding something near the edge of the screen. If so, add drag force to the camera scrolling.
        }
    }

    /// <summary>
    /// Add a PickerTarget to this Picker's target list.
    /// </summary>
    /// <param name="target"></param>
    public void AddTarget (PickerTarget target) {
        // Duplicates are skipped so one target is never checked twice per frame.
        if (!targetList.Contains(target)) {
            targetList.Add(target);
        }
    }

    /// <summary>
    /// Remove a PickerTarget from this Picker's target list.
    /// </summary>
    /// <param name="target"></param>
    public void RemoveTarget (PickerTarget target) {
        if (targetList.Contains(target)) {
            targetList.Remove(target);
        }
    }

    private bool TryInteract (Vector2 touchPos) {
        for (int i = 0; i < targetList.Count; i++) {
            PickerTarget target = targetList[i];
            if (target == pickup) continue;
            // The first target under the finger that accepts wins; later targets are not tried.
            if (MPInput.TouchingGameObject(touchPos, raycastCamera, target.targetCollider.gameObject) && target.TryInteract(pickup)) { //Check if there's a PickerTarget under our finger.
                return true;
            }
        }

        return false;
    }

    private void SetHapposFrictionLevel (bool holdingHappo) {
        for (int i = 0; i < targetList.Count; i++) {
            PickerTarget target = targetList[i];
            if (target.GetType() == typeof(Happo)) {
                Happo targetHappo = (Happo)target;
                targetHappo.SetFrictionLevel(holdingHappo);
            }
        }
    }

    private void SetNearbyHapposLookAtProp () {
        if (pickup == null) return;
        for (int i = 0; i < targetList.Count; i++) {
            PickerTarget target = targetList[i];
            if (target.GetType() == typeof(Happo)) {
                Happo targetHappo = (Happo)target;
                // Squared distance under 4 means Happos within 2 units look at the prop.
                if (Vector3.SqrMagnitude(pickup.transform.position - targetHappo.transform.position) < 4) {
                    targetHappo.boneLookAt.SetLookAtTarget(pickup.transform, -1f);
                } else {
                    targetHappo.boneLookAt.SetLookAtTarget(null, 0f);
                }
            }
        }
    }

    private void StopAllHappoLookAts () {
        for (int i = 0; i < targetList.Count; i++) {
            PickerTarget target = targetList[i];
            if (target.GetType() == typeof(Happo)) {
                Happo targetHappo = (Happo)target;
                targetHappo.boneLookAt.SetLookAtTarget(null, 0f);
            }
        }
    }

    private void ResetPickupRigidbody() {
        pickupRigidbody.isKinematic = false;
        pickupRigidbody.drag = 0f;
        pickupRigidbody.WakeUp();
    }

    private void DetachPickup() {
        springJoint.connectedBody = null; //Stop holding it.
        springJoint.connectedAnchor = Vector3.zero;
        pickup = null; //We don't have anything anymore.
        pickupRigidbody = null;
    }

    private bool IsPropOverResetCollider(HappoProp prop, Vector2 touchPos) {
        Collider resetCol = prop.resetCollider;
        if (resetCol != null) {
            Ray ray = raycastCamera.ScreenPointToRay(touchPos);
            RaycastHit hit;
            // Infinite range, so any reset collider under the touch counts no matter its depth.
            if (resetCol.Raycast(ray, out hit, Mathf.Infinity)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the Z depth of the back touch plane. It's how we know how anchored the Picker should be to its initial raycast hit depth when we move it around (i.e. how much the Picker will scale along Z when looking at it closeup vs. farther away).
    /// </summary>
    /// <param name="z"></param>
    void SetTouchPlaneDepthZ (float z) {
        Vector3 newPos = backPlane.transform.localPosition;
        newPos.z = z;
        backPlane.transform.localPosition = newPos;
    }

    /// <summary>
    /// Returns whether the player is currently holding a PickerObject.
    /// </summary>
    /// <returns></returns>
    public bool IsHoldingPickup () {
        return pickup != null;
    }

    /// <summary>
    /// Get the currently held PickerObject.
    /// </summary>
    /// <returns></returns>
    public PickerObject GetCurrentlyHeldPickup () {
        return pickup;
    }

    /// <summary>
    /// Get the most recently picked up Happo.
    /// </summary>
    /// <returns></returns>
    public Happo GetLatestHappoPickup () {
        return latestHappoPickup;
    }
}
