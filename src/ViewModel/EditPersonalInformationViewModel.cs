using System.Linq;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.Services.Interface;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Edits the member's mobile number and email address. Saved values go back to the profile
    /// screen on the "PersonalInformation" message.
    /// </summary>
    public class EditPersonalInformationViewModel : AppViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IEmployeeService _employeeService;

        private string _mobileNumber;
        private string _emailAddress;

        protected override PageName PageName => PageName.EditPersonalInformation;

        public string MobileNumber
        {
            get => _mobileNumber;
            set => SetProperty(ref _mobileNumber, value);
        }

        public string EmailAddress
        {
            get => _emailAddress;
            set => SetProperty(ref _emailAddress, value);
        }

        public RelayCommand SavePersonalInformationCommand { get; private set; }

        /// <param name="personalInformation">The values the profile screen shows; "Not set" stands for none.</param>
        public EditPersonalInformationViewModel(IAccountService accountService, IEmployeeService employeeService, PersonalInformationDTO personalInformation)
        {
            _accountService = accountService;
            _employeeService = employeeService;

            MobileNumber = personalInformation?.MobileNumber == Strings.NotSet ? string.Empty : personalInformation?.MobileNumber;
            EmailAddress = personalInformation?.EmailAddress == Strings.NotSet ? string.Empty : personalInformation?.EmailAddress;

            SavePersonalInformationCommand = new RelayCommand(async () => await SavePersonalInformation());
        }

        /// <summary>
        /// Writes a valid number as "(555) 555-0100"; anything else is left as typed.
        /// </summary>
        public void FormatPhoneNumber()
        {
            if (!string.IsNullOrWhiteSpace(MobileNumber) && AppHelper.IsPhoneNumberValid(MobileNumber))
            {
                MobileNumber = AppHelper.GetFormattedPhoneNumber(MobileNumber);
            }
        }

        private async Task SavePersonalInformation()
        {
            SavePersonalInformationCommand.CanRun = false;

            var error = GetModelError();
            if (error != null)
            {
                await DisplayAlert(Strings.Error, error, Strings.Ok);
            }
            else
            {
                ShowMainLoader = true;

                // The number goes to the server as its ten digits, the way the profile keeps it.
                var personalInformation = new PersonalInformationDTO
                {
                    EmailAddress = EmailAddress.Trim(),
                    MobileNumber = new string((MobileNumber ?? string.Empty).Where(char.IsDigit).ToArray())
                };

                var response = await _employeeService.UpdateProfile(new UpdatePersonalInformationCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID,
                    PersonalInformation = personalInformation
                });

                var updated = response != null && response.IsSuccessful && response.UpdatedSuccessfully;
                var errorMessage = response == null ? Strings.TimeoutMessage : response.WebFailException ?? Strings.ServiceError;

                if (await HandleServiceResponseAsync(response?.WebSuccessFail, updated ? null : errorMessage))
                {
                    // The profile screens read the values from the selected employer.
                    _accountService.CurrentUser.SelectedEmployer.Email = personalInformation.EmailAddress;
                    _accountService.CurrentUser.SelectedEmployer.MobileNumber = personalInformation.MobileNumber;

                    // MyProfileViewModel subscribes with the DTO as the sender type.
                    MessagingCenter.Send<PersonalInformationDTO>(personalInformation, "PersonalInformation");

                    await DisplayAlert(Strings.Success, $"{Strings.PersonalInformation} {Strings.EditedSuccessfully}", Strings.Ok);
                    await Navigation.PopAsync();
                }
            }

            SavePersonalInformationCommand.CanRun = true;
        }

        /// <summary>
        /// The email address is required; the mobile number is optional but must be a valid one
        /// when given.
        /// </summary>
        private string GetModelError()
        {
            if (string.IsNullOrWhiteSpace(EmailAddress))
            {
                return Strings.EmailRequired;
            }

            if (!AppHelper.IsEmailValid(EmailAddress))
            {
                return Strings.EmailError;
            }

            if (!string.IsNullOrWhiteSpace(MobileNumber) && !AppHelper.IsPhoneNumberValid(MobileNumber))
            {
                return Strings.MobileNumberError;
            }

            return null;
        }
    }
}
