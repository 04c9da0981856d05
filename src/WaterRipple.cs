/*
 * Plays a ripple by growing each sprite to unit scale while fading it out over 2.5 s, each one
 * starting 0.33 s after the previous. When the last sprite's fade ends, every sprite snaps back to
 * zero scale and full opacity, ready for the next ripple.
 */
using Pixelplacement;
using UnityEngine;

public class WaterRipple : MonoBehaviour {

	public SpriteRenderer[] sprites;
	

	private void Start() {
		
	}

	private void Update() {
		
	}

	// The inspector menu can only call a method without parameters.
	[ContextMenu("PlayRipple")]
	private void PlayRippleNow() {
		PlayRipple(0f);
	}

	public void PlayRipple(float delay) {
		for (int i = 0; i < sprites.Length; i++) {
			SpriteRenderer sprite = sprites[i];
			// Staggered start: with three sprites and delay 1, the fades begin at 1, 1.33 and 1.66
			// s.
			Tween.LocalScale(sprite.transform, Vector3.one, 2.5f, delay + i * 0.33f, Tween.EaseOut);
			System.Action completeCallback = null;
			if (i == sprites.Length - 1) {
				// Only the last sprite gets the reset callback, because its fade ends last.
				completeCallback = Reset;
			}
			Tween.Color(sprite, new Color(1, 1, 1, 0), 2.5f, delay + i * 0.33f, Tween.EaseOut, Tween.LoopType.None, null, completeCallback);
		}
	}

	private void Reset() {
		for (int i = 0; i < sprites.Length; i++) {
			SpriteRenderer sprite = sprites[i];
			sprite.transform.localScale = Vector3.zero;
			sprite.color = new Color(1, 1, 1, 1);
		}
	}

}
