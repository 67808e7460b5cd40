namespace EvroRa.Enums
{
    /// <summary>
    /// How far an HSA holder is enrolled in investing. The dashboard casts
    /// AccountOverviewDTO.InvestmentStatus to it, so the numbers follow the server's, and -1 (the
    /// value when the payload leaves it unset) means no investment information applies.
    /// </summary>
    public enum EnrollmentState
    {
        NotApplicable = -1,
        NotInvested = 0,
        InvestedHasOptions = 1,
        FullyInvested = 2
    }
}
