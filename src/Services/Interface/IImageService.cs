namespace EvroRa.Services.Interface
{
    /// <summary>
    /// The platform's image handling; the app only asks whether there is one.
    /// </summary>
    public interface IImageService
    {
    }
}
