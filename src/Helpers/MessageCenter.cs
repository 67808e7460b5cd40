namespace EvroRa.Helpers
{
    /// <summary>
    /// MessagingCenter message names used by the claim screens. They are the same texts as the
    /// Keys the senders use, so a message sent under either name arrives.
    /// </summary>
    public static class MessageCenter
    {
        /// <summary>
        /// Receipt images picked in the receipt folder to attach to a claim (a List&lt;string&gt; of
        /// paths).
        /// </summary>
        public const string AttachedReceiptImages = Keys.AttachedReceiptImages;

        /// <summary>
        /// Photos the platform picker returned (a List&lt;string&gt; of paths), sent by the App.
        /// </summary>
        public const string MessageImagesSelected = Keys.ImagesSelected;

        /// <summary>
        /// The open claim details should be read again.
        /// </summary>
        public const string RefreshClaimDetails = Keys.RefreshClaimDetails;

        /// <summary>
        /// The claims list should be fetched again (a Tuple of charge id and flag).
        /// </summary>
        public const string ReloadClaimsList = Keys.ReloadClaimsList;
    }
}
