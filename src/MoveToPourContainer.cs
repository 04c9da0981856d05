/*
 * Lets the player drag a container up into a pouring pose. A touch that starts on the container
 * enters `Touched`, and dragging then adds to `movementRatio` (0 to 1). That ratio lerps the
 * container's position and rotation toward the raised pose and shifts the shader's fill bounds.
 * Above 0.85 the container pours: `fillRatio` drains, the particle size grows, and pour sounds
 * start and follow the tilt and the middle container's fill. When released, `movementRatio` decays
 * back to 0, lowering the container again. Through `payoff`, the container steers the happo
 * look-at target and hides the hand helper.
 */
using UnityEngine;

public class MoveToPourContainer : MonoBehaviour
{
    public MixingPayoff payoff;
    public bool isScreenLeft = true;

    public Renderer liquidRenderer;
    public WobbleLiquid wobbleLiquid;
    public Color liquidColour;
    public ParticleSystem liquidPS;

    public Vector3 raisedEndPos;
    public Vector3 raisedEndRot;
    private Vector3 startPos;
    private Quaternion startRot;

    /// <summary>
    /// Runs from 1 (full) to 0 (empty); this class only ever lowers it.
    /// </summary>
    private float fillRatio = 1.0f;

    private Vector2 previousTouchPos;

    /// <summary>
    /// 0 at the start pose, 1 at `raisedEndPos` and `raisedEndRot`; it also drives the fill bounds
    /// and the pour.
    /// </summary>
    private float movementRatio;
    private float previousMovementRatio;

    private float shaderFillMax;
    private float shaderFillMin;

    /// <summary>
    /// Shader values for full (Max) and empty (Min) at each end of the lift. At rest, full is 0.25
    /// and empty is 0.5; fully raised, they are 0.5 and 0.72. Numerically, Min is above Max.
    /// </summary>
    private const float StartPosShaderFillMax = 0.25f;
    private const float StartPosShaderFillMin = 0.5f;
    private const float EndPosShaderFillMax = 0.5f;
    private const float EndPosShaderFillMin = 0.72f;
    private const float TouchDeltaToMovementMultiplier = 2.0f;
    private const float ReduceFillRatioMultiplier = 2.0f;
    private const float MovementRatioRequiredForPour = 0.85f;

    private State currentState;

    private AudioObject liquidBubblesSFX;
    private AudioObject liquidFizzSFX;

    private void Awake()
    {
        startPos = transform.localPosition;
        startRot = transform.localRotation;

        liquidRenderer.material.SetColor("_Tint", liquidColour);

        // We just want the emitter cone and burst.
        // We toggle the size of the cone to start/stop pump.
        var main = liquidPS.main;
        // With start size 0 the system keeps playing but shows nothing; `UpdateFillLevel` raises
        // the size to make the pour visible.
        main.startSizeMultiplier = 0.0f;

        liquidPS.Play();
    }

    private void Start()
    {


    }

    void Update()
    {
        Vector2 currentTouchPos = MPInput.GetTouchLocation();

        switch (currentState)
        {
            case State.Idle:
                if (MPInput.GetTouchBegan())
                {
                    // A touch starts a drag only while the task camera is active and the touch is
                    // on this container.
                    if (payoff.taskCamera.gameObject.activeInHierarchy &&
                        MPInput.TouchingGameObject(currentTouchPos, payoff.taskCamera, this.gameObject))
                    {
                        currentState = State.Touched;
                        payoff.SetHappoLookAt(transform);
                        payoff.HideHandHelper();
                    }
                }
                else
                {
                    if (movementRatio > 0.0f)
                    {
                        // Decays at 1 per second, so a fully raised container settles in one
                        // second once released.
                        movementRatio = Mathf.Clamp01(movementRatio - Time.deltaTime);
                    }
                }
                break;
            case State.Touched:
                // Any touch ending returns the container to `Idle`, wherever the finger was.
                if (MPInput.GetTouchEnded() != Vector2.zero)
                {
                    currentState = State.Idle;
                    payoff.SetHappoLookAt(null);
                }
                else if (MPInput.GetTouched())
                {
                    // The sign flips with the side: on the left, dragging right raises the
                    // container; on the right, dragging left does.
                    float horizontalScreenDelta = isScreenLeft ? currentTouchPos.x - previousTouchPos.x : previousTouchPos.x - currentTouchPos.x;
                    // Both axes are divided by screen height, and the multiplier is 2. For
                    // example, on a 1000 px high screen, a 250 px sideways drag adds 0.25 × 2 =
                    // 0.5.
                    float deltaX = (horizontalScreenDelta) / Screen.height;
                    float deltaY = (currentTouchPos.y - previousTouchPos.y) / Screen.height;

                    movementRatio = Mathf.Clamp01(movementRatio + deltaX * TouchDeltaToMovementMultiplier + deltaY * TouchDeltaToMovementMultiplier);
                }
                break;
            default:
                break;
        }

        UpdatePositionAndRotation(movementRatio);
        UpdateFillMinMax(movementRatio);
        UpdateFillLevel(movementRatio);

        // The lift and put-down sounds fire only on the frame the ratio crosses zero.
        if (movementRatio > 0.0f && previousMovementRatio <= 0.0f)
        {
            AudioController.Play("science_beaker_lift");
        }
        else if (movementRatio <= 0.0f && previousMovementRatio > 0.0f)
        {
            AudioController.Play("science_beaker_put_down");
        }
        // Updated every frame, even while idle, so the first drag frame measures from the previous
        // frame's touch position.
        previousTouchPos = currentTouchPos;
        previousMovementRatio = movementRatio;
    }

    private void UpdatePositionAndRotation(float movementRatio)
    {
        transform.localPosition = Vector3.Lerp(startPos, raisedEndPos, movementRatio);
        transform.localRotation = Quaternion.Lerp(startRot, Quaternion.Euler(raisedEndRot), movementRatio);

    }

    private void UpdateFillMinMax(float movementRatio)
    {
        shaderFillMax = Mathf.Lerp(StartPosShaderFillMax, EndPosShaderFillMax, movementRatio);
        shaderFillMin = Mathf.Lerp(StartPosShaderFillMin, EndPosShaderFillMin, movementRatio);
    }

    private void UpdateFillLevel(float movementRatio)
    {
        var main = liquidPS.main;

        if (movementRatio > MovementRatioRequiredForPour)
        {
            // For example, at `movementRatio` 1 the fill drops by (1 − 0.85) × 2 = 0.3 per second,
            // so a full container empties in about 3.3 s.
            float fillReduction = (movementRatio - MovementRatioRequiredForPour) * ReduceFillRatioMultiplier * Time.deltaTime;
            fillRatio = Mathf.Clamp01(fillRatio - fillReduction);

            // Wobble switches off once the fill is nearly gone; this class never switches it back
            // on.
            if(fillRatio < 0.1f && wobbleLiquid.enabled == true)
            {
                wobbleLiquid.enabled = false;
            }

            // `fillRatio * 2` is clamped by the lerp, so the particle size stays at 0.05 until the
            // fill drops below 0.5, then shrinks to 0.
            main.startSizeMultiplier = Mathf.Lerp(0.0f, 0.05f, fillRatio * 2.0f);

            payoff.SetHappoLookAt(null);

            // Starts whichever pour sound is not playing yet, as long as liquid remains.
            if(fillRatio > 0.0f && (liquidBubblesSFX == null || liquidFizzSFX == null))
            {
                if(liquidBubblesSFX == null)
                {
                    liquidBubblesSFX = AudioController.Play("science_pour_liquid_bubbles", 1.0f, 0.75f, 0.0f);
                    if (liquidBubblesSFX != null)
                    {
                        liquidBubblesSFX.FadeIn(0.25f);
                    }
                }

                if (liquidFizzSFX == null)
                {
                    liquidFizzSFX = AudioController.Play("science_pour_liquid_fizz", 1.0f, 0.75f, 0.0f);
                    if (liquidFizzSFX != null)
                    {
                        liquidFizzSFX.FadeIn(0.25f);
                    }
                }
            }
            else if(fillRatio <= 0.0f)
            {
                if (liquidBubblesSFX != null)
                {
                    liquidBubblesSFX.FadeOut(1.0f);
                    liquidBubblesSFX = null;
                }

                if (liquidFizzSFX != null)
                {
                    liquidFizzSFX.FadeOut(3.0f);
                    liquidFizzSFX = null;
                }
            }
            else
            {
                // Maps the pour range 0.85 to 1 onto 0 to 1, giving a volume of 0.25 to 1.0; e.g.
                // a ratio of 0.925 gives 0.5 and a volume of 0.625.
                float volPitchRatio = (movementRatio - MovementRatioRequiredForPour) / (1.0f - MovementRatioRequiredForPour);
                if (liquidBubblesSFX != null)
                {
                    liquidBubblesSFX.volume = 0.25f + volPitchRatio * 0.75f;

                    float totalAmount = payoff.middleContainer.GetFillRatio();
                    float multiplier = 1.0f;
                    // Pitch is 0.5 plus the middle container's fill ratio, so it rises as that
                    // container fills.
                    liquidBubblesSFX.pitch = 0.50f + multiplier * (totalAmount);
                }

                if (liquidFizzSFX != null)
                {
                    liquidFizzSFX.volume = 0.25f + volPitchRatio * 0.75f;
                }
            }
        }
        else
        {
            main.startSizeMultiplier = 0.0f;
            if(liquidBubblesSFX != null)
            {
                liquidBubblesSFX.FadeOut(1.0f);
                liquidBubblesSFX = null;
            }

            if (liquidFizzSFX != null)
            {
                liquidFizzSFX.FadeOut(3.0f);
                liquidFizzSFX = null;
            }

        }

        // For example, at rest a full container shows 0.25 and an empty one 0.5.
        float shaderFill = Mathf.Lerp(shaderFillMin, shaderFillMax, fillRatio);
        liquidRenderer.material.SetFloat("_FillAmount", shaderFill);
    }

    public void StopLiquidPS()
    {
        liquidPS.Stop();
        liquidPS.Clear();
    }

    public float GetFillRatio()
    {
        return fillRatio;
    }

    private enum State
    {
        Idle = 0,
        Touched = 1,
    }
}
