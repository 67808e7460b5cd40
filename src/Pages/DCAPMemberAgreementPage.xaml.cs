/*
 * Shows a claim attestation text built from the bound view model. The navigation bar's back button
 * is hidden for this page. The text is filled in only once a DcapMemberAgreementViewModel arrives
 * as binding context, and an analytics event is sent whenever the page appears.
 */
using EvroRa.ViewModel.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvroRa.Analytics;

namespace EvroRa.Pages
{
    public partial class DcapMemberAgreementPage : BaseContentPage
    {

        /// <summary>
        /// Cached view model; null until a context of the matching type is bound.
        /// </summary>
        DcapMemberAgreementViewModel _viewModel;

        public DcapMemberAgreementPage()
        {
            InitializeComponent();
            Title = "DCAP Member Agreement";
            NavigationPage.SetHasBackButton(this, false);

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as cast yields null for a null context or any other type, and the label then
            // keeps its previous text.
            _viewModel = BindingContext as DcapMemberAgreementViewModel;

            if (_viewModel == null)
            {
                return;
            }
            // The claim's ServiceForName is spliced into the fixed statement; a null name
            // concatenates as an empty string.
            MemberAgreement.Text = "I certify that the statements provided in this submission are true and complete to the best of my knowledge and that the following attestations are true as applicable. I attest that, " +
                _viewModel.ClaimInformationDTO.ServiceForName + " is a Qualifying Individual and that the expenses qualify as valid Dependent Care Expenses under my Plan and all federal, state and local laws, rules and regulations. I attest that I will not seek reimbursement for this expense under any other plan or claim any federal tax deduction or credit for this expense. I attest that these expenses have been incurred to enable me and, if married, my spouse to be gainfully employed. I attest that the services were primarily for the well-being and protection of the dependent and custodial in nature. I further attest that the services provided are not primarily educational in nature (e.g. tuition for k-12 education, tutoring, lessons, or classes) unless such activity is below the level of kindergarten or a day camp program, for overnight camp, for meals, transportation, or field trips, or for medical care. If the provider is providing services to more than six (6) individuals, I attest that such provider complies with all applicable federal, state and local laws. If the provider is an individual, I attest that the provider is not a parent of the individual identified in “Service For” field, my spouse, or my child under the age of 19. I attest that such reimbursement will not exceed the applicable statutory limit for the year.";
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including returns to the page, not only the first display.
            AnalyticsHelper.Track(PageName.EditPersonalInformation);

        }
    }
}
