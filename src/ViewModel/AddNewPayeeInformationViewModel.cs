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
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Adds a payee (a provider the member pays) with its mailing address; the payee the server
    /// keeps goes back to the payee list on the "addNewPayee" message.
    /// </summary>
    public class AddNewPayeeInformationViewModel : AppViewModel
    {
        private readonly IClaimService _claimService;
        private readonly IAccountService _accountService;
        private readonly List<US_State> _states;

        private string _addPayeeNameLabel;
        private string _addPayeeAddress1;
        private string _addPayeeAddress2;
        private string _addPayeeCity;
        private ObservableCollection<string> _statesList;
        private int _selectedState;
        private string _addPayeeZipCode;

        protected override PageName PageName => PageName.AddPayee;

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

        public RelayCommand SaveCommand { get; private set; }

        public AddNewPayeeInformationViewModel(IClaimService claimService, IAccountService accountService)
        {
            _claimService = claimService;
            _accountService = accountService;

            _states = new US_State().states;
            var statesList = new ObservableCollection<string> { Strings.StateTitleCaps };
            statesList.AddRange(_states.Select(s => s.ToString()));
            StatesList = statesList;

            SaveCommand = new RelayCommand(async () => await Save());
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
                ShowMainLoader = true;

                var name = AddPayeeNameLabel.Trim();
                var addNewPayeeCommand = new AddNewPayeeCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID,
                    Name = name,
                    PayeeName = name,
                    Address1 = AddPayeeAddress1.Trim(),
                    Address2 = AddPayeeAddress2?.Trim() ?? string.Empty,
                    City = AddPayeeCity.Trim(),
                    State = _states[SelectedState - 1].Abbreviations,
                    Zipcode = ZipCode
                };

                var payee = await _claimService.AddPayee(addNewPayeeCommand);
                if (await HandleResponseAsync(payee))
                {
                    // PayeeListViewModel adds it to the prefill payees and lists it.
                    MessagingCenter.Send<AppViewModel, PayeeDTO>(this, "addNewPayee", payee);
                    await Navigation.PopAsync();
                }
            }

            SaveCommand.CanRun = true;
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
                return Strings.PayeeNameRequiredMessage;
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
