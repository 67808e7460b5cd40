/*
 * Routes taps on three areas of the view to the bound Carousel's dashboard command that opens the
 * investment center. The Carousel is read from the binding context whenever it changes, and the
 * tap handler uses that stored reference.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HSAViewDetails : ContentView
    {
        Carousel carousel;

        public HSAViewDetails()
        {
            InitializeComponent();
            // The banner and amount taps reuse the same handler, so all three areas act alike.
            tapGestureInvestment.Tapped += TapGestureInvestment_Tapped;
            tgrBanner.Tapped += TapGestureInvestment_Tapped;
            tgrAmount.Tapped += TapGestureInvestment_Tapped;
        }

        private void TapGestureInvestment_Tapped(object sender, EventArgs e)
        {
            // The command runs only when CanRun allows it, and it gets no parameter.
            if (carousel.DashboardViewModel.GoToInvestmentCenterCommand.CanRun)
            {
                carousel.DashboardViewModel.GoToInvestmentCenterCommand.Execute(null);
            }
        }
        /// <summary>
        /// XF: <see cref="https://docs.microsoft.com/en-us/dotnet/api/xamarin.forms.visualelement.bindingcontext" />
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as-cast leaves the field null when the new context is not a Carousel.
            carousel = this.BindingContext as Carousel;
        }
    }
}
