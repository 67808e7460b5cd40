namespace EvroRa.Commands
{
    /// <summary>
    /// Checks the payment card number the member typed.
    /// </summary>
    public class CardValidationCommand : BaseCommand
    {
        public string CardNumber { get; set; }
    }
}
