using Xamarin.Forms;

namespace EvroRa.Services
{
    /// <summary>
    /// What only the platform knows: where its bundled resources are and the screen's safe area.
    /// </summary>
    public interface IPlatformService
    {
        Thickness SafeAreaInsets { get; }
        string GetResourcePath(string resourceName);
    }
}
