namespace EvroRa.Enums
{
    /// <summary>
    /// Extra styling for a label's text. Values start at 1 so that an unset style (0) leaves the
    /// text plain.
    /// </summary>
    public enum TextStyling
    {
        Underline = 1
    }
}
