/*
 * A music task that turns its buttons, sliders and deck on and off as the task is enabled and
 * disabled. Enable resets each slider and then enables it, so every track starts at zero with
 * TaskStartValue 0. While the hand helper is showing, moving any slider hides it and allows
 * completion. End lowers the tracks, plays the speakers if any slider is above 0, and has the
 * parent game play the main music when every slider is at 0.1 or below.
 */
using UnityEngine;

public class MusicTask : Task
{
	public MusicButton[] buttons;
	public MusicSlider[] sliders;
	public MusicDeck deck;
	public Animation[] speakerAnimations;
	public ParticleSystem[] speakerParticles;
	public GameObject record;
	public const float MusicVolumeQuiet = 0.4f;

	protected override void Update()
	{
		base.Update();

		// uses slider movements to trigger the handhelper hide - instead of waiting for task complete
		if(handHelper != null && handHelper.IsActive())
		{
			for (int i = 0; i < sliders.Length; i++)
			{
				if(sliders[i].HasMoved())
				{
					showCompleteButton = true;
					handHelper.Hide(false);
				}
			}
		}
	}

	public override void Enable()
	{
		base.Enable();

		SetInputEnabled(true);
		record.SetActive(true);

		for (int i = 0; i < sliders.Length; i++)
		{
			// Reset must come first: it stops the old track and zeroes Value, so Enable plays a
			// new track and records a start value of 0.
			sliders[i].Reset();
			sliders[i].Enable();
		}

		taskHappoPrefabController.gameObject.SetActive(false);
	}

	public override void Disable()
	{
		base.Disable();
		SetInputEnabled(false);
	}

	public override void End()
	{
		// Each track's volume becomes its Value × 0.4.
		SetMusicVolumeToQuiet();

		bool musicIsPlaying = false;
		for (int i = 0; i < sliders.Length; i++)
		{
			float volume = sliders[i].Value;
			if(volume > 0f)
			{
				musicIsPlaying = true;
			}
		}
		PlaySpeakerAnimations(musicIsPlaying);

		// The thresholds differ: a slider at 0.05 keeps the speakers running while the main music
		// also plays.
		if(IsQuietEnoughToPlayMainSceneMusic())
		{
			parentGame.PlayMainSceneMusic();
		}

		base.End();
	}

	public bool IsQuietEnoughToPlayMainSceneMusic()
	{
		bool quietEnough = true;

		for (int i = 0; i < sliders.Length; i++)
		{
			float volume = sliders[i].Value;
			if(volume > 0.1f)
			{
				quietEnough = false;
			}
		}

		return quietEnough;
	}

	/// <summary>
	/// Turning off these components stops their Update, so they stop reading touches.
	/// </summary>
	void SetInputEnabled(bool state)
	{
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].enabled = state;

		for (int i = 0; i < sliders.Length; i++)
			sliders[i].enabled = state;

		deck.enabled = state;
	}

	public void SetMusicAudioVolume(float volume)
	{
		for (int i = 0; i < sliders.Length; i++)
		{
			sliders[i].SetAudioVolume(volume);
		}
	}

	public void SetMusicVolumeToQuiet()
	{
		SetMusicAudioVolume(MusicVolumeQuiet);
	}

	void PlaySpeakerAnimations(bool play)
	{
		for (int i = 0; i < speakerAnimations.Length; i++)
		{
			if (play)
			{
				speakerAnimations[i].Play();
			}
			else
			{
				speakerAnimations[i].Stop();
			}
		}

		for(int i = 0; i < speakerParticles.Length; i++)
		{
			if (play)
			{
				speakerParticles[i].Play();
			}
			else
			{
				speakerParticles[i].Stop();
			}
		}
	}
}
