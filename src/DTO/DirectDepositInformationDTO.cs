using EvroRa.Models;

namespace EvroRa.DTO
{
    /// <summary>
    /// Pairs the reimbursement method with a bank account, which stays null until assigned.
    /// </summary>
    public class DirectDepositInformationDTO : BaseDto
    {
        public string ReimbursementMethod { get; set; } = "";

        public BankAccountInformationDTO BankAccountInformation { get; set; }
    }
}
