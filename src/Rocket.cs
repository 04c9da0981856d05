/*
 * Steers a 2D physics rocket by touch. While the screen is held outside UI, velocity eases toward
 * maxVelocity in the direction from screen centre to the finger; on release it eases toward zero.
 * The body turns to face its velocity and the model turns with it, boost particle lifetime follows
 * speed, and an engine loop plays only while touching. A ten-sample history of physics-step speeds
 * sets the volume of impact sounds.
 */
using UnityEngine;
using Pixelplacement;

public class Rocket : MonoBehaviour
{
	public ParticleSystem boostPS;
	public GameObject rocketModel;
	
	public float maxVelocity = 15.0f;
	
	/// <summary>
	/// Set on the first touch and never cleared here; the payoff reads it to end its initial boost
	/// and to show the complete button.
	/// </summary>
	public bool hasMoved = false;

	private Rigidbody2D rb;
	private Vector2 velocity = Vector2.zero;

	/// <summary>
	/// The last ten FixedUpdate speeds, newest at index 0; all start at zero, so early averages are
	/// low.
	/// </summary>
	private float[] velocityHistory = new float[10];

	private AudioObject rocketEngineSFX;

	private void Awake()
	{
		rb = GetComponent<Rigidbody2D>();
	}

	private void Start()
    {
	}
	
	private void FixedUpdate()
	{
		ProcessInput();

		// Shifts every entry one slot older, dropping the oldest, before writing the current
		// speed.
		for (int i = velocityHistory.Length - 1; i > 0; --i)
		{
			velocityHistory[i] = velocityHistory[i - 1];
		}
		velocityHistory[0] = rb.velocity.magnitude;
	}

	private void ProcessInput()
    {
		if (MPInput.GetTouched() == true && MPUtilities.IsPointerOverUIObject() == false)
        {
			Vector2 touchPos = MPInput.GetTouchLocation();
			Vector2 touchOffsetFromCentre = new Vector2(touchPos.x - Screen.width * 0.5f, touchPos.y - Screen.height * 0.5f);

			UpdateVelocity(touchOffsetFromCentre);
			UpdateRotationX();
			UpdateRotationY();
			
			this.hasMoved = true;

			if (this.rocketEngineSFX == null)
			{
				this.rocketEngineSFX = AudioController.Play("rocket_engine_loop", 1.0f, 0.0f, 0.0f);
			}
		}
		else
		{
			UpdateVelocity(Vector2.zero);

            if (this.rocketEngineSFX != null)
            {
				this.rocketEngineSFX.Stop(0.5f);
				this.rocketEngineSFX = null;
            }
		}
	}

	public void UpdateVelocity(Vector2 touchOffset)
    {
		// Only direction counts: any nonzero offset targets full maxVelocity, while a zero offset
		// normalises to zero and targets a stop.
		Vector2 targetVelocity = touchOffset.normalized * this.maxVelocity;

		// With a 0.02 s step, t is 0.1, so easing from 0 toward 15 gives 1.5, then 2.85.
		this.velocity.x = Mathf.Lerp(this.velocity.x, targetVelocity.x, Time.deltaTime * 5.0f);
		this.velocity.y = Mathf.Lerp(this.velocity.y, targetVelocity.y, Time.deltaTime * 5.0f);

        // The body's velocity is overwritten from the smoothed field rather than read back from
        // physics.
        this.rb.velocity = this.velocity;

        // Speed divided by maxVelocity gives 0 to 1 for the particle lifetime multiplier.
        SetBoostParticleSpeedMultiplier(this.velocity.magnitude * (1.0f / this.maxVelocity));
    }
	
	private void UpdateRotationX()
	{
		float rotationRadians = Mathf.Atan2(this.velocity.y, this.velocity.x);
		float rotationDegrees = rotationRadians * Mathf.Rad2Deg;		
		Quaternion rotation = this.transform.rotation;
		// Atan2 measures from +X, and subtracting 90 points local up along the velocity; moving
		// straight up gives 90, then 0.
		Quaternion newRotation = Quaternion.Euler(0.0f, 0.0f, rotationDegrees - 90.0f);
		Quaternion lerpedRotation = Quaternion.Slerp(rotation, newRotation, Time.deltaTime * 25.0f);
		
		this.transform.rotation = lerpedRotation;
  	}
    
	private void UpdateRotationY()
	{
		Vector3 localEulerAngles = this.rocketModel.transform.localEulerAngles;
		// Turns the model about its local Y by 180 plus four times the body's Z angle.
		localEulerAngles.y = 180.0f + this.transform.localEulerAngles.z * 4.0f;
		this.rocketModel.transform.localEulerAngles = localEulerAngles;
	}
	
	private void SetBoostParticleSpeedMultiplier(float multiplier)
    {
		ParticleSystem.MainModule main = boostPS.main;
		main.startLifetimeMultiplier = multiplier;
	}

    private void OnCollisionEnter2D(Collision2D other)
    {
        float velocityAvg = GetVelocityAverage();
		// No sound when the ten-sample average is zero, as before the rocket has ever moved.
		if (velocityAvg > 0.0f)
        {
			float volume = GetAudioVolumeFromVelocity(velocityAvg);
			AudioController.Play("rocket_impact", this.transform.position, this.transform, volume, 0.0f, 0.0f);
        }
    }

    private float GetVelocityAverage()
    {
		float avg = 0.0f;
        foreach(float vel in this.velocityHistory)
        {
			avg += vel;
        }
		return avg /= this.velocityHistory.Length;
    }

	/// <summary>
	/// Maps speed linearly from 0 to maxVelocity onto a volume of 0 to 1, clamped; with maxVelocity
	/// 15, an average of 6 gives 0.4.
	/// </summary>
	private float GetAudioVolumeFromVelocity(float vel)
	{
        float inMin = 0.0f;
        float inMax = this.maxVelocity;
        float inDist = inMax - inMin;

        vel = Mathf.Clamp(vel, inMin, inMax);

        float outMin = 0.0f;
        float outMax = 1.0f;
        float outDist = outMax - outMin;

        return ((vel - inMin) * outDist) / inDist + outMin;
	}
}
