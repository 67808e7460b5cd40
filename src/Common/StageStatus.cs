namespace EvroRa.Common
{
    /// <summary>
    /// The status of one of the five investment stages, as the int stored in
    /// InvestmentStageSummary.StageStatus and read by StagesViewModel.
    /// </summary>
    public static class StageStatus
    {
        /// <summary>
        /// A stage the user has not reached yet; shown as incomplete.
        /// </summary>
        public const int FUTURE = -1;

        /// <summary>
        /// The stage the user is in now; shown as in progress.
        /// </summary>
        public const int CURRENT = 0;

        /// <summary>
        /// A stage the user has passed; shown as completed.
        /// </summary>
        public const int COMPLETE = 1;
    }
}
