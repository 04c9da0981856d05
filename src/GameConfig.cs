/// <summary>
/// Development switches read by the location screens; both are false in normal play.
/// </summary>
public static class GameConfig
{
    public static bool skipCutscene = false;
    public static bool instantUnlockPayoff = false;
}
