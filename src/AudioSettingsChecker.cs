/*
 * On wake, turns sound fully on or off from the stored setting. Global volume becomes 1 or 0, and
 * each playing audio object is reset to its item's volume times that value.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSettingsChecker : MonoBehaviour
{
	private void Awake()
	{
        UpdateAudioSettings();
	}

    private void UpdateAudioSettings()
    {
        float volume = SettingsModule.Instance.GetSoundOn() ? 1f : 0f;

        // When no audio controller exists, nothing is changed.
        if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
        {
            AudioController.SetGlobalVolume(volume);

            // Update all playing audio objects
            List<AudioObject> audioObjects = AudioController.GetPlayingAudioObjects(true);
            foreach (AudioObject obj in audioObjects)
            {
                // Example: an item volume of 0.8 gives 0.8 with sound on and 0 with sound off.
                obj.volume = volume * obj.audioItem.Volume;
            }
        }
    }
}
