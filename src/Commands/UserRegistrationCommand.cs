namespace EvroRa.Commands
{
    /// <summary>
    /// Registers a new user before sign-in, so it carries no session.
    /// </summary>
    public class UserRegistrationCommand
    {
        public string DateOfBirth { get; set; }
        public string LastFourOfSsn { get; set; }
    }
}
