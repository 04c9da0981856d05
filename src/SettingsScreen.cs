/*
 * Runs the settings screen: a root menu with a sound toggle and buttons that each open one popup,
 * plus a back button that closes the open popup or leaves the screen. Choosing a language switches
 * the localisation library's current language and reloads, in a coroutine, a per-language JSON
 * file of key/value strings into a dictionary. The privacy and terms buttons read their URLs from
 * that dictionary and show them in a web view, which the back button hides again.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : BaseScreen
{
    public GameObject rootMenu;
    public ToggleSwitch soundToggle;
    public Text languageText;
    public Popup languagePopup;
    public Popup ratePopup;
    public Popup privacyTermsPopup;

    public WebViewObject webViewManager;

    private bool soundEnabled = true;

    private string language = "en";

    /// <summary>
    /// The popup currently open, if any; while one is open, Back closes it instead of leaving the
    /// screen.
    /// </summary>
    private Popup activePopup;

    /// <summary>
    /// Null until the rate popup returns a bool, and also null if it returns any other non-null
    /// value.
    /// </summary>
    private bool? rating;
    private Dictionary<string, string> localisedTextData;
    
    protected override void Awake()
    {
        base.Awake();
        

        this.languagePopup.PopupButtonEvent += this.LanguagePopupButtonPressed;
        this.ratePopup.PopupButtonEvent += this.RatePopupButtonPressed;
        this.localisedTextData = new Dictionary<string, string>();
        this.webViewManager.Init(null);
        this.webViewManager.SetMargins(240, 80, 240, 80);
    }

    /// <summary>
    /// Fades out other music, starts the settings music and reloads the localised text, so the
    /// dictionary matches the current language on each visit.
    /// </summary>
    public override void Enable(Action callback, bool instant = false)
    {
        base.Enable(callback, instant);
        
        AudioController.StopCategory("Music", 0.1f);
        AudioController.Play("music_menu_02");
        this.LoadLocalisedText();
    }

    /// <summary>
    /// Unity calls this each time the object activates, so every visit opens on the root menu with
    /// all popups closed and the toggle showing the saved sound setting.
    /// </summary>
    void OnEnable()
    {
        this.rootMenu.gameObject.SetActive(true);
        this.languagePopup.gameObject.SetActive(false);
        this.ratePopup.gameObject.SetActive(false);
        this.privacyTermsPopup.gameObject.SetActive(false);
        
        this.soundEnabled = SettingsModule.Instance.GetSoundOn();
        this.soundToggle.UpdateToggle(this.soundEnabled, true);
    }

    public void BackButtonPressed()
    {
        // With a popup open, Back only returns to the root menu and hides the web view; otherwise
        // it stops this screen's music and rolls back to the previous screen state. The back sound
        // plays in both cases.
        if (this.activePopup != null && this.activePopup.gameObject.activeSelf)
        {
            this.activePopup.CloseButtonPressed();
            this.activePopup.gameObject.SetActive(false);
            this.rootMenu.gameObject.SetActive(true);
            OnWebViewExit();
        }
        else
        {
	        if (AudioController.IsPlaying("music_menu_02"))
                AudioController.Stop("music_menu_02", 0.1f);
	        ScreenManager.Instance.RollbackStateStack();
        }
        
        AudioController.Play("ui_back_button");
    }

    public void SoundButtonPressed()
    {
	    this.soundEnabled = !this.soundEnabled;
        SettingsModule.Instance.SetSoundOn(this.soundEnabled);
        this.soundToggle.UpdateToggle(this.soundEnabled, false);
        // Sound is all or nothing: global volume becomes 1 or 0, and each playing object is set to
        // that times its item's own volume, so an item at 0.6 plays at 0.6 when on and 0 when off.
        float volume = this.soundEnabled ? 1f : 0f;
        if (AudioController.DoesInstanceExist())
        {
	        AudioController.SetGlobalVolume(volume);
	        Debug.Log($"Global Volume is now: {AudioController.GetGlobalVolume()}");

	        List<AudioObject> audioObjects = AudioController.GetPlayingAudioObjects(true);
	        foreach (AudioObject ao in audioObjects)
	        {
		        ao.volume = volume * ao.audioItem.Volume;
	        }
        }
    }

    public void LanguageButtonPressed()
    {
        this.activePopup = this.languagePopup;
        this.languagePopup.gameObject.SetActive(true);
        this.rootMenu.gameObject.SetActive(false);
    }

    public void RateButtonPressed()
    {
        this.activePopup = this.ratePopup;
        this.ratePopup.gameObject.SetActive(true);
        this.rootMenu.gameObject.SetActive(false);
    }

    public void PrivacyButtonPressed()
    {
        this.activePopup = this.privacyTermsPopup;
        this.privacyTermsPopup.gameObject.SetActive(true);
        this.rootMenu.gameObject.SetActive(false);

        // The key must be loaded by now; the dictionary indexer throws KeyNotFoundException while
        // ReadJSON is still pending or if the file lacks the key.
        string url = this.localisedTextData["privacy_policy_link"];
        this.webViewManager.LoadURL(url);
        this.webViewManager.SetVisibility(true);
    }

    public void TermsButtonPressed()
    {
        this.activePopup = this.privacyTermsPopup;
        this.privacyTermsPopup.gameObject.SetActive(true);
        this.rootMenu.gameObject.SetActive(false);
        
        string url = this.localisedTextData["terms_of_use_link"];
        this.webViewManager.LoadURL(url);
        this.webViewManager.SetVisibility(true);
    }

    private void LanguagePopupButtonPressed(object value)
    {
        // A null value leaves everything unchanged, including the open popup.
        if (value == null)
        {
            return;
        }
        
        // The code is mapped to a language name, matching even when only region codes differ. The
        // current language changes only if the library has that language, but the code is stored
        // and the text reloaded either way.
        string lang = I2.Loc.LocalizationManager.GetLanguageFromCode(value as string, matchIfOnlyCodesDiffer: true);
        if (!string.IsNullOrEmpty(lang) && I2.Loc.LocalizationManager.HasLanguage(lang))
        {
	        I2.Loc.LocalizationManager.CurrentLanguage = lang;
        }
        
        this.language = value as string;
        this.rootMenu.gameObject.SetActive(true);
        this.activePopup.gameObject.SetActive(false);
        this.activePopup = null;
        this.LoadLocalisedText();
        
        this.soundToggle.UpdateText();//update sound toggle label to match new language
    }

    private void RatePopupButtonPressed(object value)
    {
        if (value == null)
        {
            return;
        }
        
        this.rating = value as bool?;
        Debug.Log(this.rating);
        this.rootMenu.gameObject.SetActive(true);
        this.activePopup.gameObject.SetActive(false);
        this.activePopup = null;
    }
    
    public void LoadLocalisedText()
    {
	    string language = I2.Loc.LocalizationManager.CurrentLanguageCode;
	    // The file name is built from the current language code, for example
	    // "veltanor_en.json".
	    string localFile = $"veltanor_{language.ToLower()}.json";
	    string filePath = Path.Combine(Application.streamingAssetsPath, "gdpr_localisation/" + localFile);
	    // A load still pending for the previous language is stopped, so its keys are not added too.
	    this.StopCoroutine("ReadJSON");
	    this.StartCoroutine("ReadJSON", filePath);
    }
    
    /// <summary>
    /// Paths containing "://" are fetched through WWW, since Unity's streaming assets path is a URL
    /// on some platforms such as Android; other paths are read straight from disk. The dictionary
    /// is cleared first, and Add throws on a repeated key, so each file needs unique keys. Empty
    /// text only logs an error and leaves the dictionary empty.
    /// </summary>
    private IEnumerator ReadJSON(string filePath)
    {
	    this.localisedTextData?.Clear();
        
	    string jsonData = string.Empty;
        if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            yield return www;
            jsonData = www.text;
            www.Dispose();
        }
        else
        {
            jsonData = File.ReadAllText(filePath);
        }

        if (jsonData != string.Empty)
        {
            VeltaNor.LocalisationData items = JsonUtility.FromJson<VeltaNor.LocalisationData>(jsonData);
            for (var i = 0; i < items.items.Length; i++)
            {
	            this.localisedTextData.Add(items.items[i].key, items.items[i].value);
            }
        }
        else
        {
            Debug.LogError("Cannot find localisation file!");
        }
    }
    
    /// <summary>
    /// Hides the web view; Back calls it whenever it closes a popup.
    /// </summary>
    public void OnWebViewExit()
    {
	    this.webViewManager.SetVisibility(false);
    }
}
