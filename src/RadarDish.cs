/*
 * Lets a tap on the dish trigger a short show. The dish turns two full turns over five seconds
 * while a UFO, hidden at start, appears and travels its spline once over the same five seconds,
 * then hides again. Input is read only while the view camera is active, and isAnimating blocks new
 * taps until the UFO path completes.
 */
using UnityEngine;
using Pixelplacement;

public class RadarDish : MonoBehaviour
{
	public Camera viewCamera;
	public Transform radarRotateTransform;
	public Transform ufoTransform;
	public Spline ufoSplinePath;
	
	private Vector2 touchStartPos;

	private bool isAnimating = false;
	
	// Use this for initialization
	private void Awake()
	{		
		ufoTransform.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	private void Update()
	{
		if (viewCamera.gameObject.activeInHierarchy)
		{
			ProcessInput();
		}
	}
	
	private void ProcessInput()
	{
		Vector2 touchPos = MPInput.GetTouchEnded();
		// On the frame a touch begins, only its start position is recorded, so the tap test below
		// can't pass on that same frame.
		if (MPInput.GetTouchBegan())
		{
			touchStartPos = MPInput.GetTouchLocation();
		}
		else if (touchPos != Vector2.zero &&
			Vector2.Distance(touchPos, touchStartPos) < Screen.dpi && 
			isAnimating == false &&
		    MPInput.TouchingGameObject(touchPos, viewCamera, this.gameObject, true, Mathf.Infinity, LayerMask.NameToLayer("TouchPlane")))
		{
			PlayUFOAnimation();			
		}
	}
	
	/// <summary>
	/// Doesn't check isAnimating itself; only the tap path does.
	/// </summary>
	public void PlayUFOAnimation()
	{
		isAnimating = true;

		Tween.Rotate(radarRotateTransform, new Vector3(0.0f, -720.0f, 0.0f), Space.Self, 5.0f, 0.0f,
		             Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		
		StartUFOMovementSpline();

        // Plays at the dish and attached to it, fully 3D with linear falloff between 8 and 15
        // units.
        AudioObject dishSFX = AudioController.Play("rocket_dish", transform.position, transform);
        if (dishSFX != null)
        {
            AudioSource audioSource = dishSFX.GetComponent<AudioSource>();
            audioSource.minDistance = 8.0f;
            audioSource.maxDistance = 15.0f;
            audioSource.spatialBlend = 1.0f;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
        }
	}
	
	private void StartUFOMovementSpline()
	{
		ufoTransform.gameObject.SetActive(true);

		// Tweens a 0 to 1 value whose updates set the first follower's percentage, moving the UFO
		// along the spline; the spline needs at least one follower.
		Tween.Value(
			0.0f,
			1.0f,
			UpdateMovementRatio,
			5.0f,
			0.0f,
			Tween.EaseLinear, Tween.LoopType.None,
			null,
			UFOPathMovementComplete,
			true);
	}
	
	private void UpdateMovementRatio(float ratio)
    {
        ufoSplinePath.followers[0].percentage = ratio;
    }
	
    private void UFOPathMovementComplete()
    {
		isAnimating = false;
		ufoTransform.gameObject.SetActive(false);
    }
}
