/*
 * Sets up the claim search page. Each tapped row is deselected, and the list's accessibility help
 * text says "No results" whenever its item source holds no claims. A page view is logged on every
 * appearance.
 */
using System;
using System.Linq;
using EvroRa.Analytics;
using EvroRa.Controls;
using EvroRa.Resources;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimSearchPage : BaseContentPage
    {
        public ClaimSearchPage()
        {
            InitializeComponent();
            Title = Strings.SearchTitle;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            listView.ItemTapped += (sender, e) =>
            {
                // A tap with no item leaves the current selection alone.
                if (e.Item == null) return;
                ((ListView)sender).SelectedItem = null; // de-select the row
            };
            listView.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals(nameof(listView.ItemsSource)))
                {
                    // If the source is null, empty or not a claim sequence, the comparison is
                    // false, so screen readers hear "No results".
                    if ((listView.ItemsSource as System.Collections.Generic.IEnumerable<DTO.Claim>)?.Any() == true)
                    {
                        AutomationProperties.SetHelpText(listView, string.Empty);
                    }
                    else
                    {
                        AutomationProperties.SetHelpText(listView, "No results");
                    }
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on each appearance, so returning to the page logs it again.
            AnalyticsHelper.Track(PageName.ClaimSearch);
        }
    }
}
