/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountRecoveryPage : BaseContentPage
    {
        public AccountRecoveryPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
