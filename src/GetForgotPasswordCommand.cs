/*
 * Pairs a password answer with a DeliveryMethod value, plus inherited identifiers.
 */
namespace EvroRa
{
    public class GetForgotPasswordCommand : BaseCommand
    {
        public string password_answer { get; set; }

        public DeliveryMethod deliveryMethod { get; set; }
    }
}
