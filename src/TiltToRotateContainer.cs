/*
 * Runs the shake-to-mix stage. Each frame the container's Z rotation follows a moving average of
 * accelerometer X over up to 15 samples. Changes in the raw acceleration add to `ratioComplete`,
 * scaled by 0.02. Tapping the container instead runs a 3 s tween that adds 0.34 and wobbles the
 * parent; while it runs, taps and tilt progress are ignored. The liquid colour blends from the
 * start colour to the payoff's final colour by `ratioComplete`. At 1 it notifies the payoff once
 * and swaps the drum loop for a sting. `Setup` sets the colour and clears the flags and progress.
 */
using UnityEngine;
using Pixelplacement;
using UnityEngine.UI;

public class TiltToRotateContainer : MonoBehaviour
{
    public MixingPayoff mixingPayoff;
    public Transform rotateContainerParent;
    public Transform rotateContainer;
    public Renderer liquidRenderer;
    public Camera viewCamera;

    private const float TiltToRatioDampener = 0.02f;
    private Vector3 previousDeviceRotation = Vector3.zero;

    private Vector3[] filter;
    /// <summary>
    /// `posFilter` starts at 0 and is the next slot to overwrite; the buffer holds 15 samples.
    /// </summary>
    private int posFilter, sizeFilter = 15;
    private Vector3 filterSum = Vector3.zero;
    private int qSamples = 0;

    private Color startColour;
    private float ratioComplete;
    private float ratioCompleteBeforeTap;
    private bool isTapRotating;
    private bool isComplete;

    public void Setup(Color liquidColour)
    {
        startColour = liquidColour;
        liquidRenderer.material.SetColor("_Tint", startColour);

        isTapRotating = false;
        isComplete = false;

        ratioComplete = 0.0f;

        AudioObject ao = AudioController.Play("music_timpani_roll_loop");
        if (ao != null)
        {
            ao.FadeIn(2.5f);
            AudioSource audioSource = ao.GetComponent<AudioSource>();
            audioSource.spatialBlend = 0.0f;
        }
    }

    private void Update()
    {
        if(isTapRotating == false)
        {
            CheckTapContainer();
        }

        ApplyAccelerometerInput();

        // Skipped on the first frame, while no previous reading exists, so the first reading is
        // not counted as a huge change.
        if (isTapRotating == false && previousDeviceRotation != Vector3.zero)
        {
            UpdateRatioFromTiltDelta();
        }

        UpdateColour(ratioComplete);

        CheckShakingComplete();
        previousDeviceRotation = Input.acceleration;
    }

    private void ApplyAccelerometerInput()
    {
        Vector3 acceleration = -MoveAverage(Input.acceleration);
        // Negated and scaled, e.g. an averaged X of 0.5 gives −22.5° about Z.
        rotateContainer.localEulerAngles = Vector3.forward * acceleration.x * 45.0f;
    }

    private void CheckTapContainer()
    {
        Vector2 touch = MPInput.GetTouchEnded();
        if (touch != Vector2.zero && MPInput.TouchingGameObject(touch, viewCamera, rotateContainer.gameObject, true))
        {
            ApplyTapRotation();
        }
    }

    private void ApplyTapRotation()
    {
        isTapRotating = true;

        ratioCompleteBeforeTap = ratioComplete;
        Tween.Value(0.0f, 0.34f, TapRotationValueUpdate, 3.0f, 0.0f, Tween.EaseLinear);
        // Clearing `isTapRotating` when the rotation ends re-enables both taps and tilt progress.
        Tween.Rotation(rotateContainerParent.transform, new Vector3(0.0f, 0.0f, 90.0f), 3.0f, 0.0f, Tween.EaseWobble, Tween.LoopType.None, null, () => { isTapRotating = false; });
    }

    private void TapRotationValueUpdate(float value)
    {
        // Adds up to 0.34 on top of the value at the moment of the tap; it is not clamped here,
        // and `CheckShakingComplete` tests `>= 1`.
        ratioComplete = ratioCompleteBeforeTap + value;
    }

    private void UpdateRatioFromTiltDelta()
    {
        Vector3 deltaRot = Input.acceleration - previousDeviceRotation;
        float deltaMagnitude = deltaRot.magnitude;
        // For example, a change of magnitude 0.5 between frames adds 0.01.
        ratioComplete = Mathf.Clamp01(ratioComplete + deltaMagnitude * TiltToRatioDampener);
    }

    private void CheckShakingComplete()
    {
        if (ratioComplete >= 1.0f && isComplete == false)
        {
            isComplete = true;
            mixingPayoff.TiltingModeComplete();

            AudioController.Stop("music_timpani_roll_loop", 0.5f);
            AudioObject ao = AudioController.Play("music_snare_resolution_sting");
            if (ao != null)
            {
                AudioSource audioSource = ao.GetComponent<AudioSource>();
                audioSource.spatialBlend = 0.0f;
            }
        }
    }

    private void UpdateColour(float ratio)
    {
        Color colourToUse = Colorx.Slerp(startColour, mixingPayoff.finalLiquidColour, ratio);
        liquidRenderer.material.SetColor("_Tint", colourToUse);
    }

    private Vector3 MoveAverage(Vector3 sample)
    {
        if (qSamples == 0)
        {
            // The buffer is created only before the first sample, while `qSamples` is still 0.
            filter = new Vector3[sizeFilter];
        }

        // Keeps a running sum: the new sample is added and the one it overwrites (zero while the
        // buffer fills) is removed.
        filterSum += sample - filter[posFilter];
        filter[posFilter++] = sample;

        // `qSamples` counts the filled slots, up to 15, so early averages divide by the real
        // count, e.g. by 3 after three samples.
        if (posFilter > qSamples)
        {
            qSamples = posFilter;
        }

        posFilter = posFilter % sizeFilter;

        return filterSum / qSamples;
    }
}
