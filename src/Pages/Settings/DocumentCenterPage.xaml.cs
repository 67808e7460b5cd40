using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentCenterPage : BaseContentPage
    {
        public DocumentCenterPage()
        {
            // Loads the XAML; the buttons bind the statement commands from BindingContext.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
