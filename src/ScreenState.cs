/// <summary>
/// Six screen states, from IntroVideo through GDPR to LevelSelect.
/// </summary>
public enum ScreenState
{
    IntroVideo,
    GDPR,
    Tutorial,
    MainMenu,
    Settings,
    LevelSelect,
}
