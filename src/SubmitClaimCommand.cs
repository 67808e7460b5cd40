/*
 * Carries the fields for submitting a claim: whom it is for, date, vendor, amount, description,
 * payee and service type. It adds invoice, memo, claim and charge ids on top of BaseCommand's
 * identifiers, and keeps the amount and date as strings.
 */
namespace EvroRa
{
    public class SubmitClaimCommand : BaseCommand
    {
        public int ClaimSubmitOption { get; set; }

        public string ServiceForId { get; set; }

        public string DateOfService { get; set; }

        public string VendorName { get; set; }

        public string ClaimAmount { get; set; }

        public string Description { get; set; }

        public string PayToId { get; set; }

        public string ServiceTypeId { get; set; }

        //POS fields
        public string AccountInvoiceNumber { get; set; }

        public string CheckMemo { get; set; }

        public string ClaimId { get; set; }

        public string ChargeId { get; set; }
    }
}
