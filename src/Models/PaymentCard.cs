/*
 * Gives a read-only view over a PaymentCardDTO, turning its raw fields into display values. It
 * also has settable command slots and a card type id that whoever creates it fills in.
 */
namespace EvroRa.Models {
    using EvroRa.Common;
    using EvroRa.DTO;
    using EvroRa.Enums;
    using EvroRa.Helpers;
    using EvroRa.Resources;

    public class PaymentCard {
        PaymentCardDTO _card;

        public PaymentCard(PaymentCardDTO card) {
            _card = card;
        }

        public bool CanActivate => _card.CanActivate;

        public bool CanReportMissing => _card.CanReportMissing;

        public bool CanReplace => _card.CanReplace;

        public string CardHolderId => _card.CardholderId;

        /// <summary>
        /// True when at least one of activate, replace or report-missing is allowed; CanDelete is
        /// not counted.
        /// </summary>
        public bool CanDoCardActions => _card.CanActivate
            || _card.CanReplace
            || _card.CanReportMissing;

        public bool CanDelete => _card.CanDelete;

        public string CardNameAndStatus => $"{_card.FirstName} {_card.LastName} ({_card.HolderStatus})";

        public string CardNumber => _card.CardLastFour;

        /// <summary>
        /// Converts the DTO's status value to a PaymentCardStatus through Enumeration.FromValue on
        /// every read.
        /// </summary>
        public PaymentCardStatus CardStatus => Enumeration.FromValue<PaymentCardStatus>(_card.Status);

        /// <summary>
        /// A missing expiry or date falls back to the localized NA text, so the display values are
        /// never null.
        /// </summary>
        public string CardExpiry => (_card.ExpirationDate != null) ? _card.ExpirationDate : Strings.NA;

        public string PinGenerationDate => (_card.PinGenerationDate != null) ? _card.PinGenerationDate.Value.ToStringDate() : Strings.NA;

        public string MailDate => (_card.MailDateAsDate != null) ? _card.MailDateAsDate.Value.ToStringDate() : Strings.NA;

        public string CardReplacementCost => _card.ReplacementFee;

        /// <summary>
        /// Returns the same replacement fee as CardReplacementCost.
        /// </summary>
        public string CardLostStolenCost => _card.ReplacementFee;

        public RelayCommand ActivateCommand { get; set; }

        public RelayCommand<PaymentCard> ReplaceCardCommand { get; set; }

        public RelayCommand<PaymentCard> ReportCardCommand { get; set; }

        public RelayCommand<PaymentCard> RemoveCardCommand { get; set; }

        public int CardTypeId { get; set; }
    }
}
