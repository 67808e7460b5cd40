using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.Services;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Paying the provider of an existing claim: shows the provider the server keeps for the
    /// claim, lets the member confirm or correct its mailing address, saves it and goes on to the
    /// pay-claim step.
    /// </summary>
    public class UpdateProviderViewModel : AppViewModel
    {
        private readonly IClaimService _claimService;
        private readonly IAccountService _accountService;
        private readonly string _providerId;
        private readonly bool _isPaySelf;
        private readonly List<US_State> _states;

        private string _addPayeeNameLabel;
        private string _addPayeeAddress1;
        private string _addPayeeAddress2;
        private string _addPayeeCity;
        private ObservableCollection<string> _statesList;
        private int _selectedState;
        private string _addPayeeZipCode;
        private bool _payeeNameReadOnly;
        private bool _navNextButtonEnabled;

        protected override PageName PageName => PageName.UpdateProvider;

        public string AddPayeeNameLabel
        {
            get => _addPayeeNameLabel;
            set => SetProperty(ref _addPayeeNameLabel, value);
        }

        public string AddPayeeAddress1
        {
            get => _addPayeeAddress1;
            set => SetProperty(ref _addPayeeAddress1, value);
        }

        public string AddPayeeAddress2
        {
            get => _addPayeeAddress2;
            set => SetProperty(ref _addPayeeAddress2, value);
        }

        public string AddPayeeCity
        {
            get => _addPayeeCity;
            set => SetProperty(ref _addPayeeCity, value);
        }

        /// <summary>
        /// The state names, after the "State" prompt at index 0.
        /// </summary>
        public ObservableCollection<string> StatesList
        {
            get => _statesList;
            set => SetProperty(ref _statesList, value);
        }

        /// <summary>
        /// The picker's index in StatesList; 0 is the prompt, so no state is chosen.
        /// </summary>
        public int SelectedState
        {
            get => _selectedState;
            set => SetProperty(ref _selectedState, value);
        }

        public string AddPayeeZipCode
        {
            get => _addPayeeZipCode;
            set => SetProperty(ref _addPayeeZipCode, value);
        }

        /// <summary>
        /// The name of a provider the server knows is kept; only its address can change.
        /// </summary>
        public bool PayeeNameReadOnly
        {
            get => _payeeNameReadOnly;
            set => SetProperty(ref _payeeNameReadOnly, value);
        }

        /// <summary>
        /// Next is offered once the provider has been looked up, and not while saving.
        /// </summary>
        public bool NavNextButtonEnabled
        {
            get => _navNextButtonEnabled;
            set => SetProperty(ref _navNextButtonEnabled, value);
        }

        public RelayCommand SaveCommand { get; private set; }

        /// <param name="providerId">The claim's provider (its payee id).</param>
        /// <param name="isPaySelf">Handed on to the pay-claim step; false pays the provider.</param>
        public UpdateProviderViewModel(IClaimService claimService, IAccountService accountService, string providerId, bool isPaySelf)
        {
            _claimService = claimService;
            _accountService = accountService;
            _providerId = providerId;
            _isPaySelf = isPaySelf;

            _states = new US_State().states;
            var statesList = new ObservableCollection<string> { Strings.StateTitleCaps };
            statesList.AddRange(_states.Select(s => s.ToString()));
            StatesList = statesList;

            SaveCommand = new RelayCommand(async () => await Save());
        }

        /// <summary>
        /// Fills the form with the provider the server keeps; when it has none, with the claim's
        /// provider name, to be completed by the member.
        /// </summary>
        public override async Task Init()
        {
            await base.Init();

            ShowMainLoader = true;
            var provider = await _claimService.ProviderInfo(NewCommand(new PayeeDTO { PayeeId = _providerId }));
            var found = await HandleResponseAsync(provider);
            ShowMainLoader = false;

            if (found)
            {
                AddPayeeNameLabel = string.IsNullOrWhiteSpace(provider.PayeeName) ? provider.Name : provider.PayeeName;
                AddPayeeAddress1 = provider.Address1;
                AddPayeeAddress2 = provider.Address2;
                AddPayeeCity = provider.City;
                SelectedState = _states.FindIndex(s => s.Abbreviations == provider.State?.Trim().ToUpperInvariant()) + 1;
                AddPayeeZipCode = provider.Zipcode;
            }
            else
            {
                AddPayeeNameLabel = _claimService.ClaimDetails?.ProviderName;
            }

            PayeeNameReadOnly = !string.IsNullOrWhiteSpace(AddPayeeNameLabel);
            NavNextButtonEnabled = true;
        }

        private async Task Save()
        {
            SaveCommand.CanRun = false;

            var error = GetModelError();
            if (error != null)
            {
                await DisplayAlert(Strings.Error, error, Strings.Ok);
            }
            else
            {
                NavNextButtonEnabled = false;
                ShowMainLoader = true;

                var name = AddPayeeNameLabel.Trim();
                var providerInfo = new PayeeDTO
                {
                    PayeeId = _providerId,
                    Name = name,
                    PayeeName = name,
                    Address1 = AddPayeeAddress1.Trim(),
                    Address2 = AddPayeeAddress2?.Trim() ?? string.Empty,
                    City = AddPayeeCity.Trim(),
                    State = _states[SelectedState - 1].Abbreviations,
                    Zipcode = ZipCode
                };

                // The service makes the payee the server answers the claim's provider.
                var provider = await _claimService.ProviderUpdate(NewCommand(providerInfo));
                if (await HandleResponseAsync(provider))
                {
                    ShowMainLoader = false;
                    await GoToPayClaim(_isPaySelf, PageName);
                }

                ShowMainLoader = false;
                NavNextButtonEnabled = true;
            }

            SaveCommand.CanRun = true;
        }

        private UpdateProviderCommand NewCommand(PayeeDTO providerInfo)
        {
            return new UpdateProviderCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID,
                providerInfo = providerInfo
            };
        }

        /// <summary>
        /// The ZIP code without the dash the mask leaves when only five digits are typed.
        /// </summary>
        private string ZipCode => AddPayeeZipCode?.Trim().TrimEnd('-');

        /// <summary>
        /// The first missing or wrong field's message, in screen order; null when all are right.
        /// Address line 2 is optional.
        /// </summary>
        private string GetModelError()
        {
            if (string.IsNullOrWhiteSpace(AddPayeeNameLabel))
            {
                return Strings.ProviderRequiredMessage;
            }

            if (string.IsNullOrWhiteSpace(AddPayeeAddress1))
            {
                return Strings.AddressLine1RequiredMessage;
            }

            if (string.IsNullOrWhiteSpace(AddPayeeCity))
            {
                return Strings.CityRequiredMessage;
            }

            if (SelectedState < 1 || SelectedState > _states.Count)
            {
                return Strings.StateRequiredMessage;
            }

            if (string.IsNullOrWhiteSpace(ZipCode))
            {
                return Strings.ZipCodeRequiredMessage;
            }

            if (!AppHelper.IsZipCodeValid(ZipCode))
            {
                return Strings.FillProviderZipCode;
            }

            return null;
        }
    }
}
