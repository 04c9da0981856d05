/*
 * Two enumerations: a quality level and a tonemapping mode choice.
 */
namespace AmplifyColor
{
    public enum Quality
    {
        Mobile,
        Standard,
    }

    public enum Tonemapping
    {
        Disabled,
        Photographic,
        FilmicHable,
        FilmicACES,
    }
}
