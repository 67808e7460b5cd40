/*
 * Holds one card's details with every value, including dates and costs, kept as strings that
 * callers must parse; AccountsOnCard lists the accounts as a string array.
 */
using EvroRa.Services;

namespace EvroRa.DTO
{
    public class PaymentcardDetailDTO : BaseDto
    {
        public string CardStatus { get; set; }
        public string[] AccountsOnCard { get; set; }
        public string CardNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string ActivationDate { get; set; }
        public string MailDate { get; set; }
        public string PinGenerationDate { get; set; }
        public string CardReplacementCost { get; set; }
        public string CardLostStolenCost { get; set; }

    }
}
