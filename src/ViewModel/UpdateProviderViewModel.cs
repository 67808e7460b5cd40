using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Resources;
using EvroRa.Services;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Paying the provider of an existing claim: shows the provider the server keeps for the
    /// claim, lets the member confirm or correct its mailing address, saves it and goes on to the
    /// pay-claim step.
    /// </summary>
    public class UpdateProviderViewModel : PayeeFormViewModel
    {
        private readonly IClaimService _claimService;
        private readonly IAccountService _accountService;
        private readonly string _providerId;
        private readonly bool _isPaySelf;
        private bool _payeeNameReadOnly;
        private bool _navNextButtonEnabled;

        protected override PageName PageName => PageName.UpdateProvider;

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
                SelectedState = States.FindIndex(s => s.Abbreviations == provider.State?.Trim().ToUpperInvariant()) + 1;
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

            var error = GetModelError(Strings.ProviderRequiredMessage);
            if (error != null)
            {
                await DisplayAlert(Strings.Error, error, Strings.Ok);
            }
            else
            {
                NavNextButtonEnabled = false;
                ShowMainLoader = true;

                var providerInfo = FillPayee(new PayeeDTO { PayeeId = _providerId });

                // The service makes the payee the server answers the claim's provider.
                var provider = await _claimService.ProviderUpdate(NewCommand(providerInfo));
                if (await HandleResponseAsync(provider))
                {
                    ShowMainLoader = false;
                    await GoToPayClaim(_isPaySelf, PageName);
                    // The pay step drops the page below it when it is done; that has to be the
                    // claim's details, as on the Reimburse Myself path.
                    Navigation.Remove(this);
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
    }
}
