namespace EvroRa.Enums
{
    /// <summary>
    /// The choice made on the claim attachment sheet, handed to AttachDocumentCommand.
    /// </summary>
    public enum AttachmentAction
    {
        /// <summary>
        /// Take a photo with the camera.
        /// </summary>
        TakePhoto,

        /// <summary>
        /// Pick a photo from the phone's photos.
        /// </summary>
        PickPhoto,

        /// <summary>
        /// Pick a document file.
        /// </summary>
        Documents
    }
}
