/*
 * Backs the profile page, which shows the name, mobile number and email, switches biometric login
 * on and off, and opens profile editing. Init decides whether to show biometry and reads its
 * on/off state from the stored token. It then sets _initialized, so later changes to
 * IsBiometryEnabled trigger analytics and CheckTouchId. Turning biometry on shows an alert and
 * logs out. Turning it off asks first: Continue deletes the tokens and logs out, while Cancel
 * restores the toggle without re-running CheckTouchId. Edited values come back through the
 * "PersonalInformation" MessagingCenter message.
 */
using Akavache;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using Microsoft.AppCenter.Analytics;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System;
using System.Threading.Tasks;
using System.Reactive.Linq;
using EvroRa.Services;
using EvroRa.Resources;
using EvroRa.Services.Interface;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class MyProfileViewModel : AppViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IEmployeeService _employeeService;

        /// <summary>
        /// Holds the default AuthenticationType until Init replaces it. Any value other than Face
        /// selects the Touch ID wording.
        /// </summary>
        private AuthenticationType _biometryType = new AuthenticationType();
        /// <summary>
        /// False during Init and during the cancel restore in CheckTouchId. This stops those
        /// code-driven sets of IsBiometryEnabled from tracking analytics or calling CheckTouchId
        /// again.
        /// </summary>
        private bool _initialized = false;
        private bool _isBiometryEnabled;
        private bool _showBiometry;

        private string _biometryText;
        private string _mobileNumber;
        private string _emailAddress;

        public bool ReadOnly { get; private set; }

        public MyProfileViewModel(IAccountService accountService, IEmployeeService employeeService)
        {
            EditPersonalInformationCommand = new RelayCommand(EditPersonalInformation, true);

            _accountService = accountService;
            _employeeService = employeeService;

            // Computed once at construction, so later changes to EmployerSettings do not update
            // ReadOnly.
            ReadOnly = !CanEdit;
            
            // Values set through the private setters raise change notifications. The MobileNumber
            // getter then validates and formats the new value.
            MessagingCenter.Subscribe<PersonalInformationDTO>(this, "PersonalInformation", (personalInformationDto) =>
            {
                MobileNumber = personalInformationDto.MobileNumber;
                EmailAddress = personalInformationDto.EmailAddress;
            }, null);
        }

        protected override PageName PageName => PageName.MyProfile;

        public bool IsBiometryEnabled
        {
            get => _isBiometryEnabled;
            set
            {
                // Must be read before SetProperty, because afterwards the field already equals
                // value.
                bool valueChanged = _isBiometryEnabled != value;

                SetProperty(ref _isBiometryEnabled, value);

                // The text is rebuilt on every set. For example, enabled with Face gives
                // DisableFaceId, and disabled with any other type gives EnableTouchId.
                BiometryText = _isBiometryEnabled
                    ? (_biometryType == AuthenticationType.Face
                        ? Strings.DisableFaceId
                        : Strings.DisableTouchId)
                    : (_biometryType == AuthenticationType.Face
                        ? Strings.EnableFaceId
                        : Strings.EnableTouchId);

                if (_initialized && valueChanged)
                {
                    AnalyticsHelper.Track(UserTapped.TouchIdToggle, PageName);
                    CheckTouchId();
                }
            }
        }

        public bool ShowBiometry
        {
            get => _showBiometry;
            private set => SetProperty(ref _showBiometry, value);
        }

        public string BiometryText
        {
            get => _biometryText;
            private set => SetProperty(ref _biometryText, value);
        }

        public string UserName
        {
            get
            {
                // With no current user the name is " ", which is whitespace and so shows NotSet. A
                // missing last name alone gives "First " and is shown as it is.
                var name = _accountService.CurrentUser?.FirstName + " " + _accountService.CurrentUser?.LastName;

                return string.IsNullOrWhiteSpace(name) ? Strings.NotSet : name;
            }
        }

        public string MobileNumber
        {
            get
            {
                // The field is read from the selected employer only while it is null, so a value
                // set through the message is kept. A valid number is formatted and stored back, so
                // later reads validate and format the stored text again. A blank or invalid number
                // returns NotSet and leaves the field unchanged.
                if (_mobileNumber == null)
                {
                    _mobileNumber = _accountService.CurrentUser?.SelectedEmployer?.MobileNumber;
                }
                if(!string.IsNullOrWhiteSpace(_mobileNumber) && AppHelper.IsPhoneNumberValid(_mobileNumber))
                {
                    _mobileNumber = AppHelper.GetFormattedPhoneNumber(_mobileNumber);
                    return _mobileNumber;
                }
                else
                {
                    return Strings.NotSet;
                }  
            }
            private set => SetProperty(ref _mobileNumber, value);
        }

        public string EmailAddress
        {
            get
            {
                if (_emailAddress == null)
                {
                    _emailAddress = _accountService.CurrentUser?.SelectedEmployer?.Email;
                }

                return string.IsNullOrWhiteSpace(_emailAddress) ? Strings.NotSet : _emailAddress;
            }
            private set => SetProperty(ref _emailAddress, value);
        }


        /// <summary>
        /// CanEdit requires DisableProfileUpdates to be exactly false. If EmployerSettings is null,
        /// the comparison null == false is false, so editing is off.
        /// </summary>
        public bool ShowChangePassword => CanEdit && !_accountService.CurrentUser.IsUsingHsidLogin;

        public bool CanEdit => _accountService.EmployerSettings?.DisableProfileUpdates == false;

        public RelayCommand EditPersonalInformationCommand { get; private set; }

        async void EditPersonalInformation()
        {
            // The command stays disabled until PushAsync returns.
            EditPersonalInformationCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.EditPersonalInformation, PageName);

            // The DTO takes the displayed values, so a blank field is passed as the NotSet text.
            var dto = GeneratePersonalInformationDTO();
            await Navigation.PushAsync<EditPersonalInformationViewModel>(new WithArgument<PersonalInformationDTO>(dto));

            EditPersonalInformationCommand.CanRun = true;
        }

        public override async Task Init()
        {
            // Biometry is shown only when the fingerprint check reports Available and the user
            // logged in through HSID. Otherwise the type keeps its default.
            if (await CrossFingerprint.Current.GetAvailabilityAsync(false) == FingerprintAvailability.Available &&
                _accountService.CurrentUser.IsUsingHsidLogin)
            {
                _biometryType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                ShowBiometry = true;
            }
            else
            {
                ShowBiometry = false;
            }
            // The state comes from whether a Touch ID token is stored. It is set before
            // _initialized becomes true, so this set starts no CheckTouchId.
            IsBiometryEnabled = !string.IsNullOrEmpty(AppHelper.GetTouchIdToken());
            _initialized = true;
        }

        public async void CheckTouchId()
        {
            if (IsBiometryEnabled)
            {
                string title = Strings.TouchIDOn;
                string message = Strings.EnableTouchMessage;

                if (_biometryType == AuthenticationType.Face)
                {
                    title = Strings.FaceIDOn;
                    message = Strings.EnableFaceMessage;
                }

                // Enabling stores no token here. The user is told and then logged out.
                await DisplayAlert(title, message, Strings.Ok);

                await LogoutAsync();
            }
            else
            {
                string title = Strings.TouchIDOff;
                string message = Strings.DisableTouchMessage;

                if (_biometryType == AuthenticationType.Face)
                {
                    title = Strings.FaceIDOff;
                    message = Strings.DisableFaceMessage;
                }

                var proceed = await DisplayAlert(title, message, Strings.Continue, Strings.Cancel);

                if (proceed)
                {
                    AppHelper.DisableTouchId();
                    await _accountService.DeleteAllTouchIdTokens();

                    await LogoutAsync();
                }
                else
                {
                    // Clearing _initialized around the reset puts the toggle back on without
                    // tracking it or calling CheckTouchId again.
                    _initialized = false;
                    IsBiometryEnabled = true;
                    _initialized = true;
                }
            }
        }

        private async Task LogoutAsync()
        {
            // The token is read before DisableTouchId so it can still be deleted on the service.
            // Then IsBiometryEnabled is saved in BlobCache.Secure under a key of the form
            // "LastName, FirstName".
            var oldToken = AppHelper.GetTouchIdToken();
            AppHelper.DisableTouchId();
            await _accountService.DeleteTouchIdToken(oldToken);

            var userToken = $"{_accountService.CurrentUser.LastName}, {_accountService.CurrentUser.FirstName}";
            await BlobCache.Secure.InsertObject(userToken, IsBiometryEnabled)
                .GetAwaiter();
         
            AnalyticsHelper.Track(SystemAction.LoggedOut, PageName);
            await Logout();
        }

        PersonalInformationDTO GeneratePersonalInformationDTO()
        {
            PersonalInformationDTO dto = new PersonalInformationDTO()
            {
                EmailAddress = EmailAddress,
                MobileNumber = MobileNumber
            };
            return dto;
        }
        
    }
}
