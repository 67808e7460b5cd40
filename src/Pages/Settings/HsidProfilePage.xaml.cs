using Xamarin.Forms.Xaml;

namespace EvroRa.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HsidProfilePage : BaseWebContentPage
    {
        public HsidProfilePage()
        {
            InitializeComponent();
            // webView exists only after InitializeComponent, so the base page can only be given it
            // here; the back button then steps back through the profile pages first.
            SetWebView(webView.GetWebView());
        }
    }
}
