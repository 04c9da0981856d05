using UnityEngine;
using UnityEngine.UI;
using Pixelplacement;

/// <summary>
/// A drop target that starts a task when a Happo is dropped on it. The target collider is off while
/// the task runs and on again once it ends.
/// </summary>
public class Task : PickerTarget
{
    public GameScreen parentGame;

    protected bool showCompleteButton;
    protected float showCompleteTimer;
    public float showCompleteTimeout = 1f;
    
    public Camera taskCamera;

    public Collider tapCollider;

    public HappoPrefabController taskHappoPrefabController;

    protected float exitTimer;

    public bool hasBackButton;

    // Whether or not this task has been completed
    public bool completed;

    // Whether to show the hand helper when this task becomes active
    public bool showHandHelperOnEnable = true;

    // For distinguishing between tasks in analytics
    public string analyticsTaskName;

    // The local camera position that the game should pan to when this task is started
    public float startTaskCameraTargetPosX;

    // How long to wait before starting a task
    public float startTaskDelay = 1.0f;

    // Does this task play the 'cameo camera string bounce' to draw users attention to that Happo's location?
    public bool playedCameraPanPulse;

    // The amount of the main camera movement to take when playing the 'cameo camera string bounce'
    public float cameraPanPulseMovmentRatioX = 0.5f;

    // The small helper arrow/hand that displays a message for what Happo to use next
    public HappoHandHelper handHelper;

    protected override void Awake()
    {
        base.Awake();
        // Reset on every Awake, so completion is never kept between scene loads.
        completed = false;
    }

    public virtual void SetupAndShowHappo(HappoType happoType)
    {
        if (taskHappoPrefabController == null)
        {
            return;
        }

        // Set the type
        taskHappoPrefabController.SetOutfit(happoType);

        // Set the active state
        taskHappoPrefabController.gameObject.SetActive(true);
    }

    protected virtual void Update()
    {
        // The complete button is shown once, when the timer first reaches the timeout.
        if (showCompleteButton && showCompleteTimer < showCompleteTimeout)
        {
            showCompleteTimer += Time.deltaTime;
            if (showCompleteTimer >= showCompleteTimeout)
            {
                parentGame.ShowCompleteButton();
            }
        }

        // A positive exitTimer forces completion when it runs out; zero means no pending exit.
        if (exitTimer > 0)
        {
            exitTimer -= Time.deltaTime;
            if (exitTimer <= 0)
            {
                Complete();
            }
        }
    }

    public virtual void Enable()
    {
        enabled = true;
        showCompleteTimer = 0;
        exitTimer = 0;

        if (targetCollider != null)
        {
            // Turned off so the running task can't be picked as a drop target again.
            targetCollider.enabled = false;
        }

        if (showHandHelperOnEnable && handHelper != null)
        {
            handHelper.Show(false);
        }
    }

    public virtual void Disable()
    {
        enabled = false;
        if(targetCollider)
        {
            targetCollider.enabled = true;
        }
        if(Picker.Instance != null)
        {
            // Registered again so the task can take drops once more after it ends.
            Picker.Instance.AddTarget(this);
        }

        if (taskHappoPrefabController != null)
        {
            taskHappoPrefabController.gameObject.SetActive(false);
        }

        HideHandHelper(true);
    }

    public virtual void ShowCompleteButton(bool show)
    {
        showCompleteButton = show;
    }

    /// <summary>
    /// Forces this task to complete after the duration is over
    /// </summary>
    /// <param name="duration"></param>
    public void AutoCompleteGame(float duration)
    {
        exitTimer = duration;
    }

    public virtual void Complete()
    {
        completed = true;
        // End calls Disable and then tells the parent game the task is over.
        End();
    }

    public virtual void NextButtonPressed()
    {

    }

    [ContextMenu("Begin")]
    public virtual void Begin(bool useRandomHappo = false)
    {
        parentGame.BeginTask(this, useRandomHappo);
    }

    [ContextMenu("End")]
    public virtual void End()
    {
        Disable();
        parentGame.EndTask(this);
    }

    #region PickerTarget Methods

    public override bool TryInteract(PickerObject pickup)
    {
        if (CanInteract(pickup))
        {
            Begin();
            return true;
        }
        return false;
    }

    public override bool CanInteract(PickerObject pickup)
    {
        // Only pickups with the Happo class can interact with this task
        return (pickup.GetType() == typeof(Happo));
    }

    public override void TryAttract(PickerObject pickup)
    {
        // Completed tasks never play the attract animation.
        if (!completed)
        {
            if (CanInteract(pickup))
            {
                if (attractAnimator != null && MPUtilities.HasParameter("attract", attractAnimator))
                {
                    attractAnimator.SetBool("attract", true);
                }
            }
        }
    }

    public void HideHandHelper(bool instant = false)
    {
        if (handHelper != null)
        {
            if(handHelper.IsActive())
            {
                handHelper.Hide(instant);
            }
        }
    }

    public void PlaySingleAttractPulse()
    {
        if (attractAnimator != null && MPUtilities.HasParameter("attract", attractAnimator))
        {
            attractAnimator.SetBool("attract", true);

            // Called by name; a method called StopAttract must exist on this object or the pulse
            // stays on.
            Invoke("StopAttract", 0.1f);
        }

        // This prevents "PlayAttract" being called again and playing a full string bounce
        playedCameraPanPulse = true;
    }

    #endregion
}
