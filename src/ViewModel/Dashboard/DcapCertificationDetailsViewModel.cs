/*
 * Collects a provider's mailing address and email as one step in building a DCAP agreement, then
 * passes the result to the next page. The state picker binds an index into StatesList, and the
 * SelectedState setter turns that index into the abbreviation stored in SelectedStateLabel.
 * Continue runs GetModelErrors first. Only when there are no errors does it copy the bound fields
 * into a ProviderDetailsDTO, attach it to the shared agreement DTO and push
 * DcapAgreementViewModel. Cancel asks for confirmation before popping this page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Common;
using EvroRa.Analytics;
using EvroRa.Resources;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Services;
using System.Linq;
using System.Collections.ObjectModel;

namespace EvroRa.ViewModel.Dashboard
{
    public class DcapCertificationDetailsViewModel : AppViewModel
    {
        /// <summary>
        /// The constructor writes _providerName directly, so no change notification is raised at
        /// construction; bindings read the value on first get.
        /// </summary>
        public string ProviderName
        {
            get
            {
                return _providerName;
            }
            set
            {
                SetProperty(ref _providerName, value, nameof(ProviderName));
            }
        }

        /// <summary>
        /// A single instance is created in the constructor and reused by every successful Continue.
        /// Continuing again after coming back overwrites the same object that was already handed to
        /// the next page.
        /// </summary>
        private DcapAgreementDTO _dcapAgreementDTO;
        private ClaimInformationDTO _claimInformation { get; set; }

        private string _providerAddress1;
        public string ProviderAddress1
        {
            get
            {
                return _providerAddress1;
            }
            set
            {
                SetProperty(ref _providerAddress1, value, nameof(ProviderAddress1));
            }
        }

        private string _providerAddress2;
        public string ProviderAddress2
        {
            get
            {
                return _providerAddress2;
            }
            set
            {
                SetProperty(ref _providerAddress2, value, nameof(ProviderAddress2));
            }
        }

        private string _providerCity;
        public string ProviderCity
        {
            get
            {
                return _providerCity;
            }
            set
            {
                SetProperty(ref _providerCity, value, nameof(ProviderCity));
            }
        }

        private readonly Helpers.US_State StatesHelper;
        /// <summary>
        /// Built from the helper's states in the constructor. Its order defines what each
        /// SelectedState index means.
        /// </summary>
        private ObservableCollection<Helpers.US_State> _statesList;
        public ObservableCollection<Helpers.US_State> StatesList
        {
            get
            {
                return _statesList;
            }
            set
            {
                SetProperty(ref _statesList, value, nameof(StatesList));
            }
        }

        private int _selectedState;
        /// <summary>
        /// An index into StatesList. Values of 0 and above must be below StatesList.Count, or
        /// ElementAt throws. A negative value such as -1 leaves SelectedStateLabel unchanged.
        /// </summary>
        public int SelectedState
        {
            get
            {
                return _selectedState;
            }
            set
            {
                SetProperty(ref _selectedState, value, nameof(SelectedState));
                if (_selectedState > -1)
                {
                    // For example, an index of 0 stores the Abbreviations value of the first state
                    // in the list. Validation and the DTO use this label, not the index.
                    SelectedStateLabel = StatesList.ElementAt(_selectedState).Abbreviations;
                }
            }
        }

        private string _selectedStateLabel;
        public string SelectedStateLabel
        {
            get
            {
                return _selectedStateLabel;
            }
            set
            {
                SetProperty(ref _selectedStateLabel, value, nameof(SelectedStateLabel));
            }
        }

        private string _providerZipCode;
        public string ProviderZipCode
        {
            get
            {
                return _providerZipCode;
            }
            set
            {
                SetProperty(ref _providerZipCode, value, nameof(ProviderZipCode));
            }
        }

        private string _providerEmailAddress;
        public string ProviderEmailAddress
        {
            get
            {
                return _providerEmailAddress;
            }
            set
            {
                SetProperty(ref _providerEmailAddress, value, nameof(ProviderEmailAddress));
            }
        }

        protected override PageName PageName => PageName.DocumentViewer;

        private string _chargeId;
        private IAccountService _accountService;
        private string _providerName = "";

        /// <summary>
        /// chargeId, providerName and claimInformation are stored unchanged and forwarded by
        /// Continue. Commands are created first so the bound view has them from the start.
        /// </summary>
        public DcapCertificationDetailsViewModel(string chargeId, string providerName, ClaimInformationDTO claimInformation)
        {
            ContinueCommand = new RelayCommand(async () => await Continue());
            CancelCommand = new RelayCommand(async () => await Cancel());
            _chargeId = chargeId;
            _providerName = providerName;
            _claimInformation = claimInformation;
            StatesHelper = new US_State();
            StatesList = StatesHelper.states.ToObservableCollection();
            _dcapAgreementDTO = new DcapAgreementDTO();
        }

        public RelayCommand ContinueCommand { get; private set; }

        public RelayCommand CancelCommand { get; internal set; }

        /// <summary>
        /// Disables the command for the duration of the awaits so a second tap cannot push the next
        /// page twice. It is re-enabled on both the valid and invalid paths.
        /// </summary>
        private async Task Continue()
        {
            ContinueCommand.CanRun = false;
            // Only whether any errors exist matters here. The per-field messages in the dictionary
            // are not shown; a single generic alert is used instead.
            if (!GetModelErrors().Any())
            {
                var providerDetailsDTO = new ProviderDetailsDTO();
                providerDetailsDTO.Address1 = ProviderAddress1;
                providerDetailsDTO.Address2 = ProviderAddress2;
                providerDetailsDTO.City = ProviderCity;
                // The abbreviation is sent, not the picker index.
                providerDetailsDTO.State = SelectedStateLabel;
                providerDetailsDTO.Zipcode = ProviderZipCode;
                providerDetailsDTO.Email = ProviderEmailAddress;
                _dcapAgreementDTO.ProviderName = _providerName;
                _dcapAgreementDTO.ProviderDetailsDTO = providerDetailsDTO;
                _dcapAgreementDTO.ClaimInformationDTO = _claimInformation;
                // The anonymous object's property names carry the values to
                // DcapAgreementViewModel, so they are tied to that page's expected parameters.
                await Navigation.PushAsync<DcapAgreementViewModel>(new { chargeId = _chargeId, providerName = _providerName, dcapAgreementDTO = _dcapAgreementDTO });
            }
            else
            {
                await DisplayAlert(Strings.Error, Strings.FillProviderDetails, Strings.Ok);
            }

            ContinueCommand.CanRun = true;
        }

        private async Task Cancel()
        {
            CancelCommand.CanRun = false;
            // Popping happens only when the user confirms; a No answer leaves the page and its
            // entered data in place.
            var cancel = await DisplayAlert(Resources.Strings.Alert, Resources.Strings.CancelMessage, Resources.Strings.Yes, Resources.Strings.No);
            if (cancel)
            {
                await Navigation.PopAsync();
            }
            CancelCommand.CanRun = true;
        }

        /// <summary>
        /// Returns an empty dictionary when every required field is valid. Keys name the failing
        /// property, and each key appears at most once. ProviderAddress2 is optional and not
        /// checked.
        /// </summary>
        public Dictionary<string, string> GetModelErrors()
        {
            Dictionary<string, string> errors = new Dictionary<string, string>();

            if (string.IsNullOrWhiteSpace(ProviderAddress1))
            {
                errors["ProviderAddress1"] = Strings.FillProviderAdresss1;
            }

            if (string.IsNullOrWhiteSpace(ProviderCity))
            {
                errors["ProviderCity"] = Strings.FillProviderCity;
            }

            if (string.IsNullOrWhiteSpace(SelectedStateLabel))
            {
                // Keyed by SelectedState, the bound picker property, although the check is on the
                // derived label, which stays null until a non-negative index is chosen.
                errors["SelectedState"] = Strings.FillProviderState;
            }

            // A blank value fails before AppHelper.IsZipCodeValid is reached, because ||
            // short-circuits; a non-blank value must also pass the format check.
            if (string.IsNullOrWhiteSpace(ProviderZipCode) || !AppHelper.IsZipCodeValid(ProviderZipCode))
            {
                errors["ProviderZipCode"] = Strings.FillProviderZipCode;
            }

            // Same pattern as the ZIP code: the value must be non-blank and pass
            // AppHelper.IsEmailValid.
            if (string.IsNullOrWhiteSpace(ProviderEmailAddress) || !AppHelper.IsEmailValid(ProviderEmailAddress))
            {
                errors["ProviderEmailAddress"] = Strings.InvalidProviderEmail;
            }
            return errors;
        }
    }
}
