/*
 * Code-behind for a Xamarin.Forms page that exposes its binding context as a typed view model,
 * tracks each appearance in analytics, and has the view model format the mobile number.
 */
using EvroRa.Analytics;
using EvroRa.Resources;
using EvroRa.ViewModel;

namespace EvroRa.Pages
{
    public partial class EditPersonalInformationPage : BaseContentPage
    {
        public EditPersonalInformationViewModel ViewModel { get; set; }

        public EditPersonalInformationPage()
        {
            InitializeComponent();

            Title = Strings.PersonalInformation;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The as cast leaves ViewModel null when the binding context is any other type.
            ViewModel = BindingContext as EditPersonalInformationViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();                      
                       
            AnalyticsHelper.Track(PageName.EditPersonalInformation);
        }

        private void MobileNumber_OnCompleted(object sender, System.EventArgs e)
        {
            // Checks BindingContext directly, so formatting is skipped unless it is this view
            // model.
            if (BindingContext is EditPersonalInformationViewModel viewModel)
            {                
                viewModel.FormatPhoneNumber();
            }
        }

        /// <summary>
        /// Also formatting on unfocus covers leaving the field without pressing return.
        /// </summary>
        private void MobileNumber_OnUnfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (BindingContext is EditPersonalInformationViewModel viewModel)
            {
                viewModel.FormatPhoneNumber();
            }
        }
    }
}
