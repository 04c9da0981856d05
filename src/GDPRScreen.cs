/*
 * Shows the GDPR popup when the screen is enabled and waits for the page manager's closed event.
 * On close it hides the popup, stores a flag in PlayerPrefs, and moves the screen manager to the
 * intro tutorial if it has not been seen, or to the main menu otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class GDPRScreen : BaseScreen {
    /// <summary>
    /// IntroVideoScreen reads this key to decide whether to route to this screen, so renaming it
    /// makes the popup show again.
    /// </summary>
    public const string SeenGDPRPopupSaveKey = "seen_gdpr_popup";

    public Canvas gdprPopupCanvas;
    public VeltaNor.PopUpManager gdprPageManager;

    public override void Enable(System.Action callback, bool instant = false) {
        base.Enable(callback, instant);

        ShowGDPRPopup();        
    }
    
    private void ShowGDPRPopup() {
        gdprPageManager.GDPRClosedEvent += GDPRPopupClosed;

        gdprPopupCanvas.gameObject.SetActive(true);
    }

	public void GDPRPopupClosed() {
		Debug.Log("GDPRPopupClosed");

        gdprPopupCanvas.gameObject.SetActive(false);

        PlayerPrefs.SetInt(SeenGDPRPopupSaveKey, 1);

        //Check for the intro tutorial
        if (!SettingsModule.Instance.GetSeenIntroTutorial()) {
            ScreenManager.Instance.SetState(ScreenState.Tutorial);
        }
        else {
            ScreenManager.Instance.SetState(ScreenState.MainMenu);
        }
    }
}
