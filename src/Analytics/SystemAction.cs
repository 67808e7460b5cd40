namespace EvroRa.Analytics
{
    /// <summary>
    /// Something the app did on its own (sign-in results, logout, uploads), recorded by name in
    /// App Center.
    /// </summary>
    public enum SystemAction
    {
        DCapAgreementUploadFailure,
        DCapAgreementUploadSuccess,
        InvalidLogin,
        LoggedOut,
        LoginTouchIdFailed,
        LoginTouchIdSucceeded
    }
}
