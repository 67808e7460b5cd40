/*
 * Search and sort choices for a list, with DateTime bounds and a flag for custom date selection.
 */
using System;
namespace EvroRa.Models
{
    public class SearchFilter
    {
        public string SearchPhrase { get; set; }
        public string Sort { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Show { get; set; }
        public bool CustomDateSelected { get; set; }
    }
}
