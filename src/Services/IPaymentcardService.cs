/*
 * Declares nine async payment card calls. Each returns its DTO inside a ServiceResponse and takes
 * an optional recache flag that defaults to false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.DTO;

namespace EvroRa.Services
{
    /// <summary>
    /// The member's payment cards and their holders.
    /// </summary>
    public interface IPaymentcardService
    {
        /// <summary>
        /// Most calls take a BaseCommand; only ReplacePaymentcard and ReportPaymentcard take a
        /// PaymentCardCommand.
        /// </summary>
        Task<ServiceResponse<PaymentCardListDTO>> GetCardList(BaseCommand getCardListCommand, bool recache = false);
        Task<ServiceResponse<PaymentcardActionDTO>> ActivateCard(BaseCommand activateCardCommand, bool recache = false);
        /// <summary>
        /// Cardholders come back as an IEnumerable of CardholderDTO rather than a single DTO.
        /// </summary>
        Task<ServiceResponse<IEnumerable<CardholderDTO>>> GetCardholders(BaseCommand getCardholdersCommand, bool recache = false);
        Task<ServiceResponse<PaymentcardDetailDTO>> GetPaymentcardDetail(BaseCommand getPaymentcardDetailCommand, bool recache = false);
        /// <summary>
        /// Adding and removing a cardholder answer with the same action DTO that activate, replace
        /// and report use.
        /// </summary>
        Task<ServiceResponse<PaymentcardActionDTO>> AddCardholder(BaseCommand addCardholderCommand, bool recache = false);
        Task<ServiceResponse<PaymentcardSettingsDTO>> GetPaymentcardSettings(BaseCommand getPaymentcardSettingsCommand, bool recache = false);
        Task<ServiceResponse<PaymentcardActionDTO>> RemoveCardholder(BaseCommand removeCardholderCommand, bool recache = false);
        Task<ServiceResponse<PaymentcardActionDTO>> ReplacePaymentcard(PaymentCardCommand replacePaymentcardCommand, bool recache = false);
        Task<ServiceResponse<PaymentcardActionDTO>> ReportPaymentcard(PaymentCardCommand reportPaymentcardCommand, bool recache = false);
    }
}
