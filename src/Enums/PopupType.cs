namespace EvroRa.Enums
{
    /// <summary>
    /// The look of a BasicPopup. Succcess keeps the spelling BasicPopup uses.
    /// </summary>
    public enum PopupType
    {
        Error,
        Succcess
    }
}
