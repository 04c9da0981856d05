/*
 * Emits popcorn particles only while the prop is tipped past horizontal, scaling the emission rate
 * with how far its up axis points downward.
 */
using UnityEngine;

public class PopcornProp : HappoProp
{
    public ParticleSystem popcornPS;

	#region - Monobehaviour -

    public override void Update()
	{
		base.Update();

        UpdateParticleEmissionRate();
    }
	
    #endregion
	
    #region - Methods -
	
	private void UpdateParticleEmissionRate()
	{
		// The dot product of up with world down is 1 fully upside down and 0 on its side, so the
		// rate runs from 0 to 75; a ratio of 0.5 gives 37.5.
		float ratio = Vector3.Dot(transform.up, Vector3.down);
		if (ratio > 0.0f)
		{
            this.popcornPS.emissionRate = 75.0f * ratio;
			this.popcornPS.enableEmission = true;
            this.popcornPS.Play();
		}
        else
		{
			this.popcornPS.enableEmission = false;
        }
    }
	
	#endregion
}
