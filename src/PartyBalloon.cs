/*
 * Runs a balloon through pump, inflation, free movement and popping. On the pump it starts at zero
 * scale, and each Inflate steps the rate index and tweens the scale up. The Inflating state blocks
 * further taps until the tween's callback sets it back. RemoveFromPump detaches it. After that,
 * LateUpdate either leaves it where outside MoveToPosition calls put it while touched, raises it
 * if it was released low, or bobs it. It also tilts it by horizontal speed. PlayPopBalloon flies
 * it along a spline while squashing and spinning it, then destroys the balloon and the spline
 * object.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class PartyBalloon : MonoBehaviour
{
	public enum BalloonState
	{
		Disabled,
		ConnectedToPump,
		Inflating,
		Detached,
		Popped
	}
	/// <summary>
	/// Index 0 is the empty starting scale. Three inflations reach 1, 1.25 and 1.5, and a fourth
	/// returns false.
	/// </summary>
	public float[] inflationRates = { 0f, 1f, 1.25f, 1.5f };
	public Color[] colours = { Color.red, Color.green, Color.blue, Color.yellow };

	public BalloonState currentState;
	public int currentInflationRate;

	private Spline activePopBalloonSpline;
	private TweenBase popBalloonTween;
	private Vector3 previousPos;
	private Vector3 droppedPos;
	private float droppedTime;
	private bool isTouched;
	private bool isRaisingToMinPosY;
	private const float MinPosY = 1.4f;
	private const float BobAmountY = 0.125f;

	public void SetColour(int colourIndex)
	{
		MeshRenderer mr = GetComponent<MeshRenderer>();
		// colourIndex must be within the colours array. Using renderer.material gives this balloon
		// its own material instance.
		mr.material.color = colours[colourIndex];
	}

	public void ConnectToPump(Transform parent, Vector3 localPos)
	{
		currentInflationRate = 0;
		transform.parent = parent;
		transform.localPosition = localPos;
		transform.localScale = Vector3.zero;
		previousPos = transform.position;
		currentState = BalloonState.ConnectedToPump;
	}

	public bool Inflate()
	{
		// double inflation tap guard
		if(currentState != BalloonState.ConnectedToPump ||
			currentInflationRate >= inflationRates.Length - 1)
		{
			return false;
		}

		currentInflationRate++;
		float scale = inflationRates[currentInflationRate];
		// The tween's completion callback puts the state back to ConnectedToPump, which allows the
		// next Inflate.
		Tween.LocalScale(transform, new Vector3(scale,scale,scale), 0.75f, 0f, Tween.EaseOut, Tween.LoopType.None, null, InflationAnimationComplete, true);
		currentState = BalloonState.Inflating;
		AudioController.Play("party_balloon_inflate");

		return true;
	}

	public bool IsInflating()
	{
		return currentState == BalloonState.Inflating;
	}

	private void InflationAnimationComplete()
	{
		currentState = BalloonState.ConnectedToPump;
	}

	public void RemoveFromPump(Transform parent)
	{
		if(currentState != BalloonState.ConnectedToPump)
		{
			return;
		}

		transform.parent = parent;
		currentState = BalloonState.Detached;

		PlayBalloonGrabSFX();
	}

	public void PlayBalloonGrabSFX()
	{
		AudioController.Play("party_balloon_grab");
	}

	public void TouchReleased()
	{
		SetIsTouched(false);

		if(transform.position.y < MinPosY)
		{
			// A balloon released below 1.4 rises until it is close to 1.85.
			isRaisingToMinPosY = true;
		}
	}

	public void SetIsTouched(bool touched)
	{
		isTouched = touched;
	}

	private void ApplyIdleBobMovement()
	{
		Vector3 topPos = droppedPos;
		// Sin(π/2 + elapsed) − 1 is 0 at drop time and reaches −2, so the bob starts at the
		// dropped point and sinks up to 0.25 below it every 2π s.
		topPos.y += BobAmountY * (Mathf.Sin((Mathf.PI / 2f) + (Time.time - droppedTime)) - 1f);
		transform.position = topPos;
	}

	public void MoveToPosition(Vector3 pos, float speed = 30)
	{
		if(currentState != BalloonState.Detached)
		{
			return;
		}

		if(pos.y < 0.05f)
		{
			pos.y = 0.05f;
		}

		// The lerp factor is deltaTime × speed. At 60 fps with speed 30 it moves halfway each
		// frame, and with speed 5 about 8%.
		Vector3 movePos = Vector3.Lerp(transform.position, pos, Time.deltaTime * speed);
		transform.position = movePos;

		// Recording each target as the drop point lets the bob start from wherever movement last
		// ended.
		droppedPos = movePos;
		droppedTime = Time.time;
	}

	private void UpdateRotation()
	{
		// tilt the balloon with momentum of in-game velocity
		Vector3 frameVelocity = transform.position - previousPos;
		// Frame movement in x × 100, clamped to ±70°. Moving 0.2 to the right in one frame gives a
		// 20° target tilt.
		float momentumTilt = Mathf.Clamp(frameVelocity.x * 100, -70, 70);
		Quaternion targetRotation = Quaternion.Euler(0f, 0f, momentumTilt);
		transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 40);
	}

	private void LateUpdate()
	{
		if(currentState == BalloonState.Detached)
		{
			if(isTouched == false)
			{
				if(isRaisingToMinPosY)
				{
					Vector3 pos = transform.position;
					float normalRisePos = 1.85f;
					pos.y = normalRisePos;
					MoveToPosition(pos, 5);
					// Within 0.1 of the target it stops rising and starts bobbing from that point.
					if(transform.position.y >= (normalRisePos - 0.1f))
					{
						isRaisingToMinPosY = false;
					}
				}
				else
				{
					ApplyIdleBobMovement();
				}
			}

			UpdateRotation();
			previousPos = transform.position;
		}
		else if(currentState == BalloonState.Popped && popBalloonTween != null && popBalloonTween.Status == Tween.TweenStatus.Running)
		{
			// Spins 90° per frame while the pop tween runs, so the speed depends on frame rate.
			transform.Rotate(new Vector3(90, 0, 0), Space.Self);
		}
	}

	public void PlayPopBalloon(Spline popBalloonSpline)
	{
		activePopBalloonSpline = popBalloonSpline;
		// A 2 s ease-in along the spline. Its completion callback destroys both the balloon and
		// the spline object.
		popBalloonTween = Tween.Spline(activePopBalloonSpline, transform, 0f, 1f, true, 2f, 0, Tween.EaseIn, Tween.LoopType.None, null, BalloonPopMovementComplete, true);
		Tween.LocalScale(transform, new Vector3(0.1f, 1f, 0.1f), 2f, 0, Tween.EaseIn, Tween.LoopType.None, null, null, true);
		currentState = BalloonState.Popped;
	}

	private void BalloonPopMovementComplete()
	{
		DestroyBalloon();
	}

	public void DestroyBalloon()
	{
		popBalloonTween = null;
		if(activePopBalloonSpline != null)
		{
			Destroy(activePopBalloonSpline.gameObject);
		}
		Destroy(gameObject);
	}
}
