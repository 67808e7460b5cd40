namespace EvroRa.Enums
{
    /// <summary>
    /// Where IMediaService gets a receipt from: the camera, the photo library or the phone's files.
    /// </summary>
    public enum MediaOptions
    {
        TakePhoto,
        PickPhoto,
        PickDocument
    }
}
