namespace EvroRa.Controls
{
    /// <summary>
    /// Side of an InputWrapper's input control that shows its AdornmentIcon; None shows no icon.
    /// </summary>
    public enum InputAdornment
    {
        None,
        Start,
        End
    }
}
