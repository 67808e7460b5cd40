namespace EvroRa.Services.Interface
{
    /// <summary>
    /// The platform's web views (a platform provides it).
    /// </summary>
    public interface IWebViewService
    {
        void ClearCookies();
    }
}
