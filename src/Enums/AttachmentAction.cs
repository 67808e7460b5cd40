namespace EvroRa.Enums
{
    /// <summary>
    /// The choice made on the claim attachment sheet, handed to AttachDocumentCommand. No code in
    /// the app names a value yet; the sheet's options (take photo, pick photo, documents) belong
    /// here once the claim view-model base that shows the sheet exists.
    /// </summary>
    public enum AttachmentAction
    {
    }
}
