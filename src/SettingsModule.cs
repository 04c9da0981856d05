/*
 * Lazily created singleton holding the sound setting and intro-tutorial progress in PlayerPrefs,
 * plus shared rocket colour defaults. Sound is cached in a field after loading, while the tutorial
 * values are read from PlayerPrefs on every call.
 */
using UnityEngine;

public class SettingsModule
{
    private bool soundOn;

    private static SettingsModule _instance;
    public static SettingsModule Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SettingsModule();
            }

            return _instance;
        }
    }

    // so tutorial can just play after the first time this is set
    private const string SeenTutorialSaveKey = "seen_intro_tutorial";

    // so the game task re-uses the same happo type
    private const string TutorialHappoTypeSaveKey = "intro_tutorial_happo_type";

    private SettingsModule()
    {
        LoadSettings();
    }

    private void LoadSettings()
    {
        // A missing key defaults to 1, so sound starts on. This local shadows the field, and
        // SetSoundOn then sets the field and writes the key back.
        bool soundOn = PlayerPrefs.GetInt("SoundEnabled", 1) == 1 ? true : false;
        SetSoundOn(soundOn);
    }

    public void SetSoundOn(bool on)
    {
        soundOn = on;
        PlayerPrefs.SetInt("SoundEnabled", soundOn ? 1 : 0);
    }

    public bool GetSoundOn()
    {
        return soundOn;
    }

    public void SetSeenIntroTutorial(bool seen)
    {
        PlayerPrefs.SetInt(SeenTutorialSaveKey, seen ? 1 : 0);
    }

    public bool GetSeenIntroTutorial()
    {
        // Any stored value other than 0 counts as seen.
        return PlayerPrefs.GetInt(SeenTutorialSaveKey, 0) == 0 ? false : true;
    }

    public void SetTutorialHappoType(HappoType type)
    {
        PlayerPrefs.SetInt(TutorialHappoTypeSaveKey, (int)type);
    }

    public HappoType GetTutorialHappoType()
    {
        // Returns the stored int cast to HappoType, or 7 cast to HappoType when nothing has been
        // saved.
        return (HappoType)PlayerPrefs.GetInt(TutorialHappoTypeSaveKey, 7);
    }



    /// <summary>
    /// All five rocket colours start from the same RGB values, written as 0-255 components divided
    /// by 255.
    /// </summary>
    public Color rocketDefaultColour = new Color(171.0f / 255.0f, 174.0f / 255.0f, 188.0f / 255.0f);

    public Color rocketBodyColour = new Color(171.0f / 255.0f, 174.0f / 255.0f, 188.0f / 255.0f);
    public Color rocketConeColour = new Color(171.0f / 255.0f, 174.0f / 255.0f, 188.0f / 255.0f);
    public Color rocketFinColour = new Color(171.0f / 255.0f, 174.0f / 255.0f, 188.0f / 255.0f);
    public Color rocketDoorColour = new Color(171.0f / 255.0f, 174.0f / 255.0f, 188.0f / 255.0f);
}
