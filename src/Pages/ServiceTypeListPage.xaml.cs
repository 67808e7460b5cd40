/*
 * Alternately colors the rows of the service type list and tracks analytics when the page appears.
 * The constructor resets a row counter kept in application properties, and each cell's Appearing
 * handler reads that counter, colors its row and increments it.
 */
using System;
using EvroRa.Analytics;
using EvroRa.Controls.Extended;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class ServiceTypeListPage : BaseContentPage
    {
        public ServiceTypeListPage()
        {
            InitializeComponent();
            Title = Strings.ServiceTypeHeaderTitle;
            NavigationPage.SetHasNavigationBar(this, true);
            // Starts at 1, so the first row to appear takes the alternate color.
            Application.Current.Properties["gridrowindex"] = 1;
        }

        private void Handle_Appearing(object sender, EventArgs e)
        {
            var item = sender as ViewCell;
            int indexRowSkeleton = Convert.ToInt32(Application.Current.Properties["gridrowindex"]);
            // Odd counts take the alternate color and even counts take white, so counts 1, 2, 3
            // color rows alternate, white, alternate.
            item.View.BackgroundColor = indexRowSkeleton % 2 == 0 ? Color.White : Colors.AlternativeList;
            indexRowSkeleton++;
            Application.Current.Properties["gridrowindex"] = indexRowSkeleton;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.SelectServiceType);
        }
    }
}
