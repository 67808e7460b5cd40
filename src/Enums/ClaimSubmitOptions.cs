namespace EvroRa.Enums
{
    /// <summary>
    /// The mode of a claims/submit call, sent as its int value in SubmitClaimCommand; the numbers
    /// are part of the server protocol, so keep the order.
    /// </summary>
    public enum ClaimSubmitOptions
    {
        /// <summary>
        /// Validates only and returns the legal text and whether documents are needed.
        /// </summary>
        Preprocess = 0,

        /// <summary>
        /// Saves or updates a draft to complete later.
        /// </summary>
        FCCreateProcessing = 1,

        /// <summary>
        /// Creates and submits a new claim.
        /// </summary>
        FinalSubmit = 2,

        /// <summary>
        /// Submits an existing draft.
        /// </summary>
        FCSubmitProcessing = 3,

        /// <summary>
        /// Deletes the charge.
        /// </summary>
        FCChargeDeleteProcessing = 4,

        /// <summary>
        /// Pays the claim to the provider, or to the member when no payee is given.
        /// </summary>
        CtpProcessing = 5
    }
}
