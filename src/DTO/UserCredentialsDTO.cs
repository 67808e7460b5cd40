namespace EvroRa.DTO
{
    /// <summary>
    /// The server's answer to a new user's credentials.
    /// </summary>
    public class UserCredentialsDTO
    {
        public string NewUserRegStatus { get; set; }
        public string NewUserRegErrorMessage { get; set; }
    }
}
