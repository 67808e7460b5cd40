/*
 * Routes taps on several card elements to navigation commands of the dashboard view model, which
 * it reaches through the bound Carousel. Each command runs only when its CanRun flag is set.
 */
using System;
using Xamarin.Forms;


namespace EvroRa.Views
{

    public partial class HomeViewDetails : ContentView
    {
        /// <summary>
        /// Set from BindingContext in OnBindingContextChanged; both tap handlers read the dashboard
        /// commands through it.
        /// </summary>
        Carousel carousel;
        public HomeViewDetails()
        {
            InitializeComponent();
            // Investment, banner and amount taps share one handler, so all three open the
            // investment center.
            tapGestureInvestment.Tapped += TapGestureInvestment_Tapped;
            tgrBanner.Tapped += TapGestureInvestment_Tapped;
            tgrAmount.Tapped += TapGestureInvestment_Tapped;
            // Both scanner gestures lead to the same FSA scanner command.
            tapGestureFSAEligibilityScanner1.Tapped += TapGestureFSAEligibilityScanner_Tapped;
            tapGestureFSAEligibilityScanner2.Tapped += TapGestureFSAEligibilityScanner_Tapped;
        }

        private void TapGestureInvestment_Tapped(object sender, EventArgs e)
        {
            if (carousel.DashboardViewModel.GoToInvestmentCenterCommand.CanRun)
            {
                carousel.DashboardViewModel.GoToInvestmentCenterCommand.Execute(null);
            }
        }
        private void TapGestureFSAEligibilityScanner_Tapped(object sender, EventArgs e)
        {
            if (carousel.DashboardViewModel.GoToFSAScannerCommand.CanRun)
            {
                carousel.DashboardViewModel.GoToFSAScannerCommand.Execute(null);
            }
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Uses as, so a context of any other type leaves the field null.
            carousel = BindingContext as Carousel;
        }
    }
}
