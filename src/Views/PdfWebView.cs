using Xamarin.Forms;

namespace EvroRa.Views
{
    /// <summary>
    /// Web view for pages that may show PDF documents, such as the investment center.
    /// </summary>
    public class PdfWebView : WebView
    {
    }
}
