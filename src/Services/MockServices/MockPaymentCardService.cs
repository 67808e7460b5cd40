/*
 * Serves fixed payment-card data in place of a live service: every method ignores its arguments
 * and returns a new ServiceResponse with Status "A000" and an empty Error. No state is shared
 * between methods or kept between calls, so they can be called in any order and any number of
 * times. Only GetCardList and GetPaymentcardSettings fill in Response; the other methods return a
 * status with no payload.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.DTO;

namespace EvroRa.Services.MockServices
{
    public class MockPaymentCardService : IPaymentcardService
    {
        public MockPaymentCardService()
        {
        }

        /// <summary>
        /// A new PaymentCardListDTO and card list are built on every call, so a caller that changes
        /// the returned objects does not affect what later calls return. Neither getCardListCommand
        /// nor recache is read.
        /// </summary>
        public async Task<ServiceResponse<PaymentCardListDTO>> GetCardList(BaseCommand getCardListCommand, bool recache = false)
        {
            var list = new PaymentCardListDTO()
            {
                AdditionalCardholderFee = "$0.00",
                CanAddCarholder = true,
                AccountsOnCard = new string[] { "HSA", "HSADDV" },
                Cards = new List<PaymentCardDTO>()
                {
                    new PaymentCardDTO()
                    {
                        // The two cards differ only in CardholderId, Status, CardLastFour,
                        // ExpirationDate and CanActivate, so a consumer gets one card with
                        // CanActivate true and one with it false. The date fields are carried as
                        // digit strings, not parsed dates.
                        CardholderId = "my_primary_card_abc123",
                        Status = -1,
                        FirstName = "Alex",
                        LastName = "Sample",
                        HolderStatus = "Primary",
                        CardLastFour = "1234",
                        ExpirationDate = "01/2030",
                        ActivationDate = "1637643600000",
                        MailDate = "1637643600000",
                        PinGenerationDateAsString = "1637643600000",
                        ReplacementFee = "$0.00",
                        CanActivate = true,
                        CanDelete = true,
                        CanReplace = true,
                        CanReportMissing = true
                    },
                    new PaymentCardDTO()
                    {
                        CardholderId = "my_secondary_card_abc987",
                        Status = 0,
                        FirstName = "Alex",
                        LastName = "Sample",
                        HolderStatus = "Primary",
                        CardLastFour = "4321",
                        ExpirationDate = "02/2032",
                        ActivationDate = "1637643600000",
                        MailDate = "1637643600000",
                        PinGenerationDateAsString = "1637643600000",
                        ReplacementFee = "$0.00",
                        CanActivate = false,
                        CanDelete = true,
                        CanReplace = true,
                        CanReportMissing = true
                    }
                }
            };

            // This is the only await in the class, so GetCardList is the one method whose task
            // does not finish synchronously; callers see a half-second wait before the list
            // arrives.
            await Task.Delay(500);

            // Error is set to string.Empty rather than null, so a caller checking for an error
            // must treat an empty string as success.
            return new ServiceResponse<PaymentCardListDTO>()
            {
                Response = list,
                Error = string.Empty,
                Status = "A000"
            };
        }

        /// <summary>
        /// There is no await, so the returned task is already complete. Response is not assigned
        /// here, so it holds whatever ServiceResponse gives it by default. The same holds for
        /// GetCardholders, GetPaymentcardDetail, AddCardholder and RemoveCardholder below.
        /// </summary>
        public async Task<ServiceResponse<PaymentcardActionDTO>> ActivateCard(BaseCommand getCardListCommand, bool recache = false)
        {
            return new ServiceResponse<PaymentcardActionDTO>()
            {
                Error = string.Empty,
                Status = "A000"
            };
        }

        public async Task<ServiceResponse<IEnumerable<CardholderDTO>>> GetCardholders(BaseCommand getCardholdersCommand, bool recache = false)
        {
            return new ServiceResponse<IEnumerable<CardholderDTO>>()
            {
                Error = string.Empty,
                Status = "A000"
            };
        }

        public async Task<ServiceResponse<PaymentcardDetailDTO>> GetPaymentcardDetail(BaseCommand getPaymentcardDetailCommand, bool recache = false)
        {
            return new ServiceResponse<PaymentcardDetailDTO>()
            {
                Error = string.Empty,
                Status = "A000"
            };
        }

        public async Task<ServiceResponse<PaymentcardActionDTO>> AddCardholder(BaseCommand addCardholderCommand, bool recache = false)
        {
            return new ServiceResponse<PaymentcardActionDTO>()
            {
                Error = string.Empty,
                Status = "A000"
            };
        }

        /// <summary>
        /// Every flag in the returned settings is true, so a consumer sees a card present and all
        /// card actions enabled.
        /// </summary>
        public async Task<ServiceResponse<PaymentcardSettingsDTO>> GetPaymentcardSettings(BaseCommand getPaymentcardSettingsCommand, bool recache = false)
        {
            return new ServiceResponse<PaymentcardSettingsDTO>()
            {
                Response = new PaymentcardSettingsDTO()
                {
                    HasCard = true,
                    CanOrderReplacement = true,
                    CanReportMissing = true,
                    AddUserEnabled = true,
                    RemoveUserEnabled = true
                },
                Error = string.Empty,
                Status = "A000"
            };
        }

        public async Task<ServiceResponse<PaymentcardActionDTO>> RemoveCardholder(BaseCommand removeCardholderCommand, bool recache = false)
        {
            return new ServiceResponse<PaymentcardActionDTO>()
            {
                Error = string.Empty,
                Status = "A000"
            };
        }

        /// <summary>
        /// ReplacePaymentcard and ReportPaymentcard take a PaymentCardCommand instead of a
        /// BaseCommand, but the command is still not read, and the result matches the other action
        /// methods.
        /// </summary>
        public async Task<ServiceResponse<PaymentcardActionDTO>> ReplacePaymentcard(PaymentCardCommand replacePaymentcardCommand, bool recache = false)
        {
            return new ServiceResponse<PaymentcardActionDTO>()
            {
                Error = string.Empty,
                Status = "A000"
            };
        }

        public async Task<ServiceResponse<PaymentcardActionDTO>> ReportPaymentcard(PaymentCardCommand reportPaymentcardCommand, bool recache = false)
        {
            return new ServiceResponse<PaymentcardActionDTO>()
            {
                Error = string.Empty,
                Status = "A000"
            };
        }
    }
}
