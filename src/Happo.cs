/*
 * Drives one character that can be picked up, dropped and given props. The state stored in
 * currentState decides what Update does. Idle counts down a random 5 to 10 second timer and then
 * plays a different idle animation. Celebrating counts down a duration and returns to Idle. Held
 * and InteractingWithProp are set by the pickup and prop calls. Animator calls go through
 * attractAnimator, which HappoPrefabController replaces when the outfit changes; most of them
 * first check that the parameter exists. Voice lines are built from the character type read from
 * HappoPrefabController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Happo : PickerObject
{
    public HappoPrefabController happoPrefabController;
    public BoneLookAt boneLookAt;
    public HappoIdeaBulb happoIdeaBulb;

    public HappoState currentState;
    public enum HappoState
    {
        Idle,
        Held,
        Celebrating,
        InteractingWithProp
    }

    private CapsuleCollider worldCollider;
    private HappoProp activeProp;

    /// <summary>
    /// Last idle and dance variants played, numbered from 1; 0 means none yet, so the first pick
    /// can be any variant.
    /// </summary>
    private int idleIndex;
    private int danceIndex;
    /// <summary>
    /// Seconds until the next random idle; it counts down only while positive and in the Idle
    /// state.
    /// </summary>
    private float idleTimer;
    private float celebrateTimer;

    public const float UserIdlePlayYawnWaitDuration = 30.0f;

    private const float IdleWaitDurationMin = 5.0f;
    private const float IdleWaitDurationMax = 10.0f;
    private const int IdleVariationCount = 5;
    private const int DanceMovesCount = 5;
    /// <summary>
    /// Friction applied to the world collider while held versus after being dropped.
    /// </summary>
    private const float FrictionLevelHeld = 2.5f;
    private const float FrictionLevelDropped = 0f;
    #region Init & Modes

    protected override void Awake()
    {
        base.Awake();
        if (boneLookAt == null)
            boneLookAt = GetComponent<BoneLookAt>();
        if (happoPrefabController == null)
            happoPrefabController = GetComponent<HappoPrefabController>();

        if (worldCollider == null)
            worldCollider = GetComponent<CapsuleCollider>();

        //Timer for randomising idles and random dances
        idleTimer = UnityEngine.Random.Range(IdleWaitDurationMin, IdleWaitDurationMax);
    }

    #endregion

    #region Interactions
    public override bool CanInteract(PickerObject pickup)
    {
        // Accepts any pickup whose runtime type is HappoProp or derives from it.
        return typeof(HappoProp).IsAssignableFrom(pickup.GetType());
    }

    public override bool TryInteract(PickerObject pickup)
    {
        if (CanInteract(pickup))
        {
            // A prop already in use is detached and reset before the new one attaches.
            if (activeProp != null)
            {
                StopPropInteraction(true);
            }

            StartPropInteraction((HappoProp)pickup);

            return true;
        }
        return false;
    }

    public override void PickedUp()
    {
        base.PickedUp();
        // Any prop is detached with reset, and a pending delayed celebration is stopped; stopping
        // by name matches the string form used to start it.
        StopPropInteraction(true);
        attractAnimator.SetBool("pickup", true);
        StopCoroutine("PlayCelebrateWithDelay");
        attractAnimator.SetBool("celebrate", false);
        currentState = HappoState.Held;

        //Play some generic VO when Lifting Happo - doesn't not use the flagged VO array on the Happo, so need to figure out who this happo based on their type
        HappoType currentType = happoPrefabController.GetCurrentHappoType();
        string happoLiftVO = "vo_lift_";
        // Lift clips group several types per suffix: Luna becomes vo_lift_star, Super becomes
        // vo_lift_striker, and any type not listed falls to bash.
        switch (currentType)
        {
            case HappoType.Bella:
            case HappoType.Luna:
            case HappoType.Star:
                {
                    happoLiftVO += "star";
                }
                break;
            case HappoType.Fixit:
            case HappoType.Striker:
            case HappoType.Super:
                {
                    happoLiftVO += "striker";
                }
                break;
            case HappoType.Bash:
            case HappoType.Captain:
            case HappoType.Doc:
            case HappoType.Party:
            default:
                {
                    happoLiftVO += "bash";
                }
                break;
        }

        AudioController.Play(happoLiftVO);
    }

    public override void Dropped()
    {
        base.Dropped();
        currentState = HappoState.Idle;

        //Play some generic VO when Dropping Happo - doesn't not use the flagged VO array on the Happo, so need to figure out who this happo based on their type
        HappoType currentType = happoPrefabController.GetCurrentHappoType();
        string happoDropVO = "vo_drop_";
        // Only Star and Striker get their own drop clip here, so Super, for example, plays
        // vo_drop_bash.
        switch (currentType)
        {
            case HappoType.Star:
                {
                    happoDropVO += "star";
                }
                break;
            case HappoType.Striker:
                {
                    happoDropVO += "striker";
                }
                break;
            case HappoType.Bash:
            case HappoType.Fixit:
            case HappoType.Luna:
            case HappoType.Bella:
            default:
                {
                    happoDropVO += "bash";
                }
                break;
        }

        AudioController.Play(happoDropVO);
    }

    public override void DroppedOnInteractable()
    {
        base.DroppedOnInteractable();
        currentState = HappoState.Idle;
        // Landing on an interactable also clears the idea state.
        SetHasIdea(false);
    }

    private void PlayCollisionVO()
    {
        HappoType currentType = happoPrefabController.GetCurrentHappoType();
        string happoImpactVO = "vo_impact_";
        switch (currentType)
        {
            case HappoType.Star:
                {
                    happoImpactVO += "star";
                }
                break;
            case HappoType.Striker:
                {
                    happoImpactVO += "striker";
                }
                break;
            case HappoType.Bash:
            case HappoType.Fixit:
            case HappoType.Luna:
            case HappoType.Bella:
            default:
                {
                    happoImpactVO += "bash";
                }
                break;
        }

        // The clip is skipped while it is already playing, so a burst of collisions plays it only
        // once.
        if (!AudioController.IsPlaying(happoImpactVO))
        {
            AudioController.Play(happoImpactVO);
        }
    }

    //Interact with a prop
    private void StartPropInteraction(HappoProp prop)
    {
        // A pending delayed celebration is stopped so it cannot override the prop animation once
        // its delay ends.
        StopCoroutine("PlayCelebrateWithDelay");
        attractAnimator.SetBool("celebrate", false);
        activeProp = prop;
        activeProp.AttachToHappo(this);
        PlayPropAnimation(activeProp.happoAnimTriggerName, activeProp.isLoopingAnimation);
        currentState = HappoState.InteractingWithProp;
    }

    //Interact with a prop (looping anims)
    private void PlayPropAnimation(string animTrigger, bool loop)
    {
        //Set Transition Trigger
        attractAnimator.SetTrigger(animTrigger);

        //Set loop if needed
        if (loop)
        {
            // A trigger named T pairs with a bool named T_looping, which holds the animation in
            // its loop until StopPropLoopAnimation clears it.
            attractAnimator.SetBool(animTrigger + "_looping", true);
        }
    }

    public void StopPropLoopAnimation(string animTrigger)
    {
        //Stop loop if needed
        attractAnimator.SetBool(animTrigger + "_looping", false);
    }

    public void PropAnimationEventTriggered()
    {
        // Events that arrive while no prop is active are ignored.
        if (activeProp == null)
        {
            return;
        }
        activeProp.PropAnimationEventTriggered();
    }

    //Jump out an interaction
    public void StopPropInteraction(bool resetProp=false)
    {
        if (activeProp == null)
        {
            return;
        }

        // A held character always resets the prop. The state goes back to Idle only from
        // InteractingWithProp, so Held or Celebrating is kept.
        bool shouldReset = resetProp || currentState == HappoState.Held;
        activeProp.DetachFromHappo(this, shouldReset);
        activeProp = null;
        currentState = (currentState == HappoState.InteractingWithProp) ? HappoState.Idle : currentState;
    }
    #endregion

    #region Animation Methods

    //Waving
    public void PlayWave()
    {
        if (MPUtilities.HasParameter("wave", attractAnimator))
            attractAnimator.SetTrigger("wave");
    }

    //Thumbs Up
    public void PlayThumbsUp()
    {
        if (MPUtilities.HasParameter("thumbs_up", attractAnimator))
            attractAnimator.SetTrigger("thumbs_up");
    }

    //Yawn
    public void PlayYawn()
    {
        if (MPUtilities.HasParameter("yawn", attractAnimator))
            attractAnimator.SetTrigger("yawn");
    }

    //Idling
    public void PlayRandomIdle()
    {
        // The int form of Random.Range excludes the maximum, giving 1 to 5. The loop rerolls until
        // the pick differs from the last idle, so after idle 3 a roll of 3 is drawn again.
        int newRand = UnityEngine.Random.Range(1, IdleVariationCount + 1);
        while (newRand == idleIndex)
        {
            newRand = UnityEngine.Random.Range(1, IdleVariationCount + 1);
        }

        // Builds the names idle_01 to idle_05. The timer is re-armed only when the parameter
        // exists; otherwise it stays at or below zero, and Update triggers no further idles.
        string idleString = "idle_0" + newRand.ToString();
        if (MPUtilities.HasParameter(idleString, attractAnimator))
        {
            attractAnimator.SetTrigger(idleString);
            idleIndex = newRand;
            idleTimer = UnityEngine.Random.Range(IdleWaitDurationMin, IdleWaitDurationMax);
        }
    }

    //Dancing (X5 dances per character)
    public void PlayRandomDance()
    {
        int newRand = UnityEngine.Random.Range(1, DanceMovesCount + 1);
        while (newRand == danceIndex)
        {
            newRand = UnityEngine.Random.Range(1, DanceMovesCount + 1);
        }

        // Dance names have no zero padding: dance1 to dance5.
        string danceString = "dance" + newRand;
        if (MPUtilities.HasParameter(danceString, attractAnimator))
        {
            attractAnimator.SetTrigger("dance" + newRand);
            danceIndex = newRand;
        }
    }

    //Celebration
    public void PlayCelebrate(float duration, float delay = 0f)
    {
        if (!MPUtilities.HasParameter("celebrate", attractAnimator))
            return;
        // A delay of exactly zero celebrates at once, and any other delay goes through the
        // coroutine. StartCoroutine by name passes a single argument, so the delay and duration
        // travel packed in one array.
        if (delay == 0)
        {
            attractAnimator.SetBool("celebrate", true);
            celebrateTimer = duration;
            currentState = HappoState.Celebrating;
        }
        else
        {
            StartCoroutine("PlayCelebrateWithDelay", new float[] { delay, duration });
        }
    }

    private IEnumerator PlayCelebrateWithDelay(float[] delayAndDuration)
    {
        // Index 0 holds the delay and index 1 the duration.
        yield return new WaitForSeconds(delayAndDuration[0]);
        attractAnimator.SetBool("celebrate", true);
        celebrateTimer = delayAndDuration[1];
        currentState = HappoState.Celebrating;
    }

    private void StopCelebrate()
    {
        if (!MPUtilities.HasParameter("celebrate", attractAnimator))
            return;
        attractAnimator.SetBool("celebrate", false);
        currentState = HappoState.Idle;
    }

    //Face Positions
    public void SetFaceBackwards(bool faceBackwards)
    {
        if (!MPUtilities.HasParameter("turn_180", attractAnimator))
            return;
        attractAnimator.SetBool("turn_180", faceBackwards);
    }

    public void SetHasIdea(bool hasIdea, bool instant = false)
    {
        if (!MPUtilities.HasParameter("idea", attractAnimator))
            return;
        // The animator bool is set only while the animator's object is active, but the bulb is
        // updated either way.
        if (attractAnimator.gameObject.activeSelf)
        {
            attractAnimator.SetBool("idea", hasIdea);
        }

        if (happoIdeaBulb != null)
        {
            // The bulb is shown or hidden only when its state actually changes.
            if (hasIdea && !happoIdeaBulb.IsActive())
            {
                happoIdeaBulb.Show(instant);
            }
            else if (!hasIdea && happoIdeaBulb.IsActive())
            {
                happoIdeaBulb.Hide(instant);
            }
        }
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        switch (currentState)
        {
            //Update idle timer to trigger idle anims
            case HappoState.Idle:
                // A timer at or below zero is left alone, so each countdown triggers one idle.
                if (idleTimer > 0)
                {
                    idleTimer -= Time.deltaTime;
                    if (idleTimer <= 0)
                    {
                        PlayRandomIdle();
                    }
                }
                break;
            //Update celebrate timer to stop celebrating
            case HappoState.Celebrating:
                if (celebrateTimer > 0)
                {
                    // When the duration runs out, StopCelebrate switches the state back to Idle.
                    celebrateTimer -= Time.deltaTime;
                    if (celebrateTimer <= 0)
                    {
                        StopCelebrate();
                    }
                }
                break;
            default:
                break;
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // The impact voice plays only while this character is held and only against objects on the
        // Happo layer.
        if (IsHeld() && other.gameObject.layer == LayerMask.NameToLayer("Happo"))
        {
            PlayCollisionVO();
        }

    }

    public void SetFrictionLevel(bool held)
    {
        // The held or dropped friction value is written to both friction settings of the
        // collider's material, and the material is assigned back.
        var worldColliderMaterial = worldCollider.material;
        float frictionAmt = (held) ? FrictionLevelHeld : FrictionLevelDropped;
        worldColliderMaterial.dynamicFriction = frictionAmt;
        worldColliderMaterial.staticFriction = frictionAmt;
        worldCollider.material = worldColliderMaterial;
    }
}
