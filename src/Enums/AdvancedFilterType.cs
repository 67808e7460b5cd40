namespace EvroRa.Enums
{
    /// <summary>
    /// Which advanced-filter field a value belongs to; FilterExtension maps each between picker
    /// indexes and stored values.
    /// </summary>
    public enum AdvancedFilterType
    {
        Account,
        ClaimSort,
        ClaimStatus,
        DateRange,
        SearchPhrase,
        TransactionSort,
        TransactionStatus,
        TransactionType
    }
}
