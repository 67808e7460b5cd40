/*
 * Lists the receipt sort orders as Enumeration instances with codes 1 to 4 and display strings
 * from Strings, convertible implicitly from an int code or a display string.
 */
using EvroRa.Resources;

namespace EvroRa.Enums
{
    public class SortReceiptBy : Enumeration
    {
        private SortReceiptBy(int value, string displayName) : base(value, displayName) { }
        private SortReceiptBy() { }

        public static implicit operator SortReceiptBy(int value)
        {
            // The int serves as both lookup value and fallback argument, so assigning 3 looks up
            // the instance with code 3, which is Category.
            return Enumeration.FromValueOrDefault<SortReceiptBy>(value, value);
        }

        public static implicit operator SortReceiptBy(string displayName)
        {
            return Enumeration.FromDisplayName<SortReceiptBy>(displayName);
        }

        public static readonly SortReceiptBy AZ = new SortReceiptBy(1, Strings.AZ);
        public static readonly SortReceiptBy DateAdded = new SortReceiptBy(2, Strings.FilterDateAdded);
        public static readonly SortReceiptBy Category = new SortReceiptBy(3, Strings.Category);
        public static readonly SortReceiptBy Claims = new SortReceiptBy(4,Strings.Claims);

    }
}
