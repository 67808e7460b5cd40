namespace EvroRa.Services.Interface
{
    /// <summary>
    /// Registered by the app; nothing asks it for anything yet.
    /// </summary>
    public interface IFontService
    {
    }
}
