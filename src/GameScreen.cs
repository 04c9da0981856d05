/*
 * Runs one play scene as a state machine on gameState. Start sets up three happos, switches to the
 * main camera and disables every task, and a cutscene leads through CutsceneFinished to a camera
 * pan and then to free play in Stage. Update turns short taps into task starts by raycasting
 * against task colliders, counts idle time toward yawns, and in ExitCutscene counts down to the
 * main menu. BeginTask and EndTask bracket each task with one activeTask at a time, and they hide
 * and restore the picker, scroll input, back button and happos. Once every task is completed the
 * payoff becomes tappable, and confirming it leaves the scene.
 */
using System.Collections.Generic;
using System;
using EasyMobile;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameScreen : BaseScreen {
    /// <summary>
    /// Update has branches only for ScenePan, Stage, PrePayoff and ExitCutscene, so during
    /// Cutscene, Task and Payoff only the touch tracking at the end of Update runs.
    /// </summary>
    public enum GameState {
        Cutscene = 0,
        ScenePan,
        Stage,
        Task,
        PrePayoff,
        Payoff,
        ExitCutscene
    }

    private const float RaycastDistance = 1000.0f;

    //Required refs
    public Happo[] happos;
    public HappoSceneConfig mainHappoConfig;
    /// <summary>
    /// A pool of three configs: SetupHapposForScene uses two of them after a shuffle, and
    /// GetMissingHappoType reports the one left over.
    /// </summary>
    public HappoSceneConfig[] randomHapposConfigs = new HappoSceneConfig[3];
    public Task[] tasks;
    public Task activeTask;
    public Payoff payoff;
    public HappoPropPulser propPulser;
    public Camera mainCamera;
    public Picker picker;
    public CameraCanvasScroller cameraCanvasScroller;
    public FingerSwipeGestureDisplay gestureDisplay;
    public Button backButton;
    public Button nextButton;
    public Button completeButton;
    public GameObject debugUIRoot;
    public CutsceneController cutsceneController;

    /// <summary>
    /// Set only by AllTasksComplete and never cleared here. It decides whether returning to play
    /// lands in PrePayoff or in Stage.
    /// </summary>
    public bool completedAllTasks = false;
    public GameState gameState = GameState.Cutscene;

    //Exit cutscene data (optional)
    public bool hasExitCutscene = false; 
    public string analyticsGameName;

    /// <summary>
    /// Counted down only in the ExitCutscene state and only while positive. Crossing zero calls
    /// ReturnToMainMenu, and nothing in this class sets it above zero.
    /// </summary>
    protected float exitTimer = 0.0f;

    /// <summary>
    /// Grows during Stage and PrePayoff, and goes back to zero after each yawn or whenever any
    /// touch ends.
    /// </summary>
    protected float idleTimer = 0.0f; 

    /// <summary>
    /// Recorded when a touch begins so that CheckTapTaskAttractors can tell a tap from a drag.
    /// </summary>
    private Vector2 touchStartPos = Vector2.zero;


    protected override void Awake() {
        base.Awake();
        // The next and complete buttons start hidden and appear only when ShowCompleteButton or
        // task code turns them on.
        if(nextButton != null) {
            nextButton.gameObject.SetActive(false);
        }
        if (completeButton != null) {
            completeButton.gameObject.SetActive(false);
        }
    }

    protected virtual void Start() {
        SetupHapposForScene();
        // With no activeTask and the state still Cutscene, this only activates the main camera and
        // enables no task.
        StartCameraTransition(mainCamera);

        // Tasks start disabled. StartCameraTransition enables only the active one when its camera
        // takes over.
        for(int i=0;i< tasks.Length; ++i) {
            tasks[i].Disable();
        }

        if(payoff != null) {
            payoff.Disable();
        }

        // Config switch that unlocks the payoff at once and puts the scene straight into
        // PrePayoff.
        if(GameConfig.instantUnlockPayoff) {
            AllTasksComplete();
        }

        if (gestureDisplay != null) {
            gestureDisplay.PlayGestureAnimation();
        }
    }

    protected virtual void StartCutscene() {
        cutsceneController.gameObject.SetActive(true);
        cutsceneController.PlayCutscene();
        cutsceneController.CutsceneFinishedEvent += CutsceneFinished;

        // While the cutscene plays, picking, scrolling, prop pulsing and the happos are all off.
        // CutsceneFinished and CameraPanAcrossSceneComplete restore them step by step.
        EnablePicker(false);
        EnableHappos(false);
        cameraCanvasScroller.SetUserInputEnabled(false);
        if(propPulser != null) {
            propPulser.enabled = false;
        }
        gameState = GameState.Cutscene;
    }

    /// <summary>
    /// Skips the rest of the cutscene and the pan, returning to PrePayoff or Stage according to
    /// completedAllTasks. Unlike the pan path, it does not turn the picker or scroll input back on.
    /// </summary>
    protected virtual void DisableCutscene() {
        if(cutsceneController != null) {
            cutsceneController.HideBlackBars();                                           
            cutsceneController.gameObject.SetActive(false);
        }
        EnableHappos(true);
        gameState = completedAllTasks ? GameState.PrePayoff : GameState.Stage;
    }

    protected virtual void CutsceneFinished() {
        EnableHappos(true);
        PlayCameraPanAcrossScene();
    }

    protected virtual void PlayCameraPanAcrossScene() {
        //Always make them look at the camera
        for (int i = 0; i < happos.Length; ++i) {
            // Every happo faces the camera during the pan. StopHapposLookingAtCamera releases them
            // 1.5 seconds after the pan ends.
            happos[i].boneLookAt.SetLookAtTarget(mainCamera.transform, 0.0f);
        }

        // The scroller calls CameraPanAcrossSceneComplete when the pan finishes. Meanwhile, Update
        // in ScenePan fires the task attract pulses.
        cameraCanvasScroller.PlayPanAcrossSceneSequence(CameraPanAcrossSceneComplete);
        gameState = GameState.ScenePan;
    }

    protected virtual void CameraPanAcrossSceneComplete() {
        EnablePicker(true);
        cameraCanvasScroller.SetUserInputEnabled(true);
        if (propPulser != null) {
            propPulser.enabled = true;
        }

        //Play some quick happy anims
        Happo[] shuffledHappos = new Happo[3] { happos[0], happos[1], happos[2] };
        MPUtilities.Shuffle(shuffledHappos);

        shuffledHappos[0].PlayWave();
        shuffledHappos[1].PlayThumbsUp();
        shuffledHappos[2].PlayWave();

        // Invoke looks the method up by its name, so this string must match
        // StopHapposLookingAtCamera exactly.
        Invoke("StopHapposLookingAtCamera", 1.5f);
        
        gameState = completedAllTasks ? GameState.PrePayoff : GameState.Stage;
    }

    private void StopHapposLookingAtCamera() {
        for (int i = 0; i < happos.Length; ++i) {
            Happo happo = happos[i];
            //Not if being held
            if (happo.IsHeld()) {
                continue;
            }

            // The target is cleared only if it is still the camera, so a target set by anything
            // after the pan is left alone.
            if (happo.boneLookAt.GetLookAtTarget() == mainCamera.transform) {
                happo.boneLookAt.SetLookAtTarget(null, 0.0f);
            }
        }
    }

    protected virtual void SetupHapposForScene() {
        // The shuffle runs on a copy so the serialized array keeps its order, because
        // GetMissingHappoType indexes that array.
        List<HappoSceneConfig> randomList = new List<HappoSceneConfig>(randomHapposConfigs);
        MPUtilities.Shuffle(randomList);
        
        // Happo 0 always gets the main config, and happos 1 and 2 get the first two shuffled
        // random configs. For example, a pool A, B, C shuffled to C, A, B gives main, C, A, and B
        // is left out.
        happos[0].happoPrefabController.SetupHappo(mainHappoConfig);
        happos[1].happoPrefabController.SetupHappo(randomList[0]);
        happos[2].happoPrefabController.SetupHappo(randomList[1]);

        if (cutsceneController != null) {
            cutsceneController.SetupHappos(
                happos[0].happoPrefabController.GetCurrentHappoType(), 
                happos[1].happoPrefabController.GetCurrentHappoType(), 
                happos[2].happoPrefabController.GetCurrentHappoType());

            cutsceneController.SetupHappoNameBubbles(
                mainHappoConfig.cutsceneNameSprite,
                mainHappoConfig.cutsceneNameVOClip,
                randomList[0].cutsceneNameSprite,
                randomList[0].cutsceneNameVOClip,
                randomList[1].cutsceneNameSprite,
                randomList[1].cutsceneNameVOClip);

            // Cutscene sound effects follow the global sound setting.
            cutsceneController.SetEnableCutsceneSFX(SettingsModule.Instance.GetSoundOn());
        }
    }

    /// <summary>
    /// For each pool config, checks whether any happo currently has its type. It returns the last
    /// config whose type no happo has, or index 0 when every type is present. With pool A, B, C and
    /// happos showing main, C and A, only B at index 1 is unseen, so B is returned.
    /// </summary>
    public HappoType GetMissingHappoType() {
        int missingIndex = 0;
        for (int i = 0; i < randomHapposConfigs.Length; ++i) {
            bool seen = false;
            for (int j = 0; j < happos.Length; ++j) {
                if (randomHapposConfigs[i].happoType == happos[j].happoPrefabController.GetCurrentHappoType()) {
                    seen = true;
                }
            }
            if (!seen) {
                missingIndex = i;
            }
        }
        return randomHapposConfigs[missingIndex].happoType;
    }

    protected override void Update() {
        base.Update();

        switch(gameState) {
            case GameState.ScenePan: {
                    // A task pulses once the scroller's normalized horizontal position drops below
                    // its ratio, for example below 0.4. The playedCameraPanPulse flag keeps this
                    // per task.
                    for (int i = 0; i < tasks.Length; ++i) {
                        Task task = tasks[i];
                        if(!task.playedCameraPanPulse &&
                            cameraCanvasScroller.GetHorizontalNormalizedPosition() < task.cameraPanPulseMovmentRatioX) {
                            task.PlaySingleAttractPulse();
                        }
                    }
                }
                break;
            case GameState.Stage: {
                    // The swipe hint stops as soon as the picker transform has any child.
                    if(gestureDisplay && gestureDisplay.IsActive() && picker.transform.childCount > 0) {
                        gestureDisplay.StopGestureAnimation();
                    }

                    // Taps are ignored while a pickup is held, so releasing a happo over a task is
                    // not read as a tap on it.
                    if (!picker.IsHoldingPickup()) {
                        CheckTapTaskAttractors();
                    }

                    UpdateIdleTimer();
                }
                break;
            case GameState.PrePayoff: {
                    //Prevent tap while holding happo
                    if (!picker.IsHoldingPickup()) {
                        // Passing true makes the payoff tappable, and in this state it is checked
                        // before the tasks.
                        CheckTapTaskAttractors(true);
                    }
                    UpdateIdleTimer();
                }
                break;
            case GameState.ExitCutscene: {
                    if (exitTimer > 0.0f) {
                        exitTimer -= Time.deltaTime;
                        if (exitTimer <= 0.0f) {
                            ReturnToMainMenu();
                        }                        
                    }
                }
                break;
        }

        // GetTouchEnded is compared against Vector2.zero as its no-touch value. Any ended touch
        // resets the idle timer, whatever the state.
        if (MPInput.GetTouchBegan()) {
            touchStartPos = MPInput.GetTouchLocation();
        }
        else if (MPInput.GetTouchEnded() != Vector2.zero) {
            //Reset timer for any tap event
            idleTimer = 0.0f;
        }
    }

    private void EnablePicker(bool enable) {
        picker.gameObject.SetActive(enable);
    }

    public void EnableHappos(bool enable) {
        for (int i = 0; i < happos.Length; ++i) {
            happos[i].gameObject.SetActive(enable);
        }
    }

    private void CheckTapTaskAttractors(bool includePayoff=false) {
        // This does nothing while scroll input is off, as during the cutscene, the pan and tasks.
        if(!cameraCanvasScroller.IsUserInputEnabled()) {
            return;
        }

        Vector2 touchEnd = MPInput.GetTouchEnded();
        if (touchEnd != Vector2.zero) {
            //Check for touch distance = tap
            if (Vector2.Distance(touchStartPos, touchEnd) < Screen.dpi) {
                Ray ray = mainCamera.ScreenPointToRay(touchEnd);
                RaycastHit hit;
                
                // Only attractors whose object is active in the hierarchy respond. The first hit
                // begins its task and returns, so one tap starts at most one task.
                if(includePayoff && payoff != null) {
                    if (payoff.attractAnimator.gameObject.activeInHierarchy && payoff.tapCollider.Raycast(ray, out hit, Mathf.Infinity)) {
                        payoff.Begin();
                        UserTappedOnTask(payoff);
                        return;
                    }
                }

                for(int i=0;i<tasks.Length; ++i) {
                    Task task = tasks[i];
                    if (task.attractAnimator.gameObject.activeInHierarchy && task.tapCollider.Raycast(ray, out hit, Mathf.Infinity)) {
                        task.Begin();
                        UserTappedOnTask(task);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empty hook that derived scenes can override to react to a tap on a task.
    /// </summary>
    public virtual void UserTappedOnTask(Task task) {

    }

    public virtual void BeginTask(Task task, bool useRandomHappo=false ) {

        // A call made while another task is active is dropped without effect.
        if(activeTask != null) {
            //only one active task at  a time
            return;
        }

        activeTask = task;

        if(activeTask == payoff) {
            gameState = GameState.Payoff;
            // gameState is already Payoff when the hook runs, so an override sees the new state.
            PayoffStarted();
        }
        else {
            gameState = GameState.Task;
        }

        //hide the happo from the picker
        if (task.taskHappoPrefabController != null) {
            HappoType type = HappoType.Party;

            if(useRandomHappo) {
                Happo randomHappo = GetRandomSceneHappo();
                if (randomHappo != null) {
                    type = randomHappo.happoPrefabController.GetCurrentHappoType();
                    randomHappo.gameObject.SetActive(false);
                }
            }
            else {
                Happo happo = picker.GetLatestHappoPickup();
                if (happo != null) {
                    happo.gameObject.SetActive(false);
                    if (happo.happoPrefabController != null) {
                        type = happo.happoPrefabController.GetCurrentHappoType();
                    }
                }
            }
            activeTask.SetupAndShowHappo(type);
        }
        else {
            Happo happo = picker.GetLatestHappoPickup();
            if (happo != null) {
                happo.gameObject.SetActive(false);
            }
        }

        // The scroller first moves to the task's position. SwitchToActiveTask swaps to the task
        // camera startTaskDelay seconds later, through Invoke by name.
        cameraCanvasScroller.PlayMoveToHorizonalPos(activeTask.startTaskCameraTargetPosX);
        Invoke("SwitchToActiveTask", activeTask.startTaskDelay);

        //Setup task camera transitions
        picker.gameObject.SetActive(false);
        cameraCanvasScroller.SetUserInputEnabled(false);

        backButton.gameObject.SetActive(false);

        if (propPulser != null) {
            propPulser.enabled = false;
        }

        Dictionary<string, object> analyticsDict = new Dictionary<string, object>();
        // The analytics name joins the game and task names, so "garden" and "swing" give
        // "garden_swing".
        analyticsDict.Add("task_name", analyticsGameName + "_" + activeTask.analyticsTaskName);
        AnalyticsModule.TrackAction("begin_task", analyticsDict);
    }

    public virtual void EndTask(Task task) {        
        // Calls for any task other than the active one are ignored.
        if (task != activeTask) {
            return;
        }

        // activeTask is cleared and gameState reset before StartCameraTransition, so that call
        // neither re-enables the finished task nor the payoff.
        activeTask = null;
        gameState = completedAllTasks ? GameState.PrePayoff : GameState.Stage;
        StartCameraTransition(mainCamera);
        picker.gameObject.SetActive(true);
        cameraCanvasScroller.SetUserInputEnabled(true);
        backButton.gameObject.SetActive(true);
        completeButton.gameObject.SetActive(false);

        // If this was the last incomplete task, AllTasksComplete switches the state from Stage to
        // PrePayoff.
        CheckTasksComplete();
        EnableHappos(true);
        PlayHapposCelebrate();

        if (propPulser != null) {
            propPulser.enabled = true;
        }

        Dictionary<string, object> analyticsDict = new Dictionary<string, object>();
        analyticsDict.Add("task_name", analyticsGameName + "_" + task.analyticsTaskName);
        AnalyticsModule.TrackAction("completed_task", analyticsDict);
    }

    public virtual void PayoffStarted() {

    }

    private void PlayHapposCelebrate() {
        for (int i = 0; i < happos.Length; ++i) {
            // Each happo gets its own random values, between 1.5 and 3 and between 0 and 0.25.
            happos[i].PlayCelebrate(UnityEngine.Random.Range(1.5f, 3.0f), UnityEngine.Random.Range(0.0f, 0.25f));
        }
    }

    /// <summary>
    /// Runs through Invoke after startTaskDelay and relies on activeTask still being set at that
    /// point.
    /// </summary>
    private void SwitchToActiveTask() {
        for(int i=0; i<happos.Length; ++i) {
            happos[i].StopPropInteraction();
        }
        StartCameraTransition(activeTask.taskCamera);
    }

    /// <summary>
    /// Turns off the main camera and every task camera before turning on the new one, so exactly
    /// one of these cameras is active. It then enables the active task, or the payoff when in the
    /// Payoff state with no active task.
    /// </summary>
    protected virtual void StartCameraTransition(Camera newCamera) {
        mainCamera.gameObject.SetActive(false);

        for (int i = 0; i < tasks.Length; ++i) {
            tasks[i].taskCamera.gameObject.SetActive(false);
        }

        newCamera.gameObject.SetActive(true);

        if (activeTask != null) {
            activeTask.Enable();
        }
        else if(gameState == GameState.Payoff) {
            payoff.Enable();
        }
    }

    protected void CheckTasksComplete() {
        // Returns at the first task that is not completed.
        for(int i=0; i<tasks.Length; ++i) {
            if(!tasks[i].completed) {
                return;
            }
        }

        // The flag guard keeps AllTasksComplete and payoff.Setup from running again after later
        // tasks end.
        if (!completedAllTasks) {
            AllTasksComplete();
        }
    }

    protected virtual void AllTasksComplete() {
        gameState = GameState.PrePayoff;
        if (payoff != null) {
            payoff.Setup();
        }
        completedAllTasks = true;
    }

    public bool IsPayoffAvailable() {
        return completedAllTasks;
    }

    /*
     * Events
     */

    public virtual void BackButtonPressed() {
        // During a task, back does something only when the task is enabled and has a back button.
        // Outside a task it stops the scene music and loads "Main". The click sound plays in every
        // case.
        if (activeTask != null) {
            if (activeTask.enabled) {
                if (activeTask.hasBackButton) {
                    //trigger goback action in task scripts
                    activeTask.End();
                }
            }
        } else {
            StopMainSceneMusic();
            LoadingScreen.LoadLevel("Main");
        }

        AudioController.Play("ui_back_button");
    }

    public void PauseButtonPressed() {
        // Toggles the debug UI on and off.
        debugUIRoot.SetActive(!debugUIRoot.activeInHierarchy);
    }

    public void NextButtonPressed() {
        if (activeTask != null) {
            activeTask.NextButtonPressed();
        }
    }

    public void ShowCompleteButton() {
        completeButton.gameObject.SetActive(true);
    }

    public void CompleteButtonPressed() {
        completeButton.gameObject.SetActive(false);

        // Finishing the payoff either starts the exit cutscene or returns to the menu.
        // PayoffCompleted then runs while activeTask still refers to the payoff, and its analytics
        // read that task's name.
        if(activeTask == payoff) {
            if (hasExitCutscene) {
                PlayExitCutscene();
            }
            else {
                ReturnToMainMenu();
            }
            PayoffCompleted();
        }
        else if (activeTask != null) {
            activeTask.Complete();  
        }
        
        AudioController.Play("ui_green_tick_button");
    }

    public virtual void PayoffCompleted() {
        Dictionary<string, object> analyticsDict = new Dictionary<string, object>();
        analyticsDict.Add("task_name", analyticsGameName + "_" + activeTask.analyticsTaskName);
        AnalyticsModule.TrackAction("completed_task", analyticsDict);
    }

    /// <summary>
    /// Sets only the state. Update then counts exitTimer down to ReturnToMainMenu.
    /// </summary>
    public virtual void PlayExitCutscene() {
        //Left for deriving classes to play the actual cutscene
        gameState = GameState.ExitCutscene;
    }

    public virtual void ReturnToMainMenu() {
        LoadingScreen.LoadLevel("Main");
    }

    public virtual void PlayMainSceneMusic() {
        //Play some SFX when we come back to the main scene, left for deriving classes to handle
    }

    public virtual void StopMainSceneMusic() {
        //Dim any SFX when transitioning away from main scene, left for deriving classes to handle
    }

    private Happo GetRandomSceneHappo() {
        // The upper bound of the integer Random.Range is exclusive, so any index from 0 to
        // happos.Length - 1 can come up.
        int i = UnityEngine.Random.Range(0, happos.Length);
        return happos[i];
    }

    private void UpdateIdleTimer() {
        idleTimer += Time.deltaTime;
        // One random happo yawns each time UserIdlePlayYawnWaitDuration seconds pass with no touch
        // ending.
        if(idleTimer >= Happo.UserIdlePlayYawnWaitDuration) {
            idleTimer = 0.0f;
            Happo happo = GetRandomSceneHappo();
            happo.PlayYawn();
        }
    }

    /// <summary>
    /// Pauses Adobe Mobile lifecycle data collection while the app is paused, and resumes it when
    /// the app comes back.
    /// </summary>
    private void OnApplicationPause(bool isPaused) {
        if (isPaused) {
            com.adobe.mobile.ADBMobile.PauseCollectingLifecycleData();
        } else {
            com.adobe.mobile.ADBMobile.CollectLifecycleData();
        }
    }
}
