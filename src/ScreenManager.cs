/*
 * Drives the top-level screens as states of an MPStateMachine, with one screen shown at a time.
 * Start picks the first state from two static flags. Each *_EnterState method enables its screen
 * either directly through TransitionTo or behind the square cover. The cover swaps screens only
 * once the squares fully cover the view, then uncovers them. The keypad popup's result comes back
 * here to open Settings or to call back into the main menu screen.
 */
using System;
using UnityEngine;
using I2.Loc;

// This class simply implements each of the above screens.
// It can also be used to transition to each screen
public class ScreenManager : MPStateMachine {

    /// <summary>
    /// Static, so it keeps its value across scene reloads. Start reads it, and
    /// LevelSelect_EnterState reads it and then clears it.
    /// </summary>
    public static bool returningFromMinigame;

    // Implement each screen into the state machine
    public IntroVideoScreen introVideoScreen;
    public GDPRScreen gdprScreen;
    public TutorialScreen tutorialScreen;
    public MainMenuScreen mainMenuScreen;
    public SettingsScreen settingsScreen;
    public LevelSelectScreen levelSelectScreen;
    public KeypadPopup keypadPopup;

    public SquareTransition squareTransition;

    /// <summary>
    /// Holds the screen to enable once the square cover is fully on. A new animated transition
    /// overwrites it, and it is not cleared after use.
    /// </summary>
    private Action squareTransitionOnCallback;
    public static ScreenManager Instance { get; internal set; }

    void Awake()
    {
        Instance = this;

        // Define the max number of transitions we can store
        SetStateStackLength(5);
        keypadPopup.gameObject.SetActive(false);
        keypadPopup.PopupButtonEvent += KeypadComplete;

        // Forced off instantly, so no transition-off event fires at startup.
        squareTransition.Off(true);
        squareTransition.TransitionOnCompleteEvent += AnimatedSquareTransitionOnComplete;
        squareTransition.TransitionOffCompleteEvent += AnimatedSquareTransitionOffComplete;
    }

    void Start()
    {

        // Disable all screens instantly
        DisableAllScreens(true);

        // Transition to the first screen

        if(firstLoad)
        {
            // firstLoad is static, so only the first Start in the process plays the intro; later
            // loads go to the menu or to level select.
            levelSelectScreen.firstLoad = true;
            firstLoad = false;
            SetState(ScreenState.IntroVideo, true);
        }
        
        else if(ScreenManager.returningFromMinigame)
        {
            // MainMenu is pushed onto the state stack before LevelSelect is entered, so it sits
            // beneath it.
            AddToStateStack(ScreenState.MainMenu);
            SetState(ScreenState.LevelSelect, true);
        }

        else
        {
            SetState(ScreenState.MainMenu, true); 
        }

    }

    void OnDestroy () {
        Instance = null;
    }

    public void ShowKeypad()
    {
        keypadPopup.gameObject.SetActive(true);
    }

    void KeypadComplete(System.Object data)
    {
        // Only a boxed true counts as success. Null from the close button, false, a string or an
        // int all take the other branch.
        bool success = data is bool && (bool)data;
        if(success == true)
        {
            SetState(ScreenState.Settings, true);
        }
        else
        {
            //let current state know its not litty
            if((ScreenState)CurrentState == ScreenState.MainMenu)
            {
                mainMenuScreen.SetupHappos();
                mainMenuScreen.ShowHappos();
            }
        }
    }

    public void IntroVideo_EnterState()
    {
        TransitionTo(introVideoScreen.Enable);
        AnalyticsModule.TrackState("boomerang_video_screen", null);
    }

    public void GDPR_EnterState()
    {       
        TransitionTo(gdprScreen.Enable);
        AnalyticsModule.TrackState("gdpr_screen", null);
    }

    public void Tutorial_EnterState()
    {
        // The cover is used only when coming from MainMenu, LevelSelect or GDPR. From any other
        // state, or with no previous state, the screen is swapped directly.
        if(LastState != null && (((ScreenState)LastState == ScreenState.MainMenu) || ((ScreenState)LastState == ScreenState.LevelSelect || (ScreenState)LastState == ScreenState.GDPR)))
        {
            AnimatedSquareTransitionTo(tutorialScreen.Enable);
        }
        else
        {
            TransitionTo(tutorialScreen.Enable);
        }

        AnalyticsModule.TrackState("tutorial_screen", null);

        
    }

    public void MainMenu_EnterState()
    {
        if(LastState != null && (((ScreenState)LastState == ScreenState.LevelSelect) || ((ScreenState)LastState == ScreenState.Settings)))
        {
            AnimatedSquareTransitionTo(mainMenuScreen.Enable);
        }
        else
        {
            TransitionTo(mainMenuScreen.Enable);
        }

        AnalyticsModule.TrackState("title_screen", null);
    }

    public void Settings_EnterState()
    {
        if(LastState != null && (((ScreenState)LastState == ScreenState.MainMenu) || ((ScreenState)LastState == ScreenState.LevelSelect)))
        {
            AnimatedSquareTransitionTo(settingsScreen.Enable);
        }
        else
        {
             TransitionTo(settingsScreen.Enable);
        }
       
        AnalyticsModule.TrackState("settings_screen", null);
    }

    public void LevelSelect_EnterState()
    {

        // Coming from MainMenu uses the cover only when not returning from a minigame. The flag is
        // read here before it is cleared below, so this order matters.
        if(LastState != null && (((ScreenState)LastState == ScreenState.MainMenu && !returningFromMinigame) || ((ScreenState)LastState == ScreenState.Settings || (ScreenState)LastState == ScreenState.Tutorial)))
        {
            AnimatedSquareTransitionTo(levelSelectScreen.Enable);
        }
        else
        {
            TransitionTo(levelSelectScreen.Enable);
        }

        returningFromMinigame = false;

        AnalyticsModule.TrackState("select_game_screen", null);
    }

    // Convenience method that for each screen to disable the last and transition to the new one
   
    void TransitionTo(Action callback)
    {

        // Disable the previous state first
        if (GetLastScreen() != null)
        {
            // Every screen except the previous one is disabled with animation, including the
            // incoming one. The previous screen receives the callback, so enabling the new screen
            // is left to its Disable.
            DisableAllScreens(false, GetLastScreen());
            GetLastScreen().Disable(callback);
        }
        else
        {
            // With no previous screen, everything is hidden at once and the new screen is enabled
            // immediately.
            DisableAllScreens(true);
            callback();
        }

    }

    BaseScreen GetLastScreen()
    {
        // Returns null when there is no previous state or it maps to no screen, which sends
        // TransitionTo down its immediate branch.
        if (LastState == null)
            return null;

        switch ((ScreenState)LastState)
        {
            case ScreenState.IntroVideo:
                return introVideoScreen;

            case ScreenState.GDPR:
                return gdprScreen;
            
            case ScreenState.Tutorial:
                return tutorialScreen;

            case ScreenState.MainMenu:
                return mainMenuScreen;

            case ScreenState.Settings:
                return settingsScreen;

            case ScreenState.LevelSelect:
                return levelSelectScreen;
        }

        return null;
    }

    void DisableAllScreens(bool instant = true, BaseScreen except = null)
    {
        if (introVideoScreen != except)
        {
            introVideoScreen.Disable(null, instant);
        }

        if (gdprScreen != except)
        {
            gdprScreen.Disable(null, instant);
        }

        if(tutorialScreen != except)
        {
            tutorialScreen.Disable(null, instant);
        }

        if (mainMenuScreen != except)
        {
            mainMenuScreen.Disable(null, instant);
        }

        if (settingsScreen != except)
        {
            settingsScreen.Disable(null, instant);
        }

        if (levelSelectScreen != except)
        {
            levelSelectScreen.Disable(null, instant);
        }
    }

    void AnimatedSquareTransitionTo(Action callback)
    {
        // Only the callback is stored here. The swap waits for TransitionOnCompleteEvent, which
        // fires once the cover has fully grown in.
        squareTransitionOnCallback = callback;
        squareTransition.On();
    }

    void AnimatedSquareTransitionOnComplete()
    {
        if(squareTransitionOnCallback != null)
        {
            // Screens change while hidden beneath the cover, and Off starts shrinking the squares
            // right after TransitionTo returns.
            TransitionTo(squareTransitionOnCallback);
        }
        
        squareTransition.Off();
    }

    void AnimatedSquareTransitionOffComplete()
    {
    }

    static bool firstLoad = true;

    #region Debug Functions
    [ContextMenu("Delete PlayerPrefs")]
    public void DeletePlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    [ContextMenu("Clean cache")]
    public void CleanCache()
    {
        // ClearCache returns false when it cannot clear because cached content is in use.
        if (Caching.ClearCache())
        {
            Debug.Log("Successfully cleaned the cache.");
        }
        else
        {
            Debug.Log("Unable to clean the cache. Cache is being used.");
        }
    }
    #endregion
}
