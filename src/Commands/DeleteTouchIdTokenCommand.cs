namespace EvroRa.Commands
{
    /// <summary>
    /// Deletes one biometric sign-in token at the server.
    /// </summary>
    public class DeleteTouchIdTokenCommand : BaseCommand
    {
        public string TouchIdToken { get; set; }
    }
}
