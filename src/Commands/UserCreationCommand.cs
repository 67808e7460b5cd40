namespace EvroRa.Commands
{
    /// <summary>
    /// Creates the new user's sign-in credentials, before sign-in.
    /// </summary>
    public class UserCreationCommand
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }
    }
}
