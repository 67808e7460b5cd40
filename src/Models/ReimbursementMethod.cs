/*
 * Wraps a single reimbursement string.
 */
namespace EvroRa.Models
{
    public class ReimbursementMethod
    {
        public string reimbursement { get; set; }
    }
}
