/*
 * Maps a JSON card-list response onto a list object and per-card objects, using Newtonsoft
 * attribute names. Each card keeps its dates as the raw strings received. It also has ignored
 * DateTime? properties that parse those strings on every read. All of them go through one private
 * converter, which accepts either yyyy-MM-dd text or a Unix millisecond count.
 */
using EvroRa.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvroRa.DTO
{
    /// <summary>
    /// Extends ApiResponse rather than BaseDto, and its top-level values apply to the whole set of
    /// cards.
    /// </summary>
    public class PaymentCardListDTO : ApiResponse
    {
        [JsonProperty("additionalCardholderFee")]
        public string AdditionalCardholderFee { get; set; }

        [JsonProperty("accountsOnCard")]
        public string[] AccountsOnCard { get; set; }

        [JsonProperty("canAddCardholder")]
        public bool CanAddCarholder { get; set; }

        [JsonProperty("showCardholderAgreement")]
        public bool ShowCardholderAgreement { get; set; }

        [JsonProperty("cards")]
        public List<PaymentCardDTO> Cards { get; set; }

        [JsonProperty("cardTypeId")]
        public int CardTypeId { get; set; }
    }

    public class PaymentCardDTO
    {
        [JsonProperty("cardholderId")]
        public string CardholderId { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("holderStatus")]
        public string HolderStatus { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("cardLastFour")]
        public string CardLastFour { get; set; }

        [JsonProperty("expirationDate")]
        public string ExpirationDate { get; set; }

        [JsonProperty("activationDate")]
        public string ActivationDate { get; set; }

        /// <summary>
        /// Not serialized, and worked out again from ActivationDate on each read, so it follows any
        /// change to the string.
        /// </summary>
        [JsonIgnore]
        public DateTime? ActivationDateAsDate
        {
            get
            {
                return ConvertStringDateToDateTime(ActivationDate);
            }
        }

        [JsonProperty("mailDate")]
        public string MailDate { get; set; }

        [JsonIgnore]
        public DateTime? MailDateAsDate
        {
            get
            {
                return ConvertStringDateToDateTime(MailDate);
            }
        }

        /// <summary>
        /// The JSON field binds to this string property, while the unsuffixed name
        /// PinGenerationDate is the parsed value; this is the reverse of the naming used for the
        /// activation and mail dates.
        /// </summary>
        [JsonProperty("pinGenerationDate")]
        public string PinGenerationDateAsString { get; set; }

        [JsonIgnore]
        public DateTime? PinGenerationDate
        {
            get
            {
                return ConvertStringDateToDateTime(PinGenerationDateAsString);
            }
        }

        [JsonProperty("replacementFee")]
        public string ReplacementFee { get; set; }

        [JsonProperty("canActivate")]
        public bool CanActivate { get; set; }

        [JsonProperty("canDelete")]
        public bool CanDelete { get; set; }

        [JsonProperty("canReplace")]
        public bool CanReplace { get; set; }

        [JsonProperty("canReportMissing")]
        public bool CanReportMissing { get; set; }

        /// <summary>
        /// Returns null for null or empty text and for text that matches neither accepted format.
        /// </summary>
        private DateTime? ConvertStringDateToDateTime(string dateAsString)
        {
            if (string.IsNullOrEmpty(dateAsString))
            {
                return null;
            }
            // Needs an exact four-digit year, a two-digit month and a two-digit day under the
            // invariant culture, so single-digit months fail here and fall through to the numeric
            // check.
            if (DateTime.TryParseExact(dateAsString, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime activationDate))
            {
                return activationDate;
            }
            // Reached only when the text is not in yyyy-MM-dd form, and a purely numeric string is
            // read as milliseconds since the Unix epoch; for example, 86400000 gives the day after
            // the epoch.
            if (long.TryParse(dateAsString, out long activationDateAsLong))
            {
                // Date keeps the UTC calendar day at midnight and drops the time of day; a number
                // outside DateTimeOffset's range throws ArgumentOutOfRangeException instead of
                // returning null.
                return DateTimeOffset.FromUnixTimeMilliseconds(activationDateAsLong).Date;
            }
            return null;
        }
    }
}
