namespace EvroRa
{
    /// <summary>
    /// Markers the sign-in web view matches in the addresses it visits, and sign-in limits. Each
    /// marker is looked for with Contains, so none may occur in AppConfig.HsidUrl or
    /// AppConfig.SkipUrl, nor in the address of another marker's page.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The page the identity site ends on after a sign-in. Its text holds the login JSON between
        /// single quotes, which the app reads once the page has loaded.
        /// </summary>
        public const string Callback = "/portal/hsid/mobile/callback";

        /// <summary>
        /// The script run on the callback page; its string result is scanned for the login JSON.
        /// </summary>
        public const string DocHTML = "document.body.innerText";

        /// <summary>
        /// Links that dial a number; the rest of the address is the number.
        /// </summary>
        public const string PhoneUrlPrefix = "tel:";

        /// <summary>
        /// The address the identity site goes to when the user skips a step. It ends with the
        /// first "=" of the address, so what follows it is the session id, which the app hands to
        /// AppConfig.SkipUrl.
        /// </summary>
        public const string SkipCallback = "/portal/hsid/mobile/skipped?sessionId=";

        /// <summary>
        /// The address the identity site goes to when sign-in has to start over; the app reloads
        /// AppConfig.HsidUrl.
        /// </summary>
        public const string TargetCallback = "/portal/hsid/mobile/restart";

        /// <summary>
        /// The address the identity site goes to when the user backs out; the app leaves the
        /// sign-in page.
        /// </summary>
        public const string InitUrl = "/portal/hsid/mobile/cancel";

        /// <summary>
        /// The error status a biometric sign-in gets when its token is not accepted; the app then
        /// falls back to the web sign-in without an alert. No other status uses it.
        /// </summary>
        public const string LoginErrorCode = "L001";

        /// <summary>
        /// Wrong card numbers allowed at card validation before the user is signed out.
        /// </summary>
        public const int CardValidationMaxAttempts = 3;
    }
}
