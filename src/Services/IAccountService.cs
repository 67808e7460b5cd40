/*
 * Contract for the member's account layer. It exposes settable state: the signed-in user, account
 * overviews, employer settings, FSA items, claim details and transactions. It also declares
 * asynchronous calls for sign-in and logout, passwords, MFA, biometric tokens, card validation,
 * registration, accounts, direct deposit, FSA item eligibility and transaction history.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Models;
using Xamarin.Forms.Extended;

namespace EvroRa.Services
{
    /// <summary>
    /// The signed-in member's session, accounts and account calls (AccountService).
    /// </summary>
    public interface IAccountService
    {
        SessionDTO CurrentUser { get; set; }
        List<AccountOverviewDTO> AccountOverviewList { get; set; }
        EmployerSettingsDTO EmployerSettings { get; set; }
        string CommuterBenefitsLink { get; set; }
        bool HasBankingInformation { get; set; }
        List<FSAItem> PulledFSAItems { get; set; }
        ClaimInformationDTO ClaimDetails { get; set; }
        /// <summary>
        /// An InfiniteScrollCollection from Xamarin.Forms.Extended, a list that can load further
        /// items on demand.
        /// </summary>
        InfiniteScrollCollection<Transaction> TransactionsList { get; set; }

        Task<SessionDTO> Login(LoginCommand loginCommand);
        Task Logout();
        Task<ForgotPasswordDTO> ForgotPasswordAsync(ForgotPasswordCommand forgotPasswordCommand);
        /// <summary>
        /// Yields a string, where the other calls give DTOs.
        /// </summary>
        Task<string> TouchIdAsync(TouchID touchId);
        Task<AccountDetailListDTO> AccountsDetailsListAsync(AccountsDetailsCommand accountDetailsCommand);
        Task<PBADTO> ViewPBA(BaseCommand baseCommand);
        Task<PBADTO> ActivatePBA(PbaCommand pbaCommand);
        Task<PBADTO> DeactivatePBA(PbaCommand pbaCommand);
        Task<PasswordChangeDTO> PasswordChange(ChangePasswordCommand changePasswordCommand);
        Task<PasswordPrefilDTO> PasswordChangePrefil(BaseCommand baseCommand);
        Task<BaseDto> MFAAsync(string deliveryMethod);
        Task<BaseDto> MfaValidationAsync(string code);
        Task<ForgotPasswordDTO> ForgotPassword(GetForgotPasswordCommand getForgotPasswordCommand);
        /// <summary>
        /// Deletes one given biometric token; DeleteAllTouchIdTokens takes no argument and covers
        /// every token.
        /// </summary>
        Task DeleteTouchIdToken(string touchIdToken);
        Task DeleteAllTouchIdTokens();
        /// <summary>
        /// Takes a CardValidation model and gives only a bool, unlike DataService.CardValidation,
        /// which returns the full CardValidationResponse.
        /// </summary>
        Task<bool> CardValidationAsync(CardValidation cardValidation);
        Task<EmployerSettingsDTO> FetchEmployerSettings();
        Task<RegistrationDto> RegisterUser(UserRegistrationCommand userRegistrationCommand);
        Task<BaseDto> CreateUser(UserCreationCommand userCreationCommand);
        Task<string> FetchCommuterBenefitsLink();
        Task<List<AccountOverviewDTO>> FetchAccounts(bool getAllAccounts);
        Task<DirectDepositInformationDTO> FetchDirectDepositInformation();
        Task<bool> SaveDirectDepositInformation(DirectDepositInformationDTO directDepositInformation);
        Task<bool> DeleteDirectDepositInformation();
        Task<FSAItem> CheckFSAItemEligibilityForExactMatch(string itemCode);
        Task<TransactionsHistory> FetchTransactionsHistory(FetchTransactionsHistoryCommand fetchTransactionsHistoryCommand);
        /// <summary>
        /// Takes its own command type and gives one page of transactions, whereas
        /// FetchTransactionsHistory gives a TransactionsHistory.
        /// </summary>
        Task<PaginatedTransactionListDTO> FetchPaginatedTransactionList(FetchPaginatedTransactionListCommand fetchTransactionListCommand);
        Task<List<FSAItem>> CheckFSAItemEligibilityByItemCode(string itemCode);
        Task<List<FSAItem>> CheckFSAItemEligibilityByProductName(string productName);
        Task MobileLogout();
        /// <summary>
        /// Returns the raw ApiResponse, so callers judge success by its IsSuccessful.
        /// </summary>
        Task<ApiResponse> TrackLoginAttempt(TrackLoginAttemptCommand loginAttemptCommand);
    }
}
