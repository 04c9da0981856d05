/*
 * Shows an aiming arrow that swings left and right. Awake makes the sprite transparent. FadeIn
 * brings it to full alpha over 0.25 s and then starts a sine swing of the local Z angle between
 * the min and max limits. HideArrow fades it out and then zeroes the angle. GetArrowAngle reports
 * the current angle as a signed value for aiming.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class FootballAimer : MonoBehaviour
{
    public SpriteRenderer aimSprite;

    private enum AimState { FadingIn, AngleMovement, FadingOut, Hidden }
    private AimState currentAimState = AimState.Hidden;

    /// <summary>
    /// Swing speed in half-cycles per second. At 0.333, one full back-and-forth takes about 6 s.
    /// </summary>
    private float rotationFrequency = 0.333f;

    private float rotationTimer = 0;

    public float minRotationZ = -50;
    public float maxRotationZ = 50;
    
    private void Awake()
    {
        aimSprite.color = new Color(1, 1, 1, 0);
    }

    /*===============================================================
    FADE IN
    ===============================================================*/
    public void FadeIn()
    {
        Color startColor = new Color(1, 1, 1, 0);
        Color targetColor = new Color(1, 1, 1, 1);

        Tween.Color(aimSprite, startColor, targetColor, 0.25f, 0, Tween.EaseInOut, Tween.LoopType.None, null, FadeInComplete);

        currentAimState = AimState.FadingIn;
    }

    private void FadeInComplete()
    {
        currentAimState = AimState.AngleMovement;
        // Restarting the timer at 0 starts the swing from the midpoint, where sin is 0 and t is
        // 0.5.
        rotationTimer = 0;
        // Flipping the sign on each fade-in alternates the first direction of the swing. With
        // +0.333 the arrow reaches max after 1.5 s; with -0.333 it reaches min.
        rotationFrequency *= -1;
    }

    /*===============================================================
    FADE OUT
    ===============================================================*/
    private void FadeOut()
    {
        Color startColor = new Color(1, 1, 1, 1);
        Color targetColor = new Color(1, 1, 1, 0);

        Tween.Color(aimSprite, startColor, targetColor, 0.25f, 0, Tween.EaseInOut, Tween.LoopType.None, null, FadeOutComplete);

        currentAimState = AimState.FadingOut;
    }

    private void FadeOutComplete()
    {
        Vector3 angles = transform.localEulerAngles;
        angles.z = 0;
        transform.localEulerAngles = angles;
    }

    /*===============================================================
    UPDATE
    ===============================================================*/
    void Update()
    {
        switch(currentAimState)
        {
            case AimState.AngleMovement:
                UpdateArrowAngle();
                break;
        }
    }

    /*===============================================================
    GENERAL
    ===============================================================*/
    private void UpdateArrowAngle()
    {
        rotationTimer += Time.deltaTime;

        // Maps sin from -1..1 to t in 0..1, so the angle eases in and out at the limits.
        float t = 0.5f * (1.0f + Mathf.Sin(Mathf.PI * rotationTimer * rotationFrequency));

        Vector3 eulers = transform.localEulerAngles;
        eulers.z = Mathf.Lerp(minRotationZ, maxRotationZ, t);
        transform.localEulerAngles = eulers;
    }

    public float GetArrowAngle()
    {
        float angle = transform.localEulerAngles.z;
        if (angle > 180)
        {
            // Unity reports angles as 0 to 360. For example, 310 becomes -50 here, matching the
            // -50 to 50 range.
            angle -= 360;
        }
        return angle;
    }

    public void HideArrow()
    {
        FadeOut();
    }
}
