/*
 * Stripes list rows in alternating colours by keeping a row counter in
 * Application.Current.Properties, which the constructor resets to 1 and each appearing cell
 * advances.
 */
using System;
using EvroRa.Analytics;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class MultiEmployersListPage : BaseContentPage
    {
        public MultiEmployersListPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            // Starting at 1 gives the first row the alternative colour, since odd counts pick
            // Colors.AlternativeList.
            Application.Current.Properties["gridrowindex"] = 1;
        }
        void Handle_Appearing(object sender, System.EventArgs e)
        {
            ViewCell viewCell = sender as ViewCell;

            var gridrowindex = Convert.ToInt32(Application.Current.Properties["gridrowindex"]);
            // For example, a count of 2 gives white and a count of 3 gives the alternative colour.
            viewCell.View.BackgroundColor = gridrowindex % 2 == 0 ? Color.White : Colors.AlternativeList;
            gridrowindex++;

            // Colours follow the order in which cells appear, not item positions.
            Application.Current.Properties["gridrowindex"] = gridrowindex;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.SelectEmployer);
        }
    }
}
