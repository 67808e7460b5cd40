/*
 * Implements IPaymentcardService by handing each command, with a fixed relative server path, to
 * Respond from RestService. Every method is a one-line forward that returns Respond's task without
 * awaiting it, so callers await the server call themselves. The type argument given to Respond
 * matches the DTO in the method's return type. Changing an endpoint means editing only its path
 * string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.DTO;

namespace EvroRa.Services
{
    /// <summary>
    /// The member's payment cards at the server. Every call asks the server afresh, so recache
    /// changes nothing.
    /// </summary>
    public class PaymentcardService : RestService<PaymentcardService>, IPaymentcardService
    {
        /// <summary>
        /// Respond is given PaymentCardListDTO, so the ServiceResponse it returns carries that
        /// type, as the interface requires.
        /// </summary>
        public Task<ServiceResponse<PaymentCardListDTO>> GetCardList(BaseCommand getCardListCommand, bool recache = false) => Respond<PaymentCardListDTO>(getCardListCommand, "paymentcard/list");

        public Task<ServiceResponse<PaymentcardActionDTO>> ActivateCard(BaseCommand activateCardCommand, bool recache = false) => Respond<PaymentcardActionDTO>(activateCardCommand, "paymentcard/activate");

        /// <summary>
        /// The type argument is IEnumerable of CardholderDTO, which makes the response a sequence
        /// of cardholders.
        /// </summary>
        public Task<ServiceResponse<IEnumerable<CardholderDTO>>> GetCardholders(BaseCommand getCardholdersCommand, bool recache = false) => Respond<IEnumerable<CardholderDTO>>(getCardholdersCommand, "paymentcard/cardholders");

        public Task<ServiceResponse<PaymentcardDetailDTO>> GetPaymentcardDetail(BaseCommand getPaymentcardDetailCommand, bool recache = false) => Respond<PaymentcardDetailDTO>(getPaymentcardDetailCommand, "paymentcard/detail");

        /// <summary>
        /// The add and remove paths sit under paymentcard/cardholder/, while the other calls sit
        /// directly under paymentcard/.
        /// </summary>
        public Task<ServiceResponse<PaymentcardActionDTO>> AddCardholder(BaseCommand addCardholderCommand, bool recache = false) => Respond<PaymentcardActionDTO>(addCardholderCommand, "paymentcard/cardholder/add");

        public Task<ServiceResponse<PaymentcardSettingsDTO>> GetPaymentcardSettings(BaseCommand getPaymentcardSettingsCommand, bool recache = false) => Respond<PaymentcardSettingsDTO>(getPaymentcardSettingsCommand, "paymentcard/settings");

        public Task<ServiceResponse<PaymentcardActionDTO>> RemoveCardholder(BaseCommand removeCardholderCommand, bool recache = false) => Respond<PaymentcardActionDTO>(removeCardholderCommand, "paymentcard/cardholder/remove");

        /// <summary>
        /// This call takes a PaymentCardCommand, and Respond accepts it just as it accepts the
        /// BaseCommands above.
        /// </summary>
        public Task<ServiceResponse<PaymentcardActionDTO>> ReplacePaymentcard(PaymentCardCommand replacePaymentcardCommand, bool recache = false) => Respond<PaymentcardActionDTO>(replacePaymentcardCommand, "paymentcard/replace");

        /// <summary>
        /// Report answers with the same action DTO as replace, activate and the cardholder changes.
        /// </summary>
        public Task<ServiceResponse<PaymentcardActionDTO>> ReportPaymentcard(PaymentCardCommand reportPaymentcardCommand, bool recache = false) => Respond<PaymentcardActionDTO>(reportPaymentcardCommand, "paymentcard/report");
    }
}
