/*
 * Holds two parallel groups of string fields, Dd-prefixed and Pba-prefixed, each with account
 * number, type, bank name and routing number (the Pba group also has a status), plus RibMethod and
 * AccountPurpose.
 */
using EvroRa.Services;

namespace EvroRa.DTO
{
    public class PBADTO : BaseDto
    {
        public string DdAccountNumber { get; set; }
        public string DdAccountType { get; set; }
        public string DdBankName { get; set; }
        public string DdRoutingNumber { get; set; }
        public string PbaAccountNumber { get; set; }
        public string PbaAccountStatus { get; set; }
        public string PbaAccountType { get; set; }
        public string PbaBankName { get; set; }
        public string PbaRoutingNumber { get; set; }
        public string RibMethod { get; set; }
        public string AccountPurpose { get; set; }        
    }
}
