/*
 * Code-behind for a settings page that loads its compiled XAML layout and reports the settings
 * page name to the analytics helper whenever the page appears.
 */
using EvroRa.Analytics;
using EvroRa.Controls.Extended;
using EvroRa.Pages;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sits in OnAppearing rather than the constructor, so tracking runs again on each
            // appearance, including when the user navigates back to this page.
            AnalyticsHelper.Track(PageName.Settings);
        }
    }
}
