/*
 * A plain holder of card fields, all strings, with the full and redacted card numbers side by
 * side.
 */
namespace EvroRa
{
    public class CreditCard
    {
        public string cardNumber { get; set; }
        public string ccv { get; set; }
        public string expr { get; set; }
        public string redactedCardNumber { get; set; }
        public string cardholderName { get; set; }
    }
}
