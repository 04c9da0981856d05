/*
 * Runs the title screen. On Enable it picks one character at random from each of two fixed lists,
 * offsets them sideways by screen aspect ratio and shows them after a short delay, or after a
 * first-run consent popup closes; a saved flag stops that popup from returning. While the
 * characters are visible, Update counts down fifteen seconds, then drops them and brings in a new
 * random pair. Buttons that leave the screen cancel any pending setup and show calls.
 */
using UnityEngine;
using UnityEngine.UI;
using Pixelplacement;

public class MainMenuScreen : BaseScreen
{
    public Camera happoCamera;
    public HappoPrefabController happoLeft;
    public HappoPrefabController happoRight;
    public Image titleImage;
    private AnchorObjectToCamera happoLeftAnchor;
    private AnchorObjectToCamera happoRightAnchor;
    
    public Canvas gdprPopupCanvas;
    public VeltaNor.PopUpManager gdprPageManager;
    /// <summary>
    /// PlayerPrefs key; it holds 1 once the popup has been closed and 0 or nothing before that.
    /// </summary>
    private const string SeenGDPRPopupSaveKey = "seen_gdpr_popup";
    
    /// <summary>
    /// happosVisible gates the countdown in Update, and timer holds the seconds left before the
    /// pair is replaced.
    /// </summary>
    private bool happosVisible;
    private float timer;
    private const float HappoResetDuration = 15f;

    private AudioObject musicAO;
    
    protected override void Awake()
    {
        base.Awake();
        this.happoLeftAnchor = this.happoLeft.GetComponent<AnchorObjectToCamera>();
        this.happoRightAnchor = this.happoRight.GetComponent<AnchorObjectToCamera>();
    }

    public override void Enable(System.Action callback, bool instant = false)
    {
        base.Enable(callback, instant);
        this.SetupHappos();
        int seenGDPRPopup = PlayerPrefs.GetInt(SeenGDPRPopupSaveKey, 0);
        if (seenGDPRPopup == 0)
        {
            this.ShowGDPRPopup();
        }
        else
        {
            this.Invoke("ShowHappos", 0.25f);
        }
        
        AudioController.StopCategory("Music");
        this.musicAO = (AudioController.Play("music_title"));
        this.musicAO.transform.parent = transform;
    }

    private void ShowGDPRPopup()
    {
        this.gdprPageManager.GDPRClosedEvent += this.GDPRPopupClosed;
        this.gdprPopupCanvas.gameObject.SetActive(true);
    }

    public void GDPRPopupClosed()
    {
        this.gdprPopupCanvas.gameObject.SetActive(false);
        // The flag is written only when the popup closes, so the popup appears on each Enable
        // until it has been closed once.
        PlayerPrefs.SetInt(SeenGDPRPopupSaveKey, 1);
        this.Invoke("ShowHappos", 0.25f);
    }
    
    public void SetupHappos()
    {
        HappoType[] leftHappos = new []
        {
            HappoType.Bash, HappoType.Captain, HappoType.Doc, HappoType.Fixit, HappoType.Party, HappoType.Striker, HappoType.Super
        };
        // Shuffling and then taking element 0 picks one random character from each list.
        MPUtilities.Shuffle<HappoType>(leftHappos);
        
        HappoType[] rightHappos = new HappoType[]
        {
            HappoType.Bella, HappoType.Luna, HappoType.Star
        };
        MPUtilities.Shuffle<HappoType>(rightHappos);
        
        this.happoLeft.SetOutfit(leftHappos[0]);
        this.happoRight.SetOutfit(rightHappos[0]);
        Vector3 leftHappoCameraOffset = this.happoLeftAnchor.localPositionOffset;
        Vector3 rightHappoCameraOffset = this.happoRightAnchor.localPositionOffset;
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        float startAspectRatio = 1.33f; // 3:4
        float endAspectRatio = 2.2f; // 9:21.
        float offsetStart = 34f;
        float offsetEnd = 74f;
        // Linear interpolation: aspect 1.33 gives 34 and 2.2 gives 74, so a 16:9 screen (about
        // 1.78) gives about 54.6. Ratios outside that range are extrapolated, not clamped, and the
        // right character gets the same offset mirrored.
        float horizontalOffset = (aspectRatio - startAspectRatio) * (offsetEnd - offsetStart) / (endAspectRatio - startAspectRatio) + offsetStart;
        leftHappoCameraOffset.x = horizontalOffset;
        this.happoLeftAnchor.localPositionOffset = leftHappoCameraOffset;
        this.happoLeftAnchor.UpdatePosition();
        
        rightHappoCameraOffset.x = -horizontalOffset;
        this.happoRightAnchor.localPositionOffset = rightHappoCameraOffset;
        this.happoRightAnchor.UpdatePosition();
        
        // Both characters stay hidden until ShowHappos runs.
        this.happoLeft.gameObject.SetActive(false);
        this.happoRight.gameObject.SetActive(false);
    }

    public void ShowHappos()
    {
        this.happoLeft.gameObject.SetActive(true);
        this.happoRight.gameObject.SetActive(true);
        this.happoLeft.GetComponent<BoneLookAt>().SetLookAtTarget(this.happoCamera.transform, 0f);
        this.happoRight.GetComponent<BoneLookAt>().SetLookAtTarget(this.happoCamera.transform, 0f);
        // Starts the 15-second countdown after which Update swaps in a new pair.
        this.timer = HappoResetDuration;
        this.happosVisible = true;
    }

    /// <summary>
    /// Drops both characters 200 units over half a second; clearing happosVisible halts the
    /// countdown until ShowHappos runs again.
    /// </summary>
    public void HideHappos()
    {
        Vector3 leftPosition = this.happoLeft.transform.localPosition;
        leftPosition.y -= 200f;
        Vector3 rightPosition = this.happoRight.transform.localPosition;
        rightPosition.y -= 200f;
        Tween.LocalPosition(this.happoLeft.transform, leftPosition, 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
        Tween.LocalPosition(this.happoRight.transform, rightPosition, 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
        this.happosVisible = false;
    }
    
    /// <summary>
    /// The new pair is set up at 0.5 s, when the drop tween ends, and shown 0.1 s later.
    /// </summary>
    private void HideAndShowNewHappos()
    {
        this.HideHappos();
        this.Invoke("SetupHappos", 0.5f);
        this.Invoke("ShowHappos", 0.6f);
    }
    
    public void SettingsButtonPressed()
    {
        ScreenManager.Instance.ShowKeypad();
        AudioController.Play("ui_play_button");
        this.HideHappos();
        // Pending swap calls are cancelled, so the characters do not reappear after being hidden
        // here.
        this.CancelInvoke("SetupHappos");
        this.CancelInvoke("ShowHappos");
    }

    public void ReplayTutorialButtonPressed()
    {
        ScreenManager.Instance.SetState(ScreenState.Tutorial, true);
    }

    public void LevelSelectButtonPressed()
    {
        ScreenManager.Instance.SetState(ScreenState.LevelSelect, true);
        AudioController.Play("ui_play_button");
        if (this.musicAO != null)
        {
            this.musicAO.Stop(1.5f);
            this.musicAO = null;
        }
        this.CancelInvoke("SetupHappos");
        this.CancelInvoke("ShowHappos");
    }

    protected override void Update()
    {
        base.Update();
        
        if (this.happosVisible && this.timer > 0f)
        {
            this.timer -= Time.deltaTime;
            if (this.timer <= 0f)
            {
                this.HideAndShowNewHappos();
            }
        }
    }
}
