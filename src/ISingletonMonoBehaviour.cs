/// <summary>
/// Internal interface with one read-only flag, isSingletonObject.
/// </summary>
internal interface ISingletonMonoBehaviour
{
    bool isSingletonObject { get; }
}
