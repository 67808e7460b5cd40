/*
 * Declares the server calls that answer with DTOs. They cover sign-in, logout and touch ID
 * refresh, forgotten and changed passwords, MFA codes, account details, PBA view, activation and
 * deactivation, and card validation. The block from ServiceTypes to ClaimSubmitMultipay repeats
 * the nine claim signatures that IClaimService declares, one for one. All calls are async.
 */
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Models.Responses;

namespace EvroRa.Services
{
    /// <summary>
    /// The calls to the server that answer with the app's DTOs.
    /// </summary>
    public interface IDataService
    {
        Task<SessionDTO> LoginAsync(LoginCommand loginCommand);
        /// <summary>
        /// Logout returns a plain Task with no result to read.
        /// </summary>
        Task Logout();
        Task<ForgotPasswordDTO> ForgotPasswordVerify(ForgotPasswordCommand forgotPasswordCommand);
        Task<ForgotPasswordDTO> ForgotPassword(GetForgotPasswordCommand getForgotPasswordCommand);
        /// <summary>
        /// Unlike its neighbours, this answers with a bare string rather than a DTO.
        /// </summary>
        Task<string> TouchIdRefresh(TouchID touchId);
        Task<AccountDetailListDTO> AccountsDetails(AccountsDetailsCommand accountsDetailsCommand);
        Task<PBADTO> ViewPBA(BaseCommand baseCommand);
        /// <summary>
        /// Activate and deactivate share PbaCommand and return the same PBADTO that ViewPBA does.
        /// </summary>
        Task<PBADTO> ActivatePBA(PbaCommand pbaCommand);
        Task<PBADTO> DeactivatePBA(PbaCommand pbaCommand);
        Task<PasswordChangeDTO> PasswordChange(ChangePasswordCommand changePasswordCommand);
        Task<PasswordPrefilDTO> PasswordChangePrefil(BaseCommand baseCommand);
        /// <summary>
        /// The MFA calls take plain strings rather than command objects: the delivery method here,
        /// and the entered code in MfaValidation.
        /// </summary>
        Task<BaseDto> MfaCode(string deliveryMethod);
        Task<BaseDto> MfaValidation(string code);
        Task<CardValidationResponse> CardValidation(CardValidationCommand cardValidationCommand);
        Task<ServiceTypeListDTO> ServiceTypes(ServiceTypeCommand serviceTypeCommand);
        Task<ClaimPrefillDTO> ClaimPrefill(BaseCommand baseCommand);
        Task<PayeeDTO> AddPayee(AddNewPayeeCommand addNewPayeeCommand);
        Task<DependentDTO> AddDependent(AddDependentCommand addDependentCommand);
        Task<bool> PostAttachment(ClaimCommand claimCommand, byte[] bytes, bool isPdf = false);
        Task<bool> PostAttachmentV2(ClaimCommand claimCommand, byte[] bytes, bool isPdf = false);
        Task<PayeeDTO> ProviderInfo(UpdateProviderCommand updateProviderCommand);
        Task<PayeeDTO> ProviderUpdate(UpdateProviderCommand updateProviderCommand);
        Task<ClaimInformationDTO> ClaimSubmitMultipay(ClaimInformationCommand claimInformationCommand);
    }
}
