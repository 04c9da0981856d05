/*
 * Drink prop that pours particles faster the further it is tipped.
 */
using UnityEngine;

public class DrinkProp : HappoProp {

    public ParticleSystem drinkPS;

    override public void Update() {
        base.Update();
        UpdateParticleEmissionRate();
    }

	private void UpdateParticleEmissionRate() {
        // Inverted gives dot 1 and rate 50; 120 degrees from upright gives 0.5 and 25; anything up
        // to sideways emits nothing.
        float dot = Vector3.Dot(transform.up, Vector3.down);
        if (dot > 0) {
            drinkPS.emissionRate = 50 * dot;
            drinkPS.enableEmission = true;
            drinkPS.Play();
        } else {
            // particles should not be emitted
            drinkPS.enableEmission = false;
        }
    }
}
