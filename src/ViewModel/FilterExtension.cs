/*
 * Converts advanced-filter selections between stored integer codes, display labels and date
 * ranges, choosing the table by AdvancedFilterType. GetFilterValueFromInt and
 * GetIntValueFromString are mirror tables: for each type the same 1-based number pairs with the
 * same uppercase label, so editing one requires the same edit in the other.
 * GetFilterDateRangeFromInt turns a date code into a window ending today, and
 * GetFilterIndexFromDate recovers that code from the window's start. Unhandled types or values
 * return "", 0 or a default range instead of throwing.
 */
using System;
using EvroRa.Enums;

namespace EvroRa.ViewModel {
    /// <summary>
    /// Holds no state, and no parameter is marked with this, so despite the name these are ordinary
    /// static helpers called as FilterExtension.Method(...).
    /// </summary>
    static class FilterExtension
    {

        /// <summary>
        /// Normalizes free-text filters: for Account and SearchPhrase a null or empty value becomes
        /// "" and any other text passes through unchanged, so (Account, null) gives "" and
        /// (Account, "123") gives "123".
        /// </summary>
        public static string GetFilterValueFromString(AdvancedFilterType filterType, string filterValue)
        {

            switch (filterType)
            {
                case AdvancedFilterType.Account:
                    if (string.IsNullOrEmpty(filterValue))
                    {
                        return "";
                    }
                    else
                    {
                        return filterValue;
                    }
                case AdvancedFilterType.SearchPhrase:
                    if (string.IsNullOrEmpty(filterValue))
                    {
                        return "";
                    }
                    else
                    {
                        return filterValue;
                    }
                // Every other filter type discards the text, so a coded filter such as ClaimStatus
                // never reaches the caller through this path.
                default:
                    return "";
            }

        }

        /// <summary>
        /// Returns (start, end), both at local midnight, with end being today. Code 1 gives start =
        /// Today - 7 days, 2 gives -30, 3 gives -90 and 4 gives -180.
        /// </summary>
        public static Tuple<DateTime, DateTime> GetFilterDateRangeFromInt(AdvancedFilterType filterType, int filterValue)
        {

            switch (filterType)
            {
                case AdvancedFilterType.DateRange:
                    if (filterValue == 1)
                    {
                        // Today and Now.Date both truncate to midnight, so the pair spans whole
                        // calendar days; code 1 covers today plus the seven days before it.
                        return Tuple.Create(DateTime.Today.AddDays(-7), DateTime.Now.Date);
                    }
                    else if (filterValue == 2)
                    {
                        return Tuple.Create(DateTime.Today.AddDays(-30), DateTime.Now.Date);
                    }
                    else if (filterValue == 3)
                    {
                        return Tuple.Create(DateTime.Today.AddDays(-90), DateTime.Now.Date);
                    }
                    else if (filterValue == 4)
                    {
                        return Tuple.Create(DateTime.Today.AddDays(-180), DateTime.Now.Date);
                    }
                    // Codes outside 1–4, including 0, fall through to the wide fallback range
                    // below.
                    break;
            }
            // Also reached for every non-DateRange type. It gives a fixed early start and ends
            // today, which acts as an effectively unbounded range.
            return Tuple.Create(new DateTime(2000, 1, 1), DateTime.Now.Date);

        }

        /// <summary>
        /// Inverse of GetFilterDateRangeFromInt, applied to the start date only. DateTime.Equals
        /// compares ticks exactly, so a start with a time component never matches. A start saved
        /// from code 3 on an earlier day is now Today - 91 or less, and it returns 0 instead of 3.
        /// </summary>
        public static int GetFilterIndexFromDate(AdvancedFilterType filterType, DateTime filterValue)
        {

            switch (filterType)
            {
                case AdvancedFilterType.DateRange:
                    if (filterValue.Equals(DateTime.Today.AddDays(-7)))
                    {
                        return 1;
                    }
                    else if (filterValue.Equals(DateTime.Today.AddDays(-30)))
                    {
                        return 2;
                    }
                    else if (filterValue.Equals(DateTime.Today.AddDays(-90)))
                    {
                        return 3;
                    }
                    else if (filterValue.Equals(DateTime.Today.AddDays(-180)))
                    {
                        return 4;
                    }
                    break;
            }
            // 0 means no preset matched. Passing it back to GetFilterDateRangeFromInt yields the
            // fallback range, not the original custom dates.
            return 0;

        }

        /// <summary>
        /// Maps a per-type code to its label. Numbering restarts at 1 for each type, so the same
        /// number means different things: (ClaimStatus, 2) gives "PAID" but (TransactionStatus, 2)
        /// gives "SETTLED".
        /// </summary>
        public static string GetFilterValueFromInt(AdvancedFilterType filterType, int filterValue)
        {

            switch (filterType)
            {
                case AdvancedFilterType.ClaimSort:
                    if (filterValue == 1)
                    {
                        return "SUBMIT DATE";
                    }
                    else if (filterValue == 2)
                    {
                        return "STATUS";
                    }
                    else if (filterValue == 3)
                    {
                        return "VENDOR";
                    }

                    break;
                // Claim status uses codes 1 through 11; code 1, "ALL", is a label like the others
                // and is not treated specially here.
                case AdvancedFilterType.ClaimStatus:
                    if (filterValue == 1)
                    {
                        return "ALL";
                    }
                    else if (filterValue == 2)
                    {
                        return "PAID";
                    }
                    else if (filterValue == 3)
                    {
                        return "IN PROGRESS";
                    }
                    else if (filterValue == 4)
                    {
                        return "INCOMPLETE";
                    }
                    else if (filterValue == 5)
                    {
                        return "READY FOR ACTION";
                    }
                    else if (filterValue == 6)
                    {
                        return "ACTION REQUIRED";
                    }
                    else if (filterValue == 7)
                    {
                        return "INELIGIBLE";
                    }
                    else if (filterValue == 8)
                    {
                        return "CLOSED";
                    }
                    else if (filterValue == 9)
                    {
                        return "VOIDED";
                    }
                    else if (filterValue == 10)
                    {
                        return "OUT OF POCKET";
                    }
                    else if (filterValue == 11)
                    {
                        return "PARTIALLY PAID";
                    }

                    break;
                case AdvancedFilterType.TransactionSort:

                    if (filterValue == 1)
                    {
                        return "TRANSACTION DATE";
                    }
                    else if (filterValue == 2)
                    {
                        return "TRANSACTION STATUS";
                    }
                    else if (filterValue == 3)
                    {
                        return "TRANSACTION TYPE";
                    }

                    break;
                // These labels must match, character for character, the strings tested in
                // GetIntValueFromString, or a round trip returns 0.
                case AdvancedFilterType.TransactionType:
                    if (filterValue == 1)
                    {
                        return "ALL TYPES";
                    }
                    else if (filterValue == 2)
                    {
                        return "ALL CREDITS";
                    }
                    else if (filterValue == 3)
                    {
                        return "ALL DEBITS";
                    }
                    else if (filterValue == 4)
                    {
                        return "CLAIMS/WITHDRAWL";
                    }
                    else if (filterValue == 5)
                    {
                        return "DEPOSITS/FUNDING";
                    }

                    break;
                case AdvancedFilterType.TransactionStatus:
                    if (filterValue == 1)
                    {
                        return "ALL STATUSES";
                    }
                    else if (filterValue == 2)
                    {
                        return "SETTLED";
                    }
                    else if (filterValue == 3)
                    {
                        return "PENDING";
                    }

                    break;
            }
            // An unknown type or an out-of-range code, including 0, yields "".
            return "";

        }

        /// <summary>
        /// Reverses GetFilterValueFromInt, so GetIntValueFromString(t, GetFilterValueFromInt(t, n))
        /// returns n for every listed pair. String.Equals is ordinal and case-sensitive, so "Paid"
        /// or "PAID " return 0.
        /// </summary>
        public static int GetIntValueFromString(AdvancedFilterType filterType, string filterValue)
        {

            switch (filterType)
            {
                case AdvancedFilterType.ClaimSort:
                    // Equals is called on filterValue itself, so a non-null string is required;
                    // unlike GetFilterValueFromString there is no null or empty guard.
                    if (filterValue.Equals("SUBMIT DATE"))
                    {
                        return 1;
                    }
                    else if (filterValue.Equals("STATUS"))
                    {
                        return 2;
                    }
                    else if (filterValue.Equals("VENDOR"))
                    {
                        return 3;
                    }

                    break;
                // Order of the checks mirrors codes 1–11 above; "PARTIALLY PAID" is compared
                // separately from "PAID" by whole-string equality, so neither shadows the other.
                case AdvancedFilterType.ClaimStatus:
                    if (filterValue.Equals("ALL"))
                    {
                        return 1;
                    }
                    else if (filterValue.Equals("PAID"))
                    {
                        return 2;
                    }
                    else if (filterValue.Equals("IN PROGRESS"))
                    {
                        return 3;
                    }
                    else if (filterValue.Equals("INCOMPLETE"))
                    {
                        return 4;
                    }
                    else if (filterValue.Equals("READY FOR ACTION"))
                    {
                        return 5;
                    }
                    else if (filterValue.Equals("ACTION REQUIRED"))
                    {
                        return 6;
                    }
                    else if (filterValue.Equals("INELIGIBLE"))
                    {
                        return 7;
                    }
                    else if (filterValue.Equals("CLOSED"))
                    {
                        return 8;
                    }
                    else if (filterValue.Equals("VOIDED"))
                    {
                        return 9;
                    }
                    else if (filterValue.Equals("OUT OF POCKET"))
                    {
                        return 10;
                    }
                    else if (filterValue.Equals("PARTIALLY PAID"))
                    {
                        return 11;
                    }

                    break;
                case AdvancedFilterType.TransactionSort:

                    if (filterValue.Equals("TRANSACTION DATE"))
                    {
                        return 1;
                    }
                    else if (filterValue.Equals("TRANSACTION STATUS"))
                    {
                        return 2;
                    }
                    else if (filterValue.Equals("TRANSACTION TYPE"))
                    {
                        return 3;
                    }

                    break;
                case AdvancedFilterType.TransactionType:
                    if (filterValue.Equals("ALL TYPES"))
                    {
                        return 1;
                    }
                    else if (filterValue.Equals("ALL CREDITS"))
                    {
                        return 2;
                    }
                    else if (filterValue.Equals("ALL DEBITS"))
                    {
                        return 3;
                    }
                    else if (filterValue.Equals("CLAIMS/WITHDRAWL"))
                    {
                        return 4;
                    }
                    else if (filterValue.Equals("DEPOSITS/FUNDING"))
                    {
                        return 5;
                    }

                    break;
                case AdvancedFilterType.TransactionStatus:
                    if (filterValue.Equals("ALL STATUSES"))
                    {
                        return 1;
                    }
                    else if (filterValue.Equals("SETTLED"))
                    {
                        return 2;
                    }
                    else if (filterValue.Equals("PENDING"))
                    {
                        return 3;
                    }

                    break;
            }
            // 0 is never a valid code in the forward table, so callers can use it as the not-found
            // result; converting it back gives "".
            return 0;

        }
    }
}
