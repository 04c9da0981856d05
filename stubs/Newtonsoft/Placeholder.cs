// Stand-in for Json.NET: nothing of Json.NET is called; this only lets the `using Newtonsoft.Json;` compile.
namespace Newtonsoft.Json
{
    internal static class Placeholder
    {
    }
}
