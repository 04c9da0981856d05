/*
 * Plays seagull calls at random x positions along a line, waiting a random 0.5 to 5 seconds
 * between calls, starting as soon as the object is enabled.
 */
using UnityEngine;

public class SeagullAmbience : MonoBehaviour
{
    public float minPosX = -10f;
    public float maxPosX = 10f;
    public float posY;
    public float posZ;

    float timer;
    float waitDelay;
    const float MinDelay = 0.5f;
    const float MaxDelay = 5f;

    void OnEnable()
    {
        PlaySeagullSFX();
    }

    void Update()
    {
        // The countdown runs only while positive; each call sets a new delay, so the calls repeat
        // for as long as the object stays enabled.
        if (waitDelay > 0)
        {
            waitDelay -= Time.deltaTime;
            if (waitDelay <= 0)
            {
                PlaySeagullSFX();
            }
        }
    }

    void PlaySeagullSFX()
    {
        float xPos = Random.Range(minPosX, maxPosX);

        AudioObject audioObject = AudioController.Play("seagull_ambience", new Vector3(xPos, posY, posZ), transform, Random.Range(0.5f, 1f));
        if (audioObject != null)
        {
            AudioSource source = audioObject.GetComponent<AudioSource>();
            // Fully 3D, with linear falloff between 5 and 10 units and no doppler pitch shift.
            source.minDistance = 5f;
            source.maxDistance = 10f;
            source.spatialBlend = 1f;
            source.dopplerLevel = 0f;
            source.rolloffMode = AudioRolloffMode.Linear;
        }

        waitDelay = Random.Range(MinDelay, MaxDelay);
    }
}
