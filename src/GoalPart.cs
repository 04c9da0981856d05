/*
 * Moves a goal piece between a recorded resting pose on the floor and a placed pose beside a
 * stencil, and records whether it is placed. The caller must store the floor pose with
 * UpdateOnFloorVariables before calling ResetToFloor. SnapToTarget moves the piece from the
 * stencil position by an offset that depends on the stencil type. Position and rotation tweens use
 * the same distance-based duration. Starting a new tween of either kind stops a running one, and
 * the instant path stops both before it sets the transform.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class GoalPart : MonoBehaviour {

	public enum GoalPartType {
		Branch,
		Flag,
		Pipe,
		Plank,
		Post
	}
	public GoalPartType type;

	public Collider hitCollider;

	// Vertical
	public Vector3 verticalPlacementOffset = new Vector3(0f, 0.925f, 0f);

	// Horizontal
	public Vector3 horizontalPlacementOffset = new Vector3(0.925f, 0f, 0f);

	// Resting position
	public Vector3 onFloorLocalPos = Vector3.zero;
	public Vector3 onFloorLocalRot = Vector3.zero;

	/// <summary>
	/// These stay as Vector3.zero and an all-zero quaternion until UpdateOnFloorVariables sets
	/// them.
	/// </summary>
	private Vector3 floorPos;
	private Quaternion floorRot;

	private TweenBase movementTween;
	private TweenBase rotationTween;

	private bool isPlaced;

	public void UpdateOnFloorVariables(Vector3 pos, Quaternion rot) {
		floorPos = pos;
		floorRot = rot;
	}

	public void PlayPickupAudio() {
		string audioName = "football_pickup_";
		switch (type) {
		case GoalPartType.Branch:
			audioName += "branch";
			break;
		case GoalPartType.Flag:
			audioName += "white_tube";
			break;
		case GoalPartType.Pipe:
			audioName += "pipe";
			break;
		case GoalPartType.Plank:
			audioName += "plank";
			break;
		case GoalPartType.Post:
			audioName += "white_pillar";
			break;
		}
		AudioController.Play(audioName);
	}

	public void ResetToFloor(bool instant = false) {
		if (instant) {
			if (movementTween != null) movementTween.Stop();
			if (rotationTween != null) rotationTween.Stop();
			transform.position = floorPos;
			transform.rotation = floorRot;
		} else {
			float duration = GetDurationForMovement(transform.position, floorPos);
			PlayMoveToTarget(floorPos, duration);
			PlayRotateToTarget(floorRot, duration);
		}

		// The flag is cleared straight away, while the tween back to the floor may still be
		// running.
		isPlaced = false;
	}

	// The stencil targetPos is the goalpart's position.
	public void SnapToTarget(Vector3 targetPos, Vector3 targetRot, GoalPartStencil.StencilType stencilType, bool instant = false) {
		// The goalPart position will depend on stencil type (do before rotation)
		Vector3 newPos = targetPos;
		// Using the default offsets, Left and Right raise the piece by 0.925 on Y, TopLeft moves
		// it +0.925 on X and TopRight moves it -0.925 on X. Any other stencil type uses the target
		// position as it is. For example, a TopRight target at (1,0,0) puts the piece at
		// (0.075,0,0).
		switch (stencilType) {
		case GoalPartStencil.StencilType.Left:
		case GoalPartStencil.StencilType.Right:
			newPos += verticalPlacementOffset;
			break;
		case GoalPartStencil.StencilType.TopLeft:
			newPos += horizontalPlacementOffset;
			break;
		case GoalPartStencil.StencilType.TopRight:
			newPos -= horizontalPlacementOffset;
			break;
		}

		if (instant) {
			if (movementTween != null) movementTween.Stop();
			if (rotationTween != null) rotationTween.Stop();
			transform.position = newPos;
			transform.rotation = Quaternion.Euler(targetRot.x, targetRot.y, targetRot.z);
		} else {
			float duration = GetDurationForMovement(transform.position, newPos);
			PlayMoveToTarget(newPos, duration);
			PlayRotateToTarget(Quaternion.Euler(targetRot.x, targetRot.y, targetRot.z), duration);
		}

		// The piece counts as placed as soon as the move starts, not when the tween ends.
		isPlaced = true;
	}

	private void PlayMoveToTarget(Vector3 pos, float duration) {
		// Stopping the running tween first stops two position tweens from driving the same
		// transform at once.
		if (movementTween != null && movementTween.Status == Tween.TweenStatus.Running) {
			movementTween.Stop();
		}
		// The finish callback clears the field, so a later call does not try to stop a tween that
		// has already ended.
		movementTween = Tween.Position(transform, pos, duration, 0f, Tween.EaseOut, Tween.LoopType.None, null, delegate() {
			movementTween = null;
		});
	}

	public void PlayRotateToTarget(Quaternion rot, float duration = 0.5f) {
		if (rotationTween != null && rotationTween.Status == Tween.TweenStatus.Running) {
			rotationTween.Stop();
		}
		rotationTween = Tween.Rotation(transform, rot, duration, 0f, Tween.EaseOut, Tween.LoopType.None, null, delegate() {
			rotationTween = null;
		});
	}

	public Quaternion GetFloorRotation() {
		return floorRot;
	}

	public bool IsPlacedCorrectly() {
		return isPlaced;
	}

	private float GetDurationForMovement(Vector3 startPos, Vector3 targetPos) {
		// The duration is 0.2 s per world unit, so a 5-unit move takes 1 s and a move of zero
		// distance takes 0 s.
		return Vector3.Distance(targetPos, startPos)*0.2f;
	}
}
