/*
 * Spins the UFO transform two full turns about its local Y axis over two seconds when something
 * collides with it, and ignores further hits until the spin's completion callback clears
 * isAnimating.
 */
using UnityEngine;
using Pixelplacement;

public class AlienUFORotator : MonoBehaviour
{
	public Transform ufoTransform;

	private bool isAnimating = false;
	
    private void OnCollisionEnter2D(Collision2D col)
    {
		if (isAnimating)
		{
			return;
		}
		
		isAnimating = true;

        Tween.Rotate(ufoTransform, new Vector3(0.0f, 720.0f, 0.0f), Space.Self, 2.0f, 0.0f,
            Tween.EaseInOut, Tween.LoopType.None, null, 
            () =>
			{
				isAnimating = false; 
			});
	}
}
