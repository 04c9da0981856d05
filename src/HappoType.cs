/// <summary>
/// Ten named values; Party is zero and Doc is nine.
/// </summary>
public enum HappoType
{
    Party,
    Super,
    Star,
    Striker,
    Luna,
    Bella,
    Fixit,
    Bash,
    Captain,
    Doc,
}
