namespace EvroRa.Helpers
{
    /// <summary>
    /// Codes are compared as exact strings against the status the back end returns, so changing a
    /// value here breaks matching with the service.
    /// </summary>
    public static class WebSuccessFail
    {
        // this success type is used after a successful request/response
        public const string SuccessStatusCode = "A000";

        // requested id missing on login id, user profile, area of interest or ticket
        public const string MissingInvalidIdCode = "R001";

        // error in data / input
        public const string DataErrorCode = "R002";

        // used to return a non-required response from the service
        // that does not fit into the defined codes
        public const string NonRequiredErrorCode = "E001";

        // session token is invalid
        public const string SessionInvalidCode = "S001";

        // user login does not match password update required flag
        public const string PasswordUpdateRequiredCode = "P001";
    }
}
