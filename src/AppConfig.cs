/*
 * Holds the app's environment-dependent settings in static members. The static constructor selects
 * Production through SetAppEnvironment. That method assigns Environment, then looks up the portal
 * Url and the Adobe key by lowercase environment name; EVRORA_SERVER_URL, when set, replaces the
 * Url lookup. The HSID, account recovery and skip URLs are rebuilt on every read from the current
 * Url and the device id, so they follow a later environment change. Store and rating URLs switch
 * on Device.RuntimePlatform and throw NotSupportedException outside iOS and Android.
 */
using System;
using System.Collections.Generic;
using Lottie.Forms;
using Xamarin.Forms;

namespace EvroRa
{
    public static class AppConfig
    {
        #region Test Id Keys
        /// <summary>
        /// Settable at runtime; the default of 1020 seconds is 17 minutes.
        /// </summary>
        public static int AppTimeoutInSeconds { get; set; } = 1020;

        public static int WarningTimeBeforeTimeout { get; set; } = 120; //in seconds

        /// <summary>
        /// Looked up by lowercase platform name, then by lowercase environment name; mo and newmo
        /// share the same value in both platform tables.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _appCenterIds = new Dictionary<string, Dictionary<string, string>>
        {
            {
                "ios", new Dictionary<string, string> // AppCenter SecretKey
                {
                    { "dev", "APP_CENTER_IOS_DEV_SECRET" },
                    { "qa", "APP_CENTER_IOS_QA_SECRET" },
                    { "qin", "APP_CENTER_IOS_QIN_SECRET" },
                    { "mo", "APP_CENTER_IOS_MO_SECRET" },
                    { "newmo", "APP_CENTER_IOS_MO_SECRET" },
                    { "staging", "APP_CENTER_IOS_STAGING_SECRET" },
                    { "production", "APP_CENTER_IOS_PRODUCTION_SECRET" }
                }
            },
            {
                "android", new Dictionary<string, string> // AppCenter SecretKey
                {
                    { "dev", "APP_CENTER_ANDROID_DEV_SECRET" },
                    { "qa", "APP_CENTER_ANDROID_QA_SECRET" },
                    { "qin", "APP_CENTER_ANDROID_QIN_SECRET" },
                    { "mo", "APP_CENTER_ANDROID_MO_SECRET" },
                    { "newmo", "APP_CENTER_ANDROID_MO_SECRET" },
                    { "staging", "APP_CENTER_ANDROID_STAGING_SECRET" },
                    { "production", "APP_CENTER_ANDROID_PRODUCTION_SECRET" }
                }
            }
        };
        #endregion

        #region URL's Configured to Environment

        public static string AppName = "SynevanFinancial";
        /// <summary>
        /// SkipState and HsidPortal are static fields, so OsType is read once at class
        /// initialization and baked into the string; %3F, %3D and %26 are percent-encoded question
        /// mark, equals and ampersand, keeping iosType and uniqueDeviceToken inside a single
        /// parameter value.
        /// </summary>
        public static string SkipState = $"state=:/%3FiosType%3D{OsType}%26uniqueDeviceToken%3D";
        public static string HsidPortal = $"portal/hsid/mobile/login?url=mobile%3FiosType%3D{OsType}%26uniqueDeviceToken%3D";
        private const string HsidProfile = "portal/hsid/mobile/profile?sso=";
        private const string HsidAccountRecoveryUrl = "portal/hsid/mobile/profile?sessionId=";
        private const string HsidSkip = "portal/hsid/mobile/skip/callback?";
        public static string TaxUrl = "https://secure.financial-portal.example";
        public static string SOLTETIXUrl = "https://www.soltetix.example";
        public static string QMEUrl = "https://store.health-group.example/expense-eligibility/?utm_source=synevan-bank&utm_medium=digital&utm_content=qme-post-login&utm_campaign=synevan-store-of-partner-banners-2022";
        /// <summary>
        /// Any platform other than Android yields IPhone here, whereas the store URL properties
        /// throw for unknown platforms.
        /// </summary>
        public static string OsType => Device.RuntimePlatform == Device.Android ? "Android" : "IPhone";



        /// <summary>
        /// gets / sets the environment 
        /// </summary>
        public static Enums.AppEnvironment Environment { get; set; }

        /// <summary>
        /// holds the current portal url based on app environment.
        /// </summary>
        public static string Url { get; private set; }

        /// <summary>
        /// holds url for Privacy Policy.
        /// </summary>
        public static string PrivacyPolicyUrl { get; private set; }

        /// <summary>
        /// holds url for Terms of Use.
        /// </summary>
        public static string TermsOfUseUrl { get; private set; }

        /// <summary>
        /// holds the url for the delete account.
        /// </summary>
        public static string DeleteAcountUrl { get; private set; }

        /// <summary>
        /// holds the url for hsid service.
        /// </summary>
        public static string HsidProfileUrl => Url + $"/{HsidProfile}";

        /// <summary>
        /// holds the url for hsid service.
        /// </summary>
        public static string HsidUrl => Url + $"/{HsidPortal}{Helpers.Globals.DeviceUniqueId}";

        /// <summary>
        /// Computed on each read, so it follows the current Url; the string ends with sessionId=,
        /// so a session id appended to it becomes that parameter's value.
        /// </summary>
        public static string AccountRecoveryUrl => Url + $"/{HsidAccountRecoveryUrl}";
        /// <summary>
        /// Joins Url, a slash, the skip callback path, SkipState, the device id and an empty
        /// sessionId parameter; the device id becomes the value of the encoded uniqueDeviceToken.
        /// </summary>
        public static string SkipUrl => Url + $"/{HsidSkip}{SkipState}{Helpers.Globals.DeviceUniqueId}&sessionId=";

        /// <summary>
        /// holds the url for launch io data collection based on app environment.
        /// </summary>
        public static string AdobeKey { get; private set; }

        /// <summary>
        /// Evaluated on every read; the switch matches the exact strings iOS and Android, and any
        /// other platform throws NotSupportedException.
        /// </summary>
        public static string AppStoreUrl =>
            Device.RuntimePlatform switch
            {
                "iOS" => "itms-apps://itunes.apple.com/app/idAPP_STORE_APP_ID",
                "Android" => "https://play.google.com/store/apps/details?id=PLAY_STORE_APP_ID",
                _ => throw new NotSupportedException("Platform " + Device.RuntimePlatform + " is not supported."),
            };

        // link for Synevan Bank app
        public static string SynevanBankAppStoreUrl =>
            Device.RuntimePlatform switch
            {
                "iOS" => "itms-apps://itunes.apple.com/app/idBANK_APP_STORE_APP_ID",
                "Android" => "https://play.google.com/store/apps/details?id=BANK_PLAY_STORE_APP_ID&hl=en_US&gl=US",
                _ => throw new NotSupportedException("Platform " + Device.RuntimePlatform + " is not supported."),
            };

        /// <summary>
        /// On iOS the write-review action is appended to AppStoreUrl as a query; on Android the
        /// store URL is returned unchanged; other platforms throw.
        /// </summary>
        public static string RatingUrl =>
            Device.RuntimePlatform switch
            {
                "iOS" => AppStoreUrl + "?action=write-review",
                "Android" => AppStoreUrl,
                _ => throw new NotSupportedException("Platform " + Device.RuntimePlatform + " is not supported."),
            };

        #endregion

        /// <summary>
        /// Runs once, after the static field initializers above and before any AppConfig member is
        /// first used, so Url and AdobeKey always have values.
        /// </summary>
        static AppConfig()
        {
            SetAppEnvironment(Enums.AppEnvironment.Production);

            PrivacyPolicyUrl = "https://www.health-group.example/privacy-policy.html";
            TermsOfUseUrl = "https://www.health-group.example/terms-of-use.html";

            // Unlike the other lookups, this one is keyed by enum names exactly as ToString
            // returns them, with no lowercasing, and it lists six environments.
            var deleteAccountLookUp = new Dictionary<string, string>
            {
                { Enums.AppEnvironment.Dev.ToString(), "https://dte-stage.health-group.example/#/DTE_APP_ID?application=" + AppName },
                { Enums.AppEnvironment.QA.ToString(), "https://dte-stage.health-group.example/#/DTE_APP_ID?application=" + AppName },
                { Enums.AppEnvironment.Qin.ToString(), "https://dte-stage.health-group.example/#/DTE_APP_ID?application=" + AppName },
                { Enums.AppEnvironment.MO.ToString(), "https://dte-stage.health-group.example/#/DTE_APP_ID?application=" + AppName },
                { Enums.AppEnvironment.Staging.ToString(), "https://dte-stage.health-group.example/#/DTE_APP_ID?application=" + AppName },
                { Enums.AppEnvironment.Production.ToString(), "https://dte.health-group.example/#/DTE_APP_ID?application=" + AppName }
            };

            // Worked out only once, here in the static constructor. A later SetAppEnvironment call
            // does not update it. EVRORA_SERVER_URL, when set, points it at that server as it does Url.
            var server = System.Environment.GetEnvironmentVariable("EVRORA_SERVER_URL");
            // The constructor has just set Environment to Production, so the lookup branch
            // resolves the Production entry.
            DeleteAcountUrl = server != null ? server + "/dte/#/DTE_APP_ID?application=" + AppName : deleteAccountLookUp[Environment.ToString()];
        }

        #region Methods 

        /// <summary>
        /// Both keys are lowercased, so GetAppCenterId("iOS") in Staging reads the ios table and
        /// then its staging entry; an unlisted platform or environment throws KeyNotFoundException.
        /// </summary>
        public static string GetAppCenterId(string platform)
        {
            return _appCenterIds[platform.ToLower()][Environment.ToString().ToLower()];
        }

        /// <summary>
        /// Environment is assigned first because the Url lookup and SetAdobeEnvironment both read
        /// it.
        /// </summary>
        public static void SetAppEnvironment(Enums.AppEnvironment environment)
        {
            Environment = environment;

            // Keys are lowercase enum names, so QA maps through ToString().ToLower() to qa; when
            // EVRORA_SERVER_URL is unset, an environment without an entry throws
            // KeyNotFoundException after Environment has already changed.
            var lookUp = new Dictionary<string, string>
            {
                { "dev", "https://dev-tunnel.example" },
                { "qa", "https://portal.qa.care-portal.example" },
                { "qin", "https://tst-m-app.financial-portal.example" },
                { "mo", "https://test78.care-portal.example" },
                { "newmo", "https://stg-m-app.financial-portal.example" },
                { "staging", "https://staging.care-portal.example" },
                { "production", "https://m-app.financial-portal.example" }
            };

            // EVRORA_SERVER_URL, when set, points every environment at that server instead.
            Url = System.Environment.GetEnvironmentVariable("EVRORA_SERVER_URL") ?? lookUp[Environment.ToString().ToLower()];

            // Runs after Url so both reflect the same Environment; it also runs when
            // EVRORA_SERVER_URL overrides the Url, so AdobeKey still follows the selected
            // environment.
            SetAdobeEnvironment();
        }

        /// <summary>
        /// just a function to set the adobe/launch io key
        /// </summary>
        public static void SetAdobeEnvironment()
        {
            // Callable on its own: Environment has a public setter, and assigning it directly
            // updates neither Url nor AdobeKey until SetAppEnvironment or this method runs.
            var lookUp = new Dictionary<string, string>
            {
                { "dev", "ADOBE_LAUNCH_DEVELOPMENT_KEY" },
                { "qa", "ADOBE_LAUNCH_DEVELOPMENT_KEY" },
                { "qin", "ADOBE_LAUNCH_DEVELOPMENT_KEY" },
                { "mo", "ADOBE_LAUNCH_STAGING_KEY" },
                { "newmo", "ADOBE_LAUNCH_STAGING_KEY" },
                { "staging", "ADOBE_LAUNCH_STAGING_KEY" },
                { "production", "ADOBE_LAUNCH_PRODUCTION_KEY" }
            };

            // An environment missing from this table throws KeyNotFoundException.
            AdobeKey = lookUp[Environment.ToString().ToLower()];
        }

        #endregion
    }
}
