using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Resources;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// The payee form that adding a payee and confirming a claim's provider share: the name, the
    /// mailing address, its checks, and the payee it makes.
    /// </summary>
    public abstract class PayeeFormViewModel : AppViewModel
    {
        private string _addPayeeNameLabel;
        private string _addPayeeAddress1;
        private string _addPayeeAddress2;
        private string _addPayeeCity;
        private ObservableCollection<string> _statesList;
        private int _selectedState;
        private string _addPayeeZipCode;

        protected PayeeFormViewModel()
        {
            States = new US_State().states;
            var statesList = new ObservableCollection<string> { Strings.StateTitleCaps };
            statesList.AddRange(States.Select(s => s.ToString()));
            StatesList = statesList;
        }

        /// <summary>
        /// The states in StatesList's order, after its prompt.
        /// </summary>
        protected List<US_State> States { get; }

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
        /// The ZIP code without the dash the mask leaves when only five digits are typed.
        /// </summary>
        private string ZipCode => AddPayeeZipCode?.Trim().TrimEnd('-');

        /// <summary>
        /// The first missing or wrong field's message, in screen order; null when all are right.
        /// Address line 2 is optional.
        /// </summary>
        protected string GetModelError(string nameRequiredMessage)
        {
            if (string.IsNullOrWhiteSpace(AddPayeeNameLabel))
            {
                return nameRequiredMessage;
            }

            if (string.IsNullOrWhiteSpace(AddPayeeAddress1))
            {
                return Strings.AddressLine1RequiredMessage;
            }

            if (string.IsNullOrWhiteSpace(AddPayeeCity))
            {
                return Strings.CityRequiredMessage;
            }

            if (SelectedState < 1 || SelectedState > States.Count)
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

        /// <summary>
        /// Puts the checked form into the payee, the name as both its names.
        /// </summary>
        protected T FillPayee<T>(T payee) where T : PayeeDTO
        {
            var name = AddPayeeNameLabel.Trim();
            payee.Name = name;
            payee.PayeeName = name;
            payee.Address1 = AddPayeeAddress1.Trim();
            payee.Address2 = AddPayeeAddress2?.Trim() ?? string.Empty;
            payee.City = AddPayeeCity.Trim();
            payee.State = States[SelectedState - 1].Abbreviations;
            payee.Zipcode = ZipCode;
            return payee;
        }
    }
}
