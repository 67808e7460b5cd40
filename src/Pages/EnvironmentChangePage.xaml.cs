using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    /// <summary>
    /// Developer page, opened by seven taps on the version number of the sign-in page: the
    /// server environment, the session timeout and the feature flags, saved together.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvironmentChangePage : BaseContentPage
    {
        public EnvironmentChangePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
