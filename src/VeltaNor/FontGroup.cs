namespace VeltaNor
{
    /// <summary>
    /// Which text boxes a font applies to: the headings or the body text.
    /// </summary>
    public enum FontGroup
    {
        HEADER,
        BODY,
    }
}
