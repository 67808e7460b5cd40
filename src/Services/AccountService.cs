/*
 * Keeps the signed-in session and a few cached account views, and sends account requests to the
 * server on the user's behalf. Some methods pass their command straight to the injected
 * IDataService and return its result unchanged. The others build a command from CurrentUser's
 * employee and session IDs, send it to a relative endpoint through the inherited Read or Delete
 * helper, and copy the reply from a private nested response class into a DTO. Most of those catch
 * any exception, log it and return a default value: false, null or an empty DTO. This class never
 * assigns a non-null CurrentUser; it only clears it, so the session-based methods depend on the
 * caller having stored one first. Direct deposit bank fields are Base64-decoded when fetched and
 * Base64-encoded when saved, while registration and creation fields are HTML-encoded before they
 * are sent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.DTO;
using EvroRa.Logging;
using EvroRa.Models;
using EvroRa.Models.Responses;
using EvroRa.Resources;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Extended;

namespace EvroRa.Services
{
    /// <summary>
    ///     The account service.
    /// </summary>
    public class AccountService : RestService<AccountService>, IAccountService
    {
        /// <summary>
        ///     The data service.
        /// </summary>
        private readonly IDataService _dataService;

        #region Properties

        /// <summary>
        ///     The current user.
        /// </summary>
        public SessionDTO CurrentUser { get; set; }

        /// <summary>
        ///     The list of overview accounts.
        /// </summary>
        public List<AccountOverviewDTO> AccountOverviewList { get; set; }

        /// <summary>
        ///     The employer settings data.
        /// </summary>
        public EmployerSettingsDTO EmployerSettings { get; set; }

        /// <summary>
        /// The Link for Commuter Benefits.
        /// </summary>
        public string CommuterBenefitsLink { get; set; }

        /// <summary>
        /// Determines whether or not the user has banking information.
        /// </summary>
        public bool HasBankingInformation { get; set; }

        /// <summary>
        ///     The list of pulled FSA items.
        /// </summary>
        public List<FSAItem> PulledFSAItems { get; set; }
        
        /// <summary>
        /// The ClaimDetails list.
        /// </summary>
        public ClaimInformationDTO ClaimDetails { get; set; }
        
        /// <summary>
        /// The TransactionsList.
        /// </summary>
        public InfiniteScrollCollection<Transaction> TransactionsList { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        ///     The constructor.
        /// </summary>
        /// <param name="dataService"></param>
        public AccountService(IDataService dataService)
        {
            // Stores the data service used by the pass-through methods; the endpoint-based methods
            // use the inherited Read and Delete helpers instead.
            _dataService = dataService;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     This method is for the user to log into the app.
        /// </summary>
        /// <param name="loginCommand"></param>
        /// <returns><see cref="SessionDTO" /></returns>
        public async Task<SessionDTO> Login(LoginCommand loginCommand)
        {
            // The data service's session is returned without being assigned to CurrentUser, so a
            // caller that uses the session-based methods below has to store it there itself.
            var result = await _dataService.LoginAsync(loginCommand);

            return result;
        }

        /// <summary>
        ///     Handles the user logout.
        /// </summary>
        public async Task Logout()
        {
            // The server-side logout is awaited first; if it throws, the exception reaches the
            // caller and none of the cached state below is cleared.
            await _dataService.Logout();
            // Once this is null, the methods that build their command from
            // CurrentUser.SelectedEmployer without a null check fail, while FetchEmployerSettings
            // and FetchCommuterBenefitsLink return their defaults instead.
            CurrentUser = null;
            // These caches are cleared together with the user; EmployerSettings,
            // CommuterBenefitsLink, HasBankingInformation and PulledFSAItems keep their values.
            AccountOverviewList = null;
            ClaimDetails = null;
            TransactionsList = null;
        }

        /// <summary>
        ///     This method is for forgot password.
        /// </summary>
        /// <param name="forgotPasswordCommand"></param>
        /// <returns><see cref="ForgotPasswordDTO" /></returns>
        public async Task<ForgotPasswordDTO> ForgotPasswordAsync(ForgotPasswordCommand forgotPasswordCommand)
        {
            // Pure pass-through: the data service's result, including null, is returned as is, and
            // any exception reaches the caller.
            var result = await _dataService.ForgotPasswordVerify(forgotPasswordCommand);
            return result;
        }

        /// <summary>
        ///     This method is for Touch ID Refresh.
        /// </summary>
        /// <param name="touchId"></param>
        /// <returns>The refresh result</returns>
        public async Task<string> TouchIdAsync(TouchID touchId)
        {
            // The refresh is delegated without a try block, unlike the touch ID delete methods
            // below, so failures propagate.
            var result = await _dataService.TouchIdRefresh(touchId);
            return result;
        }

        /// <summary>
        /// This method is to display Accounts Details.
        /// </summary>
        /// <param name="accountDetailsCommand"></param>
        /// <returns><see cref="AccountDetailListDTO"/></returns>
        public async Task<AccountDetailListDTO> AccountsDetailsListAsync(AccountsDetailsCommand accountDetailsCommand)
        {
            // The data service is called directly; AccountOverviewList and the other cached
            // properties are left untouched.
            var result = await _dataService.AccountsDetails(accountDetailsCommand);
            return result;
        }

        /// <summary>
        ///     This method is to view Personal Bank Account details.
        /// </summary>
        /// <param name="baseCommand"></param>
        /// <returns><see cref="PBADTO"/></returns>
        public async Task<PBADTO> ViewPBA(BaseCommand baseCommand)
        {
            // The caller supplies the employee and session IDs inside baseCommand; nothing is read
            // from CurrentUser here.
            var result = await _dataService.ViewPBA(baseCommand);
            return result;
        }

        /// <summary>
        /// This method activates the personal banking account.
        /// </summary>
        /// <param name="PbaCommand"></param>
        /// <returns></returns>
        public async Task<PBADTO> ActivatePBA(PbaCommand PbaCommand)
        {
            // The data service's PBADTO is returned as received; HasBankingInformation is not
            // updated by this call.
            var result = await _dataService.ActivatePBA(PbaCommand);
            return result;
        }

        /// <summary>
        /// This method removes the personal banking account
        /// </summary>
        /// <param name="pbaCommand"></param>
        /// <returns></returns>
        public async Task<PBADTO> DeactivatePBA(PbaCommand pbaCommand)
        {
            // Same delegation shape as ActivatePBA, with the same command type going to the
            // deactivate call.
            var result = await _dataService.DeactivatePBA(pbaCommand);
            return result;
        }


        /// <summary>
        /// This method is used for PasswordChange
        /// </summary>
        /// <param name="changePasswordCommand"></param>
        /// <returns></returns>
        public async Task<PasswordChangeDTO> PasswordChange(ChangePasswordCommand changePasswordCommand)
        {
            // The command is forwarded unchanged; no validation or encoding of its fields happens
            // in this class.
            var result = await _dataService.PasswordChange(changePasswordCommand);

            return result;
        }

        /// <summary>
        /// This method is used for PasswordChangePrefil
        /// </summary>
        /// <param name="baseCommand"></param>
        /// <returns></returns>
        public async Task<PasswordPrefilDTO> PasswordChangePrefil(BaseCommand baseCommand)
        {
            // Returns whatever prefill data the data service produces for the IDs inside
            // baseCommand.
            var result = await _dataService.PasswordChangePrefil(baseCommand);

            return result;
        }

        /// <summary>
        /// This method is used for MFA
        /// </summary>
        /// <param name="deliveryMethod"></param>
        /// <returns></returns>
        public async Task<BaseDto> MFAAsync(string deliveryMethod)
        {
            // Only the delivery method string is passed on; no session or employee ID is added
            // here.
            var result = await _dataService.MfaCode(deliveryMethod);
            return result;
        }

        /// <summary>
        /// This method is used for MFA Validation
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public async Task<BaseDto> MfaValidationAsync(string code)
        {
            // The code is forwarded unchanged, and the outcome is whatever status the returned
            // BaseDto carries.
            var result = await _dataService.MfaValidation(code);
            return result;
        }

        /// <summary>
        ///     This method is for forgot password.
        /// </summary>
        /// <param name="getForgotPasswordCommand"></param>
        /// <returns>
        ///  <see cref="ForgotPasswordDTO"/>
        /// </returns>
        public async Task<ForgotPasswordDTO> ForgotPassword(GetForgotPasswordCommand getForgotPasswordCommand)
        {
            // This takes a GetForgotPasswordCommand and calls the data service's ForgotPassword,
            // while ForgotPasswordAsync above takes a ForgotPasswordCommand and calls
            // ForgotPasswordVerify.
            var result = await _dataService.ForgotPassword(getForgotPasswordCommand);

            return result;
        }

        /// <summary>
        /// This method is used to delete the given touch ID token
        /// </summary>
        public async Task DeleteTouchIdToken(String touchIdToken)
        {
            // A null or empty token returns before CurrentUser is read, so no request is sent and
            // nothing is logged.
            if (String.IsNullOrEmpty(touchIdToken))
            {
                return;
            }

            // Built outside the try block, so a null CurrentUser or SelectedEmployer throws to the
            // caller instead of being logged.
            var deleteTouchIdTokenCommand = new DeleteTouchIdTokenCommand
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID,
                TouchIdToken = touchIdToken
            };
            try
            {
                // Sends the command through the inherited Delete helper to the relative path
                // "user/touchid/delete"; the reply's DeleteSuccessful flag is not inspected.
                var response = await this.Delete<DeleteTouchIdTokenResponse>(deleteTouchIdTokenCommand, "user/touchid/delete");
                // The reply is only written to the console; the method returns nothing either way.
                Console.WriteLine(response);
            }
            catch (Exception exception)
            {
                // Only the exception message is logged and the exception is swallowed, so a caller
                // cannot tell a failed delete from a successful one.
                LogFactory.Get(this).Error("Error deleting touch ID token: " + exception.Message);
            }
        }

        /// <summary>
        /// This method is used to delete all of the user's touch ID tokens
        /// </summary>
        public async Task DeleteAllTouchIdTokens()
        {
            // Same endpoint as DeleteTouchIdToken; the empty TouchIdToken together with
            // DeleteAllTokens = true is what sets this request apart from the single-token one.
            // Built outside the try, so a missing CurrentUser throws to the caller.
            var deleteAllTouchIdTokensCommand = new DeleteAllTouchIdTokensCommand
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID,
                TouchIdToken = "",
                DeleteAllTokens = true
            };
            // Only the network call and the console output are guarded; command construction above
            // is not.
            try
            {
                var response = await this.Delete<DeleteTouchIdTokenResponse>(deleteAllTouchIdTokensCommand, "user/touchid/delete");
                Console.WriteLine(response);
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the returned task completes normally in either case.
                LogFactory.Get(this).Error("Error deleting all touch ID tokens: " + exception.Message);
            }
        }

        /// <summary>
        /// This method is used to validate the card
        /// </summary>
        public async Task<bool> CardValidationAsync(CardValidation cardValidation)
        {
            // Starts false so that a null reply or any exception produces false, the same value as
            // a card reported invalid.
            bool response = false;
            // The IDs come from the cardValidation argument rather than from CurrentUser, so this
            // method does not depend on a stored session; a null argument throws here, outside the
            // try.
            var cardValidationCommand = new CardValidationCommand
            {
                employeeId = cardValidation.EmployeeId,
                sessionId = cardValidation.SessionId,
                CardNumber = cardValidation.CardNumber
            };

            try
            {
                // Goes through the data service, not through the inherited Read used by the
                // neighbouring methods.
                var cardValidationResponse = await _dataService.CardValidation(cardValidationCommand);
                if (cardValidationResponse != null)
                {
                    // Only IsCardValid is kept; any error text in the reply is dropped.
                    response = cardValidationResponse.IsCardValid;
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the caller still receives false.
                LogFactory.Get(this).Error("Error validating card: " + exception.Message);
            }

            return response;
        }

        /// <summary>
        /// This method is used to fetch the employer settings
        /// </summary>
        public async Task<EmployerSettingsDTO> FetchEmployerSettings()
        {
            // Every return path hands back this same object, so callers never get null; when the
            // session is missing or the request fails, its properties keep their default values.
            var employerSettings = new EmployerSettingsDTO();
            
            // The null-conditional guard makes a cleared CurrentUser return the empty settings
            // instead of throwing, unlike most methods further down.
            if ((CurrentUser?.SelectedEmployer?.EmployeeID == null ||
                 CurrentUser?.SessionID == null))
            {
                return employerSettings;
            }
            
            // Both IDs are known to be non-null at this point because of the guard above.
            var fetchEmployerSettingsCommand = new FetchEmployerSettingsCommand()
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID
            };
            
            try
            {
                // Reads the settings from the relative path "employer/settings" through the
                // inherited Read helper.
                var response = await this.Read<FetchEmployerSettingsResponse>(fetchEmployerSettingsCommand, "employer/settings");
                // A null reply leaves the default DTO untouched; it is still returned rather than
                // null.
                if (response != null)
                {
                    // Flags are copied one by one, so a flag added to
                    // FetchEmployerSettingsResponse reaches the DTO only if it is also copied
                    // here.
                    employerSettings.DisableProfileUpdates = response.DisableProfileUpdates;
                    employerSettings.DisableDependentUpdates = response.DisableDependentUpdates;
                    employerSettings.DisablePayProvider = response.DisablePayProvider;
                    employerSettings.DisableDisplayChat = response.DisableDisplayChat;
                    employerSettings.DisablePaymentCardLink = response.DisablePaymentCardLink;
                    employerSettings.ShowCommunicationPreferences = response.ShowCommunicationPreferences;
                    employerSettings.DisableDcapEcertify = response.DisableDcapEcertify;
                    employerSettings.DisableEmailOptionInMfa = response.DisableEmailOptionInMfa;
                    // The reply's failure text and success/fail code are carried over as
                    // ErrorMessage and ErrorStatus, so callers can inspect a server-reported
                    // problem even though no exception occurred.
                    employerSettings.ErrorMessage = response.WebFailException;
                    employerSettings.ErrorStatus = response.WebSuccessFail;
                    // The comparison is exact and case-sensitive: only that one string maps to its
                    // matching enum member, and any other value, including null or a different
                    // casing, maps to the other member.
                    employerSettings.EmployerExperience = response.EmployerExperience == "META_PLATFORMS" ? EmployerExperience.META_PLATFORMS : EmployerExperience.FIRSTBENEFIT_HSA;
                    // The list reference is passed through as received, so it may be null when the
                    // reply carries none.
                    employerSettings.MarketingCampaigns = response.MarketingCampaigns;
                    employerSettings.DisableDocumentUpload = response.DisableDocumentUpload;
                    employerSettings.DisableReimburseMyself = response.DisableReimburseMyself;
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the default DTO created at the top is returned.
                LogFactory.Get(this).Error("Error fetching employer settings: " + exception.Message);
            }
            
            return employerSettings;
        }
        
        /// <summary>
        /// This method is used to register a new user (step 1)
        /// </summary>
        /// <param name="userRegistrationCommand"></param>
        /// <returns>The registration result</returns>
        public async Task<RegistrationDto> RegisterUser(UserRegistrationCommand userRegistrationCommand)
        {
            // One DTO carries the result on every path: the validation error, the server's reply,
            // or an empty object after a failure.
            var registrationDto = new RegistrationDto();

            // Only null is rejected; empty strings pass this check and are encoded and sent to the
            // server.
            if (userRegistrationCommand == null ||
                userRegistrationCommand.DateOfBirth == null ||
                userRegistrationCommand.LastFourOfSsn == null)
            {
                // "E" marks an error status here and in CreateUser; the message comes from the
                // Strings resource.
                registrationDto.Status = "E";
                registrationDto.ErrorMessage = Strings.UserRegistrationRequestError;
                // Returns before any encoding, so on this path the caller's command is left
                // unmodified.
                return registrationDto;
            }
            
            // Both fields are HTML-encoded before sending. Characters such as '<' or '&' in the
            // input reach the server as entities like "&lt;".
            userRegistrationCommand.DateOfBirth = WebUtility.HtmlEncode(userRegistrationCommand.DateOfBirth);
            // The encoded values are written back into the caller's command object, so sending
            // that same object again would encode twice, e.g. "&" becomes "&amp;" and then
            // "&amp;amp;".
            userRegistrationCommand.LastFourOfSsn = WebUtility.HtmlEncode(userRegistrationCommand.LastFourOfSsn);

            try
            {
                // Posts to "user/register" through Read; the DTO is filled only from the nested
                // UserAuthenticationResponse.
                var userRegistrationResponse = await this.Read<UserRegistrationResponse>(userRegistrationCommand, "user/register");
                // Null-conditional access makes a null outer reply and a null inner reply behave
                // the same: registrationDto stays empty with no Status set.
                var authResponse = userRegistrationResponse?.UserAuthenticationResponse;
                if (authResponse != null)
                {
                    // Status and message are the server's own values, so Status may be "E" or any
                    // other code the server sends.
                    registrationDto.Status = authResponse.NewUserRegStatus;
                    registrationDto.ErrorMessage = authResponse.NewUserRegErrorMessage;
                    registrationDto.Email = authResponse.Email;
                    registrationDto.EmployeeId = authResponse.DrarorexEmployeeId;
                    registrationDto.Hints = authResponse.PasswordHints;
                    registrationDto.MaxPasswordLength = authResponse.MaxPasswordLength;
                    registrationDto.PasswordPolicyId = authResponse.PasswordPolicyId;
                    // The rules list is flattened into one comma-separated string without spaces,
                    // e.g. a list of "8" and "A" becomes "8,A"; a null list stays null and an
                    // empty list becomes an empty string.
                    registrationDto.PasswordRules = authResponse.PasswordRules != null ? String.Join(",", authResponse.PasswordRules) : null;
                    // The session ID from this step is only returned in the DTO; it is not stored
                    // in CurrentUser.
                    registrationDto.SessionId = authResponse.SessionId;
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the caller then gets a DTO whose Status is null rather
                // than "E", which is how a failed request shows up here.
                LogFactory.Get(this).Error("Error registering user: " + exception.Message);
            }
            
            return registrationDto;
        }

        /// <summary>
        /// This method is used to create a user
        /// </summary>
        /// <param name="userCreationCommand"></param>
        /// <returns>The creation result</returns>
        public async Task<BaseDto> CreateUser(UserCreationCommand userCreationCommand)
        {
            // As in RegisterUser, a single BaseDto carries the result on every path.
            var userCredentialsDto = new BaseDto();
            
            // MobileNumber is not part of this check, so it may be null and still go through the
            // encoding step and be sent.
            if (userCreationCommand == null ||
                userCreationCommand.Username == null ||
                userCreationCommand.Password == null ||
                userCreationCommand.Email == null)
            {
                // Same error convention as RegisterUser: status "E" with a message from the
                // Strings resource, returned before the command is modified.
                userCredentialsDto.Status = "E";
                userCredentialsDto.ErrorMessage = Strings.UserCreationRequestError;
                return userCredentialsDto;
            }
            
            // Each field is HTML-encoded and written back into the caller's command before
            // sending, so a password such as "a<b" is sent as "a&lt;b".
            userCreationCommand.Username = WebUtility.HtmlEncode(userCreationCommand.Username);
            userCreationCommand.Password = WebUtility.HtmlEncode(userCreationCommand.Password);
            userCreationCommand.Email = WebUtility.HtmlEncode(userCreationCommand.Email);
            userCreationCommand.MobileNumber = WebUtility.HtmlEncode(userCreationCommand.MobileNumber);
            
            try
            {
                // Posts to "user/create" and maps only the nested UserCredentialsResponse.
                var userCreationResponse = await this.Read<UserCreationResponse>(userCreationCommand, "user/create");
                var credentialsResponse = userCreationResponse?.UserCredentialsResponse;
                if (credentialsResponse != null)
                {
                    // The server status is always copied, but the message only when the status is
                    // exactly "E"; for any other status ErrorMessage stays null.
                    userCredentialsDto.Status = credentialsResponse.NewUserRegStatus;
                    if (userCredentialsDto.Status != null && userCredentialsDto.Status.Equals("E"))
                    {
                        userCredentialsDto.ErrorMessage = credentialsResponse.NewUserRegErrorMessage;   
                    }
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; Status stays null in this case.
                LogFactory.Get(this).Error("Error creating user: " + exception.Message);
            }
            
            return userCredentialsDto;
        }
        
        /// <summary>
        /// This method is used to fetch the Commuter Benefits link
        /// </summary>
        public async Task<string> FetchCommuterBenefitsLink()
        {
            // null is the result for a missing session, a null reply, a missing link and a failed
            // request alike, so callers cannot tell these apart.
            string commuterBenefitsLink = null;

            // Same null-conditional guard as FetchEmployerSettings, so this returns null instead
            // of throwing when no user is set.
            if ((CurrentUser?.SelectedEmployer?.EmployeeID == null ||
                 CurrentUser?.SessionID == null))
            {
                return commuterBenefitsLink;
            }
            
            // Only the two IDs are sent; no other parameters go with this request.
            var baseCommand = new BaseCommand
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID
            };
            
            try
            {
                // Reads the reply from the commuter benefits endpoint and keeps only its ssoLink
                // value.
                var response = await this.Read<FetchCommuterBenefitsLinkResponse>(baseCommand, "ssolinks/wiredcommute");
                // The CommuterBenefitsLink property is not assigned here; storing the returned
                // value is left to the caller.
                commuterBenefitsLink = response?.ssoLink;
            }
            catch (Exception exception)
            {
                // Logged and swallowed; null is returned.
                LogFactory.Get(this).Error("Error fetching Commuter Benefits link: " + exception.Message);
            }
            
            return commuterBenefitsLink;
        }
        
        /// <summary>
        /// This method is used to fetch the accounts that should appear on the home screen.
        /// </summary>
        public async Task<List<AccountOverviewDTO>> FetchAccounts(bool getAllAccounts)
        {
            // Built outside the try from CurrentUser without a null check, so calling this after
            // Logout throws to the caller.
            var fetchAccountsCommand = new FetchAccountsCommand
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID,
                GetAllAccounts = getAllAccounts
            };

            // Stays null when the request fails or the reply has no accounts list.
            List<AccountOverviewDTO> accounts = null;

            try
            {
                // getAllAccounts is forwarded as the GetAllAccounts flag to "overview/list".
                var response = await this.Read<FetchAccountsResponse>(fetchAccountsCommand, "overview/list");
                // The list is not stored in AccountOverviewList; it reaches the caller only as the
                // return value.
                accounts = response?.accounts;
            }
            catch (Exception exception)
            {
                LogFactory.Get(this).Error("Error fetching accounts: " + exception.Message);
            }

            // The filter runs only on a non-null list, so a failed request skips it and the method
            // returns null.
            if (accounts != null)
            {
                // Accounts whose AccountType equals that one string are dropped with a
                // case-sensitive comparison, and ToList builds a new list; e.g. three accounts
                // with one match return a new list of two.
                accounts = accounts
                    .Where(account => account.AccountType != "HSA Advance")
                    .ToList();
            }

            return accounts;
        }

        /// <summary>
        /// This method is used to fetch the direct deposit information
        /// </summary>
        public async Task<DirectDepositInformationDTO> FetchDirectDepositInformation()
        {
            // Built from CurrentUser outside the try, so a missing user throws to the caller.
            var baseCommand = new BaseCommand
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID
            };
            
            // Stays null if the request throws before the assignment below or the reply carries no
            // direct deposit information.
            DirectDepositInformationDTO directDepositInformation = null;
            
            try
            {
                // Reads from the relative path "directdeposit" through the inherited Read helper.
                var response = await this.Read<FetchDirectDepositInformationResponse>(baseCommand, "directdeposit");
                // This is the reply's own object; the edits below change it in place before it is
                // returned.
                directDepositInformation = response?.directDepositInformation;
                
                // "Defaulted to Check" is displayed as "Check" on the UI
                if (directDepositInformation != null &&
                    directDepositInformation.ReimbursementMethod?.ToLower() == "defaulted to check")
                {
                    // The comparison lowercases first, so any casing of that phrase becomes
                    // "Check"; other values, including null, are left as they are.
                    directDepositInformation.ReimbursementMethod = "Check";
                }
                
                // Only the bank block is decoded; ReimbursementMethod and other top-level fields
                // are used as received.
                if (directDepositInformation != null &&
                    directDepositInformation.BankAccountInformation != null)
                {
                    var bankName = directDepositInformation.BankAccountInformation.BankName;
                    // Each bank field arrives as Base64 text and is decoded as UTF-8, e.g. "YWJj"
                    // becomes "abc"; a null field or text that is not valid Base64 makes
                    // Convert.FromBase64String throw, which the catch below handles.
                    bankName = Encoding.UTF8.GetString(Convert.FromBase64String(bankName));
                
                    var accountType = directDepositInformation.BankAccountInformation.AccountType;
                    accountType = Encoding.UTF8.GetString(Convert.FromBase64String(accountType));
                
                    var accountNumber = directDepositInformation.BankAccountInformation.AccountNumber;
                    accountNumber = Encoding.UTF8.GetString(Convert.FromBase64String(accountNumber));
                
                    var routingNumber = directDepositInformation.BankAccountInformation.RoutingNumber;
                    routingNumber = Encoding.UTF8.GetString(Convert.FromBase64String(routingNumber));
                
                    // The status field goes through the same Base64 and UTF-8 decoding as the four
                    // account fields.
                    var bankAccountInformationStatus =
                        directDepositInformation.BankAccountInformation.BankAccountInformationStatus;
                    bankAccountInformationStatus =
                        Encoding.UTF8.GetString(Convert.FromBase64String(bankAccountInformationStatus));
                
                    // All five fields are decoded into locals before any is written back, so a
                    // decoding failure on any one of them leaves every bank field in its received,
                    // encoded form.
                    directDepositInformation.BankAccountInformation.BankName = bankName;
                    directDepositInformation.BankAccountInformation.AccountType = accountType;
                    directDepositInformation.BankAccountInformation.AccountNumber = accountNumber;
                    directDepositInformation.BankAccountInformation.RoutingNumber = routingNumber;
                    directDepositInformation.BankAccountInformation.BankAccountInformationStatus = bankAccountInformationStatus;
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; whatever directDepositInformation refers to at that point
                // is still returned, which may be the received object with its bank fields still
                // encoded.
                LogFactory.Get(this).Error("Error fetching direct deposit information: " + exception.Message);
            }

            return directDepositInformation;
        }

        /// <summary>
        /// This method is used to save the direct deposit information
        /// </summary>
        /// <param name="directDepositInformation"></param>
        public async Task<bool> SaveDirectDepositInformation(DirectDepositInformationDTO directDepositInformation)
        {
            // Mirrors the decoding in FetchDirectDepositInformation: each bank field is turned
            // into UTF-8 bytes and then into Base64 text, e.g. "abc" becomes "YWJj".
            if (directDepositInformation != null &&
                directDepositInformation.BankAccountInformation != null)
            {
                var bankName = directDepositInformation.BankAccountInformation.BankName;
                // Unlike the fetch side, null fields are checked and kept as null instead of being
                // encoded.
                bankName = bankName == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(bankName));
                
                var accountType = directDepositInformation.BankAccountInformation.AccountType;
                accountType = accountType == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(accountType));
                
                var accountNumber = directDepositInformation.BankAccountInformation.AccountNumber;
                accountNumber = accountNumber == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(accountNumber));
                
                var routingNumber = directDepositInformation.BankAccountInformation.RoutingNumber;
                routingNumber = routingNumber == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(routingNumber));
                
                var bankAccountInformationStatus = directDepositInformation.BankAccountInformation.BankAccountInformationStatus;
                bankAccountInformationStatus = bankAccountInformationStatus == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(bankAccountInformationStatus));
                
                // The encoded values are written into the caller's DTO, so after this call the
                // caller holds encoded bank fields, and passing the same object again would encode
                // them a second time.
                directDepositInformation.BankAccountInformation.BankName = bankName;
                directDepositInformation.BankAccountInformation.AccountType = accountType;
                directDepositInformation.BankAccountInformation.AccountNumber = accountNumber;
                directDepositInformation.BankAccountInformation.RoutingNumber = routingNumber;
                directDepositInformation.BankAccountInformation.BankAccountInformationStatus = bankAccountInformationStatus;
            }

            // A null directDepositInformation skips the encoding above and is sent as a null
            // payload; CurrentUser is read here outside the try, so a missing user throws to the
            // caller.
            var saveDirectDepositInformationCommand = new SaveDirectDepositInformationCommand
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID,
                DirectDepositInformation = directDepositInformation
            };

            // Stays false unless the server explicitly reports success.
            bool savedDirectDepositInformation = false;

            try
            {
                // Sent through the inherited Read helper to "directdeposit/save"; only
                // SavedSuccessfully is taken from the reply.
                var response =
                    await this.Read<SaveDirectDepositInformationResponse>(saveDirectDepositInformationCommand,
                        "directdeposit/save");
                if (response != null)
                {
                    savedDirectDepositInformation = response.SavedSuccessfully;
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the caller receives false.
                LogFactory.Get(this).Error("Error saving direct deposit information: " + exception.Message);
            }
            
            return savedDirectDepositInformation;
        }

        /// <summary>
        /// This method is used to delete the direct deposit information
        /// </summary>
        public async Task<bool> DeleteDirectDepositInformation()
        {
            // Built from CurrentUser outside the try, so a missing user throws to the caller.
            var baseCommand = new BaseCommand
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID
            };
            
            // Stays false for a null reply, a reply without the flag set, or a failed request.
            bool deletedDirectDepositInformation = false;
            
            try
            {
                // Deletion goes through Read against "directdeposit/delete", not through the
                // Delete helper used for touch ID tokens; only DeleteSuccessful is read.
                var response = await this.Read<DeleteDirectDepositInformationResponse>(baseCommand, "directdeposit/delete");
                if (response != null)
                {
                    deletedDirectDepositInformation = response.DeleteSuccessful;
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the caller receives false.
                LogFactory.Get(this).Error("Error deleting direct deposit information: " + exception.Message);
            }
            
            return deletedDirectDepositInformation;
        }

        /// <summary>
        /// This method is used to check FSA item eligibility
        /// </summary>
        /// <param name="itemCode"></param>
        public async Task<FSAItem> CheckFSAItemEligibilityForExactMatch(String itemCode)
        {
            // CurrentUser is read outside the try, so a missing user throws to the caller.
            var checkFsaItemEligibilityCommand = new CheckFSAItemEligibilityCommand()
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID,
                ItemCode = itemCode
            };

            // A new FSAItem is returned on every path, so callers never get null; with no match or
            // a failed request its fields keep whatever defaults FSAItem has.
            var fsaItem = new FSAItem();
            
            try
            {
                // Posts the code to "fsaeligibility", the single-item endpoint, unlike the list
                // endpoints "fsaeligibility/items/code" and "fsaeligibility/items/name" below.
                var response = await this.Read<CheckFSAItemEligibilityResponse>(checkFsaItemEligibilityCommand, "fsaeligibility");
                // Fields are copied only when SuccessStatus is true; a reply with SuccessStatus
                // false is treated the same as no reply.
                if (response != null &&
                    response.SuccessStatus)
                {
                    // The response class initializes these strings to "", which is what they hold
                    // unless the reply sets them.
                    fsaItem.upcCode = response.UPC;
                    fsaItem.gtinCode = response.GTIN;
                    fsaItem.product = response.Product;
                    fsaItem.category = response.Category;
                    fsaItem.subCategory = response.SubCategory;
                    fsaItem.manufacturer = response.Manufacturer;
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the empty FSAItem is returned.
                LogFactory.Get(this).Error("Error checking FSA eligibility: " + exception.Message);
            }

            return fsaItem;
        }
        
        /// <summary>
        /// This method is used to fetch transaction history list
        /// </summary>
        /// <param name="fetchTransactionsHistoryCommand"></param>
        /// <returns></returns>
        public async Task<TransactionsHistory> FetchTransactionsHistory(FetchTransactionsHistoryCommand fetchTransactionsHistoryCommand)
        {
            // An empty TransactionsHistory is what the caller gets if anything inside the try
            // throws.
            var transactionsHistory = new TransactionsHistory();

            try
            {
                // The caller's command is sent unchanged to "detailhistory", so any paging
                // parameters come from it.
                var response = await this.Read<FetchTransactionsHistoryResponse>(fetchTransactionsHistoryCommand, "detailhistory");
                
                // Post-processing is skipped for a null reply or list, but the construction below
                // reads response directly, so a null reply ends in the catch block and the empty
                // result is returned.
                if(response != null && response.accountDetailHistory != null)
                {
                    // Each Transaction from the reply is edited in place, and that same list
                    // becomes the result, so the caller sees the derived fields.
                    foreach (var transaction in response.accountDetailHistory)
                    {
                        // claimIdDecoded is computed with DecodeClaims.DecodeClaimId from the raw
                        // claimId before the null check below replaces it; a null claimId gives
                        // "".
                        transaction.claimIdDecoded = transaction.claimId != null ? DecodeClaims.DecodeClaimId(transaction.claimId) : "";
                        
                        // Only the exact "MM/dd/yyyy" layout under the invariant culture parses:
                        // two-digit month and day, four-digit year, slash separators; a
                        // single-digit month or any other layout fails.
                        if (DateTime.TryParseExact(transaction.transactionDate, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var claimDate))
                        {
                            transaction.transactionDateFormatted = claimDate;
                        }
                        else
                        {
                            // An unparseable or null date falls back to today's date at midnight,
                            // so such a transaction carries today's date rather than none.
                            transaction.transactionDateFormatted = DateTime.Today.Date;
                        }
                        // Runs after the decode above, so it only turns a null raw claimId into ""
                        // for later consumers; claimIdDecoded was already set to "".
                        if (transaction.claimId == null)
                        {
                            transaction.claimId = "";
                        }
                    }
                }
                
                // Paging values are copied as received; the response class initializes them to one
                // page, page 1 and a page size of 25, which is what they hold unless the reply
                // sets them.
                transactionsHistory = new TransactionsHistory()
                {
                    transactions = response.accountDetailHistory,
                    totalPages = response.totalPages,
                    totalCount = response.totalCount,
                    page = response.page,
                    pageSize = response.pageSize
                };
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the empty TransactionsHistory created at the top is
                // returned.
                LogFactory.Get(this).Error("Error fetching transactions list: " + exception.Message);
            }
            
            return transactionsHistory;
        }
        
        /// <summary>
        /// This method is used to fetch paginated transaction list for infinite scrolling
        /// </summary>
        /// <param name="fetchTransactionListCommand"></param>
        /// <returns></returns>
        public async Task<PaginatedTransactionListDTO> FetchPaginatedTransactionList(FetchPaginatedTransactionListCommand fetchTransactionListCommand)
        {
            // An empty DTO is the fallback when anything inside the try throws.
            var transactionList = new PaginatedTransactionListDTO();

            try
            {
                // Same endpoint as FetchTransactionsHistory, but the reply is read into
                // FetchTransactionListResponse and each item is converted with ToTransaction
                // instead of being edited in place.
                var response = await this.Read<FetchTransactionListResponse>(fetchTransactionListCommand, "detailhistory");
                
                // A new list is filled here, so on the success path AccountDetailHistory is never
                // null, only empty when the reply has no items.
                var transactions = new List<Transaction>();
                if (response != null && response.accountDetailHistory != null)
                {
                    foreach (var transaction in response.accountDetailHistory)
                    {
                        // ToTransaction decodes the claim ID and parses the date for each item.
                        transactions.Add(transaction.ToTransaction());
                    }
                }
                
                // Besides the paging values, the server's status fields and IsSuccessful are
                // carried over, so the caller can tell a server-reported error from an empty page.
                transactionList = new PaginatedTransactionListDTO()
                {
                    AccountDetailHistory = transactions,
                    TotalPages = response.totalPages,
                    TotalCount = response.totalCount,
                    Page = response.page,
                    PageSize = response.pageSize,
                    WebSuccessFail = response.WebSuccessFail,
                    ResultStatus = response.ResultStatus,
                    ResultErrorMessage = response.ResultErrorMessage,
                    IsSuccessful = response.IsSuccessful
                };
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the empty DTO created at the top is returned.
                LogFactory.Get(this).Error("Error fetching transaction list: " + exception.Message);
            }
            
            return transactionList;
        }

        /// <summary>
        /// This method is used to check FSA item eligibility by item CODE
        /// </summary>
        /// <param name="itemCode"></param>
        public async Task<List<FSAItem>> CheckFSAItemEligibilityByItemCode(String itemCode)
        {
            // Same command type as the exact-match lookup, with ItemCode set and ProductName left
            // unset; CurrentUser is read outside the try.
            var checkFsaItemEligibilityCommand = new CheckFSAItemEligibilityCommand
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID,
                ItemCode = itemCode
            };

            // null, not an empty list, when the request fails or the reply has no items list; an
            // empty list means the reply had a list but no entry qualified.
            List<FSAItem> fsaItems = null;
            
            try
            {
                // Reads a list of candidate matches from "fsaeligibility/items/code".
                var response = await this.Read<CheckFSAItemEligibilityListResponse>(checkFsaItemEligibilityCommand, "fsaeligibility/items/code");
                if (response != null &&
                    response.items != null)
                {
                    fsaItems = new List<FSAItem>();
                    
                    // Entries that are null or have SuccessStatus false are skipped, so the result
                    // can be shorter than the reply; e.g. three items with one failing give two
                    // FSAItems.
                    foreach (var item in response.items)
                    {
                        if (item != null && 
                            item.SuccessStatus)
                        {
                            // Each qualifying entry is mapped field by field in the same way as in
                            // CheckFSAItemEligibilityForExactMatch.
                            var fsaItem = new FSAItem
                            {
                                upcCode = item.UPC,
                                gtinCode = item.GTIN,
                                product = item.Product,
                                category = item.Category,
                                subCategory = item.SubCategory,
                                manufacturer = item.Manufacturer
                            };

                            fsaItems.Add(fsaItem);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; after a failed request the method returns null.
                LogFactory.Get(this).Error("Error checking FSA eligibility: " + exception.Message);
            }

            return fsaItems;
        }

        /// <summary>
        /// This method is used to check FSA item eligibility by product NAME
        /// </summary>
        /// <param name="productName"></param>
        public async Task<List<FSAItem>> CheckFSAItemEligibilityByProductName(String productName)
        {
            // Only ProductName is set here; ItemCode stays unset, and CurrentUser is read outside
            // the try.
            var checkFsaItemEligibilityCommand = new CheckFSAItemEligibilityCommand()
            {
                employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = CurrentUser.SessionID,
                ProductName = productName
            };
            
            // Same null-versus-empty rule as CheckFSAItemEligibilityByItemCode.
            List<FSAItem> fsaItems = null;
            
            try
            {
                // Reads matches for the product name from "fsaeligibility/items/name".
                var response = await this.Read<CheckFSAItemEligibilityListResponse>(checkFsaItemEligibilityCommand, "fsaeligibility/items/name");
                if (response != null &&
                    response.items != null)
                {
                    fsaItems = new List<FSAItem>();
                    
                    foreach (var item in response.items)
                    {
                        // Filtering and mapping are written out separately from the item-code
                        // lookup, so a change to one mapping is not picked up by the other.
                        if (item != null && 
                            item.SuccessStatus)
                        {
                            var fsaItem = new FSAItem
                            {
                                upcCode = item.UPC,
                                gtinCode = item.GTIN,
                                product = item.Product,
                                category = item.Category,
                                subCategory = item.SubCategory,
                                manufacturer = item.Manufacturer
                            };

                            fsaItems.Add(fsaItem);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; after a failed request the method returns null.
                LogFactory.Get(this).Error("Error checking FSA eligibility: " + exception.Message);
            }

            return fsaItems;
        }		

       /// <summary>
        ///     The Mobile Logout Service
        /// </summary>
        public async Task MobileLogout()
        {
            // Everything, including building the command from CurrentUser, sits inside the try, so
            // a missing user is reported to Crashes instead of throwing to the caller.
            try
            {
                var mobileLogoutCommand = new BaseCommand
                {
                    employeeId = CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = CurrentUser.SessionID
                };

                // Sends the current session and employee IDs to "user/logout" through Read.
                var result = await this.Read<MobileLogoutResponse>(mobileLogoutCommand, "user/logout");
                
                // Local state is cleared only when webSuccessFail equals "A000"; any other code
                // leaves CurrentUser and the caches in place, and a null reply or null
                // webSuccessFail throws into the catch block.
                if (result.webSuccessFail.Equals("A000"))
                {
                    // Clears the same four properties as Logout, without calling the data
                    // service's Logout.
                    CurrentUser = null;
                    AccountOverviewList = null;
                    ClaimDetails = null;
                    TransactionsList = null;
                }
            }
            catch (Exception exception)
            {
                // The original exception is wrapped with the message "MobileLogout", so the crash
                // report shows which operation failed.
                ApplicationException ex = new ApplicationException("MobileLogout", exception);
                // Placeholder texts stand in for missing IDs so the report always carries both
                // keys; with CurrentUser null, both entries show their placeholders.
                var values = new Dictionary<string, string>
                {
                    {
                        "SessionID", CurrentUser?.SessionID ?? "Current user Null"
                    },
                    {
                        "EmployeeID", CurrentUser?.SelectedEmployer?.EmployeeID ?? "SelectedEmployer user Null"
                    }
                };
                // Reports the wrapped error with the ID values to App Center Crashes; nothing is
                // rethrown, so the caller's await completes normally.
                Crashes.TrackError(ex,values);
            }
        }
        
        /// <summary>
        ///     This method tracks a login attempt
        /// </summary>
        /// <param name="loginAttemptCommand"></param>
        public async Task<ApiResponse> TrackLoginAttempt(TrackLoginAttemptCommand loginAttemptCommand)
        {
            // On success the server's ApiResponse is returned directly, without any mapping.
            try
            {
                return await this.Read<ApiResponse>(loginAttemptCommand, "user/login/save");
            }    
            catch (Exception exception)
            {
                // Unlike the other methods, this logs the whole exception object rather than only
                // its message, through a logger obtained by type instead of by instance.
                ILogger log = LogFactory.Get(typeof(AccountService));
                log.Error(exception);
                // On failure a constructed ApiResponse is returned instead of throwing, with the
                // exception message as WebFailException and "R002" as WebSuccessFail, so callers
                // read the same fields in both cases.
                return new ApiResponse
                {
                    WebFailException = exception.Message,
                    WebSuccessFail = "R002"
                };
            }
          
        }
        
        /// <summary>
        /// The Delete Response wrapper
        /// </summary>
        private class DeleteTouchIdTokenResponse : ApiResponse
        {
            /// <summary>
            /// The delete successful flag.
            /// </summary>
            public bool DeleteSuccessful { get; set; }
        }

        /// <summary>
        /// The FetchEmployerSettings Response wrapper
        /// </summary>
        private class FetchEmployerSettingsResponse : ApiResponse
        {
            /// <summary>
            /// The DisableProfileUpdates flag.
            /// </summary>
            public bool DisableProfileUpdates { get; set; }
            
            /// <summary>
            /// The DisableDependentUpdates flag.
            /// </summary>
            public bool DisableDependentUpdates { get; set; }
            
            /// <summary>
            /// The DisablePayProvider flag.
            /// </summary>
            public bool DisablePayProvider { get; set; }
            
            /// <summary>
            /// The DisablePaymentCardLink flag.
            /// </summary>
            public bool DisablePaymentCardLink { get; set; }

            /// <summary>
            /// The ShowCommunicationPreferences flag.
            /// </summary>
            public bool ShowCommunicationPreferences { get; set; }
            
            /// <summary>
            /// The DisableDcapEcertify flag.
            /// </summary>
            public bool DisableDcapEcertify { get; set; }
            
            /// <summary>
            /// The DisableEmailOptionInMfa flag.
            /// </summary>
            public bool DisableEmailOptionInMfa { get; set; }
            
            /// <summary>
            /// The DisableDisplayChat flag.
            /// </summary>
            public bool DisableDisplayChat { get; set; }
            
            /// <summary>
            /// The employer experience
            /// </summary>
            public string EmployerExperience { get; set; }
            
            /// <summary>
            /// The DisableReimburseMyself flag
            /// </summary>
            public bool DisableReimburseMyself { get; set; }
            
            /// <summary>
            /// The DisableDocumentUpload flag
            /// </summary>
            public bool DisableDocumentUpload { get; set; }
            
            /// <summary>
            /// The employer's marketing campaigns.
            /// </summary>
            public List<MarketingCampaign> MarketingCampaigns { get; set; }
        }

        /// <summary>
        ///     The UserRegistrationResponse wrapper
        /// </summary>
        private class UserRegistrationResponse : ApiResponse
        {
            /// <summary>
            ///     The user authentication response
            /// </summary>
            public UserAuthenticationDto UserAuthenticationResponse { get; set; }
        }

        /// <summary>
        ///     The UserCreationResponse wrapper
        /// </summary>
        private class UserCreationResponse : ApiResponse
        {
            /// <summary>
            ///     The user credentials response
            /// </summary>
            public UserCredentialsDTO UserCredentialsResponse { get; set; }
        }
        
        /// <summary>
        /// The FetchCommuterBenefitsLink Response wrapper
        /// </summary>
        private class FetchCommuterBenefitsLinkResponse : ApiResponse
        {
            /// <summary>
            /// The Commuter Benefits link
            /// </summary>
            public string ssoLink { get; set; }
        }
        
        /// <summary>
        ///     The FetchAccounts Response wrapper
        /// </summary>
        private class FetchAccountsResponse : ApiResponse
        {
            /// <summary>
            ///     The list of accounts
            /// </summary>
            public List<AccountOverviewDTO> accounts { get; set; }
        }
        
        /// <summary>
        ///     The FetchDirectDepositInformation Response wrapper
        /// </summary>
        private class FetchDirectDepositInformationResponse : ApiResponse
        {
            /// <summary>
            ///     The DirectDepositInformationDTO
            /// </summary>
            public DirectDepositInformationDTO directDepositInformation { get; set; }
        }

        /// <summary>
        ///     The SaveDirectDepositInformation Response wrapper
        /// </summary>
        private class SaveDirectDepositInformationResponse : ApiResponse
        {
            /// <summary>
            ///     The saved successfully flag
            /// </summary>
            public bool SavedSuccessfully { get; set; }
        }

        /// <summary>
        ///     The DeleteDirectDepositInformation Response wrapper
        /// </summary>
        private class DeleteDirectDepositInformationResponse : ApiResponse
        {
            /// <summary>
            ///     The direct deposit information deleted flag
            /// </summary>
            public bool DeleteSuccessful { get; set; }
        }
        
        /// <summary>
        /// The FetchTransactionList Response wrapper
        /// </summary>
        private class FetchTransactionListResponse : ApiResponse
        {
            /// <summary>
            /// The total count.
            /// </summary>
            public long totalCount { get; set; }
            
            /// <summary>
            /// The transactions list.
            /// </summary>
            public List<FetchTransactionResponse> accountDetailHistory { get; set; } = new List<FetchTransactionResponse>();

            /// <summary>
            /// The total pages.
            /// </summary>
            public long totalPages { get; set; } = 1;

            /// <summary>
            /// The current page.
            /// </summary>
            public long page { get; set; } = 1;

            /// <summary>
            /// The page size.
            /// </summary>
            public long pageSize { get; set; } = 25;
        }

        /// <summary>
        /// The FetchTransaction Response wrapper
        /// </summary>
        private class FetchTransactionResponse : ApiResponse
        {
            /// <summary>
            /// The activity description.
            /// </summary>
            public string activityDescription { get; set; }
            
            /// <summary>
            /// The amount.
            /// </summary>
            public string amount { get; set; }

            /// <summary>
            /// The transaction date.
            /// </summary>
            public string transactionDate { get; set; }

            /// <summary>
            /// The transaction type.
            /// </summary>
            public string transactionType { get; set; }
            
            /// <summary>
            /// The settlement status.
            /// </summary>
            public string settlementStatus { get; set; }
            
            /// <summary>
            /// The claim id.
            /// </summary>
            public string claimId { get; set; }

            /// <summary>
            /// This method translates a fetch transaction response object into a transaction object.
            /// </summary>
            public Transaction ToTransaction()
            {
                // Used by FetchPaginatedTransactionList; the decoded claim ID goes straight into
                // claimId, so the Transaction never holds the raw value, and a null raw ID becomes
                // "".
                var transaction = new Transaction()
                {
                    claimId = claimId != null ? DecodeClaims.DecodeClaimId(claimId) : "",
                    activityDescription = activityDescription,
                    transactionDate = transactionDate,
                    amount = amount
                };
                   
                // Same exact "MM/dd/yyyy" invariant-culture parse as in FetchTransactionsHistory;
                // the raw transactionDate string is also kept on the Transaction.
                if (DateTime.TryParseExact(transactionDate, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var claimDate))
                {
                    transaction.transactionDateFormatted = claimDate;
                }
                else
                {
                    // A date that fails to parse, including null, falls back to today at midnight.
                    transaction.transactionDateFormatted = DateTime.Today.Date;
                }
                
                return transaction;
            }
        }

        /// <summary>
        ///     The CheckFSAItemEligibility Response wrapper
        /// </summary>
        private class CheckFSAItemEligibilityResponse : ApiResponse
        {
            /// <summary>
            ///     The success flag
            /// </summary>
            public bool SuccessStatus { get; set; }

            /// <summary>
            ///     The UPC
            /// </summary>
            public string UPC { get; set; } = "";

            /// <summary>
            ///     The GTIN
            /// </summary>
            public string GTIN { get; set; } = "";

            /// <summary>
            ///     The product
            /// </summary>
            public string Product { get; set; } = "";

            /// <summary>
            ///     The category
            /// </summary>
            public string Category { get; set; } = "";

            /// <summary>
            ///     The sub category
            /// </summary>
            public string SubCategory { get; set; } = "";
            
            /// <summary>
            ///     The manufacturer
            /// </summary>
            public string Manufacturer { get; set; } = "";
        }

        /// <summary>
        ///     The CheckFSAItemEligibilityList Response wrapper
        /// </summary>
        private class CheckFSAItemEligibilityListResponse : ApiResponse
        {
            /// <summary>
            ///     The list of items
            /// </summary>
            public List<CheckFSAItemEligibilityResponse> items { get; set; }
        }
        
        /// <summary>
        /// The FetchTransactionsHistory Response wrapper
        /// </summary>
        private class FetchTransactionsHistoryResponse : ApiResponse
        {
            /// <summary>
            /// The total count.
            /// </summary>
            public long totalCount { get; set; }
            
            /// <summary>
            /// The transactions list.
            /// </summary>
            public List<Transaction> accountDetailHistory { get; set; } = new List<Transaction>();

            /// <summary>
            /// The total pages.
            /// </summary>
            public long totalPages { get; set; } = 1;

            /// <summary>
            /// The current page.
            /// </summary>
            public long page { get; set; } = 1;

            /// <summary>
            /// The page size.
            /// </summary>
            public long pageSize { get; set; } = 25;
        }
        
        /// <summary>
        ///     The MobileLogout wrapper
        /// </summary>
        private class MobileLogoutResponse : ApiResponse
        {
            /// <summary>
            ///     The DTO wrapper
            /// </summary>
            public MobileLogoutDTO payload { get; set; }

            /// <summary>
            ///     The WebSuccessFail
            /// </summary>
            public string webSuccessFail { get; set; } = "";
        }
        #endregion
        
    }
}
