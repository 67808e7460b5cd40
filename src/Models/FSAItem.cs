/*
 * Holds product codes and descriptive fields for an item, each defaulting to an empty string.
 */
using static EvroRa.Enums.Enumeration;

namespace EvroRa.Models
{
    public class FSAItem
    {
        public string upcCode { get; set; } = "";
        public string gtinCode { get; set; } = "";
        public string product { get; set; } = "";
        public string category { get; set; } = "";
        public string subCategory { get; set; } = "";
        public string manufacturer { get; set; } = "";

        /// <summary>
        /// Eligible when either the UPC or the GTIN code is non-empty; if both are null or empty,
        /// the result is false.
        /// </summary>
        public bool IsItemEligible()
        {
            if (string.IsNullOrEmpty(upcCode) && string.IsNullOrEmpty(gtinCode))
            {
                return false;
            }
            return true;
        }
    }
}
