/*
 * Pie that Init places with physics off, then ThrowPie moves along a spline ending at the target
 * before physics is switched on with a forward push. On its first trigger contact while InAir it
 * raises the board, face or miss event and destroys itself. Physics stays kinematic with
 * collisions off until the spline tween finishes.
 */
using UnityEngine;
using Pixelplacement;

public class ThrowablePie : MonoBehaviour {

	public delegate void PieThrowDelegate(ThrowablePie pie);
	public event PieThrowDelegate PieHitBoardEvent;
	public event PieThrowDelegate PieHitFaceEvent;
	public event PieThrowDelegate PieMissedEvent;

	public enum PieState {
		Ready, InAir, Hit
	};
	/// <summary>
	/// Ready after Init, InAir while thrown, Hit after the first trigger contact; only InAir reacts
	/// to triggers.
	/// </summary>
	public PieState currentState;

	/// <summary>
	/// Local position from the last Update while InAir; SplineMovementFinished subtracts it to get
	/// the final travel direction.
	/// </summary>
	private Vector3 previousPosition = Vector3.zero;
	private PerformancePayoff activityPayoff;
	private Spline movementSpline;
	private Transform wheelTransform;
	private Rigidbody rb;
	private Collider pieCollider;
	private Renderer pieRenderer;
	private bool playedSplatSFX;

	private void Awake() {
		rb = GetComponent<Rigidbody>();
		pieCollider = GetComponent<Collider>();
		pieRenderer = GetComponent<Renderer>();
	}

	public void Init(PerformancePayoff payoff, Spline spline, Transform wheel, Vector3 pos) {
		activityPayoff = payoff;
		movementSpline = spline;
		wheelTransform = wheel;

		transform.position = pos;
		transform.localEulerAngles = Vector3.zero;

		DisablePhysics();
		currentState = PieState.Ready;
	}

	public void ThrowPie(Vector3 targetPos, float duration) {
		// Moves the spline's last anchor to the target, so the 0-to-1 spline tween ends there.
		movementSpline.Anchors[movementSpline.Anchors.Length-1].transform.position = targetPos;
		Tween.LocalRotation(transform, Quaternion.Euler(90f, 0, 0), duration);
		Tween.Spline(movementSpline, transform, 0, 1f, false, duration, 0, Tween.EaseLinear, Tween.LoopType.None, null, SplineMovementFinished);
		// Parallel value tween over the same duration, used only to time the splat sound.
		Tween.Value(0f, 1f, SplineMovementProgress, duration, 0, Tween.EaseLinear);
		playedSplatSFX = false;

		currentState = PieState.InAir;
	}

	private void SplineMovementProgress(float ratioComplete) {
		// Plays once at 80% of the throw; e.g. a 1-second throw splats at 0.8 seconds, before the
		// pie arrives.
		if(ratioComplete >= 0.8f && !playedSplatSFX) {
			AudioController.Play("pie_splat");
			playedSplatSFX = true;
		}
	}

	private void SplineMovementFinished() {
		EnablePhysics();
		Vector3 localPos = transform.localPosition;
		// Update stored the previous frame's position, so this is the last frame's movement;
		// normalized and scaled, it gives an impulse of magnitude 2.5, or zero if the pie did not
		// move.
		Vector3 dirVec = localPos - previousPosition;
		dirVec.Normalize();
		ApplyMovementForce(dirVec * 2.5f);
	}

	private void EnablePhysics() {
		rb.isKinematic = false;
		rb.detectCollisions = true;
	}

	private void DisablePhysics() {
		rb.isKinematic = true;
		rb.detectCollisions = false;
	}

	private void ApplyMovementForce(Vector3 force) {
		rb.AddForce(force, ForceMode.Impulse);
	}

	private void OnTriggerEnter(Collider other) {
		if(currentState == PieState.InAir) {
			if(other.gameObject.tag == "SpinBoard") {
				// Parenting to the wheel makes the stuck pie ride along with it.
				transform.parent = wheelTransform;
				DisablePhysics();
				pieCollider.enabled = false;
				// Activate payoff function
				if(PieHitBoardEvent != null) {
					PieHitBoardEvent(this);
				}
				// Set after the event, so handlers still see the pie as InAir.
				currentState = PieState.Hit;
				DestroyPie();
			}
			else if(other.gameObject.tag == "SpinBoardHead") {
				transform.parent = wheelTransform;
				// Face hits snap to a fixed spot in the wheel's local space.
				transform.localPosition = new Vector3(0, 0.2f, -0.8f);
				DisablePhysics();
				pieCollider.enabled = false;
				
				// Activate payoff function
				if(PieHitFaceEvent != null) {
					PieHitFaceEvent(this);
				}
				currentState = PieState.Hit;
				DestroyPie();
			} else {
				Debug.Log("ERROR HIT: " + other.gameObject.name);
				if(PieMissedEvent != null) {
					PieMissedEvent(this);
				}
				currentState = PieState.Hit;
				DestroyPie();
			}
		}
	}

	private void Update() {
		if(currentState == PieState.InAir) {
			previousPosition = transform.localPosition;
		}
	}

	private void FadeOutAndDestroyPie() {
		Tween.Color(pieRenderer, new Color(1f, 1f, 1f, 0f), 1f, 1f, Tween.EaseLinear, Tween.LoopType.None, null, DestroyPie);
	}

	private void DestroyPie() {
		// Unity's overloaded null check skips an object that is already destroyed.
		if(this != null && gameObject != null) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset.
	/// </summary>
	private void Reset() {
		currentState = PieState.Ready;
	}
}
