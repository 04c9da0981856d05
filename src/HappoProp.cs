/*
 * Drives a pickable prop through a small state machine. The prop rests at its start position, can
 * pulse in scale, can be held, attached to a bone of a Happo, or dropped on the floor. After ten
 * seconds on the floor it shrinks to zero, snaps back to its recorded start transform and grows
 * back, with physics off while it resets. Attaching and detaching switch the rigidbody and this
 * object's colliders together. Subclasses hook in through the virtual attach, detach, sound and
 * animation-event methods.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;
using System.Collections.Generic;

public class HappoProp : PickerObject
{
    public enum PropState
    {
        AtStartPos,
        Pulsing,
		Held,
		InteractingWithHappo,
        OnFloor,
		Resetting
	}

    public bool isLoopingAnimation = false;
	public string happoAnimTriggerName = string.Empty;

    public string parentHappoBoneName = string.Empty;

    public Vector3 heldRotation = Vector3.zero;

    public Vector3 attachedLocalPosition = Vector3.zero;
    public Vector3 attachedLocalRotation = Vector3.zero;

	public string sfxID = string.Empty;
	public Collider resetCollider;

	/// <summary>
	/// Holds the pulse or floor-shrink tween so PickedUp can stop it; the reset grow-back tween is
	/// not stored here.
	/// </summary>
	private TweenBase scaleTween;

	protected PropState currentState;

    protected Happo interactingHappo = null;

	protected Collider[] propColliders;

	protected Vector3 startPos;
    protected Vector3 startScale;
	protected Quaternion startRot;
	protected Transform previousParent;

    /// <summary>
    /// Seconds a dropped prop lies on the floor before the reset begins; Dropped refills
    /// onFloorTimer to this value.
    /// </summary>
    private const float OnFloorDuration = 10.0f;
    protected float onFloorTimer = OnFloorDuration;

	protected override void Awake()
    {
		base.Awake();

		// Only colliders on this object itself are gathered, not those on children, and
		// SetCollidersEnabled switches exactly these.
		propColliders = GetComponents<Collider>();
		// The start transform is captured once, and every reset returns the prop to it in world
		// space.
		startPos = transform.position;
        startScale = transform.localScale;
		startRot = transform.rotation;
	}

    public override bool CanInteract(PickerObject pickup)
    {
        // Props never accept other pickups dropped onto them.
        return false;
    }

    public override void PickedUp()
	{
		base.PickedUp();

		// Stopping a running pulse or shrink keeps it from overriding the scale restored below,
		// and keeps a shrink from calling ResetToStartPos after pick-up.
		if (scaleTween != null)
		{
			scaleTween.Stop();
			scaleTween = null;
		}

		// localEulerAngles makes heldRotation relative to the current parent.
		transform.localEulerAngles = heldRotation;
        transform.localScale = startScale;

		currentState = PropState.Held;

		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("prop_name", this.gameObject.name);
		AnalyticsModule.TrackAction("prop_picked_up", data);
	}

	public override void Dropped()
	{
		base.Dropped();

		onFloorTimer = OnFloorDuration;
		currentState = PropState.OnFloor;
	}

	public virtual void AttachToHappo(Happo happo)
	{
        // Remembered so DetachFromHappo can put the prop back under the same parent.
        previousParent = transform.parent;

        // Kinematic with colliders off, the prop follows the bone through parenting alone.
        rb.velocity = Vector3.zero;
        rb.useGravity = false;
        rb.isKinematic = true;

        SetCollidersEnabled(false);

		Transform parentBone = MPUtilities.FindDeepChild(happo.transform, parentHappoBoneName);
		if (parentBone != null)
        {
			transform.parent = parentBone;

            transform.localPosition = attachedLocalPosition;
            transform.localEulerAngles = attachedLocalRotation;
        }
		else
		{
			Debug.Log("Happo bone " + parentHappoBoneName +
			" not found for prop " + transform.name);
		}

		PlayPropSFX();

        interactingHappo = happo;
		currentState = PropState.InteractingWithHappo;

		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("prop_name", this.gameObject.name);
		AnalyticsModule.TrackAction("prop_dropped_on_happo", data);
	}

    public virtual void DetachFromHappo(Happo happo, bool reset = false)
    {
        transform.parent = previousParent;
 
        SetCollidersEnabled(true);

        rb.useGravity = true;
        rb.isKinematic = false;
        rb.drag = 0.0f;
        rb.WakeUp();

        // With reset, only the base Dropped runs, so the floor timer and OnFloor state are skipped
        // and the prop goes straight to ResetToStartPos; otherwise this class's Dropped starts the
        // ten-second floor timer.
        if (reset)
        {
            base.Dropped();
            ResetToStartPos();
        }
        else
        {
            Dropped();
        }

        interactingHappo = null;
    }

    public virtual void PlayPropSFX()
	{
		// An empty sfxID means the prop has no sound.
		if (sfxID != string.Empty)
		{
			AudioController.Play(sfxID);
		}
	}

    public override void Update()
	{
		base.Update();

		switch (currentState)
		{
			case PropState.OnFloor:
        		// The timer counts down only while OnFloor, and the shrink starts once, on the
        		// frame it crosses zero.
        		if (onFloorTimer > 0.0f)
        		{
          	    	onFloorTimer -= Time.deltaTime;
          	    	if (onFloorTimer <= 0.0f)
          	    	{
              			PlayResetScaleDown();
          	    	}
        		}
			break;
		}
    }

    public override void FixedUpdate()
    {
		base.FixedUpdate();

		switch (currentState)
		{
			case PropState.OnFloor:
            	// Picker props shouldn't move past the z limit, so clamp it
            	Vector3 pos = transform.position;
            	// Zeroing the z velocity as well stops the body from pushing past -0.75 again on
            	// the next physics step.
            	if (pos.z < -0.75f)
            	{
                	pos.z = -0.75f;
                	transform.position = pos;

                	Vector3 vel = rb.velocity;
                	vel.z = 0.0f;
                	rb.velocity = vel;
            	}
			break;
		}
    }

	private void PlayResetScaleDown()
	{
		// Shrinks to zero over 0.25 s, and the tween's completion then calls ResetToStartPos.
		scaleTween = Tween.LocalScale(
			transform,
			Vector3.zero,
			0.25f, 0.0f, Tween.EaseIn, Tween.LoopType.None,
			null,
			ResetToStartPos, true);
	}

	public void ResetToStartPos()
	{
        // Physics stays off while Resetting and is restored only in ResetScaleUpComplete.
        currentState = PropState.Resetting;

		// Scale is forced to zero so that a direct call from DetachFromHappo also grows the prop
		// in from nothing.
		transform.localScale = Vector3.zero;
		rb.useGravity = false;
		rb.isKinematic = true;

		transform.position = startPos;
        transform.rotation = startRot;
        PlayResetScaleUp();
	}

	private void PlayResetScaleUp()
	{
		Tween.LocalScale(
			transform,
			startScale,
			0.25f, 0.0f, Tween.EaseOut, Tween.LoopType.None,
			null,
			ResetScaleUpComplete, true);
	}

    private void ResetScaleUpComplete()
    {
		currentState = PropState.AtStartPos;

		rb.useGravity = true;
		rb.isKinematic = false;
		rb.drag = 0.0f;
		rb.WakeUp();
    }

	public void PulseProp()
	{
		// Only a prop resting at its start pulses; held, floor or already-pulsing props ignore the
		// request.
		if (currentState != PropState.AtStartPos)
		{
			return;
		}

		currentState = PropState.Pulsing;
        PlayPulseScaleUp();
	}

	private void PlayPulseScaleUp()
	{
		// The pulse grows to 1.5 times startScale over 0.5 s, then shrinks back over 0.5 s, one
		// second in all, before PulseComplete returns the prop to AtStartPos.
		scaleTween = Tween.LocalScale(
			transform,
			startScale * 1.5f,
			0.5f, 0.0f, Tween.EaseInOut, Tween.LoopType.None,
			null,
			PlayPulseScaleDown, true);
	}

	private void PlayPulseScaleDown()
	{
		scaleTween = Tween.LocalScale(
			transform,
			startScale,
			0.5f, 0.0f, Tween.EaseInOut, Tween.LoopType.None,
			null,
			PulseComplete, true);
	}

	private void PulseComplete()
	{
		currentState = PropState.AtStartPos;
	}

	protected void SetCollidersEnabled(bool enabled)
	{
        for (int i = 0; i < propColliders.Length; ++i)
        {
            propColliders[i].enabled = enabled;
        }
	}

    public virtual void PropAnimationEventTriggered()
    {
    }
}
