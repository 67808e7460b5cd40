using EvroRa.Analytics;
using EvroRa.Services;
using EvroRa.ViewModel;
using EvroRa.ViewModel.Dashboard;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    /// <summary>
    /// Representing of DCAP eCertify Information
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DcapCertificationDetailsPage : BaseContentPage
    {
        public Dictionary<string, string> ModelErrors { get; set; } = new Dictionary<string, string>();
        DcapCertificationDetailsViewModel _viewModel;
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:EvroRa.Pages.DcapCertificationDetailsPage"/> class.
        /// </summary>
        public DcapCertificationDetailsPage()
        {
            InitializeComponent();
            Title = "DCAP Provider eCertify";
            NavigationPage.SetHasBackButton(this, false);
        }
        #endregion 

        /// <summary>
        /// Calls when the page BindingContext has changed.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            _viewModel = BindingContext as DcapCertificationDetailsViewModel;
            // Any other BindingContext leaves validation unwired.
            if (_viewModel == null)
                return;

            //when user enters/selects relevant field values, we'll remove red border and errors
            _viewModel.PropertyChanged += (sender, e) =>
            {
                // Clears the edited field's error before refreshing the snapshot, so the next
                // focus loss redraws from current errors.
                ResetValidationForProperty(e.PropertyName);
                ModelErrors = _viewModel.GetModelErrors();
            };
        }

        /// <summary>
        /// Calls when the Page is about to appear
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.EditPersonalInformation);
        }

        /// <summary>
        /// Shows the errors if invalid.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="b">The focus event arguments.</param>
        public void ShowErrorsIfInvalid(object sender, FocusEventArgs b)
        {
            // Marks every field that has a current error, not only the one that lost focus.
            // ModelErrors stays empty until the view model first raises PropertyChanged, so
            // nothing shows before an edit.
            foreach (KeyValuePair<string, string> keyValuePair in ModelErrors)
            {
                // Controls are found by naming convention. The error key plus "BoxView" or
                // "ErrorLabel" must match an x:Name in the XAML, or that control is silently
                // skipped.
                if (ProfileInformationInputs.FindByName(keyValuePair.Key + "BoxView") is BoxView boxView)
                {
                    boxView.BackgroundColor = EvroRa.Resources.Colors.SynevanRedError;
                }

                if (ProfileInformationInputs.FindByName(keyValuePair.Key + "ErrorLabel") is Label errorLabel)
                {
                    errorLabel.IsVisible = true;
                    errorLabel.Text = keyValuePair.Value;
                }
            }
        }

        private void ResetValidationForProperty(string propertyName)
        {
            // Uses the same naming convention, so a property with no matching controls is ignored.
            if (ProfileInformationInputs.FindByName(propertyName + "BoxView") is BoxView boxView)
            {
                boxView.BackgroundColor = EvroRa.Resources.Colors.SynevanFontColorSecondaryGrey;
            }

            if (ProfileInformationInputs.FindByName(propertyName + "ErrorLabel") is Label errorLabel)
            {
                errorLabel.IsVisible = false;
            }
        }
    }
}
