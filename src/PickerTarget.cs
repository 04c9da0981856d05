using UnityEngine;

/// <summary>
/// Base for anything a held object can be dropped on; registers itself with the Picker in Start.
/// </summary>
public class PickerTarget : MonoBehaviour {

    public Animator attractAnimator;
    public Collider targetCollider;
    public bool autoAddToPicker = true;

    virtual protected void Awake () {
        if (targetCollider == null) {
            targetCollider = GetComponent<Collider>();
        }
    }
    virtual protected void Start () {
        // Start, not Awake, so Picker.Instance has had its Awake set it; with no Picker the target
        // is never registered.
        if (autoAddToPicker && Picker.Instance) {
            Picker.Instance.AddTarget(this);
        }
    }

    /// <summary>
    /// Check to see if a PickerObject can be interacted with this PickerTarget (i.e. can the item be attached to this target?), and if so, do whatever should happen when the PickerObject interacts.
    /// </summary>
    /// <param name="pickup"></param>
    /// <returns></returns>
    virtual public bool TryInteract (PickerObject pickup) {
        // Base version only checks; subclasses override it to also act on the pickup.
        return CanInteract(pickup);
    }

    /// <summary>
    /// Check to see if a PickerObject can interact with this PickerTarget (i.e. can the item be attached to this target?).
    /// </summary>
    /// <param name="pickup"></param>
    /// <returns></returns>
    virtual public bool CanInteract (PickerObject pickup) {
        // Default refuses everything, so a plain PickerTarget never interacts or attracts.
        return false;
    }

    /// <summary>
    /// Check to see if a PickerObject can interact with this PickerTarget, and if so, trigger an attraction animation (e.g. a Hope).
    /// </summary>
    /// <param name="pickup"></param>
    virtual public void TryAttract (PickerObject pickup) {
        // The parameter check avoids setting a bool on an animator that has no "attract"
        // parameter.
        if (CanInteract(pickup) && attractAnimator != null && MPUtilities.HasParameter("attract", attractAnimator)) {
            attractAnimator.SetBool("attract", true);
        }
    }

    /// <summary>
    /// Make this PickerTarget stop trying to attract PickerObjects.
    /// </summary>
    virtual public void StopAttract() {
        if (attractAnimator != null && MPUtilities.HasParameter("attract", attractAnimator)) {
            attractAnimator.SetBool("attract", false);
        }
    }
}
