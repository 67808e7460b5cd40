/*
 * Lists service categories with alternating row colors, driven by a counter in
 * Application.Current.Properties that the constructor sets to 1 and each appearing cell reads and
 * then increments.
 */
using System;
using Xamarin.Forms;
using EvroRa.Analytics;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class ServiceCategoryListPage : BaseContentPage
    {
        public ServiceCategoryListPage()
        {
            InitializeComponent();
            Title = EvroRa.Resources.Strings.ServiceCategory;
            NavigationPage.SetHasNavigationBar(this, true);
            // Starting at 1, the first cell that appears is odd and gets the alternate color, and
            // the second gets white.
            Xamarin.Forms.Application.Current.Properties["gridrowindex"] = 1;
        }

        private void Handle_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = sender as ViewCell;           
            int currentRowIndex = Convert.ToInt32(Xamarin.Forms.Application.Current.Properties["gridrowindex"]);
            cell.View.BackgroundColor = currentRowIndex % 2 == 0 ? Color.White : EvroRa.Resources.Colors.AlternativeList;
            Xamarin.Forms.Application.Current.Properties["gridrowindex"] = ++currentRowIndex;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reported each time the page is shown, after the base handler runs.
            AnalyticsHelper.Track(PageName.SelectServiceCategory);
        }
    }
}
