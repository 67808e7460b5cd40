namespace EvroRa.Services.FeatureFlags
{
    /// <summary>
    /// Features that can be switched on and off; each name must equal a FeatureFlag.Name in
    /// ExperimentalFeatures.json.
    /// </summary>
    public enum Features
    {
        /// <summary>
        /// HSA investments are handled by Betterment: the dashboard shows the enrollment state
        /// instead of the investment balance.
        /// </summary>
        Betterment,

        /// <summary>
        /// The five investment stages strip on the dashboard.
        /// </summary>
        FiveStages,

        /// <summary>
        /// The filter bar of the receipt folder.
        /// </summary>
        ReceiptFolderAdvance,

        /// <summary>
        /// The payment card pages of PaymentCardViewModel instead of the old ones
        /// (PaymentCardViewModelOld).
        /// </summary>
        SeparateEntity
    }
}
