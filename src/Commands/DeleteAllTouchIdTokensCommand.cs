namespace EvroRa.Commands
{
    /// <summary>
    /// Deletes every biometric sign-in token of the member at the server.
    /// </summary>
    public class DeleteAllTouchIdTokensCommand : BaseCommand
    {
        public string TouchIdToken { get; set; }
        public bool DeleteAllTokens { get; set; }
    }
}
