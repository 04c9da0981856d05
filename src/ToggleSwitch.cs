/*
 * Slides a switch thumb between its off and on positions over a quarter second with quadratic
 * easing, relabelling it with localized text as it moves. One timer running from 0 to duration
 * encodes the position, and state sets the direction Update moves it.
 */
using UnityEngine;

public class ToggleSwitch : MonoBehaviour
{
	public Font defaultFont;
	public Font arabicFont;

	public Transform thumb;
	public UnityEngine.UI.Text thumbText;

	public Vector3 onPosition;
	public Vector3 offPosition;

	private float timer = 0f;
	private float duration = 0.25f;

	private bool state = true;

	void Awake ()
	{
		UpdateToggle(state, true);
	}

	void Update ()
	{
		if(timer > 0f && timer < duration)
		{
			timer = Mathf.Clamp(timer + Time.deltaTime * (state ? 1f : -1f), 0f, duration);
			MoveThumb();
		}
	}

	void MoveThumb ()
	{
		float t = Mathf.Clamp01(timer / duration);
		float ct = Easing.EaseInOut(t, EasingType.Quadratic);
		thumb.transform.localPosition = Vector3.Lerp(offPosition, onPosition, ct);

		UpdateText();
	}

	public void UpdateToggle (bool state, bool instant = false)
	{
		this.state = state;
		// Update only advances a timer strictly between 0 and duration, so this nudges it one
		// frame off an end point to start the slide. Switching off from 0 makes it negative, so
		// nothing moves.
		timer = Mathf.Clamp(timer, 0f, duration) + Time.deltaTime * (state ? 1f : -1f);

		if(instant)
		{
			timer = state ? duration : 0f;
			MoveThumb();
		}
	}

	public void UpdateText()
	{
		if(I2.Loc.LocalizationManager.CurrentLanguage == "Arabic")
		{
			thumbText.font = arabicFont;
		}
		else
		{
			thumbText.font = defaultFont;
		}

		string on = I2.Loc.LocalizationManager.GetTranslation("sound_on").ToUpper();
		string off  = I2.Loc.LocalizationManager.GetTranslation("sound_off").ToUpper();
		// The label flips at the halfway point of the slide, not when state changes.
		thumbText.text = (timer > duration * 0.5f) ? on : off;
	}
}
