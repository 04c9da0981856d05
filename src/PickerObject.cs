using UnityEngine;

/// <summary>
/// Base for draggable objects; tracks whether the Picker is holding it.
/// </summary>
public class PickerObject : PickerTarget {

    [HideInInspector]
    public Rigidbody rb;

    private bool _isHeld;
    /// <summary>
    /// Becomes the spring's connected anchor while held.
    /// </summary>
    public Vector3 pickupHeldOffset = Vector3.zero; //Local position to hold this PickerObject relative to the position that the Picker is holding it.

    override protected void Awake () {
        base.Awake();
        rb = GetComponent<Rigidbody>();
    }

    public virtual void PickedUp () {
        _isHeld = true;
    }

    public virtual void Dropped () {
        _isHeld = false;
    }

    public virtual void DroppedOnInteractable () {
        _isHeld = false;
    }

    public bool IsHeld () { //Returns whether this PickerObject is currently being held.
        return _isHeld;
    }

    virtual public void Update () {

    }

    virtual public void FixedUpdate () {

    }

    public virtual void ZeroVelocity () {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }
}
