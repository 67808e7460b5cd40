namespace EvroRa.Analytics
{
    /// <summary>
    /// Why the user was signed out, recorded with SystemAction.LoggedOut.
    /// </summary>
    public enum Reason
    {
        Inactivity,
        SessionExpired
    }
}
