/*
 * The player grabs the plug and drags it horizontally. The drag distance, as a fraction of screen
 * height, sets movementRatio, which moves the plug from its start to targetPos and stretches the
 * cable's y scale. Once the ratio passes 0.9 the plug snaps to the end at 5 per second. If it is
 * released earlier, it slides back to the start at the same rate. When the ratio reaches 1 the
 * plug is done until Reset: its light turns green, sounds play and repairTask.PlugMovementComplete
 * is called.
 */
using UnityEngine;

public class RocketRepairPlug : MonoBehaviour
{
    public RocketRepairTask repairTask; 
    public Vector3 targetPos;
    public Transform cableScaler;
    public bool moveLeft = false;
    public Renderer lightRenderer;

    Vector3 startPos;
    Collider touchCollider;
    /// <summary>
    /// A drag of 40% of the screen height fills the ratio completely.
    /// </summary>
    const float TouchDeltaToMovementMultiplier = 2.5f;
    float movementRatio = 0;
    bool snapPlug = false;
    bool isDone = false;
    Vector2 touchStartPos = Vector2.zero;
    bool isInteracting = false;

    void Awake()
    {
        startPos = transform.localPosition;
        touchCollider = GetComponent<Collider>();
    }


    // Start is called before the first frame update
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {
        // While snapping, input is ignored. Once isDone is set, neither input nor retraction runs
        // again.
        if (snapPlug)
        {
            SnapPlug();
        }
        else if (!isDone)
        {
            ProcessInput();
            // movementRatio > 0 lets the retraction run every frame after release until the plug
            // is fully back at 0.
            if(!isInteracting && movementRatio > 0)
            {
                RetractPlug(); //Don't retract the plug if your slide it completely too right (i.e. - it was snapped)
            }
        }
    }


    void ProcessInput()
    {
        Vector2 curTouchLocation = MPInput.GetTouchLocation();
        
        // The release check comes first. On the frame a touch ends, any non-zero result from
        // GetTouchEnded ends the interaction and stops the drag loop sound before any movement is
        // applied.
        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            isInteracting = false;
            if (AudioController.IsPlaying("rocket_panel_plug_loop")) 
                AudioController.Stop("rocket_panel_plug_loop");
        }
        else if (MPInput.GetTouchBegan())
        {
            Ray touchRay = repairTask.taskCamera.ScreenPointToRay(curTouchLocation);
            RaycastHit touchHit;
            if (touchCollider.Raycast(touchRay, out touchHit, Mathf.Infinity))
            {
                isInteracting = true;
                touchStartPos = curTouchLocation;
                AudioController.Play("rocket_panel_plug_grab");
                if (!AudioController.IsPlaying("rocket_panel_plug_loop")) 
                    AudioController.Play("rocket_panel_plug_loop");
            }
        }
        else if (MPInput.GetTouched() && isInteracting)
        {
            // moveLeft flips the sign so that dragging toward the target always gives a positive
            // delta. For example, with Screen.height 1000, a 300 px drag gives 0.3 × 2.5 = 0.75,
            // and the ratio passes 0.9 just beyond 360 px.
            float touchDelta = (moveLeft ? touchStartPos.x - curTouchLocation.x : curTouchLocation.x - touchStartPos.x) / Screen.height;
            movementRatio = Mathf.Clamp01(touchDelta * TouchDeltaToMovementMultiplier);

            // Crossing the threshold hands control to SnapPlug, so the drag does not have to reach
            // the very end.
            if (movementRatio > 0.9f)
                snapPlug = true;

            UpdatePlugPosition(movementRatio);
        }
    }


    void RetractPlug()
    {
        movementRatio = Mathf.Clamp01(movementRatio - (5 * Time.deltaTime));
        UpdatePlugPosition(movementRatio);
    }


    void SnapPlug()
    {
        movementRatio = Mathf.Clamp01(movementRatio + (5 * Time.deltaTime));
        UpdatePlugPosition(movementRatio);
    }


    void UpdatePlugPosition(float t)
    {
        transform.localPosition = Vector3.Lerp(startPos, targetPos, t);
        // The cable's y scale equals the ratio, so it has zero length at the start position and
        // full length at the target.
        cableScaler.localScale = new Vector3(1, t, 1);

        // Any caller that reaches 1 completes the plug. A long drag can reach 1 directly, and
        // PlugMovementComplete then clears the snapPlug flag that the same drag set.
        if (t >= 1)
            PlugMovementComplete();
    }


    void PlugMovementComplete()
    {
        isDone = true;
        snapPlug = false;

        lightRenderer.material.color = Color.green;

        if (AudioController.IsPlaying("rocket_panel_plug_loop"))
            AudioController.Stop("rocket_panel_plug_loop");

        AudioController.Play("rocket_panel_tone_01");
        AudioController.Play("rocket_panel_plug_complete");
        AudioController.Play("rocket_panel_complete_01_02");

        repairTask.PlugMovementComplete();
    }


    public bool IsDone()
    {
        return isDone;
    }


    public void Reset()
    {
        movementRatio = 0;
        transform.localPosition = startPos;
        // A y scale of 0 matches ratio 0, so the cable is hidden again.
        cableScaler.localScale = new Vector3(1, 0, 1);
        lightRenderer.material.color = Color.red;
        snapPlug = false;
        isInteracting = false;
        isDone = false;
    }
}
