using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pixelplacement;
using Pixelplacement.TweenSystem;

/// <summary>
/// Drives a fixed sequence of states: lift the happo, drop it on the cross, watch the balloon land,
/// pan right, then drag the happo aboard. Each transition method sets the next state and records
/// completion of one analytics task and the start of the next.
/// </summary>
public class TutorialScreen : BaseScreen {

    //the object that picks up and drags the tutorial happo - disabled while the balloon arrives
    public Picker picker;
    
    //scroller used to move camera view  
    public CameraCanvasScroller cameraCanvasScroller;

    //the tutorial world root is all the objects in the tutorial scene - parent and deactivate it all at once
    public GameObject tutorialWorldRoot;

    //the main Happo that you pick up, drag around and place
    public Happo happo;

    //look-at for the happo seated in the balloon - turned to face the camera once the happo boards
    public BoneLookAt balloonHappoBoneLookAt;

    //used to logo fade in
    public SpriteRenderer happosLogoSprite;

    //the floor and left wall colliders
    public SceneColliderController colliderController;

    //mirrors the left wall collider on the right side of the starting world until the balloon lands
    public Collider startingWorldRightCollider;

    //the red arrow and cross that appears when you need to drop the happo on it
    public SpriteRenderer crossSprite;
    public SpriteRenderer crossHelperArrowSprite;

    //the balloon that appears once you've dropped the happo on the cross
    public HappoPrefabController balloonHappoPrefabController;
    public TutorialHotAirBalloon hotAirBalloon;

    //we show given the user help visually in the form of hints and arrows
    public TutorialHelpSpline liftHappoSpline;
    public TutorialHelpSpline moveToCrossSpline;
    public TutorialHelpSpline moveToBalloonSpline;
    public HappoHandHelper panCameraHandHelper;
    public Image panCameraLine;

    //config for different colors - we randomly choose one and default the outfit to that color
    public HappoSceneConfig[] randomHapposConfigs = new HappoSceneConfig[10];

    //left camera bound once the camera has panned right - the pan trigger is this plus half the camera width
    public float panCameraLeftPosX;
    
    /// <summary>
    /// The order matters: LateUpdate acts only on LiftHappo, MoveHappoToCross, PanCamera and
    /// MoveHappoToBalloon. ShowBalloon and Complete wait on tween callbacks, so no per-frame checks
    /// run in those states.
    /// </summary>
    enum TutorialState {
        LiftHappo,
        MoveHappoToCross,
        ShowBalloon,
        PanCamera,
        MoveHappoToBalloon,
        Complete
    }
    private TutorialState state;

    //distance at which we trigger the camera to pan right, based on the
    //camera width and the camera pos of the left world
    private float panCameraTriggerPosX;

    //true if the touch was down during the last update
    private bool touchDownLastUpdate;

    //the arrow thats points to the target in the first scene bounces up and down indefintely
    //reference to this tween so we can stop its movement when the user does the right thing
    private TweenBase crossArrowMovementTween;

    //generic tween that we use to fade things in/out
    private TweenBase fadeTween;
    
    //generic tween used to control handheld help (placement and horizontal movement)
    private TweenBase handHelperTween;

    //true if camera wiggle is currently running
    private bool playingWiggle;

    //the tutorial doesnt begin showing hints immediately, setup this delay time before we show hints
    private const float ShowHandHelperDelay = 2;
    /// <summary>
    /// Counts down while there is no touch. It resets to the full delay on every touch, so a hint
    /// only appears after an unbroken idle stretch.
    /// </summary>
    private float showHandHelperTimer = ShowHandHelperDelay;

    //if the user has been idle this long, happo will wave at the camera
    private const float IdleDurationForWave = 6;
    private float idleTimer = IdleDurationForWave;

    //if the main camera hasnt been moving for a while (which is usually cause user is waiting to see what happens next)
    //then start the slight camera wiggle to try and get their attention
    private const float IdleDurationForWiggle = 8;
    private float cameraWiggleTimer = IdleDurationForWiggle;

    //duration the wiggle lasts, and the distance it moves out to left and back to right
    private const float WiggleDuration = 2;
    private const float WiggleOffset = 0.75f;

    //the object picked up the last frame - we need this to ensure the sound
    //effect only gets played once.
    private PickerObject objectHeldLastFrame;

    //============================================================================
    public override void Enable(System.Action callback, bool instant=false){
        // Enable resets every piece of tutorial state, so the screen can be entered again after a
        // previous run.
        state = TutorialState.LiftHappo;

        //setup scroller
        cameraCanvasScroller.scrollRect.enabled = true;
        // The player cannot scroll until the balloon has landed. BalloonLandedOnFloor turns input
        // back on.
        cameraCanvasScroller.SetUserInputEnabled(false);
        var pt = cameraCanvasScroller.scrollRect.content.anchoredPosition;
        pt.x = 0;
        cameraCanvasScroller.scrollRect.content.anchoredPosition = pt;

        //setup camera view
        var pos = cameraCanvasScroller.scrollCamera.transform.position;
        pos.x = 0;
        cameraCanvasScroller.scrollCamera.transform.position = pos;
        crossSprite.color = new Color( 1,0,0,0);
        crossHelperArrowSprite.color = new Color( 1,0,0,0);
        panCameraLine.color = new Color( 0,0,0,0);

        //setup happo
        SetupHappo();
        picker.enabled = true;
        tutorialWorldRoot.SetActive(true);
        // The balloon is registered as a picker target here and removed only in TutorialComplete.
        // Leaving the screen another way leaves it registered.
        Picker.Instance.AddTarget(hotAirBalloon);

        //the balloon happo doesnt appear immediately
        hotAirBalloon.gameObject.SetActive(false);
        hotAirBalloon.attractAnimator.enabled = false;
        hotAirBalloon.canInteractWithHappo = false;

        liftHappoSpline.SetVisible(false);
        moveToCrossSpline.SetVisible(false);
        moveToBalloonSpline.SetVisible(false);

        //we have a spline obj that we can use to get happo back to the balloon - but dont
        //show it until the appropriate stage of the tutorial
        moveToBalloonSpline.gameObject.SetActive(false);
        panCameraHandHelper.gameObject.SetActive(false);

        //the starting world right collider blocks panning until the balloon lands
        startingWorldRightCollider.gameObject.SetActive(true);

        // The minimum bound is pinned to the screen's left edge and bounds span from 0.
        // SetupColliders must run after UpdateBounds so the wall colliders follow the new bounds.
        cameraCanvasScroller.setMinPosXScreenLeft = true;
        cameraCanvasScroller.setMaxPosXScreenRight = false;
        cameraCanvasScroller.UpdateBounds(0,cameraCanvasScroller.maxPosX);
        colliderController.SetupColliders();

        //scroll content needs to be 0 for the tutorial
        SetScrollContentPosToZero();

        //setup extra collider placement
        PositionStartingWorldRightCollider();

        //logo is shown for first scene
        SetHapposLogoFadeLevel(1);

        //show the move to cross spline after a short delay
        Invoke("SetupAndShowMoveToCrossSpline",1);

        //start the music
        AudioController.Play("music_game_mystery");
        
        base.Enable(callback, instant);
    }
    
    /// <summary>
    /// Pending Invokes, coroutines and tweens are not cancelled here, so they can still fire after
    /// the world root is deactivated.
    /// </summary>
    public override void Disable(System.Action callback, bool instant=false){
        tutorialWorldRoot.SetActive(false);

        //stop the music
        AudioController.Stop("music_game_mystery", 0.1f);

        base.Disable(callback, instant);  
    }
    

    //============================================================================
    private void PositionStartingWorldRightCollider(){
        var p = colliderController.leftWallCollider.transform.position;
        p.x = Mathf.Abs(colliderController.leftWallCollider.transform.position.x);
        startingWorldRightCollider.transform.position = p;
    }
    private void SetupAndShowMoveToCrossSpline(){
        //start at the position of the happo, and animate end node in a loop
        moveToCrossSpline.SetStartNodePosition(new Vector2(happo.transform.position.x,happo.transform.position.y-0.5f));
        moveToCrossSpline.StartEndNodeMovementAnimation(new Vector3(0,-0.1f,0));
        moveToCrossSpline.FadeIn();
        var d = new Dictionary<string,object>();
        d.Add("task_name","tutorial_move_happo_up");
        AnalyticsModule.TrackAction("begin_task", d);
    }

    
    
    private void SetupHappo(){
        // The shuffle works on a copy, so the serialized array order is untouched. An empty array
        // throws at sc[0], so at least one config is required.
        var sc = new List<HappoSceneConfig>(randomHapposConfigs);
        MPUtilities.Shuffle(sc);

        //only a single happo in tutorial - and dont add it to the picker target
        //because we need tutorial specific behaviours
        happo.happoPrefabController.SetupHappo(sc[0]);
        happo.transform.SetParent(transform);
        // The local position is fixed, so every run starts the happo at the same spot regardless
        // of where it was left.
        happo.transform.localPosition = new Vector3(-1.25f,-0.25f,0);
        happo.gameObject.SetActive(true);

        //since we have different outfits on the happo it will not match the balloon outfit so we 
        //need to custom set the balloons one to match
        var type = sc[0].happoType;
        // The seated balloon happo is a separate object and only shares the outfit type. It stays
        // hidden until it is swapped in on boarding.
        balloonHappoPrefabController.SetOutfit(type);
        balloonHappoPrefabController.gameObject.SetActive(false);

        //store this so the happo thats created in community happo reveal can match type
        SettingsModule.Instance.SetTutorialHappoType(type);

        Invoke("PlayHappoWaveAtCamera",0.5f);

    }
    //happo waves at the camera to attract the user to do something
    private void PlayHappoWaveAtCamera(){

        happo.boneLookAt.SetLookAtTarget(cameraCanvasScroller.scrollCamera.transform);
        happo.PlayWave();
    }

    //============================================================================
    void LateUpdate(){
        // This places the hint start at 90% of the way from the camera to the happo along their
        // shared line, shifted by the camera's x. When the camera is at x = 0 and the happo is at
        // distance 2, the point lands 1.8 along that line.
        var diff = happo.transform.position - cameraCanvasScroller.scrollCamera.transform.position;

        var diffVector = diff.normalized * (Vector3.Distance(happo.transform.position,cameraCanvasScroller.scrollCamera.transform.position) * 0.9f);
        diffVector.x += cameraCanvasScroller.scrollCamera.transform.position.x;

        switch(state){
            case TutorialState.LiftHappo:
                liftHappoSpline.SetStartNodePosition(new Vector2(diffVector.x,happo.transform.position.y+0.5f));
                liftHappoSpline.SetEndNodePosition(new Vector2(diffVector.x,happo.transform.position.y+1.5f));
                
                //hint the user
                if(MPInput.GetTouched() == false && !liftHappoSpline.IsHandHelperActive()){
                    showHandHelperTimer -= Time.deltaTime;
                    if(showHandHelperTimer <= 0){
                        liftHappoSpline.ShowHandHelper();
                        showHandHelperTimer = ShowHandHelperDelay;
                    }
                } else if(MPInput.GetTouched() == true){
                    if(liftHappoSpline.IsHandHelperActive()){
                        liftHappoSpline.HideHandHelper();
                    }
                    showHandHelperTimer = ShowHandHelperDelay;
                }
                
                //wave at the camera if the user is idle
                CheckHappoWaveAtCamera();

                //check to progress to next step: lifting happo high enough off the ground
                if(happo.transform.position.y >= 0.25f){
                    UserLiftedHappo();
                }
            break;

            case TutorialState.MoveHappoToCross:
                moveToCrossSpline.SetStartNodePosition(new Vector2(diffVector.x,happo.transform.position.y+0.5f));

                //we adjust the endnode inTan offset to the happo position rel to target so its 
                //more of a fluid gesture display that doesnt constantly align to  the end node which just
                //looks like the happo is following a line.
                moveToCrossSpline.UpdateEndNodeInTangentPosY(happo.transform.position.x-crossSprite.transform.position.x,0.5f,2,0,1.25f);

                //update the spline to use the original style tangents
                moveToCrossSpline.AlignTangentHeights();

                //check state & state position
                if(happo.currentState == Happo.HappoState.Idle && IsHappoWithinCrossRadius(happo.transform.position)){
                    UserDroppedHappoOnCross();
                }

                //wave at the camera if the user is idle
                CheckHappoWaveAtCamera();

                //hint the user
                if(MPInput.GetTouched() == false && !moveToCrossSpline.IsHandHelperActive()){
                    showHandHelperTimer -= Time.deltaTime;
                    if(showHandHelperTimer <= 0){
                        moveToCrossSpline.ShowHandHelper();
                    }
                } else if(MPInput.GetTouched() == true){
                    if(moveToCrossSpline.IsHandHelperActive()){
                        moveToCrossSpline.HideHandHelper();
                    }
                    showHandHelperTimer = ShowHandHelperDelay;
                }
                break;
            
            
            case TutorialState.PanCamera:
                
                //play camera wiggle at set intervals (wiggle in and out twice)
                if(MPInput.GetTouched() == false){
                    cameraWiggleTimer -= Time.deltaTime;
                    if(cameraWiggleTimer <= 0){
                        // A string-named coroutine is used so StopCoroutine("PlayCameraWiggle")
                        // can find it. Stopping it mid-way leaves playingWiggle set to true.
                        StartCoroutine("PlayCameraWiggle");
                        cameraWiggleTimer = IdleDurationForWiggle;
                    }
                } else if(playingWiggle){
                    StopCoroutine("PlayCameraWiggle");
                }
                
                //progress to next stage?
                if(cameraCanvasScroller.scrollCamera.transform.position.x >= panCameraTriggerPosX){
                    UserPannedCameraRight();
                }

                //wave at the camera if the user is idle
                CheckHappoWaveAtCamera();
                break;

            case TutorialState.MoveHappoToBalloon:
                moveToBalloonSpline.SetStartNodePosition(new Vector2(diffVector.x,happo.transform.position.y+0.5f));

                //we adjust the endnode inTan offset to the happo position rel to target so its 
                //more of a fluid gesture display that doesnt constantly align to  the end node which just
                //looks like the happo is following a line.
                moveToBalloonSpline.UpdateEndNodeInTangentPosY(happo.transform.position.x-hotAirBalloon.transform.position.x,2f,3,0,4);

                //update the spline to use the original style tangents
                moveToBalloonSpline.AlignTangentHeights();

                //whistle when the happo has just been picked up
                if(this.objectHeldLastFrame == null && Picker.Instance.GetCurrentlyHeldPickup() == happo){
                    AudioController.Play("tutorial_whistle_over_here");
                }

                //hint the user
                if(MPInput.GetTouched() == false && ! moveToBalloonSpline.IsHandHelperActive()){
                    showHandHelperTimer -= Time.deltaTime;
                    if(showHandHelperTimer <= 0){
                        moveToBalloonSpline.ShowHandHelper();
                    }
                } else if(MPInput.GetTouched() == true){
                    if(moveToBalloonSpline.IsHandHelperActive()){
                        moveToBalloonSpline.HideHandHelper();
                    }
                    showHandHelperTimer = ShowHandHelperDelay;
                }

                //wave at the camera if the user is idle
                CheckHappoWaveAtCamera();
                break;
        }

        // This must run after the switch so that the pickup check above compares against the
        // previous frame.
        objectHeldLastFrame = Picker.Instance.GetCurrentlyHeldPickup();

        touchDownLastUpdate = MPInput.GetTouched();
    }

    override protected void Update(){
        base.Update();
    }
    //============================================================================
    
    
    //check to see if theres been idle time where we can play 'actions' from the happo
    //such as waving to camera
    private void CheckHappoWaveAtCamera(){
        if(MPInput.GetTouched()){
            idleTimer = IdleDurationForWave;



        } else if(idleTimer > 0){
            idleTimer -= Time.deltaTime;
            if(idleTimer <= 0){
                PlayHappoWaveAtCamera();
                idleTimer = IdleDurationForWave;
            }
        }
    }
    //============================================================================


    private bool IsHappoWithinCrossRadius(Vector3 happoPos){
        var dist = Vector3.Distance(happoPos,crossSprite.transform.position);
        // The check is a strict less-than, so a happo exactly 0.25 away does not count.
        return (dist < 0.25f) ? true : false;
    }

    private void UserLiftedHappo(){
        state = TutorialState.MoveHappoToCross;
        Tween.Color(crossSprite, new Color( 1,0,0,0),new Color(1,0,0,1),0.5f, 0.0f, Tween.EaseIn, Tween.LoopType.None);
        Tween.Color(crossHelperArrowSprite, new Color( 1,0,0,0), new Color(1,0,0,1),0.5f, 0.0f, Tween.EaseIn, Tween.LoopType.None);
        AudioController.Play("tutorial_correct");

        //setup up and down bounce
        crossArrowMovementTween = Tween.LocalPosition(crossHelperArrowSprite.transform, new Vector3(0,0,-0.2f), new Vector3(0,0,0), 2f, 0.0f, Tween.EaseInOut, Tween.LoopType.PingPong);
        
        var d = new Dictionary<string,object>();
        d.Add("task_name","tutorial_move_happo_up");
        AnalyticsModule.TrackAction("completed_task", d);

        d = new Dictionary<string,object>();
        d.Add("task_name","tutorial_move_happo_to_target");
        AnalyticsModule.TrackAction("begin_task", d);
    }

    private void UserDroppedHappoOnCross(){
        // Disabling the picker stops the player grabbing the happo while the balloon arrives. It
        // is turned back on in UserPannedCameraRight.
        picker.enabled = false;
        Tween.Value(1,0, SetHapposLogoFadeLevel, 0.5f, 0.0f,  Tween.EaseIn, Tween.LoopType.None);
        Tween.Color(crossSprite, new Color( 1,0,0,1),   new Color(1,0,0,0),0.5f, 0.0f,  Tween.EaseIn, Tween.LoopType.None);
        // The bouncing arrow tween is stopped only once the fade-out finishes, so the arrow keeps
        // moving while it fades.
        Tween.Color(crossHelperArrowSprite, new Color( 1,0,0,1),  new Color(1,0,0,0),0.5f, 0.0f, Tween.EaseIn, Tween.LoopType.None, null, StopCrossArrowMovementTween);
        
        moveToCrossSpline.FadeOut();
        state = TutorialState.ShowBalloon;

        PlayMoveDownBalloon();
        happo.PlayCelebrate(2,0);

        //camera x position at which the pan step completes
        panCameraTriggerPosX = (panCameraLeftPosX +  cameraCanvasScroller.GetHalfCameraWorldWidth());

        AudioController.Play("tutorial_correct");

        var d = new Dictionary<string,object>();
        d.Add("task_name","tutorial_move_happo_to_target");
        AnalyticsModule.TrackAction("completed_task", d);
    }

    private void StopCrossArrowMovementTween(){
        if(crossArrowMovementTween != null){
            crossArrowMovementTween.Stop();
            crossArrowMovementTween = null;
        }
    }

    

    
    
    private void PlayMoveDownBalloon(){
        hotAirBalloon.attractAnimator.enabled = false;

        //start the balloon up and to the left, then float it down to its landing position
        //we are animating the local position
        var localTargetPos = new Vector3( 4.83f, 0.327f, 2.665f);
        // The balloon starts 5 left and 4 up from its landing spot. A 3-second ease-out tween
        // lands it, and only then does panning begin.
        var localBalloonStartPos = new Vector3(localTargetPos.x-5,localTargetPos.y+4,localTargetPos.z);
        hotAirBalloon.transform.localPosition = localBalloonStartPos;
        hotAirBalloon.gameObject.SetActive(true);
        Tween.LocalPosition(hotAirBalloon.transform, localTargetPos,3, 0.0f, Tween.EaseOut, Tween.LoopType.None, null, ()=>{BalloonLandedOnFloor();});
        AudioController.Play("music_descending_sting");
        AudioController.Play("tutorial_balloon_arrive");
    }

    
    private void BalloonLandedOnFloor(){
        state = TutorialState.PanCamera;
        cameraCanvasScroller.SetUserInputEnabled(true);


        // Removing the collider lets the camera and the happo move into the balloon's world.
        startingWorldRightCollider.gameObject.SetActive(false);

        ShowPanCameraHelper();
        
        var d = new Dictionary<string,object>();
        d.Add("task_name","tutorial_pan_camera");
        AnalyticsModule.TrackAction("begin_task", d);
    }


    private void ShowPanCameraHelper(){
        // This method is re-entered through Invoke after each cycle. The earlier tween and pending
        // invokes are cleared so that only one hand loop runs at a time.
        if(handHelperTween != null){
            handHelperTween.Stop();
            handHelperTween = null;
        } 
        CancelInvoke("HideAndResetPanCameraHand"); //in case we're still doing the end of tween thing
        CancelInvoke("ShowPanCameraHelper"); //in case we're still doing the end of tween thing
        
        //fade in UI line
        panCameraLine.fillAmount = 1;
        fadeTween = Tween.Color(panCameraLine, new Color( 0,0,0,0),new Color(0,0,0,1),0.5f, 0.0f, Tween.EaseIn, Tween.LoopType.None);
        
        //setup the hand
        var pos = panCameraHandHelper.transform.localPosition;
        pos.x = 2.5f; //right side
        panCameraHandHelper.transform.localPosition = pos;
        
        // The value tween is delayed by WiggleOffset (0.75 s), so that constant sets both the
        // wiggle distance and this delay.
        handHelperTween = Tween.Value(0,1, UpdatePanCameraHandFollower, 1.75f,WiggleOffset,Tween.EaseInOut, Tween.LoopType.None, null, ()=>{PanCameraHelperMovementComplete();});

        //show the hand
        panCameraHandHelper.gameObject.SetActive(true);
        panCameraHandHelper.Show(false);
        panCameraHandHelper.GrabStart();
        
        //reset the wiggle timer and play a wiggle now
        cameraWiggleTimer = IdleDurationForWiggle;
        StartCoroutine("PlayCameraWiggle");
    }
    
    /// <summary>
    /// The ratio goes from 0 to 1. The hand moves from x 2.5 to -2.8 while the line fill shrinks
    /// from 1 to 0.
    /// </summary>
    private void UpdatePanCameraHandFollower(float ratio){
        var pos = panCameraHandHelper.transform.localPosition;
        var start = new Vector3(2.5f,pos.y,pos.z);//right
        var end = new Vector3(-2.8f,pos.y,pos.z);//left
        panCameraHandHelper.transform.localPosition = Vector3.Lerp(start,end,ratio);
        panCameraLine.fillAmount = 1-ratio;
    }

    private void PanCameraHelperMovementComplete(){
        panCameraHandHelper.GrabEnd();
        panCameraLine.color = new Color( 0,0,0,0);
        Invoke("HideAndResetPanCameraHand",1);
    }
    private void HideAndResetPanCameraHand(){
        panCameraHandHelper.Hide(false);
        // The hint loop repeats: move, release, wait 1 s, hide, wait ShowHandHelperDelay, then
        // show again. It stops only when UserPannedCameraRight cancels it.
        Invoke("ShowPanCameraHelper",ShowHandHelperDelay);
    }
    

    private void UserPannedCameraRight(){
        if(handHelperTween != null){
            handHelperTween.Stop();
            handHelperTween = null;
        }
        if(fadeTween != null){
            fadeTween.Stop();
            fadeTween = null;
        }
        Tween.Color(panCameraLine, panCameraLine.color,new Color(0,0,0,0),0.25f, 0.0f, Tween.EaseOut, Tween.LoopType.None);
        
        //hide the hand
        panCameraHandHelper.Hide(false);
        CancelInvoke("HideAndResetPanCameraHand"); //in case we're still doing the end of tween thing
        CancelInvoke("ShowPanCameraHelper"); //in case we're still doing the end of tween thing
        
        // The state changes before TryAttract so the balloon sees the interactive stage.
        // attractAnimator and canInteractWithHappo are turned on just below.
        state = TutorialState.MoveHappoToBalloon;

        //start attracting now
        hotAirBalloon.attractAnimator.enabled = true;
        hotAirBalloon.canInteractWithHappo = true;

        //check to see if the user is holding the happo and it needs to snap to the balloon
        if(Picker.Instance.GetCurrentlyHeldPickup() == happo){
            // If the happo is still held from panning, it is offered to the balloon straight away
            // instead of waiting for a new drag.
            hotAirBalloon.TryAttract(happo);
        }
        
        //show the target spline obj for the drag to balloon task
        moveToBalloonSpline.gameObject.SetActive(true);

        moveToBalloonSpline.FadeIn();


        //update to new camera bounds 
        cameraCanvasScroller.setMinPosXScreenLeft = false;
        cameraCanvasScroller.setMaxPosXScreenRight = true;
        // The left bound moves to panCameraLeftPosX so the starting world can no longer be
        // scrolled back into view.
        cameraCanvasScroller.UpdateBounds(panCameraLeftPosX,cameraCanvasScroller.maxPosX);

        //also need to update the left camera collider so it doesnt block the other side now
        colliderController.SetupColliders();

        //reset the scroll content for the new bounds
        SetScrollContentPosToZero();

        // EnableCanvasScroller would turn scrolling back on with inertia once the touch is
        // released. It must not be started while scrolling should stay off.
        cameraCanvasScroller.scrollRect.enabled = false; //no scrolling while the happo is dragged to the balloon
        picker.enabled = true;

        AudioController.Play("tutorial_correct");


        var d = new Dictionary<string,object>();
        d.Add("task_name","tutorial_pan_camera");
        AnalyticsModule.TrackAction("completed_task", d);
        
        d = new Dictionary<string,object>();
        d.Add("task_name","tutorial_move_happo_to_balloon");
        AnalyticsModule.TrackAction("begin_task", d);
    }


    //re-enables the scroll rect once the touch has been released
    IEnumerator EnableCanvasScroller() { 
        while(MPInput.GetTouched() == true){
            yield return null;
        }

        //reenable now that the touch has been released
        cameraCanvasScroller.scrollRect.enabled = true;
        cameraCanvasScroller.scrollRect.inertia = true;
    }

    //==============================================================
    //resets the scroll content to the left so the camera stays within the allowed area
    [ContextMenu("SetScrollContentPosToZero")]  
    public void SetScrollContentPosToZero(){
        cameraCanvasScroller.scrollRect.horizontalNormalizedPosition = 0;
    }
    //==============================================================

    
    public void UserDroppedHappoOnBalloon(){
        moveToBalloonSpline.FadeOut();

        //swap the held happo for the one seated in the balloon
        balloonHappoPrefabController.gameObject.SetActive(true);
        // The held happo is hidden rather than destroyed. Enable re-activates it in SetupHappo.
        happo.gameObject.SetActive(false);

        //the seated happo looks at the camera
        balloonHappoBoneLookAt.SetLookAtTarget(cameraCanvasScroller.scrollCamera.transform);

        //float the balloon up and away, then finish the tutorial
        var hotairLocalPos = hotAirBalloon.transform.localPosition;
        hotairLocalPos.y = 4.0f;
        // The lift-off starts after a 1-second delay and takes 3 seconds. The state is set to
        // Complete at once, so LateUpdate stops hinting during the climb.
        Tween.LocalPosition(hotAirBalloon.transform, hotairLocalPos, 3, 1, Tween.EaseIn, Tween.LoopType.None, null, ()=>{TutorialComplete();});
        state = TutorialState.Complete;
        AudioController.Play("tutorial_correct");


        //delay the end sting slightly because the balloon lift off sound has an intro note added in so it 
        //sounds better when theres a little gap between starting lift off and the ending sting
        AudioController.Play("tutorial_balloon_depart");
        // The sting plays 0.2 s after the depart sound because that sound has a short intro.
        Invoke("PlayEndingMusicSting",0.2f);

        var d = new Dictionary<string,object>();
        d.Add("task_name","tutorial_move_happo_to_balloon");
        AnalyticsModule.TrackAction("completed_task", d);
    }

    void PlayEndingMusicSting(){
          AudioController.Play("music_big_sting");
    }

    public void TutorialComplete(){
        //the balloon is no longer a picker target
        Picker.Instance.RemoveTarget(hotAirBalloon);

        //signal level select screen to play tutorial sequence
        LevelSelectScreen.tutorialSequence = true;
        
        ScreenManager.Instance.SetState(ScreenState.LevelSelect,true);

        //mark first tutorial as seen so we jump to level select next time
        SettingsModule.Instance.SetSeenIntroTutorial(true);
    }

    IEnumerator PlayCameraWiggle(){
        
        playingWiggle = true;
        
        var t = 0.0f;
        var camTrans = cameraCanvasScroller.scrollCamera.transform;
        var start = camTrans.localPosition;
        
        // The easing curve is fed into a full sine period, so the camera goes right 0.75, back,
        // left 0.75, and returns to start over 2 s. The last frame may overshoot t past 2 and
        // leave a small offset.
        while(t < WiggleDuration){
            t += Time.deltaTime;
            
            var intvl = t / WiggleDuration;
            var ease = Easing.EaseInOut( intvl,EasingType.Quadratic); //try some easing to smooth it out a bit - though may not need
            var offset = Mathf.Sin(ease * Mathf.PI*2) * WiggleOffset;
            
            camTrans.localPosition = start + Vector3.right * offset;
            // The camera is moved directly, so the scroll rect's normalized position is synced
            // back to it each frame. Otherwise the scroller would snap the camera back.
            cameraCanvasScroller.scrollRect.StopMovement();
            
            var camMinPos = cameraCanvasScroller.GetMinCameraPosX();
            var camMaxPos = cameraCanvasScroller.GetMaxCameraPosX();
            var camPosX = cameraCanvasScroller.scrollCamera.transform.position.x;
            var posRange = camMaxPos - camMinPos;
            // If the min and max bounds are equal, posRange is zero and the division gives NaN or
            // infinity before the clamp.
            var normalizedPos = Mathf.Clamp01((camPosX-camMinPos) / posRange);
            cameraCanvasScroller.scrollRect.horizontalNormalizedPosition = normalizedPos;
            
            yield return null;
        }
        playingWiggle = false;
        
        
        yield break;
    }

    private void SetHapposLogoFadeLevel(float a){
        var c = happosLogoSprite.color;
        c.a = a;
        happosLogoSprite.color = c;
    }
}
