// Stand-in for Easy Mobile: nothing of it is called; this only lets the game's `using EasyMobile;` compile.
namespace EasyMobile
{
    internal static class Placeholder
    {
    }
}
