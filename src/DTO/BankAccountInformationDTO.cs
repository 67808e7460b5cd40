/*
 * Describes a bank account on file. String members start empty, so they read as non-null unless
 * null is assigned.
 */
namespace EvroRa.DTO
{
    public class BankAccountInformationDTO : BaseDto
    {
        public string BankName { get; set; } = "";
        public string AccountType { get; set; } = "";
        public string RoutingNumber { get; set; } = "";
        public string AccountNumber { get; set; } = "";
        public string BankAccountInformationStatus { get; set; } = "";
        public bool PendingDelete { get; set; }

    }
}
