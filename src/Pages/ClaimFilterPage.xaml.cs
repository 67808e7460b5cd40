/*
 * Page for choosing sort, show and date-range filters, backed by a ClaimFilterViewModel taken from
 * the binding context. Selections move both ways: changes to the from control are written into the
 * view model, and OnAppearing pushes the view model's stored indexes back into the controls. On
 * tablets, labels and date fields get larger fonts.
 */
using EvroRa.Analytics;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class ClaimFilterPage : BaseContentPage
    {
        /// <summary>
        /// Set in OnBindingContextChanged; the from-control handler and OnAppearing dereference it,
        /// so the binding context must already be a ClaimFilterViewModel when either runs.
        /// </summary>
        private ClaimFilterViewModel _viewModel;

		public ClaimFilterPage ()
		{
			InitializeComponent ();
            Title = Strings.Filters;
            if(Device.Idiom == TargetIdiom.Tablet)
            {
                labelSort.FontSize = FontSizes.FontSizeLarge1;
                labelFrom.FontSize = FontSizes.FontSizeLarge1;
                labelShow.FontSize = FontSizes.FontSizeLarge1;
                lblTo.FontSize = FontSizes.FontSizeMedium2;
                lblFrom.FontSize = FontSizes.FontSizeMedium2;
                filterToDate.FontSize = FontSizes.FontSizeMedium2;
                filterFromDate.FontSize = FontSizes.FontSizeMedium2;      
            }

            // Only SelectedIndex changes reach the view model; other property notifications from
            // the control are ignored.
            fromControl.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals("SelectedIndex"))
                {
                    _viewModel.SelectedIndexFrom = fromControl.SelectedIndex;
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            _viewModel = this.BindingContext as ClaimFilterViewModel;
            base.OnBindingContextChanged();

            filterFromDate.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Text")
                {
                    // Keeps the accessibility name equal to the visible from-date text, so a
                    // screen reader announces the chosen date.
                    AutomationProperties.SetName(filterFromDate, filterFromDate.Text);
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.Filters);
            // Reapplies the saved indexes each time the page appears, so reopening the page shows
            // the earlier choices.
            sortControl.FilterState(_viewModel.SelectedIndexSort);
            showControl.FilterState(_viewModel.SelectedIndexShow);
            fromControl.FilterState(_viewModel.SelectedIndexFrom);

            // The flag is only ever set to true here, never cleared, so it keeps any earlier value
            // when the index differs.
            if (_viewModel.SelectedIndexFrom == 8)
            {
                _viewModel.CustomDateSelected = true;
            }
        }


    }
}
