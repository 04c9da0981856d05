/*
 * A tap on the lever's collider starts a snap that rotates it between its Awake rotation and
 * onRot, toggling it on or off. On arrival the light turns green or red, the lever's tone plays or
 * fades, and HandleSwitchTurnedOn or HandleSwitchTurnedOff is called on RocketRepairTask. New taps
 * are ignored mid-snap. LockButton stops Update from doing anything, and Reset puts the lever back
 * to off and unlocked.
 */
using UnityEngine;

public class RocketRepairSwitch : MonoBehaviour
{
    public RocketRepairTask repairTask;
    public Vector3 onRot;
    public Renderer lightRenderer;

    Vector3 offRot;
    Collider touchCollider;
    float movementRatio = 0;
    bool isOn = false;
    bool snapSwitch = false;
    bool isLocked = false;

    void Awake()
    {
        // Taken in Awake so both Reset and the rotation lerp use the rotation set in the scene as
        // the off position.
        offRot = transform.localEulerAngles;
        touchCollider = GetComponent<Collider>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }


    void Update()
    {
        // Set by the repair task once every control is done, so the lever can no longer be turned
        // off.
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
            // Only this collider is tested by the ray, so objects in front of the lever do not
            // intercept the tap.
            if (touchCollider.Raycast(touchRay, out touchHit, Mathf.Infinity))
            {
                snapSwitch = true;
                AudioController.Play("rocket_panel_lever");
            }
        }
    }


    void SnapSwitch()
    {
        // The ratio moves toward 1 when the lever is off and toward 0 when it is on, at 5 per
        // second, so a full throw takes about 0.2 s.
        movementRatio = Mathf.Clamp01(movementRatio + ((isOn ? -5 : 5) * Time.deltaTime));

        UpdateSwitchRotation(movementRatio);

        // Whichever end is reached clears snapSwitch and flips isOn, so the next tap reverses the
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

        if (AudioController.IsPlaying("rocket_panel_tone_02"))
            AudioController.Stop("rocket_panel_tone_02", 0.2f);

        repairTask.HandleSwitchTurnedOff();        
    }


    void SwitchTurnedOnComplete()
    {
        snapSwitch = false;
        isOn = true;

        lightRenderer.material.color = Color.green;

        AudioController.Play("rocket_panel_tone_02");
        AudioController.Play("rocket_panel_complete_01_02");

        repairTask.HandleSwitchTurnedOn();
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
