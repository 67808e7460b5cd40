/*
 * Transaction filter with an account, search text, sort order, DateTime start and end, a type, a
 * status, and a flag marking a custom date range.
 */
using System;
namespace EvroRa.Models
{
    public class TransactionFilter
    {
        public string Account { get; set; }
        public string SearchPhrase { get; set; }
        public string Sort { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string TransactionType { get; set; }
        public string TransactionStatus { get; set; }
        public bool CustomDateSelected { get; set; }
    }
}
