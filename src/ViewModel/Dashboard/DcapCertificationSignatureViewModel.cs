/*
 * Handles the signing step of the DCAP flow. It receives the agreement DTO built on earlier pages
 * and shows the provider name from it. Continue takes the drawn signature as an SVG string command
 * parameter and requires it plus a typed printed name. It then writes both into the same DTO and
 * pushes DcapMemberAgreementViewModel. OpenAgreement opens that page with no parameters, and
 * Cancel unwinds several pages at once after confirmation.
 */
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Resources;
using EvroRa.DTO;
using System.Threading.Tasks;

namespace EvroRa.ViewModel.Dashboard
{
    public class DcapCertificationSignatureViewModel : AppViewModel
    {
        private string _providerNameLabel;

        public string ProviderNameLabel
        {
            get
            {
                return _providerNameLabel;
            }
            set
            {
                SetProperty(ref _providerNameLabel, value, nameof(ProviderNameLabel));
            }
        }

        private string _providerPrintedName;
        public string ProviderPrintedName
        {
            get
            {
                return _providerPrintedName;
            }
            set
            {
                SetProperty(ref _providerPrintedName, value, nameof(ProviderPrintedName));
            }
        }

        private DcapAgreementDTO _dcapAgreementDTO;
        public ClaimInformationDTO _claimInformation { get; private set; }

        /// <summary>
        /// The fields are set directly, so no property-change notification fires during
        /// construction.
        /// </summary>
        public DcapCertificationSignatureViewModel(DcapAgreementDTO dcapAgreementDTO)
        {
            ContinueCommand = new RelayCommand<string>(async (arg) => await Continue(arg));
            CancelCommand = new RelayCommand(async () => await Cancel());
            OpenAgreementCommand = new RelayCommand(async () => await OpenAgreement());
            _dcapAgreementDTO = dcapAgreementDTO;
            _providerNameLabel = dcapAgreementDTO.ProviderName;
            _claimInformation = dcapAgreementDTO.ClaimInformationDTO;
        }

        public RelayCommand<string> ContinueCommand { get; private set; }

        public RelayCommand CancelCommand { get; internal set; }

        public RelayCommand OpenAgreementCommand { get; private set; }

        protected override PageName PageName => PageName.DocumentViewer;

        /// <summary>
        /// The CanRun guard blocks repeated taps while an alert or navigation is awaited. The
        /// signature is checked before the printed name, so at most one alert appears per tap.
        /// </summary>
        private async Task Continue(string svgSignature)
        {
            ContinueCommand.CanRun = false;
            if(string.IsNullOrEmpty(svgSignature))
            { 
                await DisplayAlert(null, Strings.SignDCAP, Strings.Ok);
            }
            else if (string.IsNullOrEmpty(ProviderPrintedName))
            {
                // IsNullOrEmpty accepts a name made only of spaces.
                await DisplayAlert(null, Strings.TypeProviderName, Strings.Ok);
            }
            else
            {
                // Mutates the DTO instance received from the previous page, so that page's
                // reference sees these values too.
                _dcapAgreementDTO.ProviderSignature = svgSignature;
                _dcapAgreementDTO.ProviderPrintedName = ProviderPrintedName;
                await Navigation.PushAsync<DcapMemberAgreementViewModel>(new { providerName = _providerNameLabel, dcapAgreementDTO = _dcapAgreementDTO });
            }
            ContinueCommand.CanRun = true;
        }

        private async Task OpenAgreement()
        {
            OpenAgreementCommand.CanRun = false;
            // Unlike Continue, passes no arguments, so the pushed page gets neither the provider
            // name nor the agreement DTO.
            await Navigation.PushAsync<DcapMemberAgreementViewModel>();
            OpenAgreementCommand.CanRun = true;
        }

        private async Task Cancel()
        {
            CancelCommand.CanRun = false;
            var cancel = await DisplayAlert(Resources.Strings.Alert, Resources.Strings.CancelMessage, Resources.Strings.Yes, Resources.Strings.No);
            if (cancel)
            {
                // Pops three pages in one call after the user confirms with Yes.
                await Navigation.PopMultipleViewsAsync(3);
            }
            CancelCommand.CanRun = true;
        }

    }
}
