/*
 * Groups values shared across the app: string keys, a date format, contact defaults, a platform
 * name worked out at run time, and a few mutable static fields that act as global state.
 */
using System.Threading;
using EvroRa.Enums;
using Xamarin.Forms;

namespace EvroRa
{
    public static class Keys
    {
        /// <summary>
        /// Month comes first, with a two-digit month and day and a four-digit year under .NET
        /// custom format specifiers; lowercase mm would mean minutes.
        /// </summary>
        public const string DateFormat = "MM/dd/yyyy";

        /// <summary>
        /// This is evaluated on each access, and any platform other than iOS yields Android.
        /// </summary>
        public static string PlatformDevice =>
            Device.RuntimePlatform == Device.iOS ? "IPhone" : "Android";

        public const string ImagesSelected = "ImagesSelected";

        public const string AddDependent = "addDependent";

        public const string EditDependent = "editDependent";

        public const string DeleteDependent = "deleteDependent";

        public const string SelectedItem = "selectedItem";

        public const string ServiceTypeName = "serviceTypeName";

        public const string ServiceCategoryName = "serviceCategoryName";

        public const string ShouldRefreshPrefilledData = "shouldRefreshPrefilledData";

        public const string AttachedReceiptImages = "AttachedReceiptImages";

        public const string Idle = "Idle";

        public const string ActivateIdle = "ActivateIdle";

        /// <summary>
        /// Mutable and static, so one value is shared by all code in the process.
        /// </summary>
        public static bool IsRunningIdle = false;

        /// <summary>
        /// It is readonly and starts false, so it stays false for the whole run.
        /// </summary>
        public static readonly bool IsRunningIdle2 = false;

        public const string UpdateFilters = "UpdateFilters";

        public const string UpdateReimbursement = "UpdateReimbursement";

        public const string InitTransactionScrollView = "InitTransactionScrollView";

        public const string InitClaimsScrollView = "InitClaimsScrollView";

        public const string CardReaderSuccess = "CardReaderSuccess";

        public const string CardReaderFailed = "CardReaderFailed";

        public static readonly string DefaultEmailSender = "AppFeedBack@feedback.example";

        /// <summary>
        /// Its value is TimeStamp, not TouchId, so lookups must go through this constant rather
        /// than a literal of its name.
        /// </summary>
        public const string TouchId = "TimeStamp";

        public const string RememberMe = "RememberMe";

        public const string UserName = "UserName";

        public const string DefaultPhoneNumber = "800-555-0100";

        public const string AddNewPayee = "addNewPayee";

        public const string MfaStatus = "MfaStatus";

        public const string FinishedTutorial = "FinishedTutorial";

        public const string DontShowRatingsPrompt = "DontShowRatingsPrompt";

        /// <summary>
        /// Static but neither const nor readonly, so any code can reassign this key at run time.
        /// </summary>
        public static string DontShowCommuterBenefitsPrompt = "DontShowCommuterBenefitsPrompt";

        /// <summary>
        /// A shared static source that starts null, so callers must create it before cancelling it
        /// or reading its token.
        /// </summary>
        public static CancellationTokenSource timerCancellationTokenSource;

        /// <summary>
        /// Like the timer source, it starts null and must be created before use.
        /// </summary>
        public static CancellationTokenSource actionSheetCancellationTokenSource;

        public const string ReloadClaimsList = "reloadClaimsList";

        public const string RefreshClaimDetails = "refreshClaimDetails";

        /// <summary>
        /// Its text differs from the ServiceTypeName constant only by the case of the first letter,
        /// so the two count as separate keys under ordinal comparison.
        /// </summary>
        public const string ServiceTypeNameHelper = "ServiceTypeName";
        /// <summary>
        /// Being static readonly rather than const, the value is read at run time instead of being
        /// copied into calling code.
        /// </summary>
        public static readonly string ServiceCategoryNameHelper = "ServiceCategoryNameHelper";

        public const string Description = "Description";

        public const string ServiceForName = "ServiceForName";

        public const string ServiceTypeId = "ServiceTypeId";

        public const string ServiceFor = "ServiceFor";

        public const string AccountInvoiceNumber = "AccountInvoiceNumber";

        public const string CheckMemo = "CheckMemo";

        public const string HasLoggedIn = "HasLoggedIn";

        public const string MarketingCampaignId = "MarketingCampaignId";
    }
}
