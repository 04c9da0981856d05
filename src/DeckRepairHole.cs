/*
 * Models one leaking deck hole as a water spray, made of a particle system and a looping
 * positional sound. The spray hides when a repair part enters the hole's trigger and comes back
 * when an unrepaired part leaves. Volume changes are not applied directly: LerpSFXToTargetVolume
 * records a start volume, a target volume and a 0.2 s timer, and Update counts that timer down to
 * fade the spray sound. SetIsRepaired(true) plays a plug sound and stops the hover sound that the
 * trigger started.
 */
using UnityEngine;
using Pixelplacement;

public class DeckRepairHole : MonoBehaviour
{
    public ParticleSystem   waterSprayPS;
    public Vector3          partSnapPos;
    public Vector3          partSnapRot;

    private bool            isRepaired;

    /// <summary>
    /// Created by the first ShowWater after spawning; later ShowWater and HideWater calls only fade
    /// this same object up or down.
    /// </summary>
    private AudioObject     waterSpraySFX;
    /// <summary>
    /// Non-null only while an unrepaired part hovers in the trigger; the null check in
    /// OnTriggerEnter relies on this field being cleared to null.
    /// </summary>
    private AudioObject     waterSprayPlugHoverSFX;
    private float           sfxLerpTimer;
    private const float     SFXLerpDuration = 0.2f;
    public string           sfxID = "pirate_water_spout_01";

    private float           sfxLerpTargetVolume = 1f;
    private float           sfxLerpStartVolume = 1f;

    /// <summary>
    /// Clears the repaired flag before ShowWater, so a hole that was plugged starts spraying again
    /// when the task restarts.
    /// </summary>
    public void Reset()
    {
        SetIsRepaired(false);

        ShowWater();
    }

    public void ShowWater()
    {
        waterSprayPS.gameObject.SetActive(true);

        if (waterSpraySFX != null)
        {
            LerpSFXToTargetVolume(1f);
        }
        else
        {
            PlayWaterSpraySFX();
        }
    }

    public void HideWater()
    {
        waterSprayPS.gameObject.SetActive(false);

        if (waterSpraySFX != null)
        {
            LerpSFXToTargetVolume(0f);
        }
    }

    public void SetIsRepaired(bool repaired)
    {
        isRepaired = repaired;

        if (isRepaired)
        {
            AudioController.Play("pirate_water_plug", transform.position, transform);

            if (waterSprayPlugHoverSFX != null)
            {
                // Fades the hover sound out over the same 0.2 s used for the spray fades, then
                // drops the reference so a later hover can start a new one.
                waterSprayPlugHoverSFX.Stop(SFXLerpDuration);
                waterSprayPlugHoverSFX = null;
            }
        }
    }

    public bool IsRepaired()
    {
        return isRepaired;
    }

    public void PlayWaterSpraySFX()
    {
        waterSpraySFX = AudioController.Play(sfxID, transform.position, transform, 0.1f, 0f, 0f);
        // The fade request comes before the null check because LerpSFXToTargetVolume itself
        // returns early when no sound object was created.
        LerpSFXToTargetVolume(1f);

        if (waterSpraySFX == null)
        {
            return;
        }

        // Makes the sound fully 3D with a custom rolloff curve, so it is heard mainly near the
        // hole.
        AudioSource source = waterSpraySFX.GetComponent<AudioSource>();
        source.minDistance = 5f;
        source.maxDistance = 10f;
        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Custom;
    }

    private void OnTriggerEnter(Collider collider)
    {
        DeckRepairPart part = collider.transform.GetComponent<DeckRepairPart>();
        if (part != null)
        {
            // Water hides on any part entering, even over a hole that is already repaired.
            HideWater();

            // Starts at most one hover sound per hole, and none once the hole is repaired.
            if (!isRepaired && waterSprayPlugHoverSFX == null)
            {
                waterSprayPlugHoverSFX = AudioController.Play("pirate_water_plug_hover", transform.position, transform, 0.5f, 0f, 0f);
                if (waterSprayPlugHoverSFX != null)
                {
                    AudioSource source = waterSprayPlugHoverSFX.GetComponent<AudioSource>();
                    source.minDistance = 5f;
                    source.maxDistance = 10f;
                    source.spatialBlend = 1f;
                    source.rolloffMode = AudioRolloffMode.Custom;
                }
            }
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        DeckRepairPart part = collider.transform.GetComponent<DeckRepairPart>();
        // Once repaired, a part leaving the trigger keeps the water hidden.
        if (part != null && !IsRepaired())
        {
            ShowWater();

            if (waterSprayPlugHoverSFX != null)
            {
                waterSprayPlugHoverSFX.Stop(SFXLerpDuration);
                waterSprayPlugHoverSFX = null;
            }
        }
    }

    private void LerpSFXToTargetVolume(float volume)
    {
        if (waterSpraySFX == null)
        {
            return;
        }

        sfxLerpTargetVolume = volume;
        // Starting from the current volume means that reversing direction mid-fade continues from
        // wherever the volume is, without a jump.
        sfxLerpStartVolume = waterSpraySFX.volume;
        sfxLerpTimer = SFXLerpDuration;
    }

    private void Update()
    {
        if (sfxLerpTimer > 0f &&
            waterSpraySFX != null)
        {
            sfxLerpTimer -= Time.deltaTime;
            // Example fading from 1 to 0: one 0.05 s frame leaves the timer at 0.15, so lerp = 1 -
            // 0.15/0.2 = 0.25 and the volume becomes 0.75.
            float lerp = 1f - (sfxLerpTimer / SFXLerpDuration);
            waterSpraySFX.volume = Mathf.Clamp01(Mathf.Lerp(sfxLerpStartVolume, sfxLerpTargetVolume, lerp));

            if (sfxLerpTimer <= 0f)
            {
                // On the last frame the timer can drop below zero, so the volume is set exactly to
                // the target.
                waterSpraySFX.volume = sfxLerpTargetVolume;
            }
        }
    }
}
