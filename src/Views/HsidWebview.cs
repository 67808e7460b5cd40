using Xamarin.Forms;

namespace EvroRa.Views
{
    /// <summary>
    /// Web view of the identity sign-in pages; the login page follows its navigation and reads
    /// the login result from the callback page.
    /// </summary>
    public class HsidWebview : WebView
    {
    }
}
