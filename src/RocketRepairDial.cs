/*
 * A tap on the dial's own collider starts a snap that rotates the dial between the rotation it had
 * at Awake and onRot, toggling its state. On arrival it sets the light red or green, starts or
 * fades its tone, and calls DialSwitchTurnedOn or DialSwitchTurnedOff on RocketRepairTask. While a
 * snap runs, taps are ignored. LockButton freezes Update entirely, and Reset restores the off
 * state.
 */
using UnityEngine;

public class RocketRepairDial : MonoBehaviour
{
    public RocketRepairTask repairTask;
    public Vector3 onRot;
    public Renderer lightRenderer;

    Vector3 offRot;
    Collider touchCollider;
    /// <summary>
    /// 0 means the off rotation and 1 means onRot. The snap moves it from one end to the other.
    /// </summary>
    float movementRatio = 0;
    bool isOn = false;
    bool snapSwitch = false;
    bool isLocked = false;
    

    void Awake()
    {
        // Captured once, before anything rotates the dial, so Reset and the lerp always return to
        // the rotation set in the scene.
        offRot = transform.localEulerAngles;
        touchCollider = GetComponent<Collider>();
    }


    // Update is called once per frame
    void Update()
    {
        if (isLocked) return;
                
        if (snapSwitch)
            SnapSwitch();
        else
            ProcessInput();
    }


    void ProcessInput()
    {
        if (MPInput.GetTouchBegan())
        {
            Vector2 touchLocation = MPInput.GetTouchLocation();
            Ray touchRay = repairTask.taskCamera.ScreenPointToRay(touchLocation);
            RaycastHit touchHit;
            // Collider.Raycast tests only this collider, so other objects in front of the dial do
            // not block the tap.
            if (touchCollider.Raycast(touchRay, out touchHit, Mathf.Infinity))
            {
                snapSwitch = true;
                AudioController.Play("rocket_panel_knob");
            }
        }
    }


    void SnapSwitch()
    {
        // The direction comes from the current state: an off dial moves toward 1 and an on dial
        // toward 0, at 5 per second. At 60 fps each step is about 0.083, so a full turn takes
        // about 0.2 s.
        movementRatio = Mathf.Clamp01(movementRatio + ((isOn ? -5 : 5) * Time.deltaTime));

        UpdateSwitchRotation(movementRatio);

        // Both completions clear snapSwitch, so the next tap starts a snap in the opposite
        // direction.
        if (movementRatio >= 1)
            SwitchTurnedOnComplete();
        else if (movementRatio <= 0)
            SwitchTurnedOffComplete();
    }


    void UpdateSwitchRotation(float t)
    {
        transform.localRotation = Quaternion.Lerp(Quaternion.Euler(offRot), Quaternion.Euler(onRot), t);
    }


    void SwitchTurnedOffComplete()
    {
        snapSwitch = false;
        isOn = false;

        lightRenderer.material.color = Color.red;

        if (AudioController.IsPlaying("rocket_panel_tone_03"))
            AudioController.Stop("rocket_panel_tone_03", 0.2f);

        repairTask.DialSwitchTurnedOff();
    }


    void SwitchTurnedOnComplete()
    {
        snapSwitch = false;
        isOn = true;

        lightRenderer.material.color = Color.green;

        AudioController.Play("rocket_panel_tone_03");
        AudioController.Play("rocket_panel_complete_03");

        repairTask.DialSwitchTurnedOn();
    }


    public void LockButton(bool locked)
    {
        isLocked = locked;
    }


    public bool IsOn()
    {
        return isOn;
    }


    public void Reset()
    {
        transform.localEulerAngles = offRot;
        movementRatio = 0;
        snapSwitch = false;
        isOn = false;
        isLocked = false;
        lightRenderer.material.color = Color.red;
    }
}
