/*
 * Code-behind for a transaction filter page that enlarges fonts on tablets, copies the from
 * selector's index into the view model, keeps the account picker in step with the view model, and
 * restores each filter control's state on appearing. _viewModel is the shared state: it is set
 * when the binding context changes and is then read by the fromControl handler and by OnAppearing.
 */
using EvroRa.Analytics;
using EvroRa.Controls;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class TransactionFilterPage : BaseContentPage
    {
        /// <summary>
        /// Null when the binding context is not a TransactionFilterViewModel.
        /// </summary>
        private TransactionFilterViewModel _viewModel;

        public TransactionFilterPage()
        {
            InitializeComponent();
            Title = EvroRa.Resources.Strings.TransactionFilterPageTitle;

            // On tablets, headings get the larger font size and the date labels and fields get the
            // medium size.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                labelSort.FontSize = FontSizes.FontSizeLarge1;
                labelFrom.FontSize = FontSizes.FontSizeLarge1;
                labelShow.FontSize = FontSizes.FontSizeLarge1;
                statusLabel.FontSize = FontSizes.FontSizeLarge1;
                lblTo.FontSize = FontSizes.FontSizeMedium2;
                lblFrom.FontSize = FontSizes.FontSizeMedium2;
                filterToDate.FontSize = FontSizes.FontSizeMedium2;
                filterFromDate.FontSize = FontSizes.FontSizeMedium2;
            }

            fromControl.PropertyChanged += (sender, e) =>
            {
                if(e.PropertyName.Equals("SelectedIndex"))
                {
                    // This dereferences _viewModel, so it relies on the binding context having
                    // been set first.
                    _viewModel.SelectedIndexFrom = fromControl.SelectedIndex;
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            _viewModel = BindingContext as TransactionFilterViewModel;
            base.OnBindingContextChanged();

            filterFromDate.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Text")
                {
                    // Keeps the accessible name equal to the shown date, so screen readers
                    // announce the current value.
                    Xamarin.Forms.AutomationProperties.SetName(filterFromDate, filterFromDate.Text);
                }
            };

            // Sync runs one way only, from the view model's account index to the picker.
            _viewModel.PropertyChanged += (sender, e) => { if (e.PropertyName.Equals("SelectedAccountIndex")) { accountPicker.SelectedIndex = _viewModel.SelectedAccountIndex; } };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.TransactionFilter);
            // Each control is restored from the stored indices, so the page reopens showing the
            // earlier choices.
            sortControl.FilterState(_viewModel.SelectedIndexSort);
            showControl.FilterState(_viewModel.SelectedIndexShow);
            statusControl.FilterState(_viewModel.SelectedIndexShow2);
            fromControl.FilterState(_viewModel.SelectedIndexFrom);

            // Index 8 also switches CustomDateSelected on; other indices leave that flag as it is.
            if(_viewModel.SelectedIndexFrom == 8)
            {
                _viewModel.CustomDateSelected = true;
            }
        }
    }
}
