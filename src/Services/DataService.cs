/*
 * Sends commands to the server and turns the JSON answers into DTOs, while keeping the session of
 * the last successful sign-in. Most calls go through Call, then Post, then the inherited Read.
 * Post turns any exception into null, and Map then writes the code and message, or the timeout
 * text, into the DTO. LoginAsync keeps the session only on success, and Logout, MfaCode and
 * MfaValidation take their job and session ids from it through SessionCommand. Until a sign-in
 * succeeds, those ids are sent as null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Models.Responses;
using EvroRa.Resources;
using Newtonsoft.Json.Linq;

namespace EvroRa.Services
{
    /// <summary>
    /// The calls whose answers become the app's DTOs: the server's webSuccessFail code goes into
    /// Status and ErrorStatus, its webFailException (or the code, when it failed without a
    /// message) into ErrorMessage, so that HandleResponseAsync can tell the member.
    /// </summary>
    public class DataService : RestService<DataService>, IDataService
    {
        /// <summary>
        /// The webSuccessFail code of success. LoginAsync, TouchIdRefresh, Attach and Map compare
        /// against it.
        /// </summary>
        private const string SuccessCode = "A000";

        /// <summary>
        /// The session of the last biometric sign-in, for the calls that carry none.
        /// </summary>
        private SessionDTO _session;

        /// <summary>
        /// The document viewer page; the encrypted query is appended to it.
        /// </summary>
        public static string EncryptedUrl => AppConfig.Url + "/portal/documentviewer?q=";

        /// <summary>
        /// These URLs are rebuilt on each read, so they follow the current AppConfig.Url.
        /// </summary>
        public static string PRIVACY_POLICY_URL => AppConfig.Url + "/portal/privacy";

        public static string TERMS_OF_USE_URL => AppConfig.Url + "/portal/terms";

        /// <summary>
        /// Signs in with a stored biometric token; the answer is the web sign-in's user JSON.
        /// </summary>
        public async Task<SessionDTO> LoginAsync(LoginCommand loginCommand)
        {
            var json = await Post(loginCommand, "user/login");
            var user = json.ToObject<HSIDLoginDTO>();
            // Map adds Status, ErrorStatus and ErrorMessage on top of these fields. A null user
            // leaves the fields null and LoggedIn false, because null != null is false.
            var session = Map(json, new SessionDTO
            {
                Employers = user?.Employers,
                SelectedEmployer = user?.Employers?.FirstOrDefault(),
                SessionID = user?.SessionId,
                LoggedIn = user?.SessionId != null,
                FirstName = user?.Employee?.FirstName,
                LastName = user?.Employee?.LastName,
                TouchIdToken = user?.TouchIdToken,
                CardInfo = user?.CardInfo,
                IsUsingHsidLogin = user?.IsHsidLogin?.Equals("Y") ?? false
            });

            // A failed sign-in leaves any earlier kept session in place.
            if (session.Status == SuccessCode)
                _session = session;

            return session;
        }

        public async Task Logout()
        {
            // The server logout is sent only while a session is kept. The local session is cleared
            // either way, and Post swallows any failure of the call.
            if (_session != null)
                await Post(SessionCommand(), "user/logout");
            _session = null;
        }

        public Task<ForgotPasswordDTO> ForgotPasswordVerify(ForgotPasswordCommand forgotPasswordCommand) => Call<ForgotPasswordDTO>(forgotPasswordCommand, "user/forgotpassword/verify");

        public Task<ForgotPasswordDTO> ForgotPassword(GetForgotPasswordCommand getForgotPasswordCommand) => Call<ForgotPasswordDTO>(getForgotPasswordCommand, "user/forgotpassword");

        /// <summary>
        /// The new biometric token, or null when the server refuses.
        /// </summary>
        public async Task<string> TouchIdRefresh(TouchID touchId)
        {
            var json = await Post(touchId, "user/touchid/refresh");
            // Without an answer, Code gives null, so the result is null as well.
            return Code(json) == SuccessCode ? (string)json["touchIdToken"] : null;
        }

        public Task<AccountDetailListDTO> AccountsDetails(AccountsDetailsCommand accountsDetailsCommand) => Call<AccountDetailListDTO>(accountsDetailsCommand, "overview/details");

        public Task<PBADTO> ViewPBA(BaseCommand baseCommand) => Call<PBADTO>(baseCommand, "pba");

        public Task<PBADTO> ActivatePBA(PbaCommand pbaCommand) => Call<PBADTO>(pbaCommand, "pba/activate");

        public Task<PBADTO> DeactivatePBA(PbaCommand pbaCommand) => Call<PBADTO>(pbaCommand, "pba/deactivate");

        public Task<PasswordChangeDTO> PasswordChange(ChangePasswordCommand changePasswordCommand) => Call<PasswordChangeDTO>(changePasswordCommand, "user/password/change");

        public Task<PasswordPrefilDTO> PasswordChangePrefil(BaseCommand baseCommand) => Call<PasswordPrefilDTO>(baseCommand, "user/password/prefill");

        /// <summary>
        /// Only the one value is sent, plus the kept session's jobId and sessionId.
        /// </summary>
        public Task<BaseDto> MfaCode(string deliveryMethod) => Call<BaseDto>(SessionCommand(new JObject { ["deliveryMethod"] = deliveryMethod }), "user/mfa/code");

        public Task<BaseDto> MfaValidation(string code) => Call<BaseDto>(SessionCommand(new JObject { ["code"] = code }), "user/mfa/validate");

        /// <summary>
        /// This calls Read directly, not through Post, so there is no catch and no Map step here.
        /// </summary>
        public Task<CardValidationResponse> CardValidation(CardValidationCommand cardValidationCommand) => Read<CardValidationResponse>(cardValidationCommand, "user/card/validate");

        public Task<ServiceTypeListDTO> ServiceTypes(ServiceTypeCommand serviceTypeCommand) => Call<ServiceTypeListDTO>(serviceTypeCommand, "claims/servicetypes");

        public Task<ClaimPrefillDTO> ClaimPrefill(BaseCommand baseCommand) => Call<ClaimPrefillDTO>(baseCommand, "claims/prefill");

        public Task<PayeeDTO> AddPayee(AddNewPayeeCommand addNewPayeeCommand) => Call<PayeeDTO>(addNewPayeeCommand, "claims/payee/add");

        public Task<DependentDTO> AddDependent(AddDependentCommand addDependentCommand) => Call<DependentDTO>(addDependentCommand, "claims/dependent/add");

        public Task<bool> PostAttachment(ClaimCommand claimCommand, byte[] bytes, bool isPdf = false) => Attach(claimCommand, bytes, isPdf, "claims/attachment");

        /// <summary>
        /// Same as PostAttachment apart from the path.
        /// </summary>
        public Task<bool> PostAttachmentV2(ClaimCommand claimCommand, byte[] bytes, bool isPdf = false) => Attach(claimCommand, bytes, isPdf, "claims/attachment/v2");

        public Task<PayeeDTO> ProviderInfo(UpdateProviderCommand updateProviderCommand) => Call<PayeeDTO>(updateProviderCommand, "claims/provider");

        public Task<PayeeDTO> ProviderUpdate(UpdateProviderCommand updateProviderCommand) => Call<PayeeDTO>(updateProviderCommand, "claims/provider/update");

        public Task<ClaimInformationDTO> ClaimSubmitMultipay(ClaimInformationCommand claimInformationCommand) => Call<ClaimInformationDTO>(claimInformationCommand, "claims/multipay");

        /// <summary>
        /// Sends the claim's ids with the document as base64; true when the server kept it.
        /// </summary>
        private async Task<bool> Attach(ClaimCommand claimCommand, byte[] bytes, bool isPdf, string path)
        {
            var command = JObject.FromObject(claimCommand);
            // The command's serialised properties are kept. An attachment or isPdf property
            // already in it would be overwritten.
            command["attachment"] = Convert.ToBase64String(bytes);
            command["isPdf"] = isPdf;
            // A null answer has a null Code, so a failed post gives false.
            return Code(await Post(command, path)) == SuccessCode;
        }

        private async Task<TDto> Call<TDto>(object command, string path) where TDto : BaseDto, new()
        {
            var json = await Post(command, path);
            // With no answer, json?.ToObject gives null, so a fresh TDto carries Map's timeout
            // message instead.
            return Map(json, json?.ToObject<TDto>() ?? new TDto());
        }

        /// <summary>
        /// The server's answer, or null when it can't be reached or fails.
        /// </summary>
        private async Task<JObject> Post(object command, string path)
        {
            try
            {
                // Any exception, not only a timeout, becomes null, and Map later reports it as the
                // timeout message.
                return await Read<JObject>(command, path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Example: {webSuccessFail:"E1"} with no webFailException gives Status, ErrorStatus and
        /// ErrorMessage all equal to E1. {webSuccessFail:"A000"} with no message gives ErrorMessage
        /// null, and any non-empty webFailException is used as it stands.
        /// </summary>
        private static TDto Map<TDto>(JObject json, TDto dto) where TDto : BaseDto
        {
            if (json == null)
            {
                dto.ErrorMessage = Strings.TimeoutMessage;
                return dto;
            }

            var code = Code(json);
            var message = (string)json["webFailException"];
            dto.Status = code;
            dto.ErrorStatus = code;
            dto.ErrorMessage = string.IsNullOrEmpty(message) && code != SuccessCode ? code : message;
            return dto;
        }

        /// <summary>
        /// The code is read at the top level first, then under a status object. With neither, or
        /// with no JSON at all, the code is null.
        /// </summary>
        private static string Code(JObject json) => (string)(json?["webSuccessFail"] ?? json?["status"]?["webSuccessFail"]);

        /// <summary>
        /// Writes the ids into the given command, or into a new one, and returns that same object.
        /// </summary>
        private JObject SessionCommand(JObject command = null)
        {
            command = command ?? new JObject();
            // These come from the selected employer and session of the last successful LoginAsync,
            // and are null when there is none.
            command["jobId"] = _session?.SelectedEmployer?.EmployeeID;
            command["sessionId"] = _session?.SessionID;
            return command;
        }
    }
}
