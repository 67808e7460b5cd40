namespace EvroRa.Enums
{
    /// <summary>
    /// Where IMediaService gets a picture from: the camera or the photo library.
    /// </summary>
    public enum MediaOptions
    {
        TakePhoto,
        PickPhoto
    }
}
