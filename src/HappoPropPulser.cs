/*
 * Every five seconds, asks the next prop in the array to pulse, wrapping to the first after the
 * last. A prop that isn't resting at its start ignores the request and loses that turn.
 */
using UnityEngine;

public class HappoPropPulser : MonoBehaviour
{
	public HappoProp[] props;
	
    private const float PulsePropDelay = 5.0f;

	private int activePropIndex = 0;
	private float timer = PulsePropDelay;

	private void Start()
	{
    }

	private void Update()
	{
		if (timer > 0.0f)
		{
			timer -= Time.deltaTime;
			if (timer <= 0.0f)
			{
				PulseNextProp();
				timer = PulsePropDelay;
			}
		}
	}

	private void PulseNextProp()
	{
		props[activePropIndex].PulseProp();

		// increment props
		++activePropIndex;
		if (activePropIndex >= props.Length)
		{
			activePropIndex = 0;
		}
	}
}
